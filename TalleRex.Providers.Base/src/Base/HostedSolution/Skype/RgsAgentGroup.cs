/*
 * Describes a response group agent group: identity, routing and participation settings, alert
 * time, agent list and an Exchange distribution group.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsAgentGroup
    {
        public string IdentityName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ParticipationPolicyType ParticipationPolicy { get; set; }
        public int AgentAlertTime { get; set; }
        public RoutingMethodType RoutingMethod { get; set; }
        public List<string> Agents { get; set; }
        /// <summary>
        /// NonSerialized keeps the distribution group out of binary serialization, so it is null
        /// after such a round trip.
        /// </summary>
        [NonSerialized]
        ExchangeAccount distributionGroup;
        public ExchangeAccount DistributionGroup
        {
            get { return this.distributionGroup; }
            set { this.distributionGroup = value; }
        }
    }
}
