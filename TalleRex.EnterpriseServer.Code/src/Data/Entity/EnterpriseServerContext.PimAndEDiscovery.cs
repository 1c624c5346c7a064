using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Tables MicrosoftOnlineServicesController's parts .4/.5, .12/.13, .27, .28 and .29 read and write.
    public partial class EnterpriseServerContext
    {
        public DbSet<CustomersPendingForDeleteEntity> CustomersPendingForDelete { get; set; }
        public DbSet<PstEDiscoverySearchRequestsEntity> PstEDiscoverySearchRequests { get; set; }
        public DbSet<PimEligibleEntraGroupsEntity> PimEligibleEntraGroups { get; set; }
        public DbSet<PimAuthorizationRequiredItemsEntity> PimAuthorizationRequiredItems { get; set; }
        public DbSet<IntuneEspProfileAssignmentEntity> IntuneEspProfileAssignment { get; set; }
    }
}
