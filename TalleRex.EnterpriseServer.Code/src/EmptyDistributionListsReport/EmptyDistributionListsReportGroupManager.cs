/*
 * Holds one group manager's display name and primary email address.
 */
namespace TalleRex.EnterpriseServer.Code.EmptyDistributionListsReport
{
    public class EmptyDistributionListsReportGroupManager
    {
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
    }
}
