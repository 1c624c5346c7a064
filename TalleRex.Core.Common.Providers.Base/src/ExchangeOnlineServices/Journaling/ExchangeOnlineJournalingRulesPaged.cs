/*
 * A PageItemsResult of journaling rules, with no members of its own.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Journaling
{
    [AutoDataContract]
    public class ExchangeOnlineJournalingRulesPaged : PageItemsResult<ExchangeOnlineJournalingRule>
    {
        
    }
}
