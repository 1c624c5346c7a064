using System;
using System.Collections.Immutable;
using System.Data;
using System.Threading;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Service for managing subscription-level locks to prevent concurrent operations
    /// on the same subscription (ItemId + OfferId combination).
    /// Uses SQL Server named locks (sp_getapplock) stored in 
    /// the database, ensuring safety across multiple server instances.
    /// 
    /// Makes the lock reentrant per logical call chain: an operation that
    /// already holds the lock for the same itemId/offerId can call other
    /// locked operations (e.g. once for the connection, again for the user)
    /// without blocking on its own SQL lock and deadlocking.
    /// 
    /// Locks are never held across polling loops:
    /// the lock here guards only the read-modify-write of Exchange Online
    /// state. Waits for Orders API results happen outside these methods.
    /// 
    /// OfferId is normalized (null → empty string) before the key is built.
    /// The lock name format: MOS_SUB_{itemId}_{normalizedOfferId}
    /// Max resource length: 255 chars (SQL Server limit).
    /// </summary>
    public class SubscriptionLockService : ISubscriptionLockService
    {
        private const int LockTimeoutMs = 120_000; // 2 minutes

        // SQL Server application lock resource names are limited to 255 characters
        private const int MaxLockKeyLength = 255;

        // sp_getapplock waits up to LockTimeout; keep the ADO.NET command
        // timeout above it so the command timeout never fires first
        private const int AcquireLockCommandTimeoutSeconds = 130;

        private readonly IDbContextFactory _dbContextFactory;

        // Lock keys held by this logical call chain, so nested locked
        // operations recognize an already-held lock instead of blocking
        private static readonly AsyncLocal<ImmutableHashSet<string>> HeldLockKeys =
            new AsyncLocal<ImmutableHashSet<string>>();

        public SubscriptionLockService(IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
        }

        public T ExecuteWithSubscriptionLock<T>(int itemId, string offerId, Func<T> action)
        {
            var lockKey = BuildLockKey(itemId, offerId);
            // AsyncLocal starts null in a fresh call chain, so treat that as holding nothing.
            var held = HeldLockKeys.Value ?? ImmutableHashSet<string>.Empty;

            // This call chain already holds the lock (nested locked
            // operation): run the action without acquiring it again
            if (held.Contains(lockKey))
                return action();

            // Use a dedicated SQL connection so the lock is never tied to a
            // pooled EF connection that may be returned and reused while the
            // lock is still held.
            using (var dbContext = _dbContextFactory.Create())
            using (var connection = new SqlConnection(dbContext.Database.GetConnectionString()))
            {
                // The lock is owned by the transaction on this connection, so it is released when
                // the transaction commits or rolls back or the connection closes.
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Acquire the lock via sp_getapplock with owner Transaction
                        AcquireLock(connection, transaction, lockKey);

                        // Mark the lock as held only while the action runs, so
                        // nested calls reuse it and concurrent awaits within
                        // the action do not see each other's holds
                        HeldLockKeys.Value = held.Add(lockKey);

                        // The action runs inside the lock transaction but on its own connections;
                        // committing here only releases the lock, it does not commit the action's
                        // work.
                        var result = action();

                        transaction.Commit();
                        return result;
                    }
                    catch
                    {
                        // Rollback also releases the lock, so a failing action never leaves the
                        // subscription locked.
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Restores the caller's set rather than removing the key, so a nested call
                        // never drops a lock an outer frame still holds.
                        HeldLockKeys.Value = held;
                    }
                }
            }
        }

        public void ExecuteWithSubscriptionLock(int itemId, string offerId, Action action)
        {
            // Delegates to the generic overload so both forms share one reentrancy and acquisition
            // path.
            ExecuteWithSubscriptionLock<object>(itemId, offerId, () =>
            {
                action();
                return null;
            });
        }

        public static string NormalizeOfferId(string offerId)
        {
            // Null and empty offer ids map to the same key and the same pending record, so they
            // are treated as one subscription.
            return offerId ?? string.Empty;
        }

        private static string BuildLockKey(int itemId, string offerId)
        {
            var normalizedOfferId = NormalizeOfferId(offerId);
            var lockKey = $"MOS_SUB_{itemId}_{normalizedOfferId}";

            // SQL Server accepts at most 255 chars; truncate explicitly
            if (lockKey.Length > MaxLockKeyLength)
            {
                // Truncation can make two long offer ids that share a 255-character prefix
                // serialize on the same lock; that only over-serializes and never lets both run at
                // once.
                lockKey = lockKey.Substring(0, MaxLockKeyLength);
            }

            return lockKey;
        }

        private static void AcquireLock(SqlConnection connection, SqlTransaction transaction, string lockKey)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "sp_getapplock";
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = AcquireLockCommandTimeoutSeconds;

                command.Parameters.AddWithValue("@Resource", lockKey);
                command.Parameters.AddWithValue("@LockMode", "Exclusive");
                // Transaction ownership requires the command to run in the open transaction set
                // just above.
                command.Parameters.AddWithValue("@LockOwner", "Transaction");
                command.Parameters.AddWithValue("@LockTimeout", LockTimeoutMs);

                var returnParam = new SqlParameter("@ReturnValue", SqlDbType.Int)
                {
                    Direction = ParameterDirection.ReturnValue
                };
                command.Parameters.Add(returnParam);

                command.ExecuteNonQuery();

                // The return value is read only after ExecuteNonQuery completes, because the
                // output is populated once the call finishes.
                var result = (int)returnParam.Value;
                // Return values:
                //  0 = granted immediately
                //  1 = granted after waiting for other locks to be released
                // -1 = timeout (could not acquire lock within LockTimeoutMs)
                // -2 = lock request cancelled
                // -3 = lock request chosen as deadlock victim
                // -999 = parameter validation or other call error
                if (result < 0)
                    throw new InvalidOperationException(
                        $"Failed to acquire subscription lock '{lockKey}'. sp_getapplock returned {result}.");
            }
        }
    }
}
