    /*
     * Pairs a numeric mailbox rule id with a flag marking the rule as an Exchange global rule.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices
    {
        public class ExchangeOnlineAssociateMailboxRuleModel
        {
            public int MailboxRuleId { get; set; }
            public bool IsExchangeGlobalRule { get; set; }
        }
    }
