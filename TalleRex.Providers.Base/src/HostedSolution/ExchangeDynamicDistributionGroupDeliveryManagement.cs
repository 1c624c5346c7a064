/*
 * Holds the delivery settings of a dynamic distribution group: whether sender authentication is
 * required, plus the accepted and rejected account lists, all as serializable data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.HostedSolution
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeDynamicDistributionGroupDeliveryManagement
    {
        /// <summary>
        /// The attribute argument "Guid" differs from the property name, while DisplayName and
        /// RequireSenderAuthenticationEnabled pass null.
        /// </summary>
        [DataMember]
        [PsObjectProperty("Guid")]
        public Guid Id { get; set; }
        
        [DataMember]
        [PsObjectProperty(null)]
        public string DisplayName { get; set; }

        [DataMember]
        [PsObjectProperty(null)]
        public bool RequireSenderAuthenticationEnabled { get; set; }

        /// <summary>
        /// Attribute names tie these lists to AcceptMessagesOnlyFromSendersOrMembers and
        /// RejectMessagesFromSendersOrMembers rather than to the property names.
        /// </summary>
        [DataMember]
        [PsObjectPropertyName("AcceptMessagesOnlyFromSendersOrMembers")]
        public List<ExchangeAccount> AcceptAccounts { get; set; }

        [DataMember]
        [PsObjectPropertyName("RejectMessagesFromSendersOrMembers")]
        public List<ExchangeAccount> RejectAccounts { get; set; }
    }
}
