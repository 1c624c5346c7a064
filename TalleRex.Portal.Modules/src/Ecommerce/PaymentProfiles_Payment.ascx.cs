/*
 * Submits a payment into a payment profile's credit account from one of the user's non-local
 * profiles, then returns to that profile's edit page. Unlike the offline form, the list has no
 * blank entry, a profile must be chosen, and no attachments are sent.
 */
using System;
using System.Linq;

namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_Payment : TalleRexModuleBase
    {
        private TalleRex.EnterpriseServer.Base.Ecommerce.EsCustomerPaymentProfile _paymentProfile;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindPaymentProfiles();
                lblCaption.Text = PaymentProfile.CreditAccount.CreditAccountName;
            }
        }

        private void BindPaymentProfiles()
        {
            var cards = ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                .Where(o => !o.IsLocal())
                .Select(o => new { Caption = o.ToString(), o.Id }).ToArray();

            // A selection made before rebinding is restored when it is not empty.
            var markedCard = ddlPaymentProfile.SelectedValue;
            ddlPaymentProfile.DataSource = cards;
            ddlPaymentProfile.DataBind();

            if (!String.IsNullOrEmpty(markedCard))
                ddlPaymentProfile.SelectedValue = markedCard;
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // int.Parse throws if no profile is selected, for example when the user has none.
                // The catch shows this as an error instead of posting a payment.
                ES.Services.Ecommerce.ProcessPaymentProfilePayment(PanelSecurity.SelectedUserId, RecordId,
                    int.Parse(ddlPaymentProfile.SelectedValue), decimal.Parse(txtAmount.Text.Trim()), txtComment.Text);
                RedirectToSubscription();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Fetched lazily and kept for the rest of the request; the page reads only the credit
        /// account name from it.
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
