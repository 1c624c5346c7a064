/*
 * Writes agent messages to the Windows event log under one source and event id, gated by the
 * configured LogLevel.
 */
using TalleRex.SbrAgent.Config;
using System;
using System.Diagnostics;

namespace TalleRex.SbrAgent
{
    public class LogHelper
    {
        /// <summary>
        /// Writes only at Normal or Detail; with OnlyErrors this is silent while InfoError still
        /// writes.
        /// </summary>
        public static void Info(AgentConfig config, string text)
        {
            if (config.LogLevel < LogLevel.Normal)
                return;
            EventLog.WriteEntry(AgentConfig.LOG_SOURCE, text, EventLogEntryType.Information, AgentConfig.LOG_EVENT_ID);
        }

        /// <summary>
        /// Writes only at Detail, the highest level.
        /// </summary>
        public static void InfoDetail(AgentConfig config, string text)
        {
            if (config.LogLevel < LogLevel.Detail)
                return;
            EventLog.WriteEntry(AgentConfig.LOG_SOURCE, text, EventLogEntryType.Information, AgentConfig.LOG_EVENT_ID);
        }

        /// <summary>
        /// Writes at every level except NoLog.
        /// </summary>
        public static void InfoError(AgentConfig config, string text)
        {
            if (config.LogLevel < LogLevel.OnlyErrors)
                return;
            EventLog.WriteEntry(AgentConfig.LOG_SOURCE, text, EventLogEntryType.Error, AgentConfig.LOG_EVENT_ID);
        }

        /// <summary>
        /// Appends the message, stack trace and up to three levels of inner exception messages;
        /// missing levels leave empty text between the separators.
        /// </summary>
        public static void InfoError(AgentConfig config, string text, Exception ex)
        {
            var exError =
                " Error: " + ex.Message + ", " + ex.StackTrace + ". " + ex.InnerException?.Message + ". " +
                ex.InnerException?.InnerException?.Message + ". " +
                ex.InnerException?.InnerException?.InnerException?.Message;
            InfoError(config, text + exError);
        }
    }
}
