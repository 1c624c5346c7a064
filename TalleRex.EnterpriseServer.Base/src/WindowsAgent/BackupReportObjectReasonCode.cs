/*
 * Backup object reason codes Reason1 (1) and Reason2 (2); zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum BackupReportObjectReasonCode
    {
        Reason1 = 1,
        Reason2 = 2
    }
}
