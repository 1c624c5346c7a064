/*
 * Settings holder pairing an on/off switch and email with a result flag value.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
	public class BackupReportNotificationSettings
	{
		public bool Enabled { get; set; }

		public string Email { get; set; }

		public BackupReportObjectResultFlag ResultFlag { get; set; }
	}
}
