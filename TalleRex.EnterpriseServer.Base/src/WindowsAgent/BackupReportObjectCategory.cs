/*
 * Bit flags for backup object problems that combine, for example LastSeenError | RpoError = 34;
 * Unknown shares None's 0.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    [Flags]
    public enum BackupReportObjectCategory
    {
        None = 0,
        Sucess = 1,
        LastSeenError = 2,
        RestorePointError = 4,
        CopyCountError = 8,
        NotSeen = 16,
        RpoError = 32,
        // The name WindowsAgentDataProvider gives the empty mask.
        Unknown = None,
    }
}
