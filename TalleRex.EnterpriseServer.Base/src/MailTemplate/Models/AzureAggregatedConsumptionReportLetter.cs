/*
 * Mail template model pairing an organization with a reporting period held as preformatted text.
 */
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureAggregatedConsumptionReportLetter : StatementModel
    {
        public Organization Organization { get; set; }
        public string Period { get; set; }
    }
}
