/*
 * Adds no load behaviour; its cancel button returns to the selected user's transactions list.
 */
using System;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Transactions_Edit : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToList();
        }

        private void RedirectToList()
        {
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "transactions"));
        }
    }
}
