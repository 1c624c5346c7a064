/*
 * Names the paged result of distribution group rows and adds nothing to PageItemsResult.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineDistributionGroupsPaged : PageItemsResult<ExchangeOnlineDistributionGroupTableItem>
    {
    }
}
