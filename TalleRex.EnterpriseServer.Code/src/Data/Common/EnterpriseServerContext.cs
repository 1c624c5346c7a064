/*
 * Entity Framework Core context that maps Azure billing utilization records, Azure Monitor alert
 * templates and action groups, cloud agreement acceptances, guest user expirations, user
 * invitations, Azure subscriptions, user sync results and organization user properties to SQL
 * Server tables. The parameterless constructor reads the connection string from application
 * configuration. OnConfiguring applies that string only when no provider came in through options.
 * OnModelCreating then hands each entity to its own IEntityTypeConfiguration, which sets its table
 * name, key, ignored properties and, for two parents, their child relationships.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Configurations;
using TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts;
using TalleRex.EnterpriseServer.Code.Data.Configurations.AzureBilling;
using TalleRex.EnterpriseServer.Code.Data.Configurations.CloudAgreements;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Models;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Common
{
    public class EnterpriseServerContext : DbContext
    {
        private readonly string _connectionString;


        public DbSet<UtilizationRecord> AzureUtilizationRecords { get; set; }
        public DbSet<UtilizationRecordAzurePlan> AzurePlanUtilizationRecords { get; set; }

        #region AzureMonitor

        public DbSet<ActionGroupEntity> ActionGroups { get; set; }
        public DbSet<AlertTemplate> AlertTemplates { get; set; }
        public DbSet<ActivityLogAlertTemplate> ActivityLogAlertTemplates { get; set; }
        public DbSet<MetricAlertTemplate> MetricAlertTemplates { get; set; }
        public DbSet<LogAlertActionTemplate> LogAlertActionTemplates { get; set; }
        public DbSet<SavedSearchEntity> SavedSearchEntities { get; set; }

        #endregion

        #region MSCloudAgreement

        public DbSet<CloudAgreementAcceptance> CloudAgreementAcceptances { get; set; }

        #endregion

        public DbSet<GuestUserExpiration> GuestUsersExpiration { get; set; }
        public DbSet<UserInvitation> UserInvitations { get; set; }
        public DbSet<AzureAdditionalSubscription> AzureAdditionalSubscriptions { get; set; }
        public DbSet<AzureSubscription> AzureSubscriptions { get; set; }
        public DbSet<AzureUsersSyncResult> AzureUsersSyncResults { get; set; }
        public DbSet<OrganizationUserProperty> OrganizationUserProperties { get; set; }

        public EnterpriseServerContext()
        {
            // Looks up the entry named EnterpriseServer in the app or web config. If no such entry
            // exists, the indexer returns null and this line throws a NullReferenceException, so
            // the context can't be built without that entry.
            _connectionString = global::System.Configuration.ConfigurationManager.ConnectionStrings["EnterpriseServer"].ConnectionString;
        }

        /// <summary>
        /// With this constructor _connectionString stays null, so the options passed in must
        /// already carry a provider; OnConfiguring then leaves them as they are.
        /// </summary>
        public EnterpriseServerContext(DbContextOptions<EnterpriseServerContext> options) : base(options)
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // IsConfigured is true once a provider has been chosen. Options passed to the second
            // constructor therefore take precedence, and the config-file string is applied only on
            // the parameterless path.
            if (!optionsBuilder.IsConfigured)
                optionsBuilder.UseSqlServer(_connectionString);
        }

        /// <summary>
        /// EF Core runs this once per context type and caches the resulting model, so every
        /// instance shares the mappings below. An entity left out here would fall back to
        /// conventions for its table name and key.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new UtilizationRecordConfiguration());
            modelBuilder.ApplyConfiguration(new UtilizationRecordAzurePlanConfiguration());
            // EmailReceiver and MetricCriteriaEntity have no DbSet in this context. They enter the
            // model through navigations from action groups and metric alert templates, and these
            // configurations supply their tables and composite keys.
            modelBuilder.ApplyConfiguration(new EmailReceiverConfiguration());
            modelBuilder.ApplyConfiguration(new ActionGroupConfiguration());
            modelBuilder.ApplyConfiguration(new AlertTemplateConfiguration());
            modelBuilder.ApplyConfiguration(new ActivityLogAlertTemplateConfiguration());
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
