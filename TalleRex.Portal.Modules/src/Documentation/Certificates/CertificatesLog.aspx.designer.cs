namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesLog
    {
        protected global::TalleRex.Portal.Documentation.Certificates.CertificatesLogTabs tabs;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.SkinControls.CynedexDataTable CertificatesLogDataTable;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
    }
}
