/*
 * Plain data holder for one backup report failure row, all strings except the package id.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class BackupReportFailureItem
{
	public int PackageId { get; set; }

	public string ObjectName { get; set; }

	public string ObjectType { get; set; }

	public string Reason { get; set; }

	public string Result { get; set; }
}
