/*
 * Adds account name, identity and priority to a rule. IsFromTemplate holds whenever MailboxRuleID
 * is nonzero.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxRuleInstance : ExchangeOnlineMailboxRule
    {
        public bool IsFromTemplate => MailboxRuleID != 0;
        public string AccountName { get; set; }
        public string Identity { get; set; }
        public int Priority { get; set; }
    }
}
