namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class CloudFoldersOverageReport
    {
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.TextBox txtOrganizationId;
        protected global::System.Web.UI.WebControls.Label lblIncludeSharedFolders;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkIncludeSharedFolders;
        protected global::System.Web.UI.WebControls.Label lblIncludePersonalFolders;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkIncludePersonalFolders;
    }
}
