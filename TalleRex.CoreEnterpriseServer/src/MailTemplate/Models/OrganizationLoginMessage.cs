/*
 * Data model deriving from StatementModel that carries an IP, whois text, a login name and an
 * organization user for a login message.
 */
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class OrganizationLoginMessage : StatementModel
    {
        public string IP { get; set; }

        public string Whois { get; set; }

        public string Login { get; set; }

        [IgnoreStatement]
        public OrganizationUser User { get; set; }
    }
}
