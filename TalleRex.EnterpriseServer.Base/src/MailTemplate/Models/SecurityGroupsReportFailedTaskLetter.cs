/*
 * Carries the organization name and the exception message for a failed report notification.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SecurityGroupsReportFailedTaskLetter : StatementModel
    {
        public string OrganizationName { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
