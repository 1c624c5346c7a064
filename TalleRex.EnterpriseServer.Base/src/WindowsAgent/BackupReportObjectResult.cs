/*
 * Backup object result: Success 0 (the default), Warning 1, Error 2, NotSeen 3.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportObjectResult
    {
        Success = 0,
        Warning = 1,
        Error = 2,
        NotSeen = 3
    }
}
