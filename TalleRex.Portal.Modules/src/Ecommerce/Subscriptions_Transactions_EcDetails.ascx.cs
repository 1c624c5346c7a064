/*
 * Shows one transaction's details under the subscription's caption, reporting a failed rebind as a
 * page message, and returns to the subscription's transaction list on cancel.
 */
using System;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Transactions_EcDetails : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, SubscriptionId);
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
            // ParentId is forwarded only when it is non-zero; with 0 an empty string is passed
            // instead, so SubscriptionId 5 and ParentId 0 pass RecordId=5 and an empty argument.
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_transactions", "RecordId=" + SubscriptionId.ToString(), ParentId == 0 ? "" : "ParentId=" + ParentId.ToString()));
        }

        public int SubscriptionId => PanelRequest.GetInt("SubscriptionId");

        public int ParentId => PanelRequest.GetInt("ParentId");
    }
}
