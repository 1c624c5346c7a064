namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesView
    {
        protected global::TalleRex.Portal.UserControls.PageTitleControl certificatesPageTitle;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.Documentation.Notes.DocumentationTabs tabs;

        protected CertificatesViewGrid certificatesViewGrid;
    }
}
