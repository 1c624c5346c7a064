/*
 * Carries the peer, the request time as preformatted text, and an approval link for notifying
 * authorizers of an update request.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SkillsetUpdateRequestNotificationForAuthorizersLetter : StatementModel
    {
        public string AuthorizerFirstName { get; set; }

        public string PeerUserFullName { get; set; }

        public string PeerUserEmail { get; set; }

        public string RequestDateTime { get; set; }

        public string ApprovalLink { get; set; }
    }
}
