/*
 * Holds the moderation settings of a dynamic distribution group: whether moderation is on, who
 * moderates, whose messages bypass moderation, and the moderation notification setting.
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
    public class ExchangeDynamicDistributionGroupMessageApproval
    {
        /// <summary>
        /// Only Id names a different source property, "Guid". The other members pass null to their
        /// attribute.
        /// </summary>
        [DataMember]
        [PsObjectProperty("Guid")]
        public Guid Id { get; set; }
        
        [DataMember]
        [PsObjectProperty(null)]
        public string DisplayName { get; set; }

        [DataMember]
        [PsObjectProperty(null)]
        public bool ModerationEnabled { get; set; }

        [DataMember]
        [PsObjectPropertyName(null)]
        public List<ExchangeAccount> ModeratedBy { get; set; }

        [DataMember]
        [PsObjectPropertyName(null)]
        public List<ExchangeAccount> BypassModerationFromSendersOrMembers { get; set; }

        [DataMember]
        [PsObjectPropertyName(null)]
        public ExchangeDynamicDistributionGroupTransportModerationNotificationFlags SendModerationNotifications { get; set; }
    }
}
