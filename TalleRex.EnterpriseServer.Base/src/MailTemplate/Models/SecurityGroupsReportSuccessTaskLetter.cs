/*
 * Carries only the organization name for a successful report notification.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SecurityGroupsReportSuccessTaskLetter : StatementModel
    {
        public string OrganizationName { get; set; }
    }
}
