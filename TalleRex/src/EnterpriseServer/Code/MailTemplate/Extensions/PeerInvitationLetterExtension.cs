/*
 * Builds the peer invitation letter model for a user, taking the letter settings and mail priority
 * from that user's owner, who is loaded first.
 */
using System;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class PeerInvitationLetterExtension
    {
        public static PeerInvitationLetter GetModel(UserInfo user, string inviteUrl, string password, IUserController userController)
        {
            // The owner lookup must return a UserInfo. The owner's settings, not the invited
            // user's, decide the priority, which is parsed ignoring case as in the other letter
            // builders.
            var owner = (UserInfo)userController.GetUser(user.OwnerId);
            var userSettings = userController.GetUserSettings(owner.UserId, "PeerInvitationLetter");
            var priority = MailPriority.Normal;
            if (!string.IsNullOrEmpty(userSettings["Priority"]))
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
