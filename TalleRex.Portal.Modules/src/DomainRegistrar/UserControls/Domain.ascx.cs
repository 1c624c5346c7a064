/*
 * Runs a domain registration form. RefreshUi fills it either for a new domain, with editable
 * contact fields prefilled from the selected user's profile, or for an existing domain, with that
 * domain's contact data and read-only details. The getters read the entered values back, and
 * Contact joins the phone and fax fields into the "+code.number" form that RefreshUi splits apart.
 * The country selector calls CountrySelectedIndexChanged, which updates the state selector and the
 * postal code pattern. DomainId is kept in ViewState and must be set through RefreshUi before it
 * is read.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal.DomainRegistrar.UserControls
{
	public partial class Domain : TalleRexModuleBase
	{

        protected void Page_Load(object sender, EventArgs e)
        {
            // The callback is set again on every load, so the country control can call back into
            // this instance.
            country.SelectedIndexChangedCallback = CountrySelectedIndexChanged;
        }

        public void RefreshUi(DomainRegistrarDomain value)
        {
            // A null value means a new domain and stores 0, which decides whether the local DNS
            // row below is shown.
            DomainId = value?.Id ?? 0;

            // The local DNS option is offered only for a new domain, and only when the package
            // context has a "DNS" group. When it is shown it starts checked.
            rowEnableLocalDns.Visible = DomainId == 0 && PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId).Groups.ContainsKey("DNS");
            if (rowEnableLocalDns.Visible)
            {
                chkEnableDns.Checked = true;
            }

            // Each period is used as both the item text and the item value, so Period can parse
            // the selected value straight back to an int.
            ddlPeriod.DataSource = ES.Services.DomainRegistrar.GetAvailablePeriods(PanelSecurity.PackageId).Select(o => new { Text = o, Value = o }).ToArray();
            ddlPeriod.DataBind();

            RefreshShopperVisible();

            // Exactly one of the two general sections is shown: the editable one for a new domain,
            // the read-only one for an existing domain.
            secGeneral.Visible = pnlGeneral.Visible = value == null;
            secRoGeneral.Visible = pnlRoGeneral.Visible = value != null;

            if (value == null)
            {
                var ui = UsersHelper.GetCachedUserById(PanelSecurity.SelectedUserId);

                txtFirstName.Text = ui.FirstName;
                txtLastName.Text = ui.LastName;
                txtOrganization.Text = ui.CompanyName;
                txtEmail.Text = ui.Email;

                txtAddress1.Text = ui.Address;
                
                txtCity.Text = ui.City;
                stateSelector.EditModeValue = stateSelector.State = ui.State;
                txtPostalCode.Text = ui.Zip;
                country.Country = country.EditModeValue = ui.Country;

                txtPhone.Text = ui.PrimaryPhone;
                txtFax.Text = ui.Fax;

                // With no stored number to split, the country codes start from a localized
                // default.
                txtPhoneCountryCode.Text = GetLocalizedString("DefaultPhoneCode.Text");
                txtFaxCountryCode.Text = GetLocalizedString("DefaultPhoneCode.Text");
            }
            else
            {
                txtEmail.Text = value.ContactEmail;
                txtAddress1.Text = value.ContactAddress1;
                txtAddress2.Text = value.ContactAddress2;
                txtCity.Text = value.ContactCity;
                country.Country = country.EditModeValue = value.ContactCountry;
                txtFirstName.Text = value.ContactFirstName;
                txtLastName.Text = value.ContactLastName;
                txtOrganization.Text = value.ContactOrg;
                // A stored number is expected as "+code.number". For example, "+1.5551234567"
                // splits at the dot into "+1" and "5551234567", and removing "+" leaves "1" as the
                // country code.
                if (!String.IsNullOrEmpty(value.ContactPhone?.Trim()))
                {
                    txtPhone.Text = value.ContactPhone?.Split('.')[1];
                    txtPhoneCountryCode.Text = value.ContactPhone?.Split('.')[0].Replace("+", "");
                }
                if (!String.IsNullOrEmpty(value.ContactFax?.Trim()))
                {
                    txtFax.Text = value.ContactFax?.Split('.')[1];
                    txtFaxCountryCode.Text = value.ContactFax?.Split('.')[0].Replace("+", "");
                }
                stateSelector.State = stateSelector.EditModeValue = value.ContactState;
                txtPostalCode.Text = value.ContactZip;
                lblRoDomainIdValue.Text = value.DomainId;
                lblRoDomainNameValue.Text = value.Name;
                lblRoStatusValue.Text = value.Status;
                chkRoActive.Checked = value.Active;
                // Concatenating with "" turns the value into text, and a null value becomes an
                // empty string.
                lblRoExpirationDateValue.Text = "" + value.Expires;
                chkRoExpirationProtected.Checked = value.ExpirationProtected;
                chkRoHoldRegistrar.Checked = value.HoldRegistrar;
                chkRoLocked.Checked = value.Locked;
                chkRoPrivate.Checked = value.Privacy;
                chkRoAutoRenew.Checked = value.RenewAuto;
                chkRoRenewable.Checked = value.Renewable;
                lblRoRenewDeadlineValue.Text = "" + value.RenewDeadline;
                chkRoTransferProtected.Checked = value.TransferProtected;
                lblRoCreatedAtValue.Text = "" + value.CreatedAt;
                lblRoAuthCodeValue.Text = value.AuthCode;
                // Name servers are listed one per line using HTML line breaks; when there are none
                // the label is left empty.
                lblRoNameServersValue.Text = value.NameServers == null ? "" : String.Join("<br/>", value.NameServers);
            }

            txtPhone.Attributes["placeholder"] = "1111111111";
            txtFax.Attributes["placeholder"] = "1111111111";
            txtPhoneCountryCode.Attributes["placeholder"] = "1";
            txtFaxCountryCode.Attributes["placeholder"] = "1";
        }

        public void RefreshShopperVisible()
        {
            // The shopper section is shown only when no shopper exists yet for the package. The
            // method is public so a caller can re-check after creating one.
            secShopper.Visible = pnlShopper.Visible = !ES.Services.DomainRegistrar.ShopperExists(PanelSecurity.PackageId);
        }

        public void CountrySelectedIndexChanged()
        {
            // On a postback the state selector refreshes its text state before the country code
            // changes and the state list is rebuilt.
            if (IsPostBack)
            {
                stateSelector.RefreshTxtState();
            }

            stateSelector.CountryCode = country.Country;
            stateSelector.RefreshItems();
            stateSelector.RefreshVisibleElements();
            // The postal code validator uses the pattern of the newly selected country.
            valRegexPostalCode.ValidationExpression = country.PostalCodePattern;
        }

        public TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact Contact
        {
            get
            {
                return new TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact
                {
                    Email = txtEmail.Text,
                    Address1 = txtAddress1.Text,
                    Address2 = txtAddress2.Text,
                    City = txtCity.Text,
                    Country = country.Country,
                    FirstName = txtFirstName.Text,
                    LastName = txtLastName.Text,
                    Org = txtOrganization.Text,
                    Phone =  txtPhone.Text?.Trim().Length > 0 && txtPhoneCountryCode.Text?.Trim().Length > 0 ? "+" + txtPhoneCountryCode.Text.Trim() + "." + txtPhone.Text.Trim() : "",
                    Fax = txtFax.Text?.Trim().Length > 0  && txtFaxCountryCode.Text?.Trim().Length > 0 ? "+" + txtFaxCountryCode.Text.Trim() + "." + txtFax.Text.Trim() : "",
                    State = stateSelector.State,
                    Zip = txtPostalCode.Text
                };
            }
        }

        public string Password
        {
            get
            {
                return password.Password;
            }
        }

        public string DomainName
        {
            get
            {
                return txtDomain.Text;
            }
        }

        public int Period
        {
            get
            {
                return int.Parse(ddlPeriod.SelectedValue);
            }
        }

        public bool AutoRenew
        {
            get
            {
                return chkAutoRenew.Checked;
            }
        }

        public int DomainId
        {
            // The unboxing cast needs a stored value, so RefreshUi has to run before this is read.
            get { return (int)ViewState["DomainId"]; }
            set { ViewState["DomainId"] = value; }
        }

        public bool Privacy
        {
            get { return chkPrivate.Checked; }
        }

        public bool EnableDns
        {
            // Reads false whenever the DNS row is hidden, which RefreshUi does for existing
            // domains and for packages without a DNS group.
            get { return rowEnableLocalDns.Visible && chkEnableDns.Checked; }
        }

    }
}
