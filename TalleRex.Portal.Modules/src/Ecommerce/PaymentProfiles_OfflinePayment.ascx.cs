/*
 * Records an offline payment into a payment profile's credit account, optionally tied to one of
 * the user's non-local profiles, then returns to the profile's edit page. The first request fills
 * the profile list and the caption. Save passes the chosen profile id or null, the amount, the
 * comment and the attachment ids to the service, and shows any error on the page.
 */
using System;
using System.Linq;

namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_OfflinePayment : TalleRexModuleBase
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

        /// <summary>
        /// Both sequences project to the same anonymous shape, which lets Union combine them. Union
        /// also drops duplicates by value and keeps the blank entry first.
        /// </summary>
        private void BindPaymentProfiles()
        {
            // A blank first entry with an empty Id lets the payment be recorded without linking it
            // to a card.
            var cards = new[] { new { Caption = "", Id = "" } }
                .Union(ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                .Where(o => !o.IsLocal())
                .Select(o => new { Caption = o.ToString(), Id = o.Id.ToString() })).ToArray();

            // A selection made before rebinding is put back afterwards when it is not empty, so a
            // chosen profile survives the rebind.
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
                // An empty selection (the blank entry) becomes null; otherwise the value is parsed
                // as the profile id, so "42" becomes 42.
                ES.Services.Ecommerce.ProcessPaymentProfileOfflinePayment(PanelSecurity.SelectedUserId, RecordId,
                    !String.IsNullOrEmpty(ddlPaymentProfile.SelectedValue) ? (int?)int.Parse(ddlPaymentProfile.SelectedValue) : null,
                    decimal.Parse(txtAmount.Text.Trim()), txtComment.Text, fileAttachment.FileIds);
                RedirectToSubscription();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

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
