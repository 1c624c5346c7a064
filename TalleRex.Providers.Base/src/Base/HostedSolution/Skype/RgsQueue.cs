/*
 * Describes a call queue with its agent groups and two thresholds, timeout and overflow, each
 * paired with the call action to take, plus the overflow candidate choice.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsQueue
    {
        public string IdentityName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<RgsAgentGroup> AgentGroupList { get; set; }
        public int TimeoutThreshold { get; set; }
        public RgsCallAction TimeoutAction { get; set; }
        public int OverflowThreshold { get; set; }
        public OverflowCandidateType OverflowCandidate { get; set; }
        public RgsCallAction OverflowAction { get; set; }
    }
}
