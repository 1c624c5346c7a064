/*
 * Serializable contract for a dynamic distribution group's moderation settings: whether moderation
 * is on, who moderates, who bypasses it, and which notifications are sent.
 */
using TalleRex.Providers.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineDynamicDistributionGroupMessageApproval
    {
        /// <summary>
        /// Only this property gives its attribute an explicit name, Guid, which differs from the
        /// property name Id.
        /// </summary>
        [DataMember]
        [PsObjectProperty("Guid")]
        public Guid Id { get; set; }
        [DataMember]
        [PsObjectProperty]
        public string DisplayName { get; set; }
        [DataMember]
        [PsObjectProperty]
        public bool ModerationEnabled { get; set; }
        /// <summary>
        /// The list-valued and flags-valued members carry PsObjectPropertyName instead of
        /// PsObjectProperty; both lists are null until assigned.
        /// </summary>
        [DataMember]
        [PsObjectPropertyName]
        public List<ExchangeOnlineAccount> ModeratedBy { get; set; }
        [DataMember]
        [PsObjectPropertyName]
        public List<ExchangeOnlineAccount> BypassModerationFromSendersOrMembers { get; set; }
        [DataMember]
        [PsObjectPropertyName]
        public ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags SendModerationNotifications { get; set; }
    }
}
