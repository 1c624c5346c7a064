/*
 * Builds the model for an email carrying a two-factor code, taking the letter settings from
 * settingUserId, which can differ from the recipient user.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class PeerTwoFactorCodeLetterExtension
    {
        public static PeerTwoFactorCodeLetter GetModel(int settingUserId, UserInfo user, string code)
        {
            UserSettings settings = UserController.GetUserSettings(settingUserId, "PeerTwoFactorCodeLetter");

            var priority = MailPriority.Normal;
            // An empty Priority setting keeps Normal; any other value must be a MailPriority name
            // in any letter case.
            if (!String.IsNullOrEmpty(settings["Priority"]))
            {
                priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }

            var model = new PeerTwoFactorCodeLetter()
            {
                User = user,
                Priority = priority,
                Settings = settings,
                TwoFactorCode = code
            };

            return model;
        }
    }
}
