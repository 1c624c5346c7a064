/*
 * Readiness blocker bit flags; GpoManaged is 64 despite its place in the list, and NotEntraJoined
 * | StaleCheckIn = 5.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    [Flags]
    public enum CloudUpdateReadinessReasons
    {
        None = 0,
        NotEntraJoined = 1,
        UnsupportedOsBuild = 1 << 1,
        StaleCheckIn = 1 << 2,
        NotIntuneEnrolled = 1 << 3,
        GpoManaged = 1 << 6,
        NoResolvableUser = 1 << 4,
        NoQualifyingLicense = 1 << 5
    }
}
