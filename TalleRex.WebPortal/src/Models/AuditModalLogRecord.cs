/*
 * Payload for an audit modal showing one log record: a title, a fixed client template name, and
 * the record's task, source, item, user, severity and times, all kept as preformatted strings,
 * plus its entries.
 */
using System.Collections.Generic;

namespace TalleRex.WebPortal.Models
{
	public class AuditModalLogRecord
	{
        public string Title { get; set; }

        public string Template
        {
            get { return "log-record-template"; }
        }

        public AuditLogRecord Data { get; set; }
    }

    public class AuditLogRecord
    {
		public string Duration { get; set; }

		public string Finished { get; set; }

		public string LogTaskName { get; set; }

		public string Severity { get; set; }

		public string Started { get; set; }
		
		public string SourceName { get; set; }

		public string ItemName { get; set; }

		public string Username { get; set; }

		public List<RecordItem> Records { get; set; }

        public AuditLogRecord()
		{
			// Starts empty so entries can be added right after construction.
			this.Records = new List<RecordItem>();
		}
	}

	public class RecordItem
	{
		public string Duration { get; set; }
        public string CssClass { get; set; }
        public string Information { get; set; }
    }
}
