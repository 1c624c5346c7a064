namespace TalleRex.Portal.Azure
{
    public partial class OMSWorkspacePolicyEditor
    {
        protected global::System.Web.UI.UpdatePanel OMSWorkspacePanel;
        protected global::System.Web.UI.WebControls.Label lblApplication;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkApplication;
        protected global::System.Web.UI.WebControls.Label lblSystem;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSystem;
        protected global::System.Web.UI.WebControls.Label lblTalleRex;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkTalleRex;
        protected global::System.Web.UI.WebControls.Label lblCYNEDEXAutopilot;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkCYNEDEXAutopilot;
    }
}
