/*
 * Carries only the organization name for a permissions report email.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SharePointOnlinePermReportLetter : StatementModel
    {
        public string OrganizationName { get; set; }
    }
}
