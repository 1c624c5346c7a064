namespace TalleRex.Portal.StorageSpaces
{
    public partial class StorageMigrationFolders
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.StorageSpaces.UserControls.StorageMigrationTabs tabs;

        protected global::System.Web.UI.WebControls.Label lblOrg;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlOrganization;

        protected global::System.Web.UI.WebControls.Label lblDestinationService;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDestinationServices;

        protected global::System.Web.UI.WebControls.Label lblStorageSpace;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDestinationSpace;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox WizardMessageBox;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ArchivesPanel;

        protected global::System.Web.UI.WebControls.Localize descriptionArchiveWizard;

        protected global::TalleRex.Portal.SkinControls.CynedexDataTable Table;

        protected global::System.Web.UI.WebControls.Localize locOrgFolders;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnStep1;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnStep2;
    }
}
