/*
 * Paged result type for contact table rows. It closes PageItemsResult over
 * ExchangeOnlineContactsTableItem and adds no members.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Contacts
{
    public class ExchangeOnlineContactsPaged : PageItemsResult<ExchangeOnlineContactsTableItem>
    {
    }
}
