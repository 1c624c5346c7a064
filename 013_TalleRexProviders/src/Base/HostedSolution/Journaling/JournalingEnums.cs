// Enums that no folder declares; their members are the ones their callers name.
using System;

namespace TalleRex.Providers.Base.HostedSolution.Journaling
{
    public enum JournalingRuleScope
    {
        NotSet
    }
}
