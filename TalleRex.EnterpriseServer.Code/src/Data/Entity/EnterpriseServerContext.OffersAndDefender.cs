using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The Entra ID user sync's last run and delta link per organization, and the ConnectWise
        // tickets of expiring GDAP relationships (MicrosoftOnlineServicesController).
        public DbSet<AzureUsersSyncResultEntity> AzureUsersSyncResult { get; set; }
        public DbSet<GdapTicketsEntity> GdapTickets { get; set; }

        // Offers, their prices and resource groups, hosting plan quotas and package add-ons as
        // MicrosoftOnlineServicesController's offer import and add-on quotas read them.
        public DbSet<HostingPlanQuotasEntity> HostingPlanQuotas { get; set; }
        public DbSet<O365OfferResourceGroupsEntity> O365OfferResourceGroups { get; set; }
        public DbSet<O365ResourceGroupsEntity> O365ResourceGroups { get; set; }
        public DbSet<O365OfferPriceEntity> O365OfferPrice { get; set; }
        public DbSet<PackageAddonsEntity> PackageAddons { get; set; }

        // MicrosoftOnlineServicesController.DefenderVulnerabilitiesAndAutopilotSync's Defender link sync: its recommendation snapshots (no TalleRex.EnterpriseServer.DataBase table) and the
        // vulnerabilities under the name it reads them by (the same rows as AzureDefenderVulnerability).
        public DbSet<AzureDefenderMachineRecommendationSnapshotEntity> AzureDefenderMachineRecommendationSnapshot { get; set; }
        public DbSet<AzureDefenderVulnerabilityEntity> AzureDefenderVulnerabilities { get; set; }
    }
}
