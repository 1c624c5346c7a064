/*
 * Paged result type that closes PageItemsResult over ExchangeOnlineRetentionPolicyTag.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Retentions
{
    public class ExchangeOnlineRetentionPolicyTagsPaged : PageItemsResult<ExchangeOnlineRetentionPolicyTag>
    {
    }
}
