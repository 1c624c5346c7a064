/*
 * Backup object reason codes, numbered 1 and 2.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportObjectReasonCode
    {
        Reason1 = 1,
        Reason2 = 2
    }
}
