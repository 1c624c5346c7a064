/*
 * Mail template model for an admin relationship invitation. ShowPasswordLink is a separate flag,
 * set independently of whether PasswordLink holds a value.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AdminRelationshipInvitationLetter : StatementModel
    {
        public UserInfo User { get; set; }

        public string Customer { get; set; }

        public string InvitationLink { get; set; }

        public Organization Organization { get; set; }

        public string PasswordLink { get; set; }

        public bool ShowPasswordLink { get; set; }
    }
}
