/*
 * Wraps a user and a two-factor code into the model for the document-request access PIN mail, with
 * no checks or changes.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class DocRequestItemAccessPinLetterExtentions
    {
        public static DocRequestItemAccessPinLetter GetModel(UserInfo user, string twoFactorAuthCode)
        {
            return new DocRequestItemAccessPinLetter
            {
                User = user,
                TwoFactorAuthCode = twoFactorAuthCode
            };
        }
    }
}
