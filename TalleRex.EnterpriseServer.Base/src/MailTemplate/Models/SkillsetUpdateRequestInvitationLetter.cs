/*
 * Carries the peer's first name, the username and a public link for an update invitation.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SkillsetUpdateRequestInvitationLetter : StatementModel
    {
        public string PeerUserFirstName { get; set; }

        public string PeerUserUsername { get; set; }

        public string PublicLink { get; set; }
    }
}
