/*
 * Supplies only an organization name to a users report mail.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class OrganizationUsersReportTaskLetter : StatementModel
    {
        public string OrganizationName { get; set; }
    }
}
