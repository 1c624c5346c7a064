/*
 * Paged result type that closes PageItemsResult over ExchangeOnlineJournalingRule.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Journaling
{
    public class ExchangeOnlineJournalingRulesPaged : PageItemsResult<ExchangeOnlineJournalingRule>
    {
    }
}
