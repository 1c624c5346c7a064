using System;

namespace TalleRex.Base.MvcWebApi
{
    /// <summary>
    /// Marks an exception as meant for the caller: the HTTP status its response gets (and, for a
    /// 429, how many seconds to wait), instead of a plain 500.
    /// </summary>
    public static class CallerFacingError
    {
        private const string StatusKey = "CallerFacingError.Status";
        private const string RetryAfterKey = "CallerFacingError.RetryAfterSeconds";

        public static T Mark<T>(this T exception, int status, int? retryAfterSeconds = null) where T : Exception
        {
            exception.Data[StatusKey] = status;
            if (retryAfterSeconds.HasValue)
                exception.Data[RetryAfterKey] = retryAfterSeconds.Value;
            return exception;
        }

        /// <summary>
        /// The status the exception, or the nearest of its inner exceptions, was marked with; null when none was.
        /// </summary>
        public static int? StatusOf(Exception exception) => Find(exception, StatusKey);

        public static int? RetryAfterOf(Exception exception) => Find(exception, RetryAfterKey);

        /// <summary>
        /// True when the exception was marked with a 4xx status.
        /// </summary>
        public static bool IsClientError(Exception exception)
        {
            var status = StatusOf(exception);
            return status >= 400 && status < 500;
        }

        private static int? Find(Exception exception, string key)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current.Data.Contains(key) && current.Data[key] is int value)
                    return value;
            }
            return null;
        }
    }
}
