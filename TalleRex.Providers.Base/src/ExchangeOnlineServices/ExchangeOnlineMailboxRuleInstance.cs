/*
 * Adds an account name, identity and priority to a mailbox rule; IsFromTemplate is true for any
 * non-zero inherited MailboxRuleID, so 0 gives false and 12 gives true.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineMailboxRuleInstance : ExchangeOnlineMailboxRule
    {
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string Identity { get; set; }
        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public bool IsFromTemplate => MailboxRuleID != 0;
    }
}
