/*
 * Sets the subscription's caption on the first load and, on cancel, returns to that subscription's
 * transaction list.
 */
using System;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Transactions_Edit : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, SubscriptionId);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToList();
        }

        private void RedirectToList()
        {
            // As on the details page, ParentId is added only when non-zero, so 0 contributes only
            // an empty argument.
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_transactions", "RecordId=" + SubscriptionId.ToString(), ParentId == 0 ? "" : "ParentId=" + ParentId.ToString()));
        }

        public int SubscriptionId => PanelRequest.GetInt("SubscriptionId");

        public int ParentId => PanelRequest.GetInt("ParentId");
    }
}
