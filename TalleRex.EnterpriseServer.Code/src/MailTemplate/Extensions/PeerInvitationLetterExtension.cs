/*
 * Builds the peer invitation letter model. It looks up the invited user's owner, reads the owner's
 * "PeerInvitationLetter" settings, derives the mail priority from them and bundles all of these
 * with the invite URL.
 */
using System;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	using global::System.Net.Mail;
	using Base.MailTemplate.Models;
	using TalleRex.EnterpriseServer.Base.Users;

	public class PeerInvitationLetterExtension
	{
		public static PeerInvitationLetter GetModel(UserInfo user, string inviteUrl, IUserController userController)
		{
			var owner = userController.GetUser(user.OwnerId);

			var userSettings = userController.GetUserSettings(owner.UserId, "PeerInvitationLetter");
			MailPriority priority = MailPriority.Normal;
			// Priority stays Normal unless the setting is non-empty. The parse ignores case, so
			// "high" gives MailPriority.High, while an unknown name makes Enum.Parse throw.
			if (!String.IsNullOrEmpty(userSettings["Priority"]))
			{
				priority = (MailPriority)Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
			}

			return new PeerInvitationLetter
			       	{
						User = user,
						Owner = owner,
						Priority = priority,
						Settings = userSettings,
						InviteUrl = inviteUrl
			       	};
		}
	}
}
