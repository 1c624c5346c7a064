/*
 * Builds the model for a notice that a user's password changed, reading the
 * "PeerPasswordChangedLetter" settings of the user's owner rather than of the user.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class PeerPasswordChangedLetterExtension
    {
        public static PeerPasswordChangedLetter GetModel(UserInfo user)
        {
            var owner = UserController.GetUser(user.OwnerId);
            UserSettings settings = UserController.GetUserSettings(owner.UserId, "PeerPasswordChangedLetter");

            var priority = MailPriority.Normal;
            // Priority stays Normal unless the setting names a MailPriority value, matched
            // case-insensitively; "high" gives High, and an unknown name makes Enum.Parse throw.
            if (!string.IsNullOrEmpty(settings["Priority"]))
            {
                priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }

            var model = new PeerPasswordChangedLetter()
            {
                User = user,
                Owner = owner,
                Priority = priority,
                Settings = settings
            };

            return model;
        }
    }
}
