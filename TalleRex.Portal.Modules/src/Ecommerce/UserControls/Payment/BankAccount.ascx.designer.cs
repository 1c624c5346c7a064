namespace TalleRex.Portal.Ecommerce.UserControls.Payment
{
    public partial class BankAccount
    {
        protected global::System.Web.UI.WebControls.Label lblAccountName;
        protected global::System.Web.UI.WebControls.TextBox txtAccountName;
        protected global::System.Web.UI.WebControls.Label lblAccountType;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlAccountType;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredAccountType;
        protected global::System.Web.UI.WebControls.Label lblBankName;
        protected global::System.Web.UI.WebControls.TextBox txtBankName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredBankName;
        protected global::System.Web.UI.WebControls.Label lblRouningNumber;
        protected global::System.Web.UI.WebControls.TextBox txtRoutingNumber;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredRoutingNumber;
        protected global::System.Web.UI.WebControls.Label lblAccountNumber;
        protected global::System.Web.UI.WebControls.TextBox txtAccountNumber;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredAccountNumber;
    }
}
