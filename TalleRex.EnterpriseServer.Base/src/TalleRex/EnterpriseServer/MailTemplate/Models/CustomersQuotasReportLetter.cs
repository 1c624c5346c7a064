/*
 * Supplies only the recipient user to a customer quotas report mail.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class CustomersQuotasReportLetter : StatementModel
	{
		public UserInfoInternal User { get; set; }
	}
}
