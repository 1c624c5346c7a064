/*
 * A form for one registrar contact that converts between its text fields and a contact object. The
 * ContactInfo getter builds a new contact from the current field values, parsing the phone and fax
 * text. The setter writes a contact's values into the fields, turning null values, or a null
 * contact, into empty text.
 */
using System;
using TalleRex.Providers.DomainRegistrar;

namespace TalleRex.Portal.DomainRegistrar.UserControls
{
    public partial class Contact : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact ContactInfo
        {
            get
            {
                // Each read builds a fresh object, so changes made to it never flow back into the
                // form.
                return new TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact
                {
                    Email = txtEmail.Text,
                    FirstName = txtFirstName.Text,
                    LastName = txtLastName.Text,
                    MiddleName = txtMiddleName.Text,
                    Org = txtOrganization.Text,
                    JobTitle = txtJobTitle.Text,
                    Address1 = locationAddress.Street,
                    Address2 = locationAddress.Address2,
                    City = locationAddress.City,
                    Country = locationAddress.Country,
                    Phone = Providers.Base.DomainRegistrar.Godaddy.Contact.ParsePhoneNumber(locationAddress.PhoneNumber),
                    Fax = Providers.Base.DomainRegistrar.Godaddy.Contact.ParsePhoneNumber(locationAddress.Fax),
                    State = locationAddress.State,
                    Zip = locationAddress.PostalCode
                };
            }
            set
            {
                txtEmail.Text = value?.Email ?? "";
                txtFirstName.Text = value?.FirstName ?? "";
                txtLastName.Text = value?.LastName ?? "";
                txtMiddleName.Text = value?.MiddleName ?? "";
                txtOrganization.Text = value?.Org ?? "";
                txtJobTitle.Text = value?.JobTitle ?? "";
                locationAddress.Street = value?.Address1 ?? "";
                locationAddress.Address2 = value?.Address2 ?? "";
                locationAddress.City = value?.City ?? "";
                locationAddress.Country = value?.Country ?? "";
                // The country change handler runs right after Country is set, and before phone,
                // fax, state and postal code are written.
                locationAddress.CountrySelectedIndexChanged();
                // A null contact passes null to FormatPhoneNumber, and a null result becomes empty
                // text.
                locationAddress.PhoneNumber = Providers.Base.DomainRegistrar.Godaddy.Contact.FormatPhoneNumber(value?.Phone) ?? "";
                locationAddress.Fax = Providers.Base.DomainRegistrar.Godaddy.Contact.FormatPhoneNumber(value?.Fax) ?? "";
                locationAddress.State = value?.State ?? "";
                locationAddress.PostalCode = value?.Zip ?? "";
            }
        }
    }
}
