namespace TalleRex.Portal.ExchangeServer
{
    public partial class DevicesSettingsEdit
    {
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::ValreLor.Portal.ExchangeServer.UserControls.WinAgentSettingsEdit settingsEdit;
        protected ItemButtonPanel buttonPanel;
    }
}
