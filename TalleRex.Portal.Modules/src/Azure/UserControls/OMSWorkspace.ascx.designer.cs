namespace TalleRex.Portal.Azure.UserControls
{
    public partial class OMSWorkspace
    {
        protected CollapsiblePanel colOMSWorkspace;
        protected global::System.Web.UI.WebControls.Panel panelOMSWorkspace;
        protected global::System.Web.UI.WebControls.HiddenField hdSelectedLocation;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl fgWorkspaces;
        protected global::System.Web.UI.WebControls.Label lblWorkspaces;
        protected global::System.Web.UI.WebControls.DropDownList ddlWorkspaces;
        protected global::System.Web.UI.WebControls.Label lblResourceGroup;
        protected global::System.Web.UI.WebControls.DropDownList dlResourceGroup;
        protected global::System.Web.UI.WebControls.Label lblResourceGroupName;
        protected global::System.Web.UI.WebControls.TextBox txtResourceGroupName;
        protected global::System.Web.UI.WebControls.Label lblLocation;
        protected global::System.Web.UI.WebControls.DropDownList dlAzureLocation;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label lblWorkspaceName;
        protected global::System.Web.UI.WebControls.TextBox txtWorkspaceName;
        protected global::System.Web.UI.WebControls.Label lblSku;
        protected global::System.Web.UI.WebControls.DropDownList ddlSku;
        protected global::System.Web.UI.WebControls.Label lblDataRetention;
        protected global::System.Web.UI.WebControls.TextBox txtDataRetention;
        protected global::System.Web.UI.WebControls.RangeValidator vlRetentionData;
        protected CollapsiblePanel colWindowsEventLogs;
        protected global::System.Web.UI.WebControls.Panel panelcolWindowsEventLogs;
        protected global::System.Web.UI.WebControls.Label lblApplication;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkApplication;
        protected global::System.Web.UI.WebControls.Label lblSystem;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSystem;
        protected global::System.Web.UI.WebControls.Label lblTalleRex;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkTalleRex;
        protected global::System.Web.UI.WebControls.Label lblCYNEDEXAutopilot;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkCYNEDEXAutopilot;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btCreateWorkspace;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btRemoveWorkspace;
    }
}
