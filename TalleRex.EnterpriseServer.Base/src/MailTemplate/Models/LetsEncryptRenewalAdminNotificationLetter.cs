/*
 * Mail model that gives an admin the outcome of certificate renewals, one row per certificate
 * looped as 'CertificateAndStatus'.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.Web;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class LetsEncryptRenewalAdminNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [ForeachStatement(Variable = "CertificateAndStatus")]
        public IEnumerable<CertificateAndStatus> Certificates { get; set; }
    }

    /// <summary>
    /// A struct in which each row holds a certificate, a success flag, error text and a user name;
    /// a default row has Success false and null references.
    /// </summary>
    public struct CertificateAndStatus
    {
        public SSLCertificate Certificate { get; set; }

        public bool Success { get; set; }

        public string ErrorDescription { get; set; }

        public string Username { get; set; }
    }
}
#pragma warning restore 1591
