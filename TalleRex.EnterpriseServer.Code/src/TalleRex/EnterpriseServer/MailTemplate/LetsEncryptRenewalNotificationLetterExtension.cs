/*
 * Builds the mail model for a single Let's Encrypt renewal result. It carries the recipient, the
 * certificate, the success flag and the error text, all passed in unchanged.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.Web;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class LetsEncryptRenewalNotificationLetterExtension
    {
        public static LetsEncryptRenewalNotificationLetter GetModel(UserInfo user,
            SSLCertificate certificate,
            bool success,
            string errorDescription)
        {
            return new LetsEncryptRenewalNotificationLetter
            {
                User = user,
                Certificate = certificate,
                Success = success,
                ErrorDescription = errorDescription
            };
        }
    }
}
