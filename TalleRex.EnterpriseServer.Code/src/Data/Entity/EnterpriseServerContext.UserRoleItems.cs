using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // Organization items the UserRoles services validate role settings against and name in their texts.
        public DbSet<O365OffersEntity> O365Offers { get; set; }
        public DbSet<RDSCollectionsEntity> RDSCollections { get; set; }
        public DbSet<IntuneAppsOrgsEntity> IntuneAppsOrgs { get; set; }
        public DbSet<ExchangeDisclaimersEntity> ExchangeDisclaimers { get; set; }
        public DbSet<SupportServiceLevelsEntity> SupportServiceLevels { get; set; }
        public DbSet<Office365ServiceLevelOfferUpgradesEntity> Office365ServiceLevelOfferUpgrades { get; set; }
    }
}
