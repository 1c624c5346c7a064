/*
 * Each result value r gets the bit 1 << r (Error, 2, is 0x4); All, 0xF, sets all four.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    [global::System.Flags]
    public enum BackupReportObjectResultFlag
    {
        Success = 0x1,
        Warning = 0x2,
        Error = 0x4,
        NotSeen = 0x8,
        All = 0xF
    }
}
