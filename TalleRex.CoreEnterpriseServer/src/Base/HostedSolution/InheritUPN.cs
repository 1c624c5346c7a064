/*
 * Bit flags for UPN inheritance sources; None is 0, and members combine with OR.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    [Flags]
    public enum InheritUPN
    {
        None = 0,
        PrimaryEmail = 1,
        SIPAddress = 2,
        o365UPN = 4
    }
}
