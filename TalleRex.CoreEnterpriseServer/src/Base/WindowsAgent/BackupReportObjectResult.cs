/*
 * Backup object results, numbered from Success at 0 through NotSeen at 3.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportObjectResult
    {
        Success = 0,
        Warning,
        Error,
        NotSeen
    }
}
