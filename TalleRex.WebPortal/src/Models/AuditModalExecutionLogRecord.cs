/*
 * Payload for an audit modal that shows an execution log: a title, a fixed client template name,
 * and data holding a message plus timed, styled entries.
 */
using System.Collections.Generic;

namespace TalleRex.WebPortal.Models
{
	public class AuditModalExecutionLogRecord
	{
        public string Title { get; set; }

        public string Template
        {
            get { return "execution-log-record-template"; }
        }

        public AuditModalExecutionLogRecordData Data { get; set; }
    }

    public class AuditModalExecutionLogRecordData
    {
        public string Message { get; set; }

        public List<ExecutionRecordItem> Records { get; set; }

        public AuditModalExecutionLogRecordData()
		{
			// Starts with an empty list so callers can add entries without a null check.
			this.Records = new List<ExecutionRecordItem>();
		}
	}

	public class ExecutionRecordItem
	{
		public string Duration { get; set; }
        public string CssClass { get; set; }
        public string Information { get; set; }
    }
}
