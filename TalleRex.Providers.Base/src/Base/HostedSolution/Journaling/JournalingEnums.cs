using System;

namespace TalleRex.Providers.Base.HostedSolution.Journaling
{
    public enum JournalingRuleScope
    {
        NotSet
    }
}
