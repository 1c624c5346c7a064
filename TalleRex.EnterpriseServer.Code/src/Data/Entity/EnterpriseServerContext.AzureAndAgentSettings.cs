using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The Microsoft 365 / Azure area's tables.
    public partial class EnterpriseServerContext
    {
        public DbSet<AzureAppConsentApprovalRequestEntity> AzureAppConsentApprovalRequest { get; set; }
        public DbSet<AzureApplicationCatalogEntity> AzureApplicationCatalog { get; set; }
        public DbSet<AzureApplicationTenantLinkEntity> AzureApplicationTenantLink { get; set; }
        public DbSet<AzureApplicationGroupEntity> AzureApplicationGroup { get; set; }
        public DbSet<AzureApplicationGroupMemberEntity> AzureApplicationGroupMember { get; set; }
        public DbSet<AzureApplicationActiveTicketsEntity> AzureApplicationActiveTickets { get; set; }
        public DbSet<WinAgentSettingsEntity> WinAgentSettings { get; set; }
        public DbSet<WinAgentSettingsKeysEntity> WinAgentSettingsKeys { get; set; }
        public DbSet<WinAgentSettingsValuesEntity> WinAgentSettingsValues { get; set; }
        public DbSet<UserVerificationsEntity> UserVerifications { get; set; }
        public DbSet<AzureDefenderVulnerabilityEntity> AzureDefenderVulnerability { get; set; }
        public DbSet<AzureDefenderRecommendationEntity> AzureDefenderRecommendation { get; set; }
        public DbSet<AzureDefenderRecommendationThreatsEntity> AzureDefenderRecommendationThreats { get; set; }
        public DbSet<MicrosoftProductsEntity> MicrosoftProducts { get; set; }
        public DbSet<MicrosoftProductsServicePlansEntity> MicrosoftProductsServicePlans { get; set; }
        public DbSet<MicrosoftServicePlanEntity> MicrosoftServicePlan { get; set; }
        public DbSet<AzureGuestUsersExpirationEntity> AzureGuestUsersExpiration { get; set; }
        public DbSet<PendingSubscriptionQuantityEntity> PendingSubscriptionQuantities { get; set; }
        public DbSet<VerifiedIdCredentialsEntity> VerifiedIdCredentials { get; set; }
        public DbSet<VerifiedIdPresentationsEntity> VerifiedIdPresentations { get; set; }
    }
}
