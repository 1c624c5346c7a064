/*
 * Mail model that lists a user's soon-to-expire certificates, looped as 'Cert'.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class ExpiringCertificatesNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [ForeachStatement(Variable = "Cert")]
        public IEnumerable<CertExpiresInfo> Certificates { get; set; }
    }

    /// <summary>
    /// A struct, so each element is copied by value and cannot itself be null; Expires is display
    /// text.
    /// </summary>
    public struct CertExpiresInfo
    {
        public string Description { get; set; }
        public string Expires { get; set; }
    }
}
#pragma warning restore 1591
