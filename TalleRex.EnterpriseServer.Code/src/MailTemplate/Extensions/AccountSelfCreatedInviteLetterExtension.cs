/*
 * Builds the mail model for an invitation letter. The id and start URL are set first, and the
 * user, an HTML provider title from the branding-policy settings and a logo URL are added only
 * when the user is found.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AccountSelfCreatedInviteLetterExtension
    {
        public static AccountSelfCreatedInviteLetter GetModel(int userId, string inviteUrl, IUserController userController)
        {
            var letter = new AccountSelfCreatedInviteLetter
            {
                UserId = userId,
                StartUrl = inviteUrl
            };

            var user = userController.GetUser(userId);
            // With no user found, the letter goes back with just UserId and StartUrl, and User,
            // ProviderTitle and LogoUrl are left unset.
            if (user == null)
                return letter;

            letter.User = user;

            var userSetting = userController.GetUserSettings(user.UserId, UserSettings.BRANDING_POLICY);
            letter.ProviderTitle = ProviderTitleTemplateHashtable.FillProviderTitleTemplate(userSetting);

            // Inline branding image data takes priority; the "TalleRexPolicy" logo URL is read
            // only when it is empty.
            var url = userSetting[UserSettings.BRANDING_POLICY_LOGO_IMAGEDATA];
            if (!string.IsNullOrEmpty(url))
                letter.LogoUrl = url;
            else
            {
                userSetting = userController.GetUserSettings(user.UserId, "TalleRexPolicy");
                // If neither setting holds a value, LogoUrl stays unset.
                if (!string.IsNullOrEmpty(userSetting["LogoImageURL"]))
                    letter.LogoUrl = userSetting["LogoImageURL"];
            }

            return letter;
        }
    }
}
