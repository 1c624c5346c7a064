/*
 * Carries a count of audit log entries for an organization. The constructor sets an empty user and
 * an empty organization name, so neither statement starts null.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UnifiedAuditLogReportLetter: StatementModel
    {
        public UnifiedAuditLogReportLetter()
        {
            User = new UserInfo();
            OrganizationName = string.Empty;
        }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        public long NumberOfUnifiedAuditLogs { get; set; }
    }
}
