/*
 * Gives the template a single user, exposed under the statement name "User".
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ScheduledTasksReportLetter : StatementModel
    {
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }
    }
}
