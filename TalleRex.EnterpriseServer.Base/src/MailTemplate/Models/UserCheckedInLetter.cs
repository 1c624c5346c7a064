/*
 * Mail template model for a check-in: the user, the check-in details and a map image held as a
 * string.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public sealed class UserCheckedInLetter : StatementModel
    {
        public UserInfo User { get; set; }
        public CheckedInModel CheckIn { get; set; }
        public string MapImage { get; set; }
    }
}
