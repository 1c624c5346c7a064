/*
 * Pairs a message classification's identity with its display name.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxRuleMessageClassification
    {
        public string Identity { get; set; }
        public string DisplayName { get; set; }
    }
}
