using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// A customer with its hosting spaces, each with the organization it holds if any
    /// (BotController.GetCustomersWithOrganizations).
    /// </summary>
    public class CustomerOrganizationInfo
    {
        public UserInfo Customer { get; set; }
        public List<PackageOrganizationInfo> Packages { get; set; } = new List<PackageOrganizationInfo>();
    }

    /// <summary>
    /// One hosting space and its organization (null when the space holds none).
    /// </summary>
    public class PackageOrganizationInfo
    {
        public PackageInfo Package { get; set; }
        public OrgEntities Organization { get; set; }
    }
}
