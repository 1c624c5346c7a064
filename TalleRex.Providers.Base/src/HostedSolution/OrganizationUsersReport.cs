/*
 * Holds a report for one organization, combining its id with base statistics and the report data.
 */
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Providers.HostedSolution
{
    public class OrganizationUsersReport
    {
        public int OrganizationId { get; set; }
        public BaseStatistics BaseStatistics { get; set; }
        public OrganizationUsersReportData ReportData { get; set; }
    }
}
