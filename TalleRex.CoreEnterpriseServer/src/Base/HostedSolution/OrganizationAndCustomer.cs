/*
 * Pairs an Organization object with a UserInfo customer record in one settable object.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    public class OrganizationAndCustomer
    {
        public Organization Organization { get; set; }

        public UserInfo Customer { get; set; }
    }
}
