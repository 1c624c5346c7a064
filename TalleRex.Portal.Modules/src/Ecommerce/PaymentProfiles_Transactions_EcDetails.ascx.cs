/*
 * Shows one transaction's details for a payment profile under its credit account name, and returns
 * to that profile's transaction list on cancel.
 */
using System;

namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_Transactions_EcDetails : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lblCaption.Text = ES.Services.Ecommerce.GetCustomerPaymentProfile(PanelSecurity.SelectedUserId, PaymentProfileId).CreditAccount.CreditAccountName;
                // Only the rebind is guarded: a failing caption lookup above escapes, while a
                // rebind failure becomes a page message.
                try
                {
                    transaction.Rebind();
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("REQUEST_COMPLETE", ex);
                }
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToList();
        }

        private void RedirectToList()
        {
            // RecordId here carries the profile id, which is what the list page reads.
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles_transactions", "RecordId=" + PaymentProfileId.ToString()));
        }

        public int PaymentProfileId => PanelRequest.GetInt("PaymentProfileId");
    }
}
