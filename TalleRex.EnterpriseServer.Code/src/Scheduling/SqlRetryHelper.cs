using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Scheduling
{
    /// <summary>
    /// Retries the scheduler's database work on transient SQL Server errors. A transient error is
    /// retried with a growing wait and reported through onRetry; once the retries are used up, or
    /// on any other SqlException, onPermanentFailure gets it and the call returns (the default value
    /// for a result); without onPermanentFailure it is thrown. Other exceptions pass through.
    /// </summary>
    public static class SqlRetryHelper
    {
        private const int MaxRetries = 3;

        private static readonly TimeSpan InitialDelay = TimeSpan.FromSeconds(1);

        // Connection loss, timeouts, deadlock victim, throttling and failover errors of SQL Server
        // and Azure SQL: the same statement can succeed when run again.
        private static readonly HashSet<int> TransientErrorNumbers = new HashSet<int>
        {
            -2, 20, 64, 233, 1205, 4060, 4221, 10053, 10054, 10060, 10928, 10929, 11001,
            40143, 40197, 40501, 40540, 40613, 49918, 49919, 49920
        };

        /// <summary>
        /// True when any error of the exception has a transient number.
        /// </summary>
        public static bool IsTransient(SqlException ex)
        {
            if (ex == null) return false;
            if (TransientErrorNumbers.Contains(ex.Number)) return true;
            foreach (SqlError error in ex.Errors)
            {
                if (TransientErrorNumbers.Contains(error.Number)) return true;
            }
            return false;
        }

        public static void ExecuteWithRetry(Action action, Action<SqlException, int> onRetry = null,
            Action<SqlException> onPermanentFailure = null)
        {
            ExecuteWithRetry<object>(() =>
            {
                action();
                return null;
            }, onRetry, onPermanentFailure);
        }

        public static T ExecuteWithRetry<T>(Func<T> action, Action<SqlException, int> onRetry = null,
            Action<SqlException> onPermanentFailure = null)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (SqlException ex) when (IsTransient(ex) && attempt < MaxRetries)
                {
                    // The 1-based number of the retry about to run.
                    onRetry?.Invoke(ex, attempt + 1);
                    Thread.Sleep(TimeSpan.FromTicks(InitialDelay.Ticks << attempt));
                }
                catch (SqlException ex) when (onPermanentFailure != null)
                {
                    onPermanentFailure(ex);
                    return default;
                }
            }
        }
    }
}
