/*
 * Report task letter that carries only the recipient, exposed under the name user.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PasswordNeverExpiresUsersReportTaskLetter : StatementModel
{
    [Statement(PropertyName = "user")]
    public UserInfo User { get; set; }
}
