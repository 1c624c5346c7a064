/*
 * Lists the transactions of one payment profile in a pageable grid, captioned with the profile's
 * credit account name, with links to each transaction's details. This code sets only the page size
 * and triggers binding, on the first load and whenever the page-size list changes.
 */
using System;

namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_Transactions : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindGridView();
                lblCaption.Text = ES.Services.Ecommerce.GetCustomerPaymentProfile(PanelSecurity.SelectedUserId, RecordId).CreditAccount.CreditAccountName;
                paymentProfileTab.IsLocalPaymentProfile = true;
            }
        }

        public string GetDisplayUrl(int id)
        {
            // Both links carry paymentProfileId so the target page can return to this list.
            return EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_transactions_edit", "recordId=" + id.ToString(), "paymentProfileId=" + RecordId);
        }

        public string GetEcDetailsDisplayUrl(string id)
        {
            // An empty id yields null, so such rows get no link.
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }
            return EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_transactions_ecdetails", "recordId=" + id, "paymentProfileId=" + RecordId);
        }

        private int RecordId => PanelRequest.GetInt("RecordId");

        private void BindGridView()
        {
            // 10 is passed to Utils.ParseInt as the fallback page size.
            gvItems.PageSize = Utils.ParseInt(ddlItemsPerPage.SelectedValue, 10);
            gvItems.DataBind();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            GoBack();
        }

        private void GoBack()
        {
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles"));
        }

        protected void ddlItemsPerPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindGridView();
        }
    }
}
