/*
 * A PageItemsResult of retention policy tags, with no members of its own.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Retentions
{
    [AutoDataContract]
    public class ExchangeOnlineRetentionPolicyTagsPaged : PageItemsResult<ExchangeOnlineRetentionPolicyTag>
    {

    }
}
