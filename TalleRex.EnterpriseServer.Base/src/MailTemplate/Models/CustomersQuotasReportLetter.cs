/*
 * Carries only the recipient user for a customer quotas report email.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class CustomersQuotasReportLetter : StatementModel
    {
        public UserInfoInternal User { get; set; }
    }
}
