/*
 * Holds the delegation settings of a dynamic distribution group: its id and display name, plus the
 * accounts allowed to send as the group or on its behalf, all as serializable data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.HostedSolution
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeDynamicDistributionGroupDelegation
    {
        [DataMember]
        public Guid Id { get; set; }
        
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public List<ExchangeAccount> SendAs { get; set; }

        [DataMember]
        public List<ExchangeAccount> SendOnBehalf { get; set; }
    }
}
