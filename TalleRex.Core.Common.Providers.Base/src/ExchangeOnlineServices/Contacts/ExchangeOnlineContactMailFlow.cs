/*
 * Adds nothing to ExchangeOnlineMailFlow; it only gives contacts their own type name.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts
{
    [AutoDataContract]
    public class ExchangeOnlineContactMailFlow : ExchangeOnlineMailFlow
    {
    }
}
