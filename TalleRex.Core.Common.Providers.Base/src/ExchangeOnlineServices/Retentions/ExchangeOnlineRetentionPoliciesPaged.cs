/*
 * A PageItemsResult of retention policies, with no members of its own.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Retentions
{
    [AutoDataContract]
    public class ExchangeOnlineRetentionPoliciesPaged : PageItemsResult<ExchangeOnlineRetentionPolicy>
    {

    }
}
