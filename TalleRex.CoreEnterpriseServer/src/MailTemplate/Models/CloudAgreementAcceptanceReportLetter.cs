/*
 * Data model deriving from StatementModel that holds an array of organization and customer pairs
 * with a separate count.
 */
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class CloudAgreementAcceptanceReportLetter : StatementModel
    {
        /// <summary>
        /// Set on its own and not derived from Organizations, so the caller must keep the two in
        /// step.
        /// </summary>
        public int OrganizationsNumber { get; set; }
        public OrganizationAndCustomer[] Organizations { get; set; }
    }
}
