using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Tasks
{
    /// <summary>
    /// One log line of a background task (the BackgroundTaskLogs table); Severity 0 is information, 1 a warning and 2 an error, as the tasks write them.
    /// </summary>
    public class BackgroundTaskLogRecord
    {
        public int LogId { get; set; }
        public int TaskId { get; set; }
        public DateTime Date { get; set; }
        public int Severity { get; set; }
        public string Text { get; set; }
        public string ExceptionStackTrace { get; set; }
        public int InnerTaskStart { get; set; }
        public string XmlParameters { get; set; }
        /// <summary>The nesting depth of the task that wrote the line (the audit log's indent).</summary>
        public int TextIdent { get; set; }
        /// <summary>The values that fill the placeholders of Text.</summary>
        public string[] TextParameters { get; set; }
    }
}
