/*
 * Mail model that tells one user, under 'user', whether renewing a single certificate succeeded,
 * with an error description for failures.
 */
using TalleRex.Providers.Base.Web;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class LetsEncryptRenewalNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public SSLCertificate Certificate { get; set; }

        public bool Success { get; set; }

        public string ErrorDescription { get; set; }
    }
}
#pragma warning restore 1591
