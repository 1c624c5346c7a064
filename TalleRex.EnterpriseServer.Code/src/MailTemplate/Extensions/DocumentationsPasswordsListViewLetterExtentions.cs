/*
 * Puts the recipient, the sending user and the password-view link into the model for the
 * documentation passwords mail, assigning each value unchanged.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class DocumentationsPasswordsListViewLetterExtentions
    {
        public static DocumentationsPasswordsListViewLetter GetModel(UserInfo user, UserInfo sender, string viewPasswordsLink)
        {
            return new DocumentationsPasswordsListViewLetter
            {
                User = user,
                Sender = sender,
                ViewPasswordsLink = viewPasswordsLink
            };
        }
    }
}
