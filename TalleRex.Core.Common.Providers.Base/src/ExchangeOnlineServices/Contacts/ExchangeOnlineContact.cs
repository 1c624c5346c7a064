/*
 * Extends ExchangeOnlineAccount with contact details: name parts, postal address, job fields,
 * phone numbers, web page, notes, rich-text format and address-list visibility. Almost every
 * property carries PsObjectProperty. HiddenFromAddressLists gives a different name in its
 * attribute. Manager instead uses PsObjectPropertyName and holds an account object.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts
{
    [AutoDataContract]
    public class ExchangeOnlineContact : ExchangeOnlineAccount
    {
        /// <summary>
        /// Typed as the UseMapiRichTextFormats enum, not a bool.
        /// </summary>
        [PsObjectProperty]
        public UseMapiRichTextFormats UseMapiRichTextFormat { get; set; }

        /// <summary>
        /// The attribute gives HiddenFromAddressListsEnabled, so renaming this C# property leaves
        /// that name unchanged.
        /// </summary>
        [PsObjectProperty("HiddenFromAddressListsEnabled")]
        public bool HiddenFromAddressLists { get; set; }

        [PsObjectProperty]
        public string FirstName { get; set; }
        [PsObjectProperty]
        public string Initials { get; set; }
        [PsObjectProperty]
        public string LastName { get; set; }
        [PsObjectProperty]
        public string StreetAddress { get; set; }
        [PsObjectProperty]
        public string City { get; set; }
        [PsObjectProperty]
        public string StateOrProvince { get; set; }
        [PsObjectProperty]
        public string PostalCode { get; set; }
        [PsObjectProperty]
        public string CountryOrRegion { get; set; }
        [PsObjectProperty]
        public string Title { get; set; }
        [PsObjectProperty]
        public string Company { get; set; }
        [PsObjectProperty]
        public string Department { get; set; }
        [PsObjectProperty]
        public string Office { get; set; }
        /// <summary>
        /// Unlike its neighbours, this uses PsObjectPropertyName and holds an ExchangeOnlineAccount
        /// rather than a string.
        /// </summary>
        [PsObjectPropertyName]
        public ExchangeOnlineAccount Manager { get; set; }
        [PsObjectProperty]
        public string Phone { get; set; }
        [PsObjectProperty]
        public string Fax { get; set; }
        [PsObjectProperty]
        public string HomePhone { get; set; }
        [PsObjectProperty]
        public string MobilePhone { get; set; }
        [PsObjectProperty]
        public string Pager { get; set; }
        [PsObjectProperty]
        public string WebPage { get; set; }
        [PsObjectProperty]
        public string Notes { get; set; }
    }
}
