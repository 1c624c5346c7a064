/*
 * Turns background task log records into a letter model for one user, with each entry's date,
 * severity and text formatted for display.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class AzureUtilizationRecordsCollectorLetterExtension
	{
		public static Models.AzureUtilizationRecordsCollectorLetter GetModel(List<BackgroundTaskLogRecord> logRecords, UserInfoInternal user, bool isHtml)
		{
			// The list must be non-empty, or First throws; elapsed times are measured from the
			// first record as given, not the earliest.
			var startLogTime = logRecords.First().Date;
			// The "s" format is sortable, so ordering by the Date string is chronological; a
			// record 90 seconds after the first reads "... (0:01:30)". For HTML, newlines in text
			// and stack trace become break tags.
			var model = new Models.AzureUtilizationRecordsCollectorLetter
			{
				User = user,
				LogRecords = logRecords.Select(l => new AzureUtilizationRecordsCollectorLetter.AzureUtilizationLogRecord
				{
					Date = $"{l.Date:s} ({l.Date - startLogTime:g})",
					Severity = l.Severity,
					Text = isHtml ? (l.Text + "\n" + l.ExceptionStackTrace).Replace("\n", "<br />") : l.Text + "\n" + l.ExceptionStackTrace
				}).OrderBy(item => item.Date).ToList()
			};
            return model;
		}

	}
}
