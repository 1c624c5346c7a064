using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
	/// <summary>
	/// Reads the Bot Policy kill switches the guarded actions key off.
	/// </summary>
	public sealed class BotPolicyGuardedActionPolicy : IGuardedActionPolicy
	{
		// The Bot Policy is read from the settings of this user.
		private const int BotPolicyUserId = 1;

		private Defer<IUserController> userController;
		private ITaskManager taskManager;

		public BotPolicyGuardedActionPolicy(Defer<IUserController> userController, ITaskManager taskManager)
		{
			this.userController = userController;
			this.taskManager = taskManager;
		}

		public bool IsEnabled(string botPolicyKey)
		{
			// A null or blank key is always off, without reading settings.
			if (string.IsNullOrWhiteSpace(botPolicyKey))
			{
				return false;
			}

			try
			{
				// Settings are read on every call, so a switch change takes effect on the next
				// check.
				UserSettings settings = userController.Value.GetUserSettingsBehalfOfUser(BotPolicyUserId, UserSettings.BOT_POLICY);

				return settings != null && settings.GetBoolOrDefault(botPolicyKey, false);
			}
			catch (Exception ex)
			{
				// Any failure reading the policy is logged and treated as off, so guarded actions
				// fail closed.
				taskManager.WriteError(ex, "The Bot Policy could not be read; the guarded action switch " + botPolicyKey + " is treated as off");

				return false;
			}
		}
	}
}
