/*
 * Adds no members; it gives distribution groups their own ExchangeOnlineAccount type.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDistributionGroup : ExchangeOnlineAccount
    {
    }
}
