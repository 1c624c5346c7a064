using System.Security.Principal;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    /// <summary>
    /// Entity Framework Core context for the control panel's own tables (the new layer). Each DbSet
    /// maps the table of its name; the keys are set on the entity classes.
    /// </summary>
    public partial class EnterpriseServerContext : DbContext
    {
        private readonly string _connectionString;

        public DbSet<UsersEntity> Users { get; set; }
        public DbSet<AccessItemsEntity> AccessItems { get; set; }
        public DbSet<CommentsEntity> Comments { get; set; }
        public DbSet<DeviceEntity> Device { get; set; }
        public DbSet<DomainsEntity> Domains { get; set; }
        public DbSet<EcSubscriptionsEntity> EcSubscriptions { get; set; }
        public DbSet<EcSubscriptionBillingAddressesEntity> EcSubscriptionBillingAddresses { get; set; }
        public DbSet<EcTransactionsEntity> EcTransactions { get; set; }
        public DbSet<EmailSignaturesEntity> EmailSignatures { get; set; }
        public DbSet<HostingPlansEntity> HostingPlans { get; set; }
        public DbSet<PackageServicesViewEntity> PackageServicesView { get; set; }
        public DbSet<PasswordsEntity> Passwords { get; set; }
        public DbSet<ServiceItemsEntity> ServiceItems { get; set; }
        public DbSet<BackgroundTasksEntity> BackgroundTasks { get; set; }
        public DbSet<BackgroundTaskParametersEntity> BackgroundTaskParameters { get; set; }
        public DbSet<IntuneAppsEntity> IntuneApps { get; set; }
        public DbSet<PeerRolesEntity> PeerRoles { get; set; }
        public DbSet<PublicLinksEntity> PublicLinks { get; set; }
        public DbSet<DeviceLogMailRequestsEntity> DeviceLogMailRequests { get; set; }
        public DbSet<CloudAgreementAcceptancesEntity> CloudAgreementAcceptances { get; set; }
        public DbSet<PtoRequestsEntity> PtoRequests { get; set; }

        /// <summary>
        /// Connects to the enterprise server database: the connection string comes from
        /// databaseServerFetcher when one is given, else from the server's own setting (the same one
        /// the SqlHelper data providers use). The identity names the caller the context works for;
        /// callers without one pass null.
        /// </summary>
        public EnterpriseServerContext(IIdentity identity = null, Func<string> databaseServerFetcher = null)
        {
            Identity = identity;
            _connectionString = databaseServerFetcher?.Invoke() ?? TalleRex.EnterpriseServer.DataProviderBase<TalleRex.EnterpriseServer.DataProviderBase>.ConnectionString;
        }

        public EnterpriseServerContext(DbContextOptions<EnterpriseServerContext> options) : base(options)
        {
        }

        public IIdentity Identity { get; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Options handed in through the constructor already name the provider.
            if (!optionsBuilder.IsConfigured)
                optionsBuilder.UseSqlServer(_connectionString);
        }

        /// <summary>
        /// Runs func while the database's symmetric key is open, so the CYNEDEXDecryptString columns
        /// and views (e.g. UsersDecrypted) read in plain text. The key belongs to the SQL session, so
        /// the connection stays open from the OpenCYNEDEXKey call until the key is closed again;
        /// a deferred query must be materialised inside func.
        /// </summary>
        public T OpenCryptoKey<T>(Func<EnterpriseServerContext, T> func)
        {
            Database.OpenConnection();
            try
            {
                Database.ExecuteSqlRaw("EXEC OpenCYNEDEXKey;");
                try
                {
                    return func(this);
                }
                finally
                {
                    Database.ExecuteSqlRaw("EXEC CloseCYNEDEXKey;");
                }
            }
            finally
            {
                Database.CloseConnection();
            }
        }

        public T OpenCryptoKey<T>(Func<T> func) => OpenCryptoKey(_ => func());
    }
}
