/*
 * Runs an action while holding a SQL Server application lock keyed by org item and template, so
 * overlapping passes that resolve or create the same devices group run one at a time. The lock is
 * taken with sp_getapplock on a dedicated connection and released on that connection afterwards.
 * Locking is best effort: if the connection, the acquire or the release fails, a warning is logged
 * and the action still runs. An AsyncLocal set records the keys the current async flow already
 * holds, so a nested call for the same key runs directly instead of locking again.
 */
using System.Collections.Immutable;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    internal sealed class DevicesGroupLock
    {
        /// <summary>
        /// Immutable so that each async flow replaces the set rather than changing one it shares; a
        /// value set inside the call does not flow back to the caller.
        /// </summary>
        private static readonly AsyncLocal<ImmutableHashSet<string>> HeldLockKeys = new();

        private const int LockWaitMs = 60_000;
        /// <summary>
        /// Kept above LockWaitMs, so a wait that runs the full 60 seconds ends with sp_getapplock
        /// returning its timeout code rather than the client cancelling the command.
        /// </summary>
        private const int AcquireLockCommandTimeoutSeconds = 70;
        /// <summary>
        /// Resource names passed to sp_getapplock are limited to 255 characters.
        /// </summary>
        private const int MaxLockKeyLength = 255;

        private readonly IDbContextFactory _dbContextFactory;
        private readonly ITaskManager _taskManager;

        public DevicesGroupLock(IDbContextFactory dbContextFactory, ITaskManager taskManager)
        {
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
        }

        public async Task<T> ExecuteAsync<T>(int orgItemId, int templateId, global::System.Func<Task<T>> action)
        {
            string lockKey = BuildLockKey(orgItemId, templateId);
            ImmutableHashSet<string> heldOnEntry = HeldLockKeys.Value ?? ImmutableHashSet<string>.Empty;

            // A nested call would open a new session, which would wait on the lock this flow
            // already holds until the timeout. Running the action directly avoids that.
            if (heldOnEntry.Contains(lockKey))
            {
                return await action();
            }

            SqlConnection connection = null;
            bool acquired = false;

            try
            {
                connection = await TryOpenConnectionAsync(lockKey);
                if (connection != null)
                {
                    acquired = await TryAcquireLockAsync(connection, lockKey);
                }

                // The key is recorded only when the lock was granted, so nested calls after a
                // failed acquire still try for themselves.
                if (acquired)
                {
                    HeldLockKeys.Value = heldOnEntry.Add(lockKey);
                }

                return await action();
            }
            finally
            {
                // The caller's set is restored before release, whether the action succeeded or
                // threw.
                HeldLockKeys.Value = heldOnEntry;

                if (connection != null)
                {
                    if (acquired)
                    {
                        await TryReleaseLockAsync(connection, lockKey);
                    }

                    // Disposing closes the session, which also drops a session-owned lock if the
                    // release failed.
                    await connection.DisposeAsync();
                }
            }
        }

        public Task ExecuteAsync(int orgItemId, int templateId, global::System.Func<Task> action)
        {
            // Adapts a void action to the generic overload by returning null.
            return ExecuteAsync<object>(orgItemId, templateId, async () =>
            {
                await action();
                return null;
            });
        }

        private async Task<SqlConnection> TryOpenConnectionAsync(string lockKey)
        {
            SqlConnection connection = null;

            try
            {
                // The context is used only to read the connection string. The lock connection is
                // independent of it, so the lock outlives the context's disposal.
                using var context = _dbContextFactory.Create();

                string connectionString = context.Database.GetConnectionString();
                connection = new SqlConnection(connectionString);

                await connection.OpenAsync();
                return connection;
            }
            catch (global::System.Exception e)
            {
                if (connection != null)
                {
                    await connection.DisposeAsync();
                }

                _taskManager.WriteWarning(
                    e,
                    "Could not open a connection to take the devices group lock '" + lockKey + "'. Continuing without it: the devices group is still resolved and created as before, but two overlapping passes could each create a group with the same name.");

                // Null tells ExecuteAsync to run the action without the lock.
                return null;
            }
        }

        private async Task<bool> TryAcquireLockAsync(SqlConnection connection, string lockKey)
        {
            try
            {
                using var command = connection.CreateCommand();
                command.CommandText = "sp_getapplock";
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = AcquireLockCommandTimeoutSeconds;
                command.Parameters.AddWithValue("@Resource", lockKey);
                command.Parameters.AddWithValue("@LockMode", "Exclusive");
                // A Session owner ties the lock to the connection rather than to a transaction, so
                // no transaction is needed to hold it.
                command.Parameters.AddWithValue("@LockOwner", "Session");
                command.Parameters.AddWithValue("@LockTimeout", LockWaitMs);

                var returnValue = new SqlParameter("@ReturnValue", SqlDbType.Int)
                {
                    Direction = ParameterDirection.ReturnValue
                };
                command.Parameters.Add(returnValue);

                await command.ExecuteNonQueryAsync();

                int result = (int)returnValue.Value;
                // Non-negative return codes mean the lock was granted, either at once or after
                // waiting. Negative codes mean it was not.
                if (result >= 0)
                {
                    return true;
                }

                _taskManager.WriteWarning(
                    $"Could not take the devices group lock '{lockKey}' (sp_getapplock returned {result}). Continuing without it: the devices group is still resolved and created as before, but two overlapping passes could each create a group with the same name.");
                return false;
            }
            catch (global::System.Exception e)
            {
                _taskManager.WriteWarning(
                    e,
                    "Error taking the devices group lock '" + lockKey + "'. Continuing without it: the devices group is still resolved and created as before, but two overlapping passes could each create a group with the same name.");
                return false;
            }
        }

        private async Task TryReleaseLockAsync(SqlConnection connection, string lockKey)
        {
            try
            {
                using var command = connection.CreateCommand();
                command.CommandText = "sp_releaseapplock";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@Resource", lockKey);
                command.Parameters.AddWithValue("@LockOwner", "Session");

                await command.ExecuteNonQueryAsync();
            }
            catch (global::System.Exception e)
            {
                _taskManager.WriteWarning(
                    e,
                    "Error releasing the devices group lock '" + lockKey + "'. It is released when the connection closes.");
            }
        }

        private static string BuildLockKey(int orgItemId, int templateId)
        {
            string key = $"MOS_DEVICES_GROUP_{orgItemId}_{templateId}";
            // For orgItemId 12 and templateId 3, the key is "MOS_DEVICES_GROUP_12_3". Only keys
            // over 255 characters are cut.
            return key.Length <= MaxLockKeyLength ? key : key.Substring(0, MaxLockKeyLength);
        }
    }
}
