/*
 * Declares a letter model that adds no members to its base.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class UsersMfaReportLetter : StatementModel
    {
    }
}
