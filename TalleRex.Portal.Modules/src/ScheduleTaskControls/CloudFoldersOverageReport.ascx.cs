/*
 * Edits four parameters of a scheduled task: a recipient email, an organization id, and two
 * checkboxes for including shared and personal folders. SetParameters loads each control from the
 * stored parameters under its own id. GetParameters returns them in a fixed order: email,
 * organization id, shared, personal.
 */
namespace TalleRex.Portal.ScheduleTaskControls
{
    using System;
    using TalleRex.EnterpriseServer;
    using TalleRex.Portal.UserControls.ScheduleTaskView;

    public partial class CloudFoldersOverageReport : EmptyView
    {
        private readonly string EMAIL = "EMAIL";
        private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";
        private readonly string INCLUDE_SHARED_FOLDERS = "INCLUDE_SHARED_FOLDERS";
        private readonly string INCLUDE_PERSONAL_FOLDERS = "INCLUDE_PERSONAL_FOLDERS";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Cleared on the first load only, so a value entered by the user survives the postback
            // unless SetParameters fills it again later.
            if (!Page.IsPostBack)
                txtOrganizationId.Text = "";
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            this.SetParameter(txtEmail, EMAIL);
            this.SetParameter(txtOrganizationId, ORGANIZATION_ID);
            this.SetParameter(chkIncludeSharedFolders, INCLUDE_SHARED_FOLDERS);
            this.SetParameter(chkIncludePersonalFolders, INCLUDE_PERSONAL_FOLDERS);
        }

        /// <summary>
        /// Each value is read back under the same id SetParameters used, so a saved task reloads
        /// into the same controls.
        /// </summary>
        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var emailParameter = GetParameter(txtEmail, EMAIL);
            var organizationIdParameter = GetParameter(txtOrganizationId, ORGANIZATION_ID);
            var includeSharedFolders = GetParameter(chkIncludeSharedFolders, INCLUDE_SHARED_FOLDERS);
            var includePersonalFolders = GetParameter(chkIncludePersonalFolders, INCLUDE_PERSONAL_FOLDERS);

            return new[] { emailParameter, organizationIdParameter, includeSharedFolders, includePersonalFolders };
        }
    }
}
