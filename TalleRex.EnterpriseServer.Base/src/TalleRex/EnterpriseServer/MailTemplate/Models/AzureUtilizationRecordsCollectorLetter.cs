/*
 * Holds collector log records, each with a display date, severity and text, plus period, result
 * and date strings for a utilization mail.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class AzureUtilizationRecordsCollectorLetter : StatementModel
	{
		public class AzureUtilizationLogRecord
		{
			public string Date { get; set; }
			public int Severity { get; set; }
			public string Text { get; set; }
		}

		public UserInfoInternal User { get; set; }

		[ForeachStatement(Variable = "Record")]
		public List<AzureUtilizationLogRecord> LogRecords { get; set; }

		public string Period { get; set; }
		public string Result { get; set; }

		public string Date { get; set; }

		/// <summary>
		/// LogRecords begins empty rather than null, so callers can add to it straight away.
		/// </summary>
		public AzureUtilizationRecordsCollectorLetter()
		{
			LogRecords = new List<AzureUtilizationLogRecord>();
		}
	}
}
