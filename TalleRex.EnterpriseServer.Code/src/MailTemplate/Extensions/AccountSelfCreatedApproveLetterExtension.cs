/*
 * Builds the mail model for an approval letter about a user account. The id and two URLs are set
 * first; then, if the user exists, it attaches the user, an HTML provider title filled from the
 * user's branding-policy settings, and a logo URL taken from branding image data or a fallback
 * policy setting.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AccountSelfCreatedApproveLetterExtension
    {
        public static AccountSelfCreatedApproveLetter GetModel(int userId, string baseApproveUrl, string approveFromLetterUrl, IUserController userController)
        {
            // ApproveUrl is plain concatenation with no separator added: a base ending in "id="
            // and user 42 give "...id=42".
            var letter = new AccountSelfCreatedApproveLetter
            {
                UserId = userId,
                ApproveUrl = $"{baseApproveUrl}{userId}",
                ApproveFromLetterUrl = approveFromLetterUrl
            };

            var user = userController.GetUser(userId);
            // An unknown user still yields a letter, holding only the three fields set above.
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
                if (!string.IsNullOrEmpty(userSetting["LogoImageURL"]))
                    letter.LogoUrl = userSetting["LogoImageURL"];
            }

            return letter;
        }
    }
}
