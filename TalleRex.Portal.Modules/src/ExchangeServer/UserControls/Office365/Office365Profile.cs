using System.Web.UI;
using System.Web.UI.WebControls;
using O365Address = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Address;

namespace TalleRex.Portal.ExchangeServer.UserControls.Office365
{
    /// <summary>
    /// The Office 365 customer profile of the O365 settings page: the profile's first and last
    /// name, e-mail and company name, and its default address (GetAddress1Control); SetProfile shows a served profile,
    /// GetProfile gives the edited one (esMicrosoftOnlineServices/O365UpdateProfile and the new tenant's profile).
    /// </summary>
    public class Office365Profile : UserControl
    {
        private readonly TextBox _firstName = new TextBox { ID = "txtFirstName", CssClass = "form-control" };
        private readonly TextBox _lastName = new TextBox { ID = "txtLastName", CssClass = "form-control" };
        private readonly TextBox _email = new TextBox { ID = "txtEmail", CssClass = "form-control" };
        private readonly TextBox _companyName = new TextBox { ID = "txtCompanyName", CssClass = "form-control" };
        private readonly Office365ProfileAddress _address1 = new Office365ProfileAddress { ID = "address1" };
        private O365Profile _profile;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            foreach (var pair in new[] { new { Text = "First Name", Box = _firstName }, new { Text = "Last Name", Box = _lastName }, new { Text = "E-mail", Box = _email }, new { Text = "Company Name", Box = _companyName } })
            {
                Controls.Add(new Label { Text = pair.Text, AssociatedControlID = pair.Box.ID });
                Controls.Add(pair.Box);
            }
            Controls.Add(_address1);
        }

        public Office365ProfileAddress GetAddress1Control()
        {
            EnsureChildControls();
            return _address1;
        }

        public void SetFirstName(string value) { EnsureChildControls(); _firstName.Text = value; }
        public void SetLastName(string value) { EnsureChildControls(); _lastName.Text = value; }
        public void SetEmail(string value) { EnsureChildControls(); _email.Text = value; }
        public void SetCompanyName(string value) { EnsureChildControls(); _companyName.Text = value; }

        /// <summary>Shows a served profile (null leaves the fields as they are); its other members go back unchanged.</summary>
        public void SetProfile(O365Profile profile)
        {
            if (profile == null)
                return;
            _profile = profile;
            ViewState["Profile"] = Newtonsoft.Json.JsonConvert.SerializeObject(profile);
            SetFirstName(profile.FirstName);
            SetLastName(profile.LastName);
            SetEmail(profile.Email);
            SetCompanyName(profile.CompanyName);
            GetAddress1Control().SetAddress(profile.Address);
        }

        public O365Profile GetProfile()
        {
            EnsureChildControls();
            var stored = ViewState["Profile"] as string;
            var profile = _profile ?? (stored != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<O365Profile>(stored) : new O365Profile());
            profile.FirstName = _firstName.Text.Trim();
            profile.LastName = _lastName.Text.Trim();
            profile.Email = _email.Text.Trim();
            profile.CompanyName = _companyName.Text.Trim();
            profile.Address = _address1.GetAddress(profile.Address);
            return profile;
        }
    }

    /// <summary>
    /// The profile's default address (O365Address): name, address line, city, country, state (Region; StateSelector, as the
    /// location address uses it), postal code and phone.
    /// </summary>
    public class Office365ProfileAddress : UserControl
    {
        private readonly TextBox _firstName = new TextBox { ID = "txtAddressFirstName", CssClass = "form-control" };
        private readonly TextBox _lastName = new TextBox { ID = "txtAddressLastName", CssClass = "form-control" };
        private readonly TextBox _addressLine1 = new TextBox { ID = "txtAddressLine1", CssClass = "form-control" };
        private readonly TextBox _city = new TextBox { ID = "txtCity", CssClass = "form-control" };
        private readonly TextBox _country = new TextBox { ID = "txtCountry", CssClass = "form-control" };
        private readonly TextBox _postalCode = new TextBox { ID = "txtPostalCode", CssClass = "form-control" };
        private readonly TextBox _phoneNumber = new TextBox { ID = "txtPhoneNumber", CssClass = "form-control" };
        private StateSelector _state;

        public StateSelector StateSelector
        {
            get { EnsureChildControls(); return _state; }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _state = (StateSelector)Page.LoadControl("~/DesktopModules/ExchangeServer/UserControls/StateSelector.ascx");
            _state.ID = "stateSelector";
            foreach (var pair in new[] { new { Text = "First Name", Control = (Control)_firstName }, new { Text = "Last Name", Control = (Control)_lastName }, new { Text = "Address", Control = (Control)_addressLine1 }, new { Text = "City", Control = (Control)_city }, new { Text = "Country", Control = (Control)_country }, new { Text = "State", Control = (Control)_state }, new { Text = "Postal Code", Control = (Control)_postalCode }, new { Text = "Phone", Control = (Control)_phoneNumber } })
            {
                Controls.Add(new Label { Text = pair.Text });
                Controls.Add(pair.Control);
            }
        }

        private TextBox Box(TextBox box) { EnsureChildControls(); return box; }

        public void SetFirstName(string value) { Box(_firstName).Text = value; }
        public void SetLastName(string value) { Box(_lastName).Text = value; }
        public void SetAddressLine1(string value) { Box(_addressLine1).Text = value; }
        public void SetCity(string value) { Box(_city).Text = value; }
        public void SetPostalCode(string value) { Box(_postalCode).Text = value; }
        public void SetPhoneNumber(string value) { Box(_phoneNumber).Text = value; }

        public void SetCountry(string value)
        {
            Box(_country).Text = value;
            _state.CountryCode = value;
        }

        public void SetState(string value)
        {
            EnsureChildControls();
            _state.State = value;
        }

        public void SetAddress(O365Address address)
        {
            if (address == null)
                return;
            SetFirstName(address.FirstName);
            SetLastName(address.LastName);
            SetAddressLine1(address.AddressLine1);
            SetCity(address.City);
            SetCountry(address.Country);
            SetState(address.Region);
            SetPostalCode(address.PostalCode);
            SetPhoneNumber(address.PhoneNumber);
        }

        /// <summary>The edited address over the given one (its other members kept).</summary>
        public O365Address GetAddress(O365Address address)
        {
            EnsureChildControls();
            address = address ?? new O365Address();
            address.FirstName = _firstName.Text.Trim();
            address.LastName = _lastName.Text.Trim();
            address.AddressLine1 = _addressLine1.Text.Trim();
            address.City = _city.Text.Trim();
            address.Country = _country.Text.Trim();
            address.Region = _state.State;
            address.PostalCode = _postalCode.Text.Trim();
            address.PhoneNumber = _phoneNumber.Text.Trim();
            return address;
        }
    }
}
