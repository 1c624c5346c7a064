namespace TalleRex.Portal.ExchangeServer
{
    public partial class SettingsBackupReportPolicy
    {
        protected CollapsiblePanel secPanelSettings;
        protected global::System.Web.UI.WebControls.Panel PanelSettingsPanel;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox wspMessageBox;
        protected global::System.Web.UI.WebControls.Localize locMaxLastSeenDaysCount;
        protected global::System.Web.UI.WebControls.TextBox txtMaxLastSeenDaysCount;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredMaxLastSeenDaysCount;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexMaxLastSeenDaysCount;
        protected global::System.Web.UI.WebControls.Localize locMinRestorePointsCount;
        protected global::System.Web.UI.WebControls.TextBox txtMinRestorePointsCount;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredMinRestorePointsCount;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexMinRestorePointsCount;
        protected global::System.Web.UI.WebControls.Localize locMinCopiesCount;
        protected global::System.Web.UI.WebControls.TextBox txtMinCopiesCount;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredMinCopiesCount;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexMinCopiesCount;
    }
}
