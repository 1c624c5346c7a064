/*
 * Hands binding and saving to the nested settings control, ignoring the UserSettings passed in. It
 * shows a completion message after a successful save, or on a first load that carries a created
 * value.
 */
using System;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public partial class SettingsWindowsAgentPolicyEdit : TalleRexControlBase, IUserSettingsEditorControl
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!IsPostBack && Request["created"] != null)
			{
				messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
			}
		}

		public void BindSettings(UserSettings s)
		{
			settings.BindSettings();
		}

		public void SaveSettings(UserSettings s)
		{
			if(settings.SaveSettings())
				messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
		}
	}
}
