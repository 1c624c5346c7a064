/*
 * Builds the model for a password expiration warning from the user's own
 * "PeerPasswordExpirationLetter" settings, the last change time and a reset link.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class PeerPasswordExpirationLetterExtension
    {
        public static PeerPasswordExpirationLetter GetModel(UserInfo user, DateTime passwordChanged, int passwordAge, string passwordResetLink)
        {
            UserSettings settings = UserController.GetUserSettings(user.UserId, "PeerPasswordExpirationLetter");

            var priority = MailPriority.Normal;
            // An empty Priority keeps Normal; any other value is parsed case-insensitively as a
            // MailPriority name.
            if (!string.IsNullOrEmpty(settings["Priority"]))
            {
                priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }

            // The expiration is the change time plus passwordAge days, so an age of 30 gives the
            // same time of day thirty days later and a negative age moves it earlier.
            var model = new PeerPasswordExpirationLetter()
            {
                User = user,
                Priority = priority,
                Settings = settings,
                                PasswordChanged = passwordChanged,
                                PasswordExpiration = passwordChanged.AddDays(passwordAge),
                                PasswordResetLink = passwordResetLink
            };

            return model;
        }
    }
}
