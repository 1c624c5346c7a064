/*
 * Plain data holder whose nullable fields leave status, reason and each of the four thresholds
 * unset when null.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
	public class BackupReportObjectHistoryItem
	{
		public BackupReportObjectStatusCode? StatusCode { get; set; }

		public BackupReportObjectReasonCode? ReasonCode { get; set; }

		public string Notes { get; set; }

		public bool IsArchived { get; set; }

		public int? MaxLastSeenDaysCount { get; set; }

		public int? MinRestorePointsCount { get; set; }

		public int? MinCopiesCount { get; set; }

		public int? MinRpoDaysAllowed { get; set; }
	}
}
