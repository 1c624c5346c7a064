/*
 * Lets the user raise or lower the balance of a payment profile's credit account, then returns to
 * that profile's edit page. The first request shows the account name and current balance. Save
 * sends a signed amount with the comment and attachment ids, and any service error is shown on the
 * page instead of redirecting.
 */
using System;

namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_Adjustment : TalleRexModuleBase
    {
        private TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile _paymentProfile;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lblCaption.Text = PaymentProfile.CreditAccount.CreditAccountName;
                lblCurrentBalanceValue.Text = ES.Services.Ecommerce.GetPaymentProfileBalance(PanelSecurity.SelectedUserId, RecordId).ToString("F");
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Selection "1" keeps the amount positive and any other value negates it, so the
                // text " 25.50 " with the other option becomes -25.50.
                decimal amount = ((ddlAdjustmenType.SelectedValue == "1" ? 1 : -1) * decimal.Parse(txtAmount.Text.Trim()));
                ES.Services.Ecommerce.AdjustPaymentProfileBalance(PanelSecurity.SelectedUserId, RecordId, amount, txtComment.Text, fileAttachment.FileIds);
                RedirectToSubscription();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Cached in the field so the profile is fetched at most once per request.
        /// </summary>
        private TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile PaymentProfile => _paymentProfile ?? (_paymentProfile = ES.Services.Ecommerce.GetCustomerPaymentProfile(PanelSecurity.SelectedUserId, RecordId));

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToSubscription();
        }

        public int RecordId => PanelRequest.GetInt("RecordId");

        private void RedirectToSubscription()
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_edit", "RecordId=" + RecordId.ToString()));
        }
    }
}
