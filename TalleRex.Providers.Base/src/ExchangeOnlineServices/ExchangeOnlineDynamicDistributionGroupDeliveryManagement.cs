using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    /// <summary>
    ///     Exchange Online Dynamic Distribution Group Delivery Management entity.
    /// </summary>
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineDynamicDistributionGroupDeliveryManagement
    {
        /// <summary>
        ///     Guid of distribution group.
        /// </summary>
        [DataMember]
        [PsObjectProperty("Guid")]
        public Guid Id { get; set; }

        /// <summary>
        /// DisplayName of distribution group.
        /// </summary>
        [DataMember]
        [PsObjectProperty]
        public string DisplayName { get; set; }

        /// <summary>
        ///     RequireSenderAuthenticationEnabled.
        /// </summary>
        [PsObjectProperty]
        [DataMember]
        public bool RequireSenderAuthenticationEnabled { get; set; }

        /// <summary>
        /// Accept principals.
        /// </summary>
        [DataMember]
        [PsObjectPropertyName("AcceptMessagesOnlyFromSendersOrMembers")]
        public List<ExchangeOnlineAccount> AcceptAccounts { get; set; }        
        
        /// <summary>
        /// Reject principals.
        /// </summary>
        [DataMember]
        [PsObjectPropertyName("RejectMessagesFromSendersOrMembers")]
        public List<ExchangeOnlineAccount> RejectAccounts { get; set; }        
    }
}
