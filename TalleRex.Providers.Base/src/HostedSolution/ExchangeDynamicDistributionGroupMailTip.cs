/*
 * Holds the mail tip text of a dynamic distribution group, alongside its id and display name, as a
 * serializable data contract.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.HostedSolution
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeDynamicDistributionGroupMailTip
    {
        [DataMember]
        public Guid Id { get; set; }
        
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string MailTip { get; set; }
    }
}
