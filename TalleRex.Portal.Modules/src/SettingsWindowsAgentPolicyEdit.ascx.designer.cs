namespace TalleRex.Portal
{
	public partial class SettingsWindowsAgentPolicyEdit
	{
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::ValreLor.Portal.ExchangeServer.UserControls.WinAgentSettingsEdit settings;
	}
}
