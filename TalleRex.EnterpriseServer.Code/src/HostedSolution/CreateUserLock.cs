using System;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Serializes operations which mutate the same tenant user (identified by its UPN).
/// </summary>
/// <remarks>
/// Backed by <c>sp_getapplock</c> on a dedicated connection, so callers in different processes are serialized as well.
/// The session lock is owned by that connection, so when it is closed — explicitly on <see cref="Handle.Dispose"/>, or
/// because the hosting process dies — SQL Server releases the lock on its own. The lock is keyed per user.
/// </remarks>
internal sealed class CreateUserLock
{
    private const int LockWaitMs = 15_000;
    /// <summary>
    /// Kept above the 15 second lock wait so that the server-side timeout reports -1 before the
    /// client-side command timeout throws.
    /// </summary>
    private const int AcquireLockCommandTimeoutSeconds = 25;
    /// <summary>
    /// sp_getapplock accepts resource names up to 255 characters; longer keys are replaced by a
    /// hash.
    /// </summary>
    private const int MaxLockKeyLength = 255;
    private const string LockKeyPrefix = "CYNEDEX_CREATE_USER_";

    private readonly IDbContextFactory _dbContextFactory;
    private readonly ITaskManager _taskManager;

    public CreateUserLock(IDbContextFactory dbContextFactory, ITaskManager taskManager)
    {
        _dbContextFactory = dbContextFactory;
        _taskManager = taskManager;
    }

    /// <summary>
    /// Acquires the lock for <paramref name="upn"/>, blocking until it is available.
    /// </summary>
    /// <remarks>
    /// The connection is left open, because the lock is owned by the session holding it. Dispose the returned handle to
    /// release it.
    /// </remarks>
    public Handle Acquire(string upn)
    {
        string lockKey = BuildLockKey(upn);

        // A null connection means the lock could not be attempted at all, so the handle is neither
        // held nor busy and the caller proceeds unlocked.
        SqlConnection connection = TryOpenConnection(lockKey);
        if (connection == null)
        {
            return new Handle(connection: null, lockKey: null, isBusy: false, this);
        }

        // Null means the call itself failed; a negative value means the lock exists but was not
        // granted, so only that case sets IsBusy.
        int? result = TryAcquireLock(connection, lockKey);
        if (result == null)
        {
            connection.Dispose();
            return new Handle(connection: null, lockKey: null, isBusy: false, this);
        }

        // Zero is an immediate grant and 1 a grant after waiting; both keep the connection open in
        // the returned handle.
        if (result < 0)
        {
            // -1 deadlock victim, -2 cancelled, -3 timeout.
            connection.Dispose();
            return new Handle(connection: null, lockKey: null, isBusy: true, this);
        }

        // The handle takes ownership of the open connection; disposing it releases the lock and
        // closes the session.
        return new Handle(connection, lockKey, isBusy: false, this);
    }

    internal static string BuildLockKey(string upn)
    {
        // Trimmed and lower-cased so that " User@x " and "user@x" serialize on the same key; a
        // null UPN becomes the bare prefix.
        string name = (upn ?? string.Empty).Trim().ToLowerInvariant();
        string key = LockKeyPrefix + name;
        if (key.Length <= MaxLockKeyLength)
        {
            return key;
        }

        // Very long UPNs are possible. Two different long names cannot collapse into the same key: the hash is over the full name.
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(name));
        // The prefix of 17 characters plus 64 hex characters gives 81 characters, well under the
        // 255 limit.
        return LockKeyPrefix + Convert.ToHexString(hash).ToLower(CultureInfo.InvariantCulture);
    }

    private SqlConnection TryOpenConnection(string lockKey)
    {
        SqlConnection connection = null;
        try
        {
            // A short-lived context is used only to fetch the connection string for the lock connection.
            using (var db = _dbContextFactory.Create())
            {
                // The lock needs its own connection, independent of the context, because the
                // context's connection is closed when it is disposed.
                connection = new SqlConnection(db.Database.GetConnectionString());
                connection.Open();
                return connection;
            }
        }
        catch (Exception ex)
        {
            // Disposes a connection that was created but failed to open, so it does not leak on
            // the error path.
            connection?.Dispose();
            // The lock is best-effort: the caller continues without it.
            _taskManager.WriteWarning(ex, "Could not open a connection to take the create-user lock '" + lockKey + "'. Continuing without it.");
            return null;
        }
    }

    /// <summary>
    /// Returns null when the call fails — dropping the lock entirely. A negative value is a real (non-)outcome of the
    /// call and is returned as is so the caller can report it.
    /// </summary>
    private int? TryAcquireLock(SqlConnection connection, string lockKey)
    {
        try
        {
            using var command = connection.CreateCommand();
            command.CommandText = "sp_getapplock";
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = AcquireLockCommandTimeoutSeconds;

            command.Parameters.AddWithValue("@Resource", lockKey);
            command.Parameters.AddWithValue("@LockMode", "Exclusive");
            command.Parameters.AddWithValue("@LockOwner", "Session");
            command.Parameters.AddWithValue("@LockTimeout", LockWaitMs);

            var returnValue = new SqlParameter("@ReturnValue", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            command.Parameters.Add(returnValue);

            command.ExecuteNonQuery();

            // A return value parameter is the only way sp_getapplock reports its outcome; a
            // timeout does not raise an exception.
            var value = (int)returnValue.Value;
            if (value < 0)
            {
                _taskManager.WriteWarning("Create-user lock '" + lockKey + "' is held by another request (sp_getapplock returned " + value + ").");
            }

            return value;
        }
        catch (Exception ex)
        {
            // An error while taking the lock is not proof another request holds it, so the caller continues without it.
            // The lock is dropped when the connection closes.
            _taskManager.WriteWarning(ex, "Error taking the create-user lock '" + lockKey + "'. Continuing without it.");
            return null;
        }
    }

    /// <summary>
    /// Failures are only logged, because the lock is also released when Dispose closes the
    /// connection.
    /// </summary>
    private void TryReleaseLock(SqlConnection connection, string lockKey)
    {
        try
        {
            using var command = connection.CreateCommand();
            command.CommandText = "sp_releaseapplock";
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.AddWithValue("@Resource", lockKey);
            command.Parameters.AddWithValue("@LockOwner", "Session");

            command.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning(ex, "Error releasing the create-user lock '" + lockKey + "'. It is released when the connection closes.");
        }
    }

    /// <summary>
    /// Owns the lock connection. Holding the session open is what keeps the lock; disposing the handle closes it.
    /// </summary>
    internal sealed class Handle : IDisposable
    {
        private readonly SqlConnection _connection;
        private readonly string _lockKey;
        private readonly CreateUserLock _owner;

        internal Handle(SqlConnection connection, string lockKey, bool isBusy, CreateUserLock owner)
        {
            _connection = connection;
            _lockKey = lockKey;
            IsBusy = isBusy;
            _owner = owner;
        }

        /// <summary>
        /// Another request holds the lock: <c>sp_getapplock</c> reported a deadlock, cancellation or timeout.
        /// </summary>
        public bool IsBusy { get; }

        public void Dispose()
        {
            if (_connection == null)
            {
                return;
            }

            // Released explicitly before closing so the key is freed even if the pooled physical
            // session stays alive.
            _owner.TryReleaseLock(_connection, _lockKey);
            _connection.Dispose();
        }
    }
}
