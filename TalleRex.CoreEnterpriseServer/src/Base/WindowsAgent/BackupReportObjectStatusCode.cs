/*
 * Backup object status, where Optimal is 0 and Failed is 1.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportObjectStatusCode
    {
        Optimal = 0,
        Failed = 1
    }
}
