/*
 * Input models for an Exchange users report. The organization model carries its item id, Exchange
 * item statistics and a top reseller name. The user model carries service, package and
 * organization identifiers together with the organization and user objects.
 */
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport
{
    public class InitialOrganizationData
    {
        public int OrganizationItemId { get; set; }

        public ExchangeItemStatistics[] ExchangeItemStatistics { get; set; }

        public string TopReseller { get; set; }
    }

    public class InitialUserData
    {
        public int ExchangeServiceId { get; set; }

        public int PackageId { get; set; }

        public int OrganizationItemId { get; set; }

        public int OrganizationServiceId { get; set; }

        public string OrganizationId { get; set; }

        public Organization Organization { get; set; }

        public OrganizationUser User { get; set; }
    }
}
