using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Code.Scheduling;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Shared retry/backoff helpers so that a transient infrastructure failure
    /// is not silently treated as a terminal result. Two strategies:
    ///
    ///   - THROW (authoritative write paths): retry bounded + backed off, then
    ///     rethrow as-is so callers/background loops surface and retry the whole
    ///     operation. Never return a sentinel to be written back.
    ///   - FALLBACK (presentation-only computation): keep existing always-return
    ///     behavior; retry transient faults with short bounded delay and report
    ///     through the callbacks so an empty value can no longer hide an outage.
    ///
    /// This class is intentionally narrow: the RETRY MECHANICS only. The
    /// FALLBACK strategy delegates deciding which exceptions count as transient
    /// to the caller's predicate; the THROW strategy uses the shared
    /// <see cref="IsInfrastructureFailure"/> classifier.
    /// </summary>
    public static class InfrastructureRetryHelper
    {
        private static readonly TimeSpan DefaultThrowInitialDelay = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan DefaultThrowMaxDelay = TimeSpan.FromSeconds(40);
        private static readonly TimeSpan DefaultFallbackDelay = TimeSpan.FromSeconds(5);

        // Randomized jitter decorrelates many concurrent retriers.
        private static readonly Random Jitter = new Random();

        private const int DefaultThrowMaxAttempts = 10;

        private const int DefaultFallbackMaxAttempts = 3;

        /// <summary>
        /// True when <paramref name="ex"/> (including InnerException and
        /// AggregateException.InnerExceptions) represents an infrastructure
        /// failure rather than a genuine answer:
        ///  - a transient SqlException (reuses the existing taxonomy),
        ///  - a TimeoutException,
        ///  - a raw SocketException or HttpRequestException.
        /// </summary>
        public static bool IsInfrastructureFailure(Exception ex)
        {
            // Walks the InnerException chain, so an infrastructure fault wrapped in an application
            // exception still counts as retryable.
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current is SqlException sqlEx && SqlRetryHelper.IsTransient(sqlEx))
                    return true;

                if (current is TimeoutException)
                    return true;

                if (current is global::System.Net.Sockets.SocketException)
                    return true;

                if (current is HttpRequestException)
                    return true;

                if (current is AggregateException aggregate)
                {
                    // Any one matching inner exception makes the whole aggregate count, even when
                    // its siblings are genuine errors.
                    if (aggregate.InnerExceptions.Any(IsInfrastructureFailure))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// THROW strategy (authoritative write paths). Default
        /// initialDelay=5s, maxDelay=40s, maxAttempts=10. Retries only when
        /// <see cref="IsInfrastructureFailure"/> matches; rethrows the ORIGINAL
        /// exception (never wraps/returns a sentinel) once attempts are
        /// exhausted or the first failure is non-matching.
        /// </summary>
        public static void ExecuteWithRetry(
            Action action,
            int maxAttempts = DefaultThrowMaxAttempts,
            TimeSpan? initialDelay = null,
            TimeSpan? maxDelay = null,
            Action<Exception, int> onRetry = null)
        {
            // The null result is thrown away; it only lets the void overload reuse the generic
            // retry loop.
            ExecuteWithRetry<object>(() => { action(); return null; }, maxAttempts, initialDelay, maxDelay, onRetry);
        }

        /// <summary>
        /// THROW strategy (authoritative write paths) with a return value.
        /// See <see cref="ExecuteWithRetry(Action, int, TimeSpan?, TimeSpan?, Action{Exception,int})"/>.
        /// </summary>
        public static T ExecuteWithRetry<T>(
            Func<T> action,
            int maxAttempts = DefaultThrowMaxAttempts,
            TimeSpan? initialDelay = null,
            TimeSpan? maxDelay = null,
            Action<Exception, int> onRetry = null)
        {
            TimeSpan initial = initialDelay ?? DefaultThrowInitialDelay;
            TimeSpan cap = maxDelay ?? DefaultThrowMaxDelay;

            // There is no loop exit: each pass either returns a value or leaves by a throw, either
            // the rethrow at the attempt limit or an exception the filters do not match, which is
            // never caught here.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is not an infrastructure fault and is never retried.
                    throw;
                }
                catch (Exception ex) when (IsInfrastructureFailure(ex))
                {
                    // maxAttempts counts calls, not retries: the default 10 makes up to 10 calls
                    // with 9 waits between them. A value of 0 or 1 makes a single call and
                    // rethrows its infrastructure failure.
                    if (attempt >= maxAttempts - 1)
                    {
                        throw;
                    }

                    // The number passed is the 1-based count of failed calls so far, so the first
                    // report carries 1 while ComputeBackoff still gets the 0-based attempt.
                    onRetry?.Invoke(ex, attempt + 1);

                    TimeSpan wait = ComputeBackoff(initial, cap, attempt, jitterDivisor: 4);
                    // Blocks the calling thread for the whole wait, which can approach 50 s per
                    // retry with the defaults.
                    global::System.Threading.Thread.Sleep(wait);
                }
            }
        }

        /// <summary>
        /// Async mirror of <see cref="ExecuteWithRetry(Action, int, TimeSpan?, TimeSpan?, Action{Exception,int})"/>.
        /// </summary>
        public static async Task ExecuteWithRetryAsync(
            Func<Task> action,
            int maxAttempts = DefaultThrowMaxAttempts,
            TimeSpan? initialDelay = null,
            TimeSpan? maxDelay = null,
            Action<Exception, int> onRetry = null)
        {
            await ExecuteWithRetryAsync<object>(async () => { await action(); return null; }, maxAttempts, initialDelay, maxDelay, onRetry);
        }

        /// <summary>
        /// Async mirror of
        /// <see cref="ExecuteWithRetry{T}(Func{T}, int, TimeSpan?, TimeSpan?, Action{Exception,int})"/>.
        /// </summary>
        public static async Task<T> ExecuteWithRetryAsync<T>(
            Func<Task<T>> action,
            int maxAttempts = DefaultThrowMaxAttempts,
            TimeSpan? initialDelay = null,
            TimeSpan? maxDelay = null,
            Action<Exception, int> onRetry = null)
        {
            TimeSpan initial = initialDelay ?? DefaultThrowInitialDelay;
            TimeSpan cap = maxDelay ?? DefaultThrowMaxDelay;

            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return await action();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is not an infrastructure fault and is never retried.
                    throw;
                }
                catch (Exception ex) when (IsInfrastructureFailure(ex))
                {
                    // Same attempt rule as the synchronous version, and the exception is rethrown
                    // as-is.
                    if (attempt >= maxAttempts - 1)
                    {
                        throw;
                    }

                    onRetry?.Invoke(ex, attempt + 1);

                    TimeSpan wait = ComputeBackoff(initial, cap, attempt, jitterDivisor: 4);
                    // No cancellation token is given, so once a wait has started it runs to its
                    // end.
                    await Task.Delay(wait);
                }
            }
        }

        /// <summary>
        /// FALLBACK strategy (presentation-only computation): keep
        /// always-return behavior but retry the transient failure with short
        /// bounded delay so an empty result can no longer hide an outage.
        /// First non-transient exception propagates unchanged.
        /// </summary>
        public static T ExecuteWithFallback<T>(
            Func<T> action,
            T fallback,
            Func<Exception, bool> isTransient,
            int maxAttempts = DefaultFallbackMaxAttempts,
            TimeSpan? delay = null,
            Action<Exception, int> onRetry = null,
            Action<Exception> onGiveUp = null)
        {
            // Checked up front because the exception filter calls isTransient on every failure.
            if (isTransient == null) throw new ArgumentNullException(nameof(isTransient));

            TimeSpan wait = delay ?? DefaultFallbackDelay;
            Exception last = null;

            // Here the attempt counter is 1-based, so onRetry gets the number of the attempt that
            // just failed. With maxAttempts of 0 or less, action is never called and onGiveUp
            // receives null.
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    return action();
                }
                catch (Exception ex) when (isTransient(ex))
                {
                    last = ex;

                    // No wait and no onRetry after the last failure; control falls through to
                    // onGiveUp.
                    if (attempt < maxAttempts)
                    {
                        onRetry?.Invoke(ex, attempt);
                        global::System.Threading.Thread.Sleep(wait);
                    }
                }
            }

            // last holds only the final transient failure; the earlier ones were already reported
            // through onRetry.
            onGiveUp?.Invoke(last);
            return fallback;
        }

        /// <summary>
        /// Async mirror of
        /// <see cref="ExecuteWithFallback{T}(Func{T}, T, Func{Exception, bool}, int, TimeSpan?, Action{Exception,int}, Action{Exception})"/>.
        /// </summary>
        public static async Task<T> ExecuteWithFallbackAsync<T>(
            Func<Task<T>> action,
            T fallback,
            Func<Exception, bool> isTransient,
            int maxAttempts = DefaultFallbackMaxAttempts,
            TimeSpan? delay = null,
            Action<Exception, int> onRetry = null,
            Action<Exception> onGiveUp = null)
        {
            if (isTransient == null) throw new ArgumentNullException(nameof(isTransient));

            TimeSpan wait = delay ?? DefaultFallbackDelay;
            Exception last = null;

            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    return await action();
                }
                catch (Exception ex) when (isTransient(ex))
                {
                    last = ex;

                    // The wait is fixed, not backed off: with the defaults, three calls are made
                    // with two 5 s waits between them.
                    if (attempt < maxAttempts)
                    {
                        onRetry?.Invoke(ex, attempt);
                        await Task.Delay(wait);
                    }
                }
            }

            onGiveUp?.Invoke(last);
            return fallback;
        }

        // delay = initial * 2^attempt, capped at the ceiling, plus
        // rand(0, delay/jitterDivisor). attempt is 0-based here (first retry is attempt 0).
        private static TimeSpan ComputeBackoff(TimeSpan initial, TimeSpan cap, int attempt, int jitterDivisor)
        {
            long initialMs = (long)initial.TotalMilliseconds;
            long exponential = initialMs << attempt;
            // The check runs after the shift, so the shifted value is discarded here rather than
            // prevented; C# masks a long shift count to six bits, so the shift itself never
            // throws.
            if (attempt >= 30)
            {
                // Large shifts would overflow; clamping to cap is intended.
                exponential = long.MaxValue;
            }

            long capMs = (long)cap.TotalMilliseconds;
            // With the default 5 s start and 40 s cap, the waits before jitter run 5, 10, 20, 40,
            // 40... seconds; the jitter adds up to a quarter more, so the longest single wait is
            // just under 50 s. A cap above int.MaxValue milliseconds would not survive this cast.
            int backoffMs = (int)Math.Min(exponential, capMs);

            int jitterMs;
            lock (Jitter)
            {
                // Random is not thread-safe, so the shared instance is locked. Math.Max keeps the
                // upper bound at least 1, because a zero backoff would otherwise ask for Next(0,
                // 0).
                jitterMs = Jitter.Next(0, Math.Max(1, backoffMs / jitterDivisor));
            }

            return TimeSpan.FromMilliseconds(backoffMs + jitterMs);
        }
    }
}
