namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesViewGrid
    {
        protected global::System.Web.UI.WebControls.HiddenField hdnReturnViewUrl;
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable CertificatesDataTable;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddCertificate;
        protected DocActions actions;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox ShowDeleted;
    }
}
