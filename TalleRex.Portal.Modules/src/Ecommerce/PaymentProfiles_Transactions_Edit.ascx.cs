/*
 * Displays one payment profile transaction read-only. Labels are filled from a single row, and the
 * row's attachment ids go to both a file control and an image control. Cancel returns to the
 * profile's transaction list.
 */
using System;
using System.Data;
using System.Linq;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_Transactions_Edit : TalleRexModuleBase
    {
        private DataRow _transaction;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lblCaption.Text = ES.Services.Ecommerce.GetCustomerPaymentProfile(PanelSecurity.SelectedUserId, PaymentProfileId).CreditAccount.CreditAccountName;

                lblIdValue.Text = Transaction["Id"].ToString();
                lblTransactionIdValue.Text = Transaction["TransactionId"].ToString();
                lblTransactionTypeNameValue.Text = Transaction["TransactionTypeName"].ToString();
                lblPaymentProfileNameValue.Text = Transaction["PaymentProfileName"].ToString();
                // The f format shows the balances and the amount in fixed-point notation.
                lblStartBalanceValue.Text = $"{Transaction["StartBalance"]:f}";
                lblEndBalanceValue.Text = $"{Transaction["EndBalance"]:f}";
                lblAmountValue.Text = $"{Transaction["Amount"]:f}";
                lblCommentValue.Text = Transaction["Comment"].ToString();
                lblCreatedAtValue.Text = Transaction["CreatedAt"].ToString();

                // DBNull converts to an empty string, so a missing or empty column gives null.
                // Otherwise the ids are comma-separated, so "12, 7" becomes [12, 7] after
                // trimming. An empty segment, as in "3,,4", makes Int32.Parse throw.
                var attachments = Transaction["Attachments"].ToString() == "" ? null :
                    Transaction["Attachments"].ToString().Split(',').Select(o => Int32.Parse(o.Trim())).ToArray();

                fileAttachment.FileIds = imageAttachment.FileIds = attachments;
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToList();
        }

        private void RedirectToList()
        {
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles_transactions", "RecordId=" + PaymentProfileId.ToString()));
        }

        /// <summary>
        /// Loaded once per request and reduced to the first row of the table returned for RecordId,
        /// which is the transaction id, not the profile id.
        /// </summary>
        private DataRow Transaction => _transaction ?? (_transaction = ES.Services.Ecommerce.GetPaymentProfileTransactionsRow(PanelSecurity.SelectedUserId, RecordId).Rows[0]);

        public int RecordId => PanelRequest.GetInt("RecordId");

        public int PaymentProfileId => PanelRequest.GetInt("PaymentProfileId");
    }
}
