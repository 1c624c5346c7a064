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
