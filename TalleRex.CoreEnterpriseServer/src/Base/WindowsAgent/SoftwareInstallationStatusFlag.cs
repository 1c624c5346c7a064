/*
 * Install status flags; Success is 0, so it means no flag bits are set.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    [Flags]
    public enum SoftwareInstallationStatusFlag
    {
        Success = 0,
        RebootPending = 1,
        OldOfficeVersionInstalled = 2
    }
}
