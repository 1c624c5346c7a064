/*
 * Heartbeat command bit flags: None 0, ProvisioningIoT 1, UserlessRegistred 2; All is both, 3.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    [Flags]
    public enum HeartbeatCommandFlag
    {
        None              = 0,
        ProvisioningIoT     = 1 << 0,
        UserlessRegistred = 1 << 1,
        All               = ProvisioningIoT | UserlessRegistred,
    }
}
