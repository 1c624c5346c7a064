/*
 * Moderation settings of a dynamic group: the enable switch, the moderators, the senders who
 * bypass moderation, and the notification mode.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDynamicDistributionGroupMessageApproval
    {
        [PsObjectProperty("Guid")]
        public Guid Id { get; set; }

        [PsObjectProperty(null)]
        public string DisplayName { get; set; }

        /// <summary>
        /// The scalar properties use PsObjectProperty, while the lists and the notification value
        /// use PsObjectPropertyName; both kinds pass null.
        /// </summary>
        [PsObjectProperty(null)]
        public bool ModerationEnabled { get; set; }


        [PsObjectPropertyName(null)] 
        public List<ExchangeOnlineAccount> ModeratedBy { get; set; }

        [PsObjectPropertyName(null)]
        public List<ExchangeOnlineAccount> BypassModerationFromSendersOrMembers { get; set; }

        /// <summary>
        /// This value is not nullable, so an unset value reads as the enum's zero member.
        /// </summary>
        [PsObjectPropertyName(null)]
        public ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags SendModerationNotifications { get; set; }
    }
}
