/*
 * Data model deriving from StatementModel that pairs a user with a sequence of certificate
 * entries. Each entry carries a description and an expiry text.
 */
using System.Collections.Generic;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class ExpiringCertificatesNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [ForeachStatement(Variable = "Cert")]
        public IEnumerable<CertExpiresInfo> Certificates { get; set; }
    }

    /// <summary>
    /// A struct, so each entry is copied by value when read from the sequence.
    /// </summary>
    public struct CertExpiresInfo
    {
        public string Description { get; set; }

        public string Expires { get; set; }
    };
}
