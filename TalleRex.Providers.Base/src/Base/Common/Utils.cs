using System;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.Common
{
    public static class Utils
    {
        /// <summary>
        /// Runs action until it completes without throwing, and rethrows the last exception after
        /// maxAttempts failures. For example, maxAttempts 3 and delay 500 give at most 3 calls and
        /// 2 sleeps (1000 ms). A null action counts as success.
        /// </summary>
        public static void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Action action)
        {
            int currentAttemptCount = 0;

            while (true)
            {
                try
                {
                    action?.Invoke();
                    break;
                }
                catch (Exception)
                {
                    // The counter is incremented before the check, so a maxAttempts of 0 or 1
                    // rethrows the first failure without retrying.
                    if (++currentAttemptCount >= maxAttempts)
                        throw;

                    System.Threading.Thread.Sleep(delayBetweenAttemptsInMs);
                }
            }
        }

        /// <summary>
        /// Unlike the void overload, a null action is rejected before the first attempt.
        /// </summary>
        public static T RepeatingRunAttempts<T>(int maxAttempts, int delayBetweenAttemptsInMs, Func<T> action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            int currentAttemptCount = 0;


            while (true)
            {
                try
                {
                    return action();
                }
                catch (Exception)
                {
                    if (++currentAttemptCount >= maxAttempts)
                        throw;

                    System.Threading.Thread.Sleep(delayBetweenAttemptsInMs);
                }
            }
        }

        public static void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, string exceptThisMessage, bool exceptThisCondition, Action action)
        {
            int currentAttemptCount = 0;

            while (true)
            {
                try
                {
                    action?.Invoke();
                    break;
                }
                catch (Exception ex)
                {
                    // A matching message stops retrying at once, but only while
                    // exceptThisCondition is true.
                    if (ex.Message.Contains(exceptThisMessage) && exceptThisCondition)
                        throw;

                    if (++currentAttemptCount >= maxAttempts)
                        throw;

                    System.Threading.Thread.Sleep(delayBetweenAttemptsInMs);
                }
            }
        }

        /// <summary>
        /// A false result counts as a failed attempt, the same as an exception. Both share one
        /// counter, so 2 false results and 1 exception use up 3 attempts. A null func yields no
        /// value and is treated as false.
        /// </summary>
        public static bool RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Func<bool> func)
        {
            int currentAttemptCount = 0;

            while (true)
            {
                try
                {
                    var result = func?.Invoke();

                    if (result.HasValue && result.Value)
                        return true;

                    // When attempts run out on false results, this returns false instead of
                    // throwing.
                    if (++currentAttemptCount >= maxAttempts)
                        return false;

                    System.Threading.Thread.Sleep(delayBetweenAttemptsInMs);
                }
                catch (Exception)
                {
                    if (++currentAttemptCount >= maxAttempts)
                        throw;

                    System.Threading.Thread.Sleep(delayBetweenAttemptsInMs);
                }
            }
        }

        /// <summary>
        /// Null, empty or unparseable text gives defaultValue. bool.Parse accepts "true" and
        /// "false" in any case.
        /// </summary>
        public static bool ParseBool(string val, bool defaultValue)
        {
            bool result = defaultValue;

            if (!string.IsNullOrEmpty(val))
            {
                try { result = bool.Parse(val); } catch { }
            }

            return result;
        }

        // ExchangeOnlineController's form: retries only while the failure's message contains retryOn (a freshly created
        // object not yet found online); any other failure, or the last attempt's, is rethrown.
        public static void RepeatingRunAttempts(int maximumRetryCount, int timeoutInMilliseconds, string retryOn, Action action)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action?.Invoke();
                    return;
                }
                catch (Exception ex) when (attempt < maximumRetryCount && ex.Message.Contains(retryOn))
                {
                    System.Threading.Thread.Sleep(timeoutInMilliseconds);
                }
            }
        }

        // ConnectWiseSyncTaskLogic's form: retries only while the failure's message contains retryOn, waiting delayInMs
        // before the second attempt and backoffFactor times longer before each later one; the last failure is rethrown.
        public static void RepeatingRunAttemptsWithExponentialBackoff(int maxAttempts, int delayInMs, string retryOn, int backoffFactor, Action action)
        {
            var delay = delayInMs;
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action?.Invoke();
                    return;
                }
                catch (Exception ex) when (attempt < maxAttempts && ex.Message.Contains(retryOn))
                {
                    System.Threading.Thread.Sleep(delay);
                    delay *= backoffFactor;
                }
            }
        }

        /// <summary>
        /// The asynchronous form of the void RepeatingRunAttempts: awaits action until it completes
        /// without throwing, and rethrows the last exception after maxAttempts failures.
        /// </summary>
        public static async System.Threading.Tasks.Task RepeatingRunAttemptsAsync(int maxAttempts, int delayBetweenAttemptsInMs, Func<System.Threading.Tasks.Task> action)
        {
            int currentAttemptCount = 0;

            while (true)
            {
                try
                {
                    if (action != null)
                        await action();
                    break;
                }
                catch (Exception)
                {
                    if (++currentAttemptCount >= maxAttempts)
                        throw;

                    await System.Threading.Tasks.Task.Delay(delayBetweenAttemptsInMs);
                }
            }
        }

        // The retry forms TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController (.2, .6, .9) calls.

        /// <summary>
        /// Runs action until it completes; an exception whose message contains one of retryOn is retried after
        /// delayBetweenAttemptsInMs, up to maxAttempts runs; any other exception, or the last one, goes to the caller.
        /// </summary>
        public static void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, string[] retryOn, Action action)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action?.Invoke();
                    return;
                }
                catch (Exception ex) when (attempt < maxAttempts && retryOn != null && retryOn.Any(r => ex.Message.Contains(r)))
                {
                    System.Threading.Thread.Sleep(delayBetweenAttemptsInMs);
                }
            }
        }

        /// <summary>
        /// Calls attempt with the attempt number (from 1) until it returns true, waiting delayBetweenAttemptsInMs between
        /// calls, at most maxAttempts times; returns whether an attempt succeeded.
        /// </summary>
        public static bool RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Func<int, bool> attempt)
        {
            for (var attemptNumber = 1; attemptNumber <= maxAttempts; attemptNumber++)
            {
                if (attempt(attemptNumber))
                {
                    return true;
                }
                if (attemptNumber < maxAttempts)
                {
                    System.Threading.Thread.Sleep(delayBetweenAttemptsInMs);
                }
            }
            return false;
        }

        /// <summary>
        /// Runs onFail's work until it completes, at most maxAttempts runs; after a failed run it waits
        /// initialDelayInMs, doubled after each further failure. An OperationCanceledException is not retried; the last
        /// failure goes to the caller.
        /// </summary>
        public static void RepeatingRunAttemptsWithExponentialBackoff(int maxAttempts, int initialDelayInMs, Action onFail)
        {
            var delay = initialDelayInMs;
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    onFail?.Invoke();
                    return;
                }
                catch (Exception ex) when (attempt < maxAttempts && ex is not OperationCanceledException)
                {
                    System.Threading.Thread.Sleep(delay);
                    delay *= 2;
                }
            }
        }
    }
}
