using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.CoreEnterpriseServer.Code.Data.Configurations.AzureBilling;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution.Models;
using TalleRex.CoreEnterpriseServer.Code.Data.Configurations;
using TalleRex.EnterpriseServer.Code.Data.Configurations;
using TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts;
using TalleRex.EnterpriseServer.Code.Data.Configurations.AzureBilling;
using TalleRex.EnterpriseServer.Code.Data.Configurations.CloudAgreements;

namespace TalleRex.EnterpriseServer.Code.Data.Common
{
    /// <summary>
    /// Entity framework context
    /// </summary>
    public class EnterpriseServerContext : DbContext
    {
        /// <summary>
        /// Azure Utilization Records
        /// </summary>
        public DbSet<UtilizationRecord> AzureUtilizationRecords { get; set; }

        /// <summary>
        /// Azure Plans Utilization Records
        /// </summary>
        public DbSet<UtilizationRecordAzurePlan> AzurePlanUtilizationRecords { get; set; }

        /// <summary>
        /// Action groups
        /// </summary>
        public DbSet<ActionGroupEntity> ActionGroups { get; set; }

        /// <summary>
        /// Alert Templates
        /// </summary>
        public DbSet<AlertTemplate> AlertTemplates { get; set; }

        /// <summary>
        /// ActivityLog alert templates (additional fields)
        /// </summary>
        public DbSet<ActivityLogAlertTemplate> ActivityLogAlertTemplates { get; set; }

        /// <summary>
        /// Metric alert templates (additional fields)
        /// </summary>
        public DbSet<MetricAlertTemplate> MetricAlertTemplates { get; set; }

        /// <summary>
        /// LogAlert alert templates (additional fields)
        /// </summary>
        public DbSet<LogAlertActionTemplate> LogAlertActionTemplates { get; set; }

        /// <summary>
        /// LogAlert alert templates (saved searches)
        /// </summary>
        public DbSet<SavedSearchEntity> SavedSearchEntities { get; set; }

        /// <summary>
        /// Azure cloud agreement acceptances
        /// </summary>
        public DbSet<CloudAgreementAcceptance> CloudAgreementAcceptances { get; set; }

        /// <summary>
        /// Guest users with expiration date list
        /// </summary>
        public DbSet<GuestUserExpiration> GuestUsersExpiration { get; set; }

        /// <summary>
        /// User invitations
        /// </summary>
        public DbSet<UserInvitation> UserInvitations { get; set; }

        /// <summary>
        /// Additional Azure subscriptions
        /// </summary>
        public DbSet<AzureAdditionalSubscription> AzureAdditionalSubscriptions { get; set; }

        /// <summary>
        /// Azure subscriptions
        /// </summary>
        public DbSet<AzureSubscription> AzureSubscriptions { get; set; }

        /// <summary>
        /// Azure users sync results
        /// </summary>
        public DbSet<AzureUsersSyncResult> AzureUsersSyncResults { get; set; }

        /// <summary>
        /// OrganizationProperties
        /// </summary>
        public DbSet<OrganizationUserProperty> OrganizationUserProperties { get; set; }

        /// <summary>
        /// Initiializes a new instance of the <see cref="EnterpriseServerContext" /> class.
        /// </summary>
        /// <param name="options">EF options</param>
        public EnterpriseServerContext(DbContextOptions<EnterpriseServerContext> options)
            : base(options)
        { }

        /// <summary>
        /// Overrides the OnModelCreating method to apply schema.
        /// </summary>
        /// <param name="modelBuilder">A builder used to construct instances of ModelBuilder types from non-generic DbContext API calls.</param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Each configuration sets the table and key for one entity type. A type left out of
            // this list falls back to convention-based mapping.
            modelBuilder.ApplyConfiguration(new UtilizationRecordConfiguration());
            modelBuilder.ApplyConfiguration(new UtilizationRecordAzurePlanConfiguration());
            // EmailReceiverConfiguration is applied even though no DbSet is exposed for it. Its
            // entity is reached only through the types that reference it.
            modelBuilder.ApplyConfiguration(new EmailReceiverConfiguration());
            modelBuilder.ApplyConfiguration(new ActionGroupConfiguration());
            modelBuilder.ApplyConfiguration(new AlertTemplateConfiguration());
            modelBuilder.ApplyConfiguration(new ActivityLogAlertTemplateConfiguration());
            // The template-to-criteria relationship is configured from the template side. Because
            // the criteria configuration also sets its composite key, both must be applied for the
            // model to be complete.
            modelBuilder.ApplyConfiguration(new MetricAlertTemplateConfiguration());
            modelBuilder.ApplyConfiguration(new MetricCriteriaConfiguration());
            modelBuilder.ApplyConfiguration(new LogAlertActionTemplateConfiguration());
            modelBuilder.ApplyConfiguration(new SavedSearchConfiguration());
            modelBuilder.ApplyConfiguration(new CloudAgreementAcceptanceConfiguration());
            modelBuilder.ApplyConfiguration(new GuestUserExpirationConfiguration());
            modelBuilder.ApplyConfiguration(new UserInvitationConfiguration());
            modelBuilder.ApplyConfiguration(new AzureAdditionalSubscriptionConfiguration());
            modelBuilder.ApplyConfiguration(new AzureSubscriptionConfiguration());
            modelBuilder.ApplyConfiguration(new AzureUsersSyncResultConfiguration());
            modelBuilder.ApplyConfiguration(new OrganizationUserPropertyConfiguration());
        }
    }
}
