// The controls of the credit-limit screen (CreditLimit.cs): one field a control the code-behind names, of the type its
// use needs; DesktopModules/Ecommerce/CreditLimit.ascx places them.
namespace TalleRex.Portal.Ecommerce
{
    public partial class CreditLimit
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.CheckBox chkEnableCredit;
        protected global::System.Web.UI.WebControls.Label lblCreditLimitValue;
        protected global::System.Web.UI.WebControls.TextBox txtCreditLimitValue;
        protected global::System.Web.UI.WebControls.Label lblSuspendSubscriptions;
        protected global::System.Web.UI.WebControls.CheckBox chkSuspendSubscriptions;
        protected global::System.Web.UI.WebControls.CheckBox chkUseTestEnvironment;
        protected global::System.Web.UI.WebControls.CheckBox chkDomainRegistrarTestMode;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowInvoiceTerms;
        protected global::System.Web.UI.WebControls.Label lblInvoiceTermsValue;
        protected global::System.Web.UI.WebControls.DropDownList ddlInvoiceTerms;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredTerm;
        protected global::TalleRex.Portal.ItemButtonPanel buttonPanel;
    }
}
