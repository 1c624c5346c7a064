/*
 * Shows one transaction's details, turns a rebind failure into a page message, and returns to the
 * selected user's transactions list on cancel.
 */
using System;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Transactions_EcDetails : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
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
            // The list is addressed by the selected user's id, not by the request's UserID.
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "transactions"));
        }
    }
}
