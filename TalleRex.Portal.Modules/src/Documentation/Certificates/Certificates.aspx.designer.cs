namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class Certificates
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable CertificatesDataTable;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddCertificate;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector usersPeersFilter;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector locationsFilter;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector devicesFilter;
        protected DocActions actions;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox ShowDeleted;
    }
}
