/*
 * A PageItemsResult of contact table items, with no members of its own.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts
{
    [AutoDataContract]
    public class ExchangeOnlineContactsPaged : PageItemsResult<ExchangeOnlineContactsTableItem>
    {
        
    }
}
