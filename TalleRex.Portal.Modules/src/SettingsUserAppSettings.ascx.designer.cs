namespace TalleRex.Portal
{
	public partial class SettingsBelnetiaPolicy
	{
		protected global::TalleRex.Portal.CollapsiblePanel secPanelSettings;

		protected global::System.Web.UI.WebControls.Panel PanelSettingsPanel;

		protected global::System.Web.UI.WebControls.Label lblNotContactedDays;

		protected global::System.Web.UI.WebControls.TextBox txtNotContactedDays;
	}
}
