/*
 * Template model that adds only a user to StatementModel, exposed to the template as "user".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
    using CoreTemplates.Attributes;

    public class PasswordNeverExpiresUsersReportTaskLetter : StatementModel
	{
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }
    }
}
