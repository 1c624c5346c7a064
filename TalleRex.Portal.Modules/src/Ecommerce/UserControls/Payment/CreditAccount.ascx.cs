/*
 * Edits the name of a credit-account payment profile and, when the request carries a positive
 * RecordId, shows that profile's balance. The balance is fetched only on the first load, not on
 * postbacks. Item converts between the text box and a profile object, and the two validation
 * properties forward to the single required-field validator.
 */
using TalleRex.EnterpriseServer.Base.Ecommerce;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce.UserControls.Payment
{
    public partial class CreditAccount : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                rowBalance.Visible = IsEditMode;
                if (IsEditMode)
                {
                    // The balance is formatted with the fixed-point "F" specifier.
                    lblBalanceValue.Text = ES.Services.Ecommerce.GetPaymentProfileBalance(PanelSecurity.SelectedUserId, RecordId).ToString("F");
                }
            }
        }

        private int RecordId => PanelRequest.GetInt("RecordId");

        private bool IsEditMode => RecordId > 0;

        public CustomerPaymentProfileCeditAccount Item
        {
            get
            {
                // Each read builds a new profile holding only the trimmed name; the setter leaves
                // the box empty when given null.
                return new CustomerPaymentProfileCeditAccount
                {
                    CreditAccountName = txtCreditAccountName.Text.Trim()
                };
            }
            set
            {
                txtCreditAccountName.Text = value?.CreditAccountName;
            }
        }

        public string ValidationGroup
        {
            get { return valRequiredCreditAccountName.ValidationGroup; }
            set { valRequiredCreditAccountName.ValidationGroup = value; }
        }

        public bool ValidationEnabled
        {
            get { return valRequiredCreditAccountName.Enabled; }
            set { valRequiredCreditAccountName.Enabled = value; }
        }
    }
}
