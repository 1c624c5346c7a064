/*
 * Binds the user and the organization account to the lowercase template names "user" and
 * "account". Organization has no attribute, so it keeps its property name.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class RDSSetupLetter : StatementModel
    {
        public Organization Organization { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }
        [Statement(PropertyName = "account")]
        public OrganizationUser Account { get; set; }
    }
}
