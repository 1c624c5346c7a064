/*
 * Builds the peer password-changed letter model, pairing the user with its owner and with the
 * "PeerPasswordChangedLetter" settings and priority.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public static class PeerPasswordChangedLetterExtension
	{
		public static PeerPasswordChangedLetter GetModel(UserInfo user, IUserController userController)
		{
			// With an OwnerId of 0 the user is treated as its own owner and no lookup is made.
			UserInfo owner = user.OwnerId == 0 ? user : userController.GetUser(user.OwnerId);

			// If the owner lookup yields null, the user's own id is used for the settings while
			// Owner stays null.
			var userSettings = userController.GetUserSettings((owner ?? user).UserId, "PeerPasswordChangedLetter");
			MailPriority priority = MailPriority.Normal;
			// Priority stays Normal for an empty setting; otherwise the name is parsed ignoring
			// case, and Enum.Parse throws on an unknown name.
			if (!String.IsNullOrEmpty(userSettings["Priority"]))
			{
				priority = (MailPriority)Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
			}

			return new PeerPasswordChangedLetter
			{
				User = user,
				Owner = owner,
				Priority = priority,
				Settings = userSettings
			};
		}
	}
}
