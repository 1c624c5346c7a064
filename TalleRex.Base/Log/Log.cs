using System;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace TalleRex.Base.Log
{
    /// <summary>
    /// Static log for code that has no logger of its own. It writes to the logger the host hands
    /// to <see cref="Initialize"/>, and to the trace listeners until one is handed over.
    /// </summary>
    public static class Log
    {
        private static ILogger logger;

        public static void Initialize(ILoggerFactory loggerFactory)
        {
            logger = loggerFactory?.CreateLogger("TalleRex");
        }

        public static void WriteError(string message)
        {
            Write(LogLevel.Error, message, null);
        }

        public static void WriteError(Exception exception)
        {
            Write(LogLevel.Error, exception?.Message, exception);
        }

        public static void WriteError(string message, Exception exception)
        {
            Write(LogLevel.Error, message, exception);
        }

        public static void WriteWarning(string message)
        {
            Write(LogLevel.Warning, message, null);
        }

        public static void WriteInfo(string message)
        {
            Write(LogLevel.Information, message, null);
        }

        private static void Write(LogLevel level, string message, Exception exception)
        {
            var current = logger;
            if (current != null)
            {
                current.Log(level, exception, "{Message}", message);
                return;
            }

            var text = exception == null ? message : message + Environment.NewLine + exception;
            switch (level)
            {
                case LogLevel.Error:
                    Trace.TraceError(text);
                    break;
                case LogLevel.Warning:
                    Trace.TraceWarning(text);
                    break;
                default:
                    Trace.TraceInformation(text);
                    break;
            }
        }
    }
}
