namespace TalleRex.Portal.ExchangeServer
{
    public partial class BackupSettings
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected SettingsBackupReportPolicy settings;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary valSummary;
    }
}
