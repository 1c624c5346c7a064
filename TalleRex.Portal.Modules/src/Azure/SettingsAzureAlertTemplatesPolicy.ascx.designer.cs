namespace TalleRex.Portal.Azure
{
    public partial class SettingsAzureAlertTemplatesPolicy
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.Azure.UserControls.AlertTemplates AzureAlertTemplates;
    }
}
