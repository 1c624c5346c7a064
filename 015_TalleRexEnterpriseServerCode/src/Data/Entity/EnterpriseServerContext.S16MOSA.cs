using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Tables MicrosoftOnlineServicesController's parts .4/.5 and .27 read and write (helper s16mosa).
    public partial class EnterpriseServerContext
    {
        public DbSet<CustomersPendingForDeleteEntity> CustomersPendingForDelete { get; set; }
        public DbSet<PstEDiscoverySearchRequestsEntity> PstEDiscoverySearchRequests { get; set; }
    }
}
