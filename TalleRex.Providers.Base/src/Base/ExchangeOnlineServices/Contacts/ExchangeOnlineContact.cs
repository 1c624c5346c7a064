/*
 * Holds the fields of a mail contact on top of the inherited ExchangeOnlineAccount members:
 * personal name, postal address, organisation and phone details, a rich-text format setting and
 * address-list visibility. Every property carries a PsObjectProperty-style attribute for
 * PowerShell object mapping. Most pass a null argument, so the C# name is the only name they give.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.ExchangeOnlineServices.Enums;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Contacts
{
    public class ExchangeOnlineContact : ExchangeOnlineAccount
    {
        [PsObjectProperty(null)]
        public UseMapiRichTextFormats UseMapiRichTextFormat { get; set; }

        /// <summary>
        /// This property is the only one here that gives an explicit source name,
        /// HiddenFromAddressListsEnabled, so its C# name can differ from it.
        /// </summary>
        [PsObjectProperty("HiddenFromAddressListsEnabled")]
        public bool HiddenFromAddressLists { get; set; }

        [PsObjectProperty(null)]
        public string FirstName { get; set; }

        [PsObjectProperty(null)]
        public string Initials { get; set; }

        [PsObjectProperty(null)]
        public string LastName { get; set; }

        [PsObjectProperty(null)]
        public string StreetAddress { get; set; }

        [PsObjectProperty(null)]
        public string City { get; set; }

        [PsObjectProperty(null)]
        public string StateOrProvince { get; set; }

        [PsObjectProperty(null)]
        public string PostalCode { get; set; }

        [PsObjectProperty(null)]
        public string CountryOrRegion { get; set; }

        [PsObjectProperty(null)]
        public string Title { get; set; }

        [PsObjectProperty(null)]
        public string Company { get; set; }

        [PsObjectProperty(null)]
        public string Department { get; set; }

        [PsObjectProperty(null)]
        public string Office { get; set; }

        /// <summary>
        /// Manager is account-typed rather than a plain value. It uses PsObjectPropertyName instead
        /// of PsObjectProperty, the only member of this class to do so.
        /// </summary>
        [PsObjectPropertyName(null)]
        public ExchangeOnlineAccount Manager { get; set; }

        [PsObjectProperty(null)]
        public string Phone { get; set; }

        [PsObjectProperty(null)]
        public string Fax { get; set; }

        [PsObjectProperty(null)]
        public string HomePhone { get; set; }

        [PsObjectProperty(null)]
        public string MobilePhone { get; set; }

        [PsObjectProperty(null)]
        public string Pager { get; set; }

        [PsObjectProperty(null)]
        public string WebPage { get; set; }

        [PsObjectProperty(null)]
        public string Notes { get; set; }
    }
}
