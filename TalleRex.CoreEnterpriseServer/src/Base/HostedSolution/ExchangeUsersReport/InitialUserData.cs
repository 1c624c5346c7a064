/*
 * Groups the ids of an Exchange service, package, organization item and organization service with
 * the organization and one of its users, as plain settable properties.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution.ExchangeUsersReport
{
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
