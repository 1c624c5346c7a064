/*
 * Hosts a modal for creating or editing a payment profile for PanelSecurity.SelectedUserId. A
 * postback whose __EVENTARGUMENT is edit_payment_profile or create_payment_profile loads the form
 * through BindPaymentProfile, which records the mode in hdMode. The Update button then calls Save,
 * which reads hdMode and hdPaymentProfileId to choose between the update and create service calls.
 * The outcome goes out through ProfileUpdatedSuccess or ProfileUpdatedWithError and through
 * hdProfileUpdateError, which Page_Load clears on every request.
 */
using System;
using System.Web.UI;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Ecommerce;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class PaymentProfilePopup : TalleRex.Portal.TalleRexControlBase
    {
		public string PaymentProfileId
		{ 
			set { hdPaymentProfileId.Value = value; }
		}

        public event EventHandler ProfileUpdatedSuccess;
        public event EventHandler ProfileUpdatedWithError;

		/// <summary>
		/// Page_Load recomputes btnEditProfile.Visible from hdPaymentProfileId, so a call made
		/// before this control's Page_Load is overwritten.
		/// </summary>
		public void ShowEditProfile(bool show)
		{ btnEditProfile.Visible = show; }

		protected void Page_Load(object sender, EventArgs e)
        {
            btnEditProfile.Visible = !String.IsNullOrEmpty(hdPaymentProfileId.Value);

            var param = Request["__EVENTARGUMENT"];
		    if (param == "edit_payment_profile")
		    {
                BindPaymentProfile(true);
            }
            if (param == "create_payment_profile")
            {
                BindPaymentProfile(false);
            }
            // Page_Load runs before click handlers, so the flag stays empty unless
            // btnModalUpdate_Click sets it later in the same request.
            hdProfileUpdateError.Value = "";
        }

        protected void btnModalUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                if (Save())
                {
                    ProfileUpdatedSuccess?.Invoke(this, new EventArgs());
                }
                else
                {
                    ProfileUpdatedWithError?.Invoke(this, new EventArgs());
                    hdProfileUpdateError.Value = "error";
                }
            }
            catch (Exception ex)
            {
                // A thrown service error shows a message but raises neither event.
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
                hdProfileUpdateError.Value = "error";
            }
        }
        
   
		public bool Save()
		{
			// Validates the popup's own group, which its profile form and Update button share.
			Page.Validate(paymentProfile.ValidationGroup);
			if (!Page.IsValid)
				return false;

			EsCustomerPaymentProfile profile = paymentProfile.Profile;


			// An empty hidden id becomes 0; a non-numeric value makes int.Parse throw, which
			// reaches the catch in btnModalUpdate_Click.
			profile.Id = String.IsNullOrEmpty(hdPaymentProfileId.Value) ? 0 : int.Parse(hdPaymentProfileId.Value);

			// Any mode other than "edit", including an empty one, creates a new profile.
			if (hdMode.Value == "edit")
			{ ES.Services.Ecommerce.UpdateCustomerPaymentProfile(PanelSecurity.SelectedUserId, profile); }
			else
			{ ES.Services.Ecommerce.CreateCustomerPaymentProfile(PanelSecurity.SelectedUserId, profile); }

			return true; 
		}
		
		
		private void BindPaymentProfile(bool editMode)
        {
            if (!editMode)
            {
                // Create mode prefills the form from the cached user; only the payment detail
                // matching the default type is instantiated, and both stay null for any other
                // type.
                var user = UsersHelper.GetCachedUserById(PanelSecurity.SelectedUserId);
                var paymentProfileType = ES.Services.Ecommerce.GetDefaultPaymentProfileType(PanelSecurity.SelectedUserId);

                paymentProfile.Profile = new EsCustomerPaymentProfile
                {
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    Company = user.CompanyName,
                    Phone = user.PrimaryPhone,
                    Fax = user.Fax,
                    Address = user.Address,
                    City = user.City,
                    State = user.State,
                    Zip = user.Zip,
                    Country = user.Country,
                    BankAccount = paymentProfileType == PaymentProfileType.BankAccount ? new CustomerPaymentProfileBankAccount() : null,
                    CreditCard = paymentProfileType == PaymentProfileType.CreditCard ? new CustomerPaymentProfileCreditCard() : null
                };

                paymentProfile.PaymentTypeList.Enabled = true;
                hdMode.Value = "create";
            }
            else
            {
                EsCustomerPaymentProfile profile = ES.Services.Ecommerce.GetCustomerPaymentProfile(PanelSecurity.SelectedUserId, int.Parse(hdPaymentProfileId.Value));
                paymentProfile.Profile = profile;
                // Editing loads the stored profile and locks the payment type list.
                paymentProfile.PaymentTypeList.Enabled = false;
                hdMode.Value = "edit";
            }

            // Refreshes the update panel so the partial postback renders the newly bound form.
            panelProfile.Update();
        }
    }
}
