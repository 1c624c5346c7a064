/*
 * Backup event outcomes, numbered from Success at 0 to NotSeen at 3.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportEventResultType
    {
        Success = 0,
        Warning,
        Error,
        NotSeen
    }
}
