/*
 * Distribution-group mail-flow type that adds nothing to ExchangeOnlineMailFlow.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    public class ExchangeOnlineDistributionGroupMailFlow : ExchangeOnlineMailFlow
    {
    }
}
