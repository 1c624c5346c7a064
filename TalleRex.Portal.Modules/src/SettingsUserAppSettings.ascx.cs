/*
 * Edits one user setting, the not-contacted-days policy value, copying the stored text into a text
 * box on bind and back on save.
 */
namespace TalleRex.Portal
{
	using TalleRex.EnterpriseServer;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	
	public partial class SettingsBelnetiaPolicy : TalleRexControlBase, IUserSettingsEditorControl
	{
		internal static readonly string BelnetiaNotContactedDaysPolicyName = "BelnetiaNotContactedDaysPolicy";

		public void BindSettings(UserSettings settings)
		{
			ModuleTitleName("SettingsBelnetiaPolicy");

			txtNotContactedDays.Text = settings[BelnetiaNotContactedDaysPolicyName];
		}

		public void SaveSettings(UserSettings settings)
		{
			// The text is stored as typed, with no default or number parsing applied here.
			settings[BelnetiaNotContactedDaysPolicyName] = txtNotContactedDays.Text;
		}
	}
}
