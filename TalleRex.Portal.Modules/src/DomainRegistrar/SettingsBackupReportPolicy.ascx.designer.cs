namespace TalleRex.Portal.DomainRegistrar
{
    public partial class SettingsBackupReportPolicy
    {
        protected CollapsiblePanel secPanelSettings;

        protected System.Web.UI.WebControls.Panel PanelSettingsPanel;

        protected TalleRex.Portal.UserControls.SimpleMessageBox wspMessageBox;

        protected System.Web.UI.WebControls.Localize locTopLevelDomains;

        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnTopLevelDomains;

        protected System.Web.UI.WebControls.TextBox txtTopLevelDomain;
    }
}
