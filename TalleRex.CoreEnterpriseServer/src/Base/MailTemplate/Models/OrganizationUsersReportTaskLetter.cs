/*
 * Template model that adds only an organization name to StatementModel.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class OrganizationUsersReportTaskLetter : StatementModel
    {
        public string OrganizationName { get; set; }
    }
}
