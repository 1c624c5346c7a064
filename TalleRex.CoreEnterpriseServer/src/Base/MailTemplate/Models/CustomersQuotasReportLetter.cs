/*
 * Template model that adds only a UserInfoInternal user to StatementModel.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class CustomersQuotasReportLetter : StatementModel
	{
		public UserInfoInternal User { get; set; }
	}
}
