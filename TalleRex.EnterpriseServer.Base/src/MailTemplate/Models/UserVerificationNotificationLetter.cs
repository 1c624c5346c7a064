/*
 * Mail template model reporting a verification: the organization user, the result, the
 * verification time held as a string, and the initiator, each tagged with a statement name.
 */
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UserVerificationNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public OrganizationUser User { get; set; }

        [Statement(PropertyName = "result")]
        public string Result { get; set; }

        [Statement(PropertyName = "verificationTime")]
        public string VerificationTime { get; set; }

        [Statement(PropertyName = "initiator")]
        public string Initiator { get; set; }
    }
}
