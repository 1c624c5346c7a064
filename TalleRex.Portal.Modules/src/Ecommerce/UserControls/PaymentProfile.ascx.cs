/*
 * Edits a customer payment profile: billing contact fields plus one of three payment sub-controls
 * (credit card, bank account, credit account), chosen through ddlPaymentType. Setting Profile
 * first sets PaymentType, which rebinds the type list from the server and the user's ecommerce
 * policy, and then fills every field. Reading Profile builds a new object from the current field
 * values and attaches only the item of the selected type. RefreshUi is the shared step that shows
 * the matching sub-control and switches validators from ValidationEnabled, ReadOnly and
 * PaymentType, and it reruns whenever any of these changes. Page_Load hooks the country selector
 * so a country change updates the state selector and the postal code pattern.
 */
using System;
using System.Linq;

using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Localization;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.Ecommerce.UserControls.Payment;
using TalleRex.Providers.Ecommerce;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class PaymentProfile : TalleRexControlBase
    {
        #region Protected & Private Members
        protected Label lblCustomerType;
        protected BootstrapDropDownList ddlCustomerType;
        protected RequiredFieldValidator valRequiredCustomerType;
        protected Label lblFirstName;
        protected TextBox txtFirstName;
        protected Label lblLastName;
        protected TextBox txtLastName;
        protected Label lblCompany;
        protected TextBox txtCompany;
        protected Label lblAddress;
        protected TextBox txtAddress;
        protected Label lblCity;
        protected TextBox txtCity;
        protected Label lblState;
        protected StateSelector state;
        protected Label lblZipCode;
        protected TextBox txtZipCode;
        protected RegularExpressionValidator valRegexZipCode;
        protected Label lblCountry;
        protected CountrySelector country;
        protected Label lblPhone;
        protected TextBox txtPhone;
        protected Label lblPhoneNumberValidMsg;
        protected Label lblPhoneNumberNoValidMsg;
        protected Label lblFax;
        protected TextBox txtFax;
        protected Label lblFaxValidMsg;
        protected Label lblFaxNoValidMsg;
        protected Label lblPaymentType;
        protected BootstrapDropDownList ddlPaymentType;
        protected RequiredFieldValidator valRequiredPaymentType;
        protected CreditCard creditCard;
        protected BankAccount bankAccount;
        protected CreditAccount creditAccount;
        #endregion

        /// <summary>
        /// Lets a host page reach the payment-type list directly.
        /// </summary>
        public BootstrapDropDownList PaymentTypeList
        {
            get
            {
                return this.ddlPaymentType;
            }
        }

        /// <summary>
        /// Assigned on every load, postbacks included, not only on the first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.country.SelectedIndexChangedCallback = this.CountrySelectedIndexChanged;
        }

        /// <summary>
        /// Keeps the state selector and the zip validator in step with the country now chosen.
        /// </summary>
        public void CountrySelectedIndexChanged()
        {
            if (this.IsPostBack)
            {
                state.RefreshTxtState();
            }
            state.CountryCode = country.Country;
            state.RefreshItems();
            state.RefreshVisibleElements();
            // The state becomes required only when validation is on, the state drop-down is not
            // the active input and the country requires a state; for example, with validation on
            // and the drop-down active, it is not required.
            state.Required = ValidationEnabled && !state.IsDropDownListIsActive && country.IsStateRequired;
            valRegexZipCode.ValidationExpression = country.PostalCodePattern;
        }

        protected void ddlPaymentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshUi();
        }

        public void RefreshUi()
        {
            // The customer-type and zip validators follow only the global switches;
            // valRequiredPaymentType is not changed here.
            valRequiredCustomerType.Enabled = valRegexZipCode.Enabled = ValidationEnabled && !ReadOnly;

            // Each sub-control is shown only for its own type, and it validates only when it is
            // shown, validation is on and the control is not read-only, so hidden sub-controls
            // have validation off.
            creditCard.ValidationEnabled = PaymentType == PaymentProfileType.CreditCard && ValidationEnabled && !ReadOnly;
            creditCard.Visible = PaymentType == PaymentProfileType.CreditCard;

            bankAccount.ValidationEnabled = PaymentType == PaymentProfileType.BankAccount && ValidationEnabled && !ReadOnly;
            bankAccount.Visible = PaymentType == PaymentProfileType.BankAccount;

            creditAccount.ValidationEnabled = PaymentType == PaymentProfileType.CreditAccount && ValidationEnabled && !ReadOnly;
            creditAccount.Visible = PaymentType == PaymentProfileType.CreditAccount;

        }

        private UserSettings _ecommercePolicy;
        /// <summary>
        /// Fetched from "SettingsEcommercePolicy" for PanelRequest.UserID on first use, then cached
        /// for the life of this control instance.
        /// </summary>
        private UserSettings EcommercePolicy
        {
            get { return _ecommercePolicy ?? (_ecommercePolicy = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SettingsEcommercePolicy")); }
        }

        public PaymentProfileType PaymentType
        {
            // Falls back to CreditCard only when SelectedValue is null.
            get { return (PaymentProfileType)Enum.Parse(typeof(PaymentProfileType), ddlPaymentType.SelectedValue ?? PaymentProfileType.CreditCard.ToString()); }
            set
            {
                // A policy flag counts as on when it equals true.ToString() ("True") or is
                // missing; any other value, such as "False", turns that type off.
                var creditCardEnabled = EcommercePolicy["CreditCardEnabled"] == true.ToString() || EcommercePolicy["CreditCardEnabled"] == null;
                var bankAccountEnabled = EcommercePolicy["BankAccountEnabled"] == true.ToString() || EcommercePolicy["BankAccountEnabled"] == null;

                // The requested value is unioned in and always kept; of the other types only
                // CreditCard and BankAccount are listed, each when its policy is on.
                ddlPaymentType.DataSource = ES.Services.Ecommerce.GetPaymentProfileTypes(PanelRequest.UserID)
                    .Union(new PaymentProfileType[] { value })
                    .ToArray()
                    .Where(p => p == value ||
                                (p == PaymentProfileType.CreditCard) && creditCardEnabled ||
                                (p == PaymentProfileType.BankAccount) && bankAccountEnabled)
                    .Select(o => new { DisplayTitle = GetSharedLocalizedString("PaymentType." + o), ValueField = o.ToString() })
                    .ToArray();
                ddlPaymentType.DataBind();
                // Set after DataBind, because the value must be among the bound items; the
                // requested type always is, since it was unioned into the source.
                ddlPaymentType.SelectedValue = Enum.GetName(typeof(PaymentProfileType), value);

                // Makes visibility and validation follow the newly selected type.
                RefreshUi();
            }
        }    

        public EsCustomerPaymentProfile Profile
        {
            // Builds a fresh object on each read; the two items that do not match PaymentType are
            // null.
            get
            {
                // ddlCustomerType holds integer values of CustomerPaymentProfileType, the same
                // form the setter writes, so parsing it gives the enum back.
                return new EsCustomerPaymentProfile
                {
                    CreditCard = PaymentType == PaymentProfileType.CreditCard ? creditCard.Item : null,
                    BankAccount = PaymentType == PaymentProfileType.BankAccount ? bankAccount.Item : null,
                    CreditAccount = PaymentType == PaymentProfileType.CreditAccount ? creditAccount.Item : null,
                    FirstName = txtFirstName.Text.Trim(),
                    LastName = txtLastName.Text.Trim(),
                    Address = txtAddress.Text.Trim(),
                    City = txtCity.Text.Trim(),
                    Company = txtCompany.Text.Trim(),
                    Country = country.Country,
                    CustomerType = (CustomerPaymentProfileType)int.Parse(ddlCustomerType.SelectedValue),
                    Fax = txtFax.Text.Trim(),
                    Phone = txtPhone.Text.Trim(),
                    State = state.State,
                    Zip = txtZipCode.Text.Trim()
                };
            }

            set
            {
                // A profile with no payment item leaves the type list and its selection as they
                // were.
                if (value.BankAccount != null || value.CreditCard != null || value.CreditAccount != null)
                {
                    // Order of precedence is BankAccount, then CreditCard, then CreditAccount; a
                    // profile carrying both a bank account and a card is shown as BankAccount.
                    PaymentType = value.BankAccount != null
                        ? PaymentProfileType.BankAccount
                        : value.CreditCard != null
                            ? PaymentProfileType.CreditCard
                            : PaymentProfileType.CreditAccount;
                }

                // Every sub-control receives an item, a new empty one when the profile has none of
                // that kind.
                bankAccount.Item = value.BankAccount ?? new CustomerPaymentProfileBankAccount();
                creditCard.Item = value.CreditCard ?? new CustomerPaymentProfileCreditCard();
                creditAccount.Item = value.CreditAccount ?? new CustomerPaymentProfileCeditAccount();
                txtFirstName.Text = value.FirstName;
                txtLastName.Text = value.LastName;
                txtAddress.Text = value.Address;
                txtCity.Text = value.City;
                txtCompany.Text = value.Company;
                country.EditModeValue = country.Country = value.Country;
                ddlCustomerType.SelectedValue = ((int)value.CustomerType).ToString();
                txtFax.Text = value.Fax;
                txtPhone.Text = value.Phone;
                state.EditModeValue = state.State = value.State;
                txtZipCode.Text = value.Zip;

                // Run again here because PaymentType, which also refreshes, may have been skipped
                // above.
                RefreshUi();
                // A stored payment (account number, card number or credit account name present)
                // locks the type list, so the saved method cannot be switched to another type
                // here; nothing in this control turns it back on.
                if (!string.IsNullOrEmpty(value.BankAccount?.AccountNumber) ||
                    !string.IsNullOrEmpty(value.CreditCard?.CardNumber) ||
                    !string.IsNullOrEmpty(value.CreditAccount?.CreditAccountName))
                {
                    ddlPaymentType.Enabled = false;
                }      
            }
        }    

        /// <summary>
        /// Validation starts on.
        /// </summary>
        private bool _validationEnabled = true;

        public bool ValidationEnabled
        {
            get { return _validationEnabled; }
            // Each assignment reruns RefreshUi, even when the value is unchanged.
            set
            {
                _validationEnabled = value;
                RefreshUi();
            }
        }

        public string ValidationGroup
        {
            // Read from creditCard alone; the setter gives every member the same group, so any of
            // them would return the same value.
            get { return creditCard.ValidationGroup; }
            set
            {
                // One group for all validators and child selectors, so they are checked together
                // by a single submit.
                valRequiredCustomerType.ValidationGroup =
                valRequiredPaymentType.ValidationGroup =
                valRegexZipCode.ValidationGroup =
                state.ValidationGroup =
                country.ValidationGroup =
                creditCard.ValidationGroup =
                bankAccount.ValidationGroup =
                creditAccount.ValidationGroup = value;
            }
        }

        private bool _readOnly;
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                // Only a real change refreshes the UI, so setting the same value again does
                // nothing.
                if (_readOnly != value)
                {
                    _readOnly = value;
                    RefreshUi();
                    // Controls are enabled exactly when the profile is not read-only.
                    EnableControls((!value));
                }
            }
        }
    }
}
