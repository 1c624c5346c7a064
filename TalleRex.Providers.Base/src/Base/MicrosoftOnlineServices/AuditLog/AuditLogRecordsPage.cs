/*
 * Groups an array of AuditLogRecord items with a NextPageToken string.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;

public class AuditLogRecordsPage
{
	public AuditLogRecord[] Records { get; set; }

	public string NextPageToken { get; set; }
}
