namespace TalleRex.Portal.Ecommerce.UserControls.Payment
{
    public partial class CreditAccount
    {
        protected global::System.Web.UI.WebControls.Label lblCreditAccountName;
        protected global::System.Web.UI.WebControls.TextBox txtCreditAccountName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredCreditAccountName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowBalance;
        protected global::System.Web.UI.WebControls.Label lblBalance;
        protected global::System.Web.UI.WebControls.Label lblBalanceValue;
    }
}
