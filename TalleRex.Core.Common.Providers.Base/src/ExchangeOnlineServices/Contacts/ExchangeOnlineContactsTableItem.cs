/*
 * A contact list row whose override of PrimaryEmailAddress is tagged with the name
 * WindowsEmailAddress.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts
{
    [AutoDataContract]
    public class ExchangeOnlineContactsTableItem : ExchangeOnlineAccount
    {
        [PsObjectProperty("WindowsEmailAddress")]
        public override string PrimaryEmailAddress { get; set; }
    }
}
