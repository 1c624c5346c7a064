/*
 * Plain data holder pairing a string rule identity with a global-rule flag.
 */
namespace TalleRex.Providers.ExchangeOnlineServices
{
    public class ExchangeOnlineDissociateMailboxRuleModel
    {
        public string RuleIdentity { get; set; }
        public bool IsExchangeGlobalRule { get; set; }
    }
}
