/*
 * Carries one organization's statistics together with the item id and name that identify it.
 */
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrganizationStatisticsByOrg
    {
        public int ItemId { get; set; }
        public string OrganizationName { get; set; }
        public OrganizationStatistics Statistics { get; set; }
    }
}
