/*
 * Paged result type that closes PageItemsResult over ExchangeOnlineRetentionPolicy.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Retentions
{
    public class ExchangeOnlineRetentionPoliciesPaged : PageItemsResult<ExchangeOnlineRetentionPolicy>
    {
    }
}
