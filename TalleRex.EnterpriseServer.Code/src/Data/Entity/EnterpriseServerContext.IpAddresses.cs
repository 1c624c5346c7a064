using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Tables the IP-ban sync and the Windows agent's services read.
    public partial class EnterpriseServerContext
    {
        public DbSet<PackageIPAddressesEntity> PackageIPAddresses { get; set; }
        public DbSet<IPAddressesEntity> IPAddresses { get; set; }
        public DbSet<UnallocatedIPAddressCommentEntity> UnallocatedIPAddressComment { get; set; }
        public DbSet<DeviceUsersEntity> DeviceUsers { get; set; }
    }
}
