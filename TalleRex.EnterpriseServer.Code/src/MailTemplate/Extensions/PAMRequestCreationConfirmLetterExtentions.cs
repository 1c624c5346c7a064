/*
 * Builds the PAM request confirmation letter model by pairing the user with the two-factor code to
 * show in the letter; nothing is validated or looked up.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class PAMRequestCreationConfirmLetterExtentions
    {
        public static PAMRequestCreationConfirmLetter GetModel(UserInfo user, string twoFactorAuthCode)
        {
            var pamRequestCreationConfirmLetter = new PAMRequestCreationConfirmLetter
            {
                User = user,
                TwoFactorAuthCode = twoFactorAuthCode
            };

            return pamRequestCreationConfirmLetter;
        }
    }
}
