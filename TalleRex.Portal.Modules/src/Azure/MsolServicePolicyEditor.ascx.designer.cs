namespace TalleRex.Portal.Azure
{
    public partial class MsolServicePolicyEditor
    {
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected global::System.Web.UI.UpdatePanel MsolServicePropertiesPanel;
        protected global::System.Web.UI.WebControls.Localize locDefaultDomain;
        protected global::System.Web.UI.WebControls.TextBox txtDefaultDomain;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.Localize locPartnerUsername;
        protected global::System.Web.UI.WebControls.TextBox txtPartnerUsername;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
        protected global::System.Web.UI.WebControls.Localize locPasswordExpirationTime;
        protected global::System.Web.UI.WebControls.Label lblPasswordExpirationTime;
        protected global::System.Web.UI.WebControls.Label locAzureCurrency;
        protected global::System.Web.UI.WebControls.TextBox txtAzureCurrency;
        protected global::System.Web.UI.WebControls.Label locAzureRegion;
        protected global::System.Web.UI.WebControls.TextBox txtAzureRegion;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlMsolServices;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnTestMsolService;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divError;
        protected global::System.Web.UI.WebControls.Literal litErrorMessage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSuccess;
        protected global::System.Web.UI.WebControls.Literal litSuccesssMessage;
        protected global::System.Web.UI.WebControls.Panel pnlDeleteMsolServiceSettings;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDeleteMsolServicesSettings;
    }
}
