namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesHistory
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.Documentation.Certificates.CertificatesLogTabs tabs;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.SkinControls.CynedexDataTable CertificatesHistoryDataTable;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::System.Web.UI.WebControls.Label lblCertificate;

        protected global::System.Web.UI.WebControls.TextBox txtCertificate;
    }
}
