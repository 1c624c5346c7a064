/*
 * Prefixes each Exchange Online log entry with LogPrefix. Each method formats the message with its
 * args through string.Format, then passes the prefix and text to the matching Core.Log writer.
 */
using System;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public static class ExchangeOnlineLog
    {
        /// <summary>
        /// Public and not readonly, so assigning it changes the prefix for every later call from
        /// any caller.
        /// </summary>
        public static string LogPrefix = "ExchangeOnline";
        public static void LogStart(string message, params object[] args)
        {
            // A placeholder index beyond the args given, such as {1} with one argument, makes
            // string.Format throw a FormatException.
            var updateInfo = string.Format(message, args);
            Core.Log.WriteStart("{0} {1}", LogPrefix, updateInfo);
        }

        public static void LogEnd(string message, params object[] args)
        {
            var updateInfo = string.Format(message, args);
            Core.Log.WriteEnd("{0} {1}", LogPrefix, updateInfo);
        }

        public static void LogInfo(string message, params object[] args)
        {
            var updateInfo = string.Format(message, args);
            Core.Log.WriteInfo("{0} {1}", LogPrefix, updateInfo);
        }

        public static void LogWarning(string message, params object[] args)
        {
            var updateInfo = string.Format(message, args);
            Core.Log.WriteWarning("{0} {1}", LogPrefix, updateInfo);
        }

        public static void LogError(Exception ex)
        {
            Core.Log.WriteError(LogPrefix, ex);
        }

        public static void LogError(string message, Exception ex)
        {
            Core.Log.WriteError(string.Format("{0} {1}", LogPrefix, message), ex);
        }

        /// <summary>
        /// Writes at info level, exactly as LogInfo does.
        /// </summary>
        public static void DebugInfo(string message, params object[] args)
        {
            var updateInfo = string.Format(message, args);
            Core.Log.WriteInfo("{0} {1}", LogPrefix, updateInfo);
        }
    }
}
