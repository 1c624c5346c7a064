/*
 * Mail template model for an approval request with the recipient, requester and check-in; the
 * ForUser variant adds the decision flag and the authorizer. Nothing is initialized, so every
 * reference starts null.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ApprovalRequestLetter : StatementModel
    {
        public UserInfo User { get; set; }

        public ApprovalRequestUserInfo RequestUser { get; set; }

        public ApprovalCheckInModel CheckIn { get; set; }
    }

    public class ApprovalRequestLetterForUser : ApprovalRequestLetter
    {
        public bool IsApproved { get; set; }

        public ApprovalRequestUserInfo AuthorizerUser { get; set; }
    }
}
