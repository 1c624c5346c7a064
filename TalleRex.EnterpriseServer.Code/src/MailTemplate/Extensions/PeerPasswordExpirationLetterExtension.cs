/*
 * Builds the peer password expiration letter model from the user's own
 * "PeerPasswordExpirationLetter" settings, the priority parsed from them, and two dates derived
 * from when the password was last changed.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public static class PeerPasswordExpirationLetterExtension
	{
		public static PeerPasswordExpirationLetter GetModel(UserInfo user, DateTime passwordChanged,
		                                                    int passwordAge, string passwordResetLink, IUserController userController)
		{
            
			// Settings are read for the user itself, not its owner, unlike the invitation and
			// password-changed letters.
			var userSettings = userController.GetUserSettings(user.UserId, "PeerPasswordExpirationLetter");
			MailPriority priority = MailPriority.Normal;
			if (!String.IsNullOrEmpty(userSettings["Priority"]))
			{
				priority = (MailPriority)Enum.Parse(typeof (MailPriority), userSettings["Priority"], true);
			}

			return new PeerPasswordExpirationLetter
			{
				User = user,
				Priority = priority,
				Settings = userSettings,
				PasswordChanged = passwordChanged,				
				PasswordExpiration = passwordChanged.AddDays(passwordAge),
				PasswordResetLink = passwordResetLink
			};
		}
	}
}
