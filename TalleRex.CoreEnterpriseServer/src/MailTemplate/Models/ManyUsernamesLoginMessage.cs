/*
 * Data model deriving from StatementModel that carries an IP, whois text, a string of login names
 * and a user for a multi-login message.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class ManyUsernamesLoginMessage : StatementModel
    {
        public string IP { get; set; }

        public string Whois { get; set; }

        public string LoginNames { get; set; }

        [IgnoreStatement]
        public UserInfo User { get; set; }
    }
}
