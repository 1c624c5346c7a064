using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.Base.Common
{
    /// <summary>
    /// Retries for calls to services that fail for a while (throttling, replication delays,
    /// deadlocks): the call is made up to the given number of times with a pause between tries,
    /// and the last failure is rethrown when all tries fail.
    /// </summary>
    public static class Utils
    {
        public static void RepeatingRunAttempts(int retryCount, int timeoutMs, Action action)
        {
            Run(retryCount, timeoutMs, ex => true, true, () => { action(); return true; });
        }

        public static T RepeatingRunAttempts<T>(int retryCount, int timeoutMs, Func<T> action)
        {
            return Run(retryCount, timeoutMs, ex => true, true, action);
        }

        /// <summary>
        /// Retries only failures whose message (or an inner exception's) contains
        /// <paramref name="iterationMessage"/>; any other failure is rethrown at once.
        /// </summary>
        public static void RepeatingRunAttempts(int maxRunAttempts, int attemptsTimeoutInMilliseconds, string iterationMessage, Action action)
        {
            RepeatingRunAttempts(maxRunAttempts, attemptsTimeoutInMilliseconds, new[] { iterationMessage }, action);
        }

        public static T RepeatingRunAttempts<T>(int maxRunAttempts, int attemptsTimeoutInMilliseconds, string iterationMessage, Func<T> action)
        {
            return RepeatingRunAttempts(maxRunAttempts, attemptsTimeoutInMilliseconds, new[] { iterationMessage }, action);
        }

        /// <summary>
        /// Retries only failures whose message (or an inner exception's) contains one of
        /// <paramref name="retryOn"/>, ignoring case.
        /// </summary>
        public static void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, string[] retryOn, Action action)
        {
            Run(maxAttempts, delayBetweenAttemptsInMs, ex => MessageContains(ex, retryOn), true, () => { action(); return true; });
        }

        public static T RepeatingRunAttempts<T>(int maxAttempts, int delayBetweenAttemptsInMs, string[] retryOn, Func<T> action)
        {
            return Run(maxAttempts, delayBetweenAttemptsInMs, ex => MessageContains(ex, retryOn), true, action);
        }

        /// <summary>
        /// Retries failures whose message contains <paramref name="exceptionTextForRepeat"/>; when
        /// every try failed, the last failure is rethrown if <paramref name="restoreError"/> is set
        /// and dropped otherwise.
        /// </summary>
        public static void RepeatingRunAttempts(int repetitions, int pause, string exceptionTextForRepeat, bool restoreError, Action action)
        {
            Run(repetitions, pause, ex => MessageContains(ex, new[] { exceptionTextForRepeat }), restoreError, () => { action(); return true; });
        }

        /// <summary>
        /// Retries only failures of <paramref name="exceptionType"/> (or a type derived from it).
        /// </summary>
        public static void RepeatingRunAttempts(Type exceptionType, int maxAttempts, int delayBetweenAttemptsInMs, Action action)
        {
            Run(maxAttempts, delayBetweenAttemptsInMs, exceptionType.IsInstanceOfType, true, () => { action(); return true; });
        }

        /// <summary>
        /// The asynchronous form: when every try failed, the last failure is rethrown if
        /// <paramref name="restoreError"/> is set, otherwise the default of T is returned.
        /// </summary>
        public static async Task<T> RepeatingRunAttemptsAsync<T>(int maxAttempts, int delayBetweenAttemptsInMs, Func<Task<T>> action, bool restoreError = true)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return await action().ConfigureAwait(false);
                }
                catch (Exception) when (attempt < maxAttempts)
                {
                    await Task.Delay(delayBetweenAttemptsInMs).ConfigureAwait(false);
                }
                catch (Exception) when (!restoreError)
                {
                    return default(T);
                }
            }
        }

        private static T Run<T>(int maxAttempts, int delay, Func<Exception, bool> retry, bool rethrowLast, Func<T> action)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (Exception ex) when (retry(ex) && attempt < maxAttempts)
                {
                    Thread.Sleep(delay);
                }
                catch (Exception ex) when (retry(ex) && !rethrowLast)
                {
                    return default(T);
                }
            }
        }

        private static bool MessageContains(Exception exception, string[] texts)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (texts.Any(t => !string.IsNullOrEmpty(t) && current.Message != null
                                   && current.Message.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0))
                    return true;
            }
            return false;
        }
    }
}
