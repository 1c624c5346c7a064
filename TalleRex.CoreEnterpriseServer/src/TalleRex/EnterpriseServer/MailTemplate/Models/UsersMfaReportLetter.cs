/*
 * Declares a mail model that adds nothing to the statement model it extends.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class UsersMfaReportLetter : TalleRex.CoreEnterpriseServer.MailTemplate.Models.StatementModel
    {
        
    }
}
