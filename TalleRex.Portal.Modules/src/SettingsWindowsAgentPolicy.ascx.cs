/*
 * Settings editor whose bind and save steps are empty, so it neither reads nor changes the user
 * settings.
 */
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public partial class SettingsWindowsAgentPolicy : TalleRexControlBase, IUserSettingsEditorControl
	{
		public void BindSettings(UserSettings settings)
		{
		}

		public void SaveSettings(UserSettings settings)
		{
			
		}
	}
}
