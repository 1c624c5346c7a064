/*
 * Carries an organization's item id, its Exchange item statistics array and a top reseller string
 * together.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution.ExchangeUsersReport
{
    public class InitialOrganizationData
    {
        public int OrganizationItemId { get; set; }

        public ExchangeItemStatistics[] ExchangeItemStatistics { get; set; }

        public string TopReseller { get; set; }
    }
}
