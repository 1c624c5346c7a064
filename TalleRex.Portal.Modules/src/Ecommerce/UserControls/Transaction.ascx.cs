/*
 * Shows one payment transaction, the row returned for RecordId and the selected user. The labels
 * and attachment lists are filled only on the first request; on postbacks they keep their values
 * through view state and the row is not fetched.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class Transaction : TalleRexControlBase
    {
        protected ImageUpload imageAttachment;
        private DataRow _item;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
                return;

            // display payment transaction information
            lblIdValue.Text = Item["Id"].ToString();
            lblRelatedEntityNameValue.Text = Item["RelatedEntityName"].ToString();
            LblProductNameValue.Text = Item["ProductName"].ToString();
            lblTransactionIdValue.Text = Item["TransactionId"].ToString();
            lblCheckNumberValue.Text = Item["CheckNumber"].ToString();
            lblTransactionTypeNameValue.Text = Item["TransactionTypeName"].ToString();
            lblPaymentProfileNameValue.Text = Item["PaymentProfileName"].ToString();
            // Numeric values print in fixed-point format, and a DBNull value prints as an empty
            // string.
            lblStartBalanceValue.Text = $"{Item["StartBalance"]:f}";
            lblEndBalanceValue.Text = $"{Item["EndBalance"]:f}";
            lblAmountValue.Text = $"{Item["Amount"]:f}";
            lblCommentValue.Text = Item["Comment"].ToString();
            lblCreatedAtValue.Text = Item["CreatedAt"].ToString();

            // display attachments
            imageAttachment.FileIds = fileAttachment.FileIds = ((Item["Attachments"].ToString() != string.Empty
                ? Item["Attachments"].ToString().Split(',').Select(o => int.Parse(o.Trim())).ToArray()
                : null));

            // display table row if information is filled
            rowTransactionId.Visible = !string.IsNullOrEmpty(lblTransactionIdValue.Text);
            // A value that was empty or DBNull leaves its label empty, so its row is hidden.
            rowCheckNumber.Visible = !string.IsNullOrEmpty(lblCheckNumberValue.Text);
        }

        private DataRow Item
        {
            get
            {
                // The first row of the returned table is cached for the request, so the labels
                // above trigger only one service call.
                return _item ?? (_item = ES.Services.Ecommerce.GetTransactionsRow(PanelSecurity.SelectedUserId, RecordId).Rows[0]);
            }
        }

        public int RecordId
        {
            get
            {
                // Read from the request on each access.
                return PanelRequest.GetInt("RecordId");
            }
        }
    }
}
