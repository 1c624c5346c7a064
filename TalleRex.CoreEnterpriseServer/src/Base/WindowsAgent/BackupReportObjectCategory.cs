/*
 * Flags, so categories combine by OR; None is 0 and every other member is its own bit.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    [Flags]
    public enum BackupReportObjectCategory
    {
        None = 0,
        Sucess = 1,
        LastSeenError = 2,
        RestorePointError = 4,
        CopyCountError = 8,
        NotSeen = 16
    }
}
