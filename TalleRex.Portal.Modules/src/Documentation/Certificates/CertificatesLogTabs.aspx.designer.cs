namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesLogTabs
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}
