/*
 * Bit flags for filtering backup results; All is 15, the sum of the four single bits.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    [Flags]
    public enum BackupReportObjectResultFlag
    {
        Success = 0x0001,
        Warning = 0x0002,
        Error = 0x0004,
        NotSeen = 0x0008,
        All = 0x0001 + 0x0002 + 0x0004 + 0x0008
    }
}
