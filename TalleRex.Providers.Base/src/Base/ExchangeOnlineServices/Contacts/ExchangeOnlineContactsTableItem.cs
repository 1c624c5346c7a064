/*
 * Serializable contact row for table listings that adds nothing to the inherited
 * ExchangeOnlineAccount members.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Contacts
{
    [Serializable]
    public class ExchangeOnlineContactsTableItem : ExchangeOnlineAccount
    {
    }
}
