/*
 * Input for creating a mail contact: a name and an email address.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Contacts
{
    public class ExchangeOnlineCreateContact
    {
        [PsObjectProperty(null)]
        public string Name { get; set; }

        /// <summary>
        /// Email is matched to the source property ExternalEmailAddress, not to its own name.
        /// </summary>
        [PsObjectProperty("ExternalEmailAddress")]
        public string Email { get; set; }
    }
}
