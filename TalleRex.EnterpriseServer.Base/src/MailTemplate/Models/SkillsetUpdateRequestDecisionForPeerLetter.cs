/*
 * Carries the approval flag, the reviewer's name and the authorizer comment sent to the peer whose
 * request was decided.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SkillsetUpdateRequestDecisionForPeerLetter : StatementModel
    {
        public string PeerUserFirstName { get; set; }

        public bool IsApproved { get; set; }

        public string ReviewerFullName { get; set; }

        public string AuthorizerComment { get; set; }
    }
}
