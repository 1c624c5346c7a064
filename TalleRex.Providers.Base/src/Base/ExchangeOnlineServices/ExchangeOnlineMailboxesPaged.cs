/*
 * Gives a page result of mailbox table items its own type, marked Serializable, adding no members.
 */
using System;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineMailboxesPaged : PageItemsResult<ExchangeOnlineMailboxTableItem>
    {

    }
}
