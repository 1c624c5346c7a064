/*
 * Builds the peer two-factor code letter model, carrying the code, the user and the priority read
 * from the "PeerTwoFactorCodeLetter" settings.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public static class PeerTwoFactorCodeLetterExtension
	{
		public static PeerTwoFactorCodeLetter GetModel(int settingUserId, UserInfo user, string code, IUserController userController)
		{
			// Settings are read for settingUserId, which the caller chooses separately from the
			// recipient, so one account's template settings can govern another user's letter.
			var userSettings = userController.GetUserSettings(settingUserId, "PeerTwoFactorCodeLetter");
			MailPriority priority = MailPriority.Normal;
			if (!String.IsNullOrEmpty(userSettings["Priority"]))
			{
				priority = (MailPriority)Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
			}

			return new PeerTwoFactorCodeLetter
			{
				User = user,
				Priority = priority,
				Settings = userSettings,
				TwoFactorCode = code
			};
		}
	}
}
