/*
 * Contact-specific mail-flow type that adds nothing to ExchangeOnlineMailFlow. It gives contacts a
 * distinct type of their own.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices.Contacts
{
    public class ExchangeOnlineContactMailFlow : ExchangeOnlineMailFlow
    {
    }
}
