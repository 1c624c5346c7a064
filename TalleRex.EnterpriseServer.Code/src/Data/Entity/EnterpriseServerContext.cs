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
        public DbSet<DeviceInfoEntity> DeviceInfo { get; set; }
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
        public DbSet<WebDavPortalInstancesEntity> WebDavPortalInstances { get; set; }
        public DbSet<AssetManagerArchivedAssetLogsEntity> AssetManagerArchivedAssetLogs { get; set; }
        public DbSet<AssetManagerArchivedAssetsEntity> AssetManagerArchivedAssets { get; set; }
        public DbSet<AssetManagerAssetPredecessorsEntity> AssetManagerAssetPredecessors { get; set; }
        public DbSet<AssetManagerAssetPredecessorPropertiesEntity> AssetManagerAssetPredecessorProperties { get; set; }
        public DbSet<AssetManagerAssetPropertiesEntity> AssetManagerAssetProperties { get; set; }
        public DbSet<AssetManagerAssetTypePropertiesEntity> AssetManagerAssetTypeProperties { get; set; }
        public DbSet<AssetManagerAssetTypesEntity> AssetManagerAssetTypes { get; set; }
        public DbSet<AssetManagerAssetsEntity> AssetManagerAssets { get; set; }
        public DbSet<AssetManagerCategoriesEntity> AssetManagerCategories { get; set; }
        public DbSet<AssetManagerDeviceMappingEntity> AssetManagerDeviceMapping { get; set; }
        public DbSet<AssetManagerSectionsEntity> AssetManagerSections { get; set; }
        public DbSet<AssetsLogEntity> AssetsLog { get; set; }
        public DbSet<CertificatesEntity> Certificates { get; set; }
        public DbSet<DocumentIndexStateEntity> DocumentIndexState { get; set; }
        public DbSet<DocumentationAccessRequestsEntity> DocumentationAccessRequests { get; set; }
        public DbSet<DocumentsEntity> Documents { get; set; }
        public DbSet<DocumentsLogEntity> DocumentsLog { get; set; }
        public DbSet<NotesEntity> Notes { get; set; }
        public DbSet<NotesLogEntity> NotesLog { get; set; }
        public DbSet<PasswordsHistoryEntity> PasswordsHistory { get; set; }
        public DbSet<PasswordsLogEntity> PasswordsLog { get; set; }
        public DbSet<PasswordsShareHistoryEntity> PasswordsShareHistory { get; set; }
        public DbSet<PublicLinksHistoryEntity> PublicLinksHistory { get; set; }
        public DbSet<TaggedItemsEntity> TaggedItems { get; set; }
        public DbSet<AssetManagerArchivedAssetTagsEntity> AssetManagerArchivedAssetTags { get; set; }
        public DbSet<AssetManagerArchivedAssetPropertiesEntity> AssetManagerArchivedAssetProperties { get; set; }
        public DbSet<AssetManagerDeviceMappingPropertyEntity> AssetManagerDeviceMappingProperty { get; set; }
        public DbSet<GalleryAlbumEntity> GalleryAlbum { get; set; }
        public DbSet<GalleryImageInfoEntity> GalleryImageInfo { get; set; }
        public DbSet<UserSettingsEntity> UserSettings { get; set; }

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

        /// <summary>
        /// The database's dbo.CYNEDEXDecryptString, for queries: a column's plain text while the
        /// symmetric key is open (OpenCryptoKey), else null. Not callable outside a query.
        /// </summary>
        [DbFunction("CYNEDEXDecryptString", "dbo")]
        public static string CYNEDEXDecryptString(string value) => throw new NotSupportedException();

        /// <summary>
        /// The database's dbo.NewFieldDecrypt, for queries, as CYNEDEXDecryptString.
        /// </summary>
        [DbFunction("NewFieldDecrypt", "dbo")]
        public static string NewFieldDecrypt(string value) => throw new NotSupportedException();
    }
}
