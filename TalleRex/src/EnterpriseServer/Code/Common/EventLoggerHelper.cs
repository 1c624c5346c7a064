using System;
using System.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Writes exception details as Error entries to the custom TalleRex event log. The log's name
    /// is also used as its source.
    /// </summary>
    public static class EventLoggerHelper
    {
        private const string EventLogName = "TalleRex";

        public static void WriteError(Exception exception, string additionalMessage = null)
        {
            const string source = EventLogName;

            // Create an EventLog instance and assign its source.
            using (var myLog = new EventLog(EventLogName))
            {
                // Setting Source can require the event source to be registered. Registering a
                // source needs administrative rights the first time.
                myLog.Source = source;
                // The inner exception fields come out empty when there is no InnerException. A
                // null additionalMessage is written as an empty string.
                myLog.WriteEntry("Message:'" + exception.Message + "'. " +
                                 "Stack Trace:'" + exception.StackTrace + "'. " +
                                 "Inner Message:'" + exception.InnerException?.Message + "'. " +
                                 "Inner Stack Trace:'" + exception.InnerException?.StackTrace + ".'" +
                                 "Additional Message:'" + (additionalMessage?? string.Empty ) + "'"
                    , EventLogEntryType.Error
                );
            }
        }
    }
}
