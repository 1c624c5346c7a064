namespace TalleRex.Portal.ExchangeServer
{
    public partial class DevicesSettings
    {
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.WinAgentSettings settings;
    }
}
