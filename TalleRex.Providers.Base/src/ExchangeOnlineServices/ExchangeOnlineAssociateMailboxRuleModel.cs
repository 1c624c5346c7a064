/*
 * Plain data holder pairing an integer mailbox rule id with a global-rule flag.
 */
namespace TalleRex.Providers.ExchangeOnlineServices
{
    public class ExchangeOnlineAssociateMailboxRuleModel
    {
        public int MailboxRuleId { get; set; }
        public bool IsExchangeGlobalRule { get; set; }
    }
}
