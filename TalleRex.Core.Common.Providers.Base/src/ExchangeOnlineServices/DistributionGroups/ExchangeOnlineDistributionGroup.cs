/*
 * An ExchangeOnlineAccount subtype with no members of its own, used to type distribution groups.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    [AutoDataContract]
    public class ExchangeOnlineDistributionGroup : ExchangeOnlineAccount
    {
       
    }
}
