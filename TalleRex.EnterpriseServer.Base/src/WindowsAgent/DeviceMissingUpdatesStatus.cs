using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    [Flags]
    public enum DeviceMissingUpdatesStatus
    {
        /// <summary>
        /// Each status has its own bit. For example, MissingOptionalUpdates |
        /// MissingCriticalUpdates = 5.
        /// </summary>
        None = 0,
        MissingOptionalUpdates = 1,
        EndOfServicing = 2,
        MissingCriticalUpdates = 4,
        // Important (not critical) updates pending (WindowsAgentController.DeviceStatusFilterAndCommands's report check; no status sets it).
        MissingImportantUpdates = 8
    }
}
