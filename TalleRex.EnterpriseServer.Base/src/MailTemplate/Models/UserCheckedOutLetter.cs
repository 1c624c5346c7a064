/*
 * Mail template model for a check-out: the user, both check-in and check-out details, and a map
 * image string.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public sealed class UserCheckedOutLetter : StatementModel
    {
        public UserInfo User { get; set; }
        public CheckedInModel CheckIn { get; set; }
        public CheckedOutModel CheckOut { get; set; }
        public string MapImage { get; set; }
    }
}
