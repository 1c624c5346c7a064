/*
 * Builds a mail model from background task log records: GetModel sets warning and error flags and
 * a result label, then rewrites each record's time, offset and text and sorts by time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class AuditLogLetter : StatementModel
	{
		public class LogRecord
		{
			public string Date { get; set; }
			public int Severity { get; set; }
			public string Text { get; set; }
		}

		public UserInfo User { get; set; }

		public bool ErrorRecordsExists { get; set; }

		public bool WarningRecordsExists { get; set; }

		[ForeachStatement(Variable = "Record")]
		public List<LogRecord> LogRecords { get; set; }
		public string Result { get; set; }

		public static AuditLogLetter GetModel(List<BackgroundTaskLogRecord> logRecords, UserInfo user, bool isHtml, bool isFail)
		{
			// First throws on an empty list, and offsets count from the first element rather than
			// the earliest, so a record 90 seconds later shows 0:01:30 and an earlier one gets a
			// negative value.
			DateTime startLogTime = logRecords.First().Date;
			return new AuditLogLetter
			{
				ErrorRecordsExists = logRecords.Any(r => r.Severity > 1),
				WarningRecordsExists = logRecords.Any(r => r.Severity > 0),
				User = user,
				Result = isFail ? "Fail" : "Success",
				LogRecords = logRecords
					.Select(l => new LogRecord()
					{
						Date = String.Format("{0:s} ({1:g})", l.Date, l.Date - startLogTime),
						Severity = l.Severity,
						Text = isHtml ? global::System.Net.WebUtility.HtmlEncode(l.Text + "\n" + l.ExceptionStackTrace).Replace("\n", "<br />") : l.Text + "\n" + l.ExceptionStackTrace
					})
					.OrderBy(item => item.Date)
					.ToList()
			};
		}
		public AuditLogLetter()
		{
			LogRecords = new List<LogRecord>();
		}
	}
}
