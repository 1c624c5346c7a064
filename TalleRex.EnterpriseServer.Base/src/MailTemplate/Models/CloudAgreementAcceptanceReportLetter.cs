/*
 * Summarizes agreement acceptance across organizations, with full and overdue lists plus counts.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class CloudAgreementAcceptanceReportLetter : StatementModel
    {
        public int OrganizationsNumber { get; set; }
        public OrganizationAndCustomer[] Organizations { get; set; }
        public OrganizationAndCustomer[] OrganizationsWithOverdue { get; set; }
        /// <summary>
        /// Both derived members read OrganizationsWithOverdue.Length, so that array must be set,
        /// even if empty, before they are read.
        /// </summary>
        public bool OrganizationsWithOverdueExists => OrganizationsWithOverdue.Length > 0;
        public int OrganizationsWithOverdueNumber => OrganizationsWithOverdue.Length;
        public int OrganizationsWithIssuesNumber { get; set; }
    }
}
