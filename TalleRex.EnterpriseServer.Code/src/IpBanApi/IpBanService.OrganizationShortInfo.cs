using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.IpBanApi
{
    public partial class IpBanService
    {
        private sealed class OrganizationShortInfo
        {
            public int OrganizationId { get; set; }
            public string OrganizationName { get; set; }
            public string CustomerName { get; set; }
        }

        /// <summary>
        /// Each service item with its name and the user name of its package's owner, the customer the
        /// IP-ban note names first.
        /// </summary>
        private List<OrganizationShortInfo> GetOrganizationShortInfo(EnterpriseServerContext dbContext)
        {
            return (from item in dbContext.ServiceItems
                    join package in dbContext.Packages on item.PackageID equals package.PackageID
                    join user in dbContext.Users on package.UserID equals user.UserID
                    select new OrganizationShortInfo
                    {
                        OrganizationId = item.ItemID,
                        OrganizationName = item.ItemName,
                        CustomerName = user.Username
                    }).ToList();
        }
    }
}
