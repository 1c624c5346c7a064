// The controls of the invoice-terms settings screen (SettingsInvoiceTerms.cs): one field a control the code-behind names, of the type its use needs;
// DesktopModules/Ecommerce/SettingsInvoiceTerms.ascx places them.
namespace TalleRex.Portal.Ecommerce
{
    public partial class SettingsInvoiceTerms
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.GridView gvItems;
        protected global::System.Web.UI.WebControls.TextBox txtInvoiceTermName;
        protected global::System.Web.UI.WebControls.TextBox txtInvoiceTermDays;
        protected global::System.Web.UI.WebControls.Button btnAddInvoiceTerm;
        protected global::System.Web.UI.WebControls.Button btnUpdateInvoiceTerm;
    }
}
