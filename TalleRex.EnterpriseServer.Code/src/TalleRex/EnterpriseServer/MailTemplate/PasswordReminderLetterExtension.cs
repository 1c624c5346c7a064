/*
 * Builds the model for a password reminder email: the user is found by name, the restore code is
 * copied in, and the user's owner is attached as reseller; an unknown name yields null.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class PasswordReminderLetterExtension
    {
        public static PasswordReminderLetter GetModel(string username, int restorecode)
        {
            UserInfoInternal user = UserController.GetUserInternally(username);
            if (user == null)
            {
                return null;
            }

            return new PasswordReminderLetter
            {
                Email = true,
                User = user,
                RestoreCode = restorecode,
                Reseller = UserController.GetUser(user.OwnerId)
            };
        }
    }
}
