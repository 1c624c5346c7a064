/*
 * Letter model where Certificates declares the foreach variable "Cert" and User carries "user".
 * CertExpiresInfo is a struct that holds Expires as a string, not a date.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class ExpiringCertificatesNotificationLetter : StatementModel
    {
        [StatementAttribute(PropertyName = "user")]
        public UserInfo User { get; set; }

        [ForeachStatementAttribute(Variable = "Cert")]
        public IEnumerable<CertExpiresInfo> Certificates { get; set; }
    }

    public struct CertExpiresInfo
    {
        public string Description { get; set; }

        public string Expires { get; set; }
    }
}
