/*
 * Supplies only the recipient user, exposed as user, to a report mail.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class PasswordNeverExpiresUsersReportTaskLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }
    }
}
