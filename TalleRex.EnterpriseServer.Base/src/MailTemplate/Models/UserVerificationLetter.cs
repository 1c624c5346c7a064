/*
 * Mail template model for a user verification message: the verification link, the organization
 * user and a reason, each tagged with its statement name.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UserVerificationLetter : StatementModel
    {
        [Statement(PropertyName = "userVerificationLink")]
        public string UserVerificationLink { get; set; }

        [Statement(PropertyName = "user")]
        public OrganizationUser User { get; set; }

        [Statement(PropertyName = "reason")]
        public string Reason { get; set; }
    }
}
