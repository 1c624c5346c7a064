/*
 * Pairs a provider-side Organization with the UserInfo record of its customer in one object.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrganizationAndCustomer
    {
        public Organization Organization { get; set; }
        public UserInfo Customer { get; set; }
    }
}
