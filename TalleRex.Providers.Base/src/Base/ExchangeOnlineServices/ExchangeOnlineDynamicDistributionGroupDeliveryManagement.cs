/*
 * Delivery restrictions for a dynamic group: a sender authentication flag plus lists of accepted
 * and rejected senders.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDynamicDistributionGroupDeliveryManagement
    {
        /// <summary>
        /// Id is tied to the attribute string "Guid", not "Id".
        /// </summary>
        [PsObjectProperty("Guid")]
        public Guid Id { get; set; }

        [PsObjectProperty(null)]
        public string DisplayName { get; set; }

        [PsObjectProperty(null)] 
        public bool RequireSenderAuthenticationEnabled { get; set; }

        /// <summary>
        /// The list properties use PsObjectPropertyName with source names longer than their C#
        /// names.
        /// </summary>
        [PsObjectPropertyName("AcceptMessagesOnlyFromSendersOrMembers")]
        public List<ExchangeOnlineAccount> AcceptAccounts { get; set; }

        [PsObjectPropertyName("RejectMessagesFromSendersOrMembers")]
        public List<ExchangeOnlineAccount> RejectAccounts { get; set; }
    }
}
