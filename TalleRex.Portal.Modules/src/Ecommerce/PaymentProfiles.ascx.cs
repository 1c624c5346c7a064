/*
 * Shows the selected user's payment profiles in a grid and handles adding and deleting them. The
 * grid is filled on the first request only and refilled after each delete attempt, while the cart
 * icon's visibility is recomputed on every request, postbacks included. Both the add button and
 * the row links lead to the payment_profiles_edit page, with a record id only for an existing
 * profile.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindGridView();
            }

            ShoppingCartIcon.Visible = !ShoppingCartIcon.IsEmpty();
        }

        public string GetDisplayUrl(string id)
        {
            return EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_edit", "recordId=" + id);
        }

        private void BindGridView()
        {
            // The labels are read once, before the projection, so each row reuses them. A profile
            // with a card is labelled as a card even if it also has a bank account, and one with
            // neither is labelled as a credit account.
            var creditCard = GetLocalizedString("PaymentType_CreditCard");
            var bankAccount = GetLocalizedString("PaymentType_BankAccount");
            var creditAccount = GetLocalizedString("PaymentType_CreditAccount");
            gvItems.DataSource = ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                .Select(o => new
                {
                    Caption = o.ToString(false),
                    PaymentType = o.CreditCard != null ? creditCard : (o.BankAccount != null ? bankAccount : creditAccount),
                    o.Id
                })
                .ToArray();
            gvItems.DataBind();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "payment_profiles_edit"));
        }

        protected void gvItems_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                try
                {
                    ES.Services.Ecommerce.DeleteCustomerPaymentProfile(PanelSecurity.SelectedUserId, int.Parse(e.CommandArgument.ToString()));
                    ShowSuccessMessage("REQUEST_COMPLETE");
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("REQUEST_COMPLETE", ex);
                }
                // Rebinding after success or failure keeps the grid in step with the server.
                BindGridView();
            }
        }
    }
}
