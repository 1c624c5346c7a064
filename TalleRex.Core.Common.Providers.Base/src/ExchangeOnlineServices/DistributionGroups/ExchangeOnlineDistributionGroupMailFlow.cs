/*
 * Adds nothing to ExchangeOnlineMailFlow; it only gives distribution groups their own type name.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    [AutoDataContract]
    public class ExchangeOnlineDistributionGroupMailFlow : ExchangeOnlineMailFlow
    {
    }
}
