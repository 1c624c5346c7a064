namespace TalleRex.Portal
{
    public partial class SettingsSelfCreatedCustomersPolicy
    {
        protected global::TalleRex.Portal.CollapsiblePanel secPanelSettingsImages;

        protected global::System.Web.UI.WebControls.Panel PanelSettingsImages;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.Label lblThankYouMessage;

        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor ckThankYouMessage;
    }
}
