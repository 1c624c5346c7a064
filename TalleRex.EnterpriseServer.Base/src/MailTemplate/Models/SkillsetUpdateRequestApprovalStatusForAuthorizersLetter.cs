/*
 * Carries the peer, the reviewer, the approval flag and an authorizer comment for an
 * authorizer-facing status email about an update request.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SkillsetUpdateRequestApprovalStatusForAuthorizersLetter : StatementModel
    {
        public string AuthorizerFirstName { get; set; }

        public string PeerUserFullName { get; set; }

        public string PeerUserEmail { get; set; }

        public string ReviewerFullName { get; set; }

        public bool IsApproved { get; set; }

        public string AuthorizerComment { get; set; }
    }
}
