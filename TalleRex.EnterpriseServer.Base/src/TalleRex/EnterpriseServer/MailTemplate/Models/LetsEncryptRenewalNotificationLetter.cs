/*
 * Reports one certificate renewal to the recipient: the certificate, whether it succeeded, and an
 * error description.
 */
using TalleRex.Providers.Web;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class LetsEncryptRenewalNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public SSLCertificate Certificate { get; set; }

        public bool Success { get; set; }

        public string ErrorDescription { get; set; }
    }
}
