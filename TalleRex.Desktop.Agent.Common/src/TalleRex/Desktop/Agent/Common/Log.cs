using System;
using System.IO;
using System.Net;
using NLog;

namespace TalleRex.Desktop.Agent.Common
{
    /// <summary>
    /// The agent's NLog logger: the static members hand out named loggers and shorten values for
    /// the log; the instance members write the body of a failed web response.
    /// </summary>
    public class Log : Logger
    {
        /// <summary>
        /// The logger named after the class that calls it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Log For()
        {
            return ForType(new System.Diagnostics.StackFrame(1, false).GetMethod()?.DeclaringType);
        }

        public static Log For(object loggedObject)
        {
            return loggedObject is string name ? For(name) : ForType(loggedObject?.GetType());
        }

        public static Log For(string name)
        {
            return LogManager.LogFactory.GetLogger<Log>(name ?? string.Empty);
        }

        public static Log ForType(Type objectType)
        {
            return For(objectType?.Name);
        }

        /// <summary>
        /// Keeps the first max characters and marks the cut with "...".
        /// </summary>
        public static string Ellipsis(string value, int max = 20)
        {
            if (value == null || value.Length <= max)
                return value;
            return value.Substring(0, max) + "...";
        }

        public static void WriteWebException(ILogger log, WebException ex)
        {
            WriteWebException(log, ex, null);
        }

        public static void WriteWebException(ILogger log, WebException ex, string message)
        {
            if (ex == null)
                return;
            string body = null;
            var response = ex.Response as HttpWebResponse;
            try
            {
                using (var stream = response?.GetResponseStream())
                    if (stream != null)
                        using (var reader = new StreamReader(stream))
                            body = reader.ReadToEnd();
            }
            catch (Exception)
            {
            }
            log.Error(ex, $"{message} Status: {ex.Status}, HTTP: {(response != null ? (int?)response.StatusCode : null)}, response: {body}");
        }

        public void WriteWebException(WebException ex)
        {
            WriteWebException(this, ex, null);
        }

        public void WriteWebException(WebException ex, string message)
        {
            WriteWebException(this, ex, message);
        }
    }

    public static class LogExtensions
    {
        public static string Ellipsis(this object value, int max = 20)
        {
            return Log.Ellipsis(value?.ToString(), max);
        }
    }
}
