namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineUm
    {
        protected global::System.Web.UI.ScriptManagerProxy scriptManagerProxy;

        protected global::System.Web.UI.WebControls.Panel MainPanel;

        protected global::System.Web.UI.WebControls.Label ModelLabelText;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlUmPolicies;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowExtensionNumber;

        protected global::System.Web.UI.WebControls.Label lblExtensionNumber;

        protected global::System.Web.UI.WebControls.TextBox txtExtensionNumber;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valExtensionNumber;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegExtensionNumber;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowResourceIdentifier;

        protected global::System.Web.UI.WebControls.Label lblResourceIdentifier;

        protected global::System.Web.UI.WebControls.TextBox txtResourceIdentifier;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqResourceIdentifier;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegResourceIdentifier;
    }
}
