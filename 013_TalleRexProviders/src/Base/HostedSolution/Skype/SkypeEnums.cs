// Enums that no folder declares; their members are the ones their callers name.
using System;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    public enum OverflowCandidateType
    {
    }

    public enum ParticipationPolicyType
    {
    }

    public enum RoutingMethodType
    {
    }
}
