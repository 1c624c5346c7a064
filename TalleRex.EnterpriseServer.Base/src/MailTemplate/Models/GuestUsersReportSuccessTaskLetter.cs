/*
 * Mail model for a finished guest-user report, carrying only the organization name.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class GuestUsersReportSuccessTaskLetter : StatementModel
    {
        public string OrganizationName { get; set; }
    }
}
#pragma warning restore 1591
