/*
 * Backup report problem metrics, with None at 0 and the others numbered implicitly.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportMetric
    {
        None = 0,
        Offline,
        ConnectError,
        LicenseError,
        LowSpace,
        NotSeen
    }
}
