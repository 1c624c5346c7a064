/*
 * Shows the details of one gateway transaction, identified by the RecordId request value, for the
 * selected user. Page_Load does nothing, so the labels are filled only when Rebind is called.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class EcTransaction : TalleRexControlBase
    {
        TransactionDetails _transaction;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public void Rebind()
        {
            lblIdValue.Text = Transaction.Id;
            lblAuthCodeValue.Text = Transaction.AuthCode;
            // "F" prints fixed-point with the culture's default decimal digits, so with two digits
            // 12.5 shows as "12.50".
            lblAmountValue.Text = Transaction.AuthAmount.ToString("F");
            lblResponseReasonValue.Text = Transaction.ResponseReasonDescription;
            lblStatusValue.Text = Transaction.Status;
            lblSubmitTimeValue.Text = Transaction.SubmitTime.ToString();
        }

        public string Id
        {
            get { return Request["RecordId"]; }
        }

        public TransactionDetails Transaction
        {
            get
            {
                // The details are fetched on first access and then reused for the rest of the
                // request; a null result is fetched again on the next access.
                return _transaction ??
                       (_transaction = ES.Services.Ecommerce.GetEcTransactionDetails(PanelSecurity.SelectedUserId, Id));
            }
        }
    }
}
