/*
 * Input for creating a contact: a name, and an email whose attribute gives the name
 * ExternalEmailAddress.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts
{
    [AutoDataContract]
    public class ExchangeOnlineCreateContact
    {
        [PsObjectProperty]
        public string Name { get; set; }

        [PsObjectProperty("ExternalEmailAddress")]
        public string Email { get; set; }
    }
}
