/*
 * Adds no members; it gives mailboxes their own ExchangeOnlineAccount type.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineMailbox : ExchangeOnlineAccount
    {
    }
}
