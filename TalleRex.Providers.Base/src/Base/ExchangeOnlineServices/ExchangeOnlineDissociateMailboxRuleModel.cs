    /*
     * Names a rule by string identity, not by the int id that the associate model uses.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices
    {
        public class ExchangeOnlineDissociateMailboxRuleModel
        {
            public string RuleIdentity { get; set; }
            public bool IsExchangeGlobalRule { get; set; }
        }
    }
