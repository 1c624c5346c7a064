// Enums that no folder declares (Members named by their callers); their members are the ones their callers name.
using System;

namespace TalleRex.Providers.Base.HostedSolution.Journaling
{
    public enum JournalingRuleScope
    {
        NotSet
    }
}
