using System;
using System.Data;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Serializes restore of the same user.
    /// <para>
    /// The lock is a SQL application lock, taken on a connection of its own that is held for the whole request - it
    /// must, as the lock belongs to the session that took it. The lock is per account.
    /// </para>
    /// <para>
    /// <see cref="Execute"/> does not throw on its own account: if the connection cannot be opened, or
    /// sp_getapplock errors, it logs a warning and runs the request unlocked rather than failing it.
    /// </para>
    /// </summary>
    internal sealed class RestoreUserLock
    {
        // How long, in milliseconds, to wait for an already running restore of the same user to finish.
        private const int LockWaitMs = 15000;

        // The command timeout, in seconds, of the sp_getapplock call - longer than the lock wait, so the wait ends
        // before the command does.
        private const int AcquireLockCommandTimeoutSeconds = 25;

        private readonly IDbContextFactory _dbContextFactory;
        private readonly ITaskManager _taskManager;

        public RestoreUserLock(IDbContextFactory dbContextFactory, ITaskManager taskManager)
        {
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Runs <paramref name="action"/> with the restore lock for the account held, and returns its result. Returns
        /// <paramref name="busyResult"/> - and does not run <paramref name="action"/> - when another request holds the
        /// user for the lock's wait.
        /// </summary>
        public int Execute(int accountId, int busyResult, Func<int> action)
        {
            // One key per account, so restores of different users never wait on each other; a
            // restore of the same account waits up to LockWaitMs.
            string lockKey = $"CYNEDEX_RESTORE_USER_{accountId}";

            // Disposing the connection at the end of the method also drops the session lock if the
            // explicit release failed.
            using var connection = TryOpenConnection(lockKey);

            // The request runs unlocked rather than failing on behalf of a lock it could not take.
            if (connection == null)
            {
                return action();
            }

            // Null means the lock call itself failed, which is treated like a missing connection:
            // the request runs unlocked.
            int? result = TryAcquireLock(connection, lockKey);
            if (result == null)
            {
                return action();
            }

            // sp_getapplock returns 0 or 1 when the lock is granted and a negative value on
            // timeout, cancellation, deadlock or error; here any negative value counts as busy.
            if (result < 0)
            {
                // The action is not run, and no release is attempted because nothing was acquired.
                return busyResult;
            }

            try
            {
                return action();
            }
            finally
            {
                // Released in finally, so an exception from the action still frees the lock before
                // the exception propagates.
                TryReleaseLock(connection, lockKey);
            }
        }

        private Microsoft.Data.SqlClient.SqlConnection TryOpenConnection(string lockKey)
        {
            Microsoft.Data.SqlClient.SqlConnection connection = null;

            try
            {
                // The context is used only to read the connection string; the lock needs a
                // separate connection whose session outlives that context.
                using var dbContext = _dbContextFactory.Create();
                connection = new Microsoft.Data.SqlClient.SqlConnection(dbContext.Database.GetConnectionString());
                connection.Open();

                return connection;
            }
            catch (Exception exception)
            {
                // If Open throws, the half-built connection is disposed here, since the caller
                // only disposes what it receives.
                connection?.Dispose();
                _taskManager.WriteWarning(exception, "Could not open a connection to take the restore lock '" + lockKey + "'. Continuing without it.");

                return null;
            }
        }

        private int? TryAcquireLock(Microsoft.Data.SqlClient.SqlConnection connection, string lockKey)
        {
            try
            {
                using var command = connection.CreateCommand();
                command.CommandText = "sp_getapplock";
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = AcquireLockCommandTimeoutSeconds;
                command.Parameters.AddWithValue("@Resource", lockKey);
                command.Parameters.AddWithValue("@LockMode", "Exclusive");
                // Session ownership lets the lock live outside a transaction, on this connection,
                // until it is released or the connection closes.
                command.Parameters.AddWithValue("@LockOwner", "Session");
                // Milliseconds, which keeps the wait shorter than the command timeout.
                command.Parameters.AddWithValue("@LockTimeout", LockWaitMs);

                var returnValue = new Microsoft.Data.SqlClient.SqlParameter("@ReturnValue", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
                command.Parameters.Add(returnValue);

                command.ExecuteNonQuery();

                // The return value is read only after ExecuteNonQuery completes.
                var result = (int)returnValue.Value;
                if (result < 0)
                {
                    _taskManager.WriteWarning($"Restore lock '{lockKey}' is held by another request (sp_getapplock returned {result}).");
                }

                return result;
            }
            catch (Exception exception)
            {
                _taskManager.WriteWarning(exception, "Error taking the restore lock '" + lockKey + "'. Continuing without it.");

                return null;
            }
        }

        /// <summary>
        /// Never throws; a failed release is logged and left to the connection close.
        /// </summary>
        private void TryReleaseLock(Microsoft.Data.SqlClient.SqlConnection connection, string lockKey)
        {
            // Also released when the connection closes.
            try
            {
                using var command = connection.CreateCommand();
                command.CommandText = "sp_releaseapplock";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@Resource", lockKey);
                command.Parameters.AddWithValue("@LockOwner", "Session");
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                _taskManager.WriteWarning(exception, "Error releasing the restore lock '" + lockKey + "'. It is released when the connection closes.");
            }
        }
    }
}
