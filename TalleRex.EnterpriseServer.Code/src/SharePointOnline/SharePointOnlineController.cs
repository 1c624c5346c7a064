/*
 * Exposes SharePoint Online operations for a hosted organization: site collections, document
 * libraries, owner titles, company administrators, supported languages and storage quotas. Most
 * public methods follow the same path: GetGetO365SettingsFixed resolves the organization's Office
 * 365 settings, the organization record gives its package, and the package's Microsoft Online
 * Services service id gives a provider proxy that does the remote work. Failures go through the
 * task manager under TaskSource. Some methods open a task up front and rethrow or return a
 * negative code. Others open a task only inside their catch block, to log the error and return an
 * empty fallback.
 */
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.SharePointOnlineServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    public partial class SharePointOnlineController : ISharePointOnlineController
    {
        private readonly IExchangeServerController _exchangeServerController;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IBackgroundController _backgroundController;

        private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;
        private readonly IMicrosoftOnlineServiceUtils _microsoftOnlineServiceUtils;
        private readonly IOrganizationController _organizationController;
        private readonly IPackageController _packageController;

        private readonly ISystemController _systemController;
        
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;

        /// <summary>
        /// Source name passed to every StartTask and RunActionAndTaskWhenError call in this class,
        /// so all of its task log entries are grouped under one source.
        /// </summary>
        private const string TaskSource = "SHAREPOINT_ONLINE";

        /// <summary>
        /// Stores the injected services in readonly fields; the methods below reach the provider,
        /// database and task log only through these.
        /// </summary>
        public SharePointOnlineController(
            SecurityContext securityContext, IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils, 
            IOrganizationController organizationController, IMicrosoftOnlineServicesController microsoftOnlineServicesController, 
            IPackageController packageController, ITaskManager taskManager, IExchangeServerController exchangeServerController, 
            IDbContextFactory dbContextFactory, IDataProvider dataProvider, IBackgroundController backgroundController, ISystemController systemController)
        {
            _securityContext = securityContext;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _packageController = packageController;
            _taskManager = taskManager;
            _exchangeServerController = exchangeServerController;
            _dbContextFactory = dbContextFactory;
            _backgroundController = backgroundController;
            _systemController = systemController;
        }

        /// <summary>
        /// Returns the provider's answer on whether the tenant's SharePoint site can be reached.
        /// The settings passed on may have had their username rewritten to the tenant's admin
        /// account by GetGetO365SettingsFixed.
        /// </summary>
        public bool CheckAccessToDefaultSite(int itemId)
        {
            var o365Settings = GetGetO365SettingsFixed(itemId);
            var org = _organizationController.GetOrganization(itemId);
            var moServicesInstance = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(
             _microsoftOnlineServicesController.GetMosServiceId(org.PackageId), itemId);
            return moServicesInstance.VerifySharePointOnlineSiteAvailability(o365Settings);
        }

        /// <summary>
        /// Fetches every site collection without details, optionally fills in owner names, then
        /// filters, sorts and pages the whole list in memory. Paging therefore happens after the
        /// full remote read, not on the provider side.
        /// </summary>
        public SharePointOnlineSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId, bool withDetails, DataQueryOptions dataQueryOptions)
        {
            var result = new SharePointOnlineSiteCollectionListPaged();

            var allSites = GetAllSharePointOnlineSiteCollections(organizationId, false) ?? [];

            if (withDetails)
            {
                var taskManagerForMultiActions = new TaskManagerForMultiActions(_taskManager, _systemController);

                // Runs one remote owner lookup per site concurrently. Each action writes only its
                // own site's OwnerName. GetSiteOwnerTitle returns an empty string on failure, so
                // one failing site does not stop the others.
                taskManagerForMultiActions.RunActionsMultithreaded(allSites.ToList(), site =>
                {
                    site.OwnerName = GetSiteOwnerTitle(organizationId, new Uri(site.Url));
                });
            }

            var query = allSites.AsQueryable().ApplyDataQueryOptions(dataQueryOptions, out var filteredSites);

            // TotalRowCount counts the sites matching the query options, so it may exceed
            // the returned page.
            result.TotalRowCount = filteredSites.Count();
            result.SiteCollections = query.ToList();

            return result;
        }

        /// <summary>
        /// Returns itemId on success, otherwise a negative code. In order of checking: the account
        /// check code, the package check code, -2001 when the package has no
        /// MicrosoftOnlineServices service, and -2007 when the provider call throws. The checks run
        /// before the task starts, so rejected calls leave no task entry.
        /// </summary>
        public int AddSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
                return accountCheck;

            var o365Settings = GetGetO365SettingsFixed(itemId);

            var org = _organizationController.GetOrganization(itemId);

            var packageCheck = _securityContext.CheckPackage(org.PackageId, DemandPackage.IsActive);
            if (packageCheck < 0)
                return packageCheck;

            if (_packageController.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") == 0)
                return -2001;

            siteProps.MaxSiteStorage = siteProps.MaxSiteStorage;
            // Caps the warning level at the maximum; a maximum of -1 carries through as a warning
            // of -1. Example: max 500 and warning 600 give warning 500, while max 500 and warning
            // 400 keep 400.
            siteProps.WarningStorage = siteProps.MaxSiteStorage == -1
                ? -1
                : Math.Min(siteProps.WarningStorage, siteProps.MaxSiteStorage);

            // The task is named after the site. Both the success and error returns sit inside the
            // using block, so the task is closed on either path.
            using (_taskManager.StartTask(TaskSource, "ADD_SITE_COLLECTION", siteProps.Name))
            {
                try
                {
                    var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(
                     _microsoftOnlineServicesController.GetMosServiceId(org.PackageId), itemId);
                    mos.CreateSharePointOnlineSiteCollection(siteProps, o365Settings);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return -2007;
                }

                return itemId;
            }
        }

        /// <summary>
        /// Returns 0 on success or -2008 on failure. The settings, organization and proxy lookups
        /// are inside the try, so a failure in any of them also maps to -2008 and is logged to the
        /// task.
        /// </summary>
        public int RemoveSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
                return accountCheck;

            using (_taskManager.StartTask(TaskSource, "DELETE_SP_ONLINE_SITE", siteProps.Url, itemId))
            {
                try
                {
                    var o365Settings = GetGetO365SettingsFixed(itemId);
                    var org = _organizationController.GetOrganization(itemId);
                    var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(
                        _microsoftOnlineServicesController.GetMosServiceId(org.PackageId), itemId);
                    mos.DeleteSharePointOnlineSiteCollection(siteProps, o365Settings);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return -2008;
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns an empty array, not null, when the organization has no tenant id or when
        /// anything throws. The error task is opened only on failure, so successful reads leave no
        /// task entry.
        /// </summary>
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId, bool withDetails)
        {
            try
            {
                var o365Settings = GetGetO365SettingsFixed(itemId);

                if (!o365Settings.TenantId.HasValue)
                    return Array.Empty<SharePointOnlineSiteCollection>();

                var org = _organizationController.GetOrganization(itemId);

                var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(
                    _microsoftOnlineServicesController.GetMosServiceId(org.PackageId), itemId);

                return mos.GetAllSharePointOnlineSiteCollections(o365Settings, withDetails);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(TaskSource, "GET_SP_ONLINE_SITE_COLLECTIONS_ALL"))
                {
                    _taskManager.WriteError(ex);

                    return Array.Empty<SharePointOnlineSiteCollection>();
                }
            }
        }

        /// <summary>
        /// Makes one GetSiteContexts call per site collection and keeps only lists whose Type is
        /// "DocumentLibrary", tagging each with its site's Url and Title. A site whose lists cannot
        /// be read contributes nothing, because GetSiteContexts returns an empty list on failure.
        /// </summary>
        public List<SiteListOfSite> GetAllDocumentsLibraries(int itemId)
        {
            var sites = GetAllSharePointOnlineSiteCollections(itemId, false);
            var result = new List<SiteListOfSite>();

            // get document librires
            foreach (var site in sites)
            {
                List<SiteList> siteLists = GetSiteContexts(itemId, site.Url);

                result.AddRange(siteLists.Where(sl => sl.Type == "DocumentLibrary").Select(sl => new SiteListOfSite(sl) { SiteUrl = site.Url, SiteTitle = site.Title }));
            }

            return result;
        }

        /// <summary>
        /// Same DocumentLibrary filter for a single site. The caller's siteUrl and siteTitle are
        /// copied onto each result without being checked against the provider.
        /// </summary>
        public List<SiteListOfSite> GetSiteDocumentsLibraries(int itemId, string siteUrl, string siteTitle)
        {
            var result = new List<SiteListOfSite>();

            List<SiteList> siteLists = GetSiteContexts(itemId, siteUrl);

            result.AddRange(siteLists.Where(sl => sl.Type == "DocumentLibrary").Select(sl => new SiteListOfSite(sl) { SiteUrl = siteUrl, SiteTitle = siteTitle }));

            return result;
        }

        /// <summary>
        /// Returns an empty SharePointOnlineSiteCollection when no tenant id is set. Provider
        /// errors are logged and rethrown. The settings lookup sits outside the try, so its
        /// exceptions propagate without a WriteError entry.
        /// </summary>
        public SharePointOnlineSiteCollection GetSiteCollection(int itemId, int siteId)
        {
            using (_taskManager.StartTask(TaskSource, "GET_SP_ONLINE_SITE_COLLECTION"))
            {
                var o365Settings = GetGetO365SettingsFixed(itemId);

                if (!o365Settings.TenantId.HasValue)
                    return new SharePointOnlineSiteCollection();

                try
                {
                    var org = _organizationController.GetOrganization(itemId);
                    var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(
                     _microsoftOnlineServicesController.GetMosServiceId(org.PackageId), itemId);
                    return mos.GetSiteCollection(siteId, o365Settings);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        /// <summary>
        /// Never returns null. A null siteUrl, a failed lookup and a null provider result all come
        /// back as an empty string, and the error task is opened only on failure.
        /// GetSiteCollectionsPaged relies on this when filling owner names in bulk.
        /// </summary>
        public string GetSiteOwnerTitle(int itemId, Uri siteUrl)
        {
            try
            {
                ArgumentNullException.ThrowIfNull(siteUrl, nameof(siteUrl));

                var mos = GetMOService(itemId);
                var o365Settings = GetGetO365SettingsFixed(itemId);
                return mos.GetSiteOwnerTitle(siteUrl, o365Settings) ?? string.Empty;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(TaskSource, "GetSiteOwnerTitle"))
                {
                    _taskManager.WriteError(ex);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// When the tenant id is missing or the service id is 0, writes an error naming the cause
        /// and returns an array holding one blank SpoUser. On success it logs the display names
        /// joined by semicolons, for example "Company Administrators:A;B". If an exception is
        /// thrown, the method returns null, so callers must handle null, a blank placeholder and a
        /// real list.
        /// </summary>
        public SpoUser[] GetCompanyAdministrators(int itemId)
        {
            using (_taskManager.StartTask(TaskSource, "GET_COMPANY_ADMINISTRATORS"))
            {
                try
                {
                    var o365Settings = GetGetO365SettingsFixed(itemId);
                    var org = _organizationController.GetOrganization(itemId);
                    int serviceId = _microsoftOnlineServicesController.GetMosServiceId(org.PackageId);

                    if (!o365Settings.TenantId.HasValue || serviceId == 0)
                    {
                        if (!o365Settings.TenantId.HasValue)
                        {
                            _taskManager.WriteError("Cannot access MOS Service for package {0}. Tenant is empty.", org.PackageId.ToString());
                        }
                        else
                        {
                            _taskManager.WriteError("Cannot access MOS Service for package {0}.", org.PackageId.ToString());
                        }

                        return new[] { new SpoUser() };
                    }

                    var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId);
                    var administrators = mos.GetCompanyAdministrators(o365Settings);

                    var adminNames = string.Join(";", administrators.Select(a => a.DisplayName).ToArray());

                    _taskManager.Write("Company Administrators:" + adminNames);

                    return administrators;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return null;
                }
            }
        }
        
        private OrganizationO365Settings GetGetO365SettingsFixed(int orgItemId)
        {
            var settings = _microsoftOnlineServiceUtils.GetO365Settings(orgItemId);

            if (settings == null)
                return null;

            OrganizationDomainName[] domains;

            // A null Username makes both tests false, so it falls through to the domain lookup
            // like any other non-matching name.
            if ((settings.Username?.EndsWith(".onmicrosoft.com") ?? false)
                && !(settings.Username?.EndsWith(".mail.onmicrosoft.com") ?? false))
                return settings;

            domains = _organizationController.GetOrganizationDomains(orgItemId, false)
                .Where(x => !x.DomainName.EndsWith(".mail.onmicrosoft.com") && x.DomainName.EndsWith(".onmicrosoft.com"))
                .ToArray();

            // The username is rewritten only when exactly one candidate domain exists; with none
            // or several, the original username is kept.
            if (domains.Length == 1)
                settings.Username = $"admin@{domains[0].DomainName}";

            return settings;
        }


        /// <summary>
        /// Gets a collection of SharePoint Online supported languages.
        /// </summary>
        /// <param name="itemId">The organization's unique identifier.</param>
        /// <returns>A collection of the languages supported by SharePoint online</returns>
        public int[] GetSupportedLanguages(int itemId)
        {
            // start task
            using (_taskManager.StartTask(TaskSource, "GET_LANGUAGES"))
            {
                // The settings and organization lookups run before the try, so their failures
                // propagate without being written through WriteError.
                var o365Settings = GetGetO365SettingsFixed(itemId);

                var org = _organizationController.GetOrganization(itemId);

                int serviceId = _microsoftOnlineServicesController.GetMosServiceId(org.PackageId);

                // A package without a Microsoft Online Services service yields an empty array, and
                // no error is written.
                if (serviceId == 0)
                    return new int[0];
                try
                {
                    return _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId)
                     .GetSharePointOnlineSupportedLanguages(o365Settings);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Saves organization-level SharePoint storage limits and, if asked, pushes them to every
        /// site collection. Returns 0 when it finishes, when the organization is not found, or when
        /// applyToSiteCollections is false. Returns -2009 at the first site that fails, leaving
        /// sites already processed updated and the rest unchanged.
        /// </summary>
        [Obsolete]
        public int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
                return accountCheck;

            using (_taskManager.StartTask(TaskSource, "SET_STORAGE_LIMITS", itemId))
            {
                try
                {
                    var organization = (Organization)_packageController.GetPackageItem(itemId);

                    if (organization == null)
                        return 0;

                    // The requested maximum is recalculated against the organization's package
                    // before it is stored or applied anywhere.
                    var maxStorageMb = RecalculateStorageMaxSize(maxStorage, organization.PackageId);

                    organization.MaxSharePointOnlineStorage = maxStorageMb;
                    organization.WarningSharePointOnlineStorage = maxStorageMb == -1 ? -1 : Math.Min(warningStorage, maxStorageMb);
                    // The organization is persisted before any site is touched, so a later site
                    // failure does not roll back the organization-level values.
                    UpdateOrganization(organization);

                    if (!applyToSiteCollections)
                        return 0;

                    var o365Settings = GetGetO365SettingsFixed(itemId);

                    var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(
                        _microsoftOnlineServicesController.GetMosServiceId(organization.PackageId), itemId);

                    // Uses GetSiteCollectionsPaged with default query options and details enabled,
                    // which also runs the owner-name lookups before each site is read again
                    // through GetSiteCollection.
                    var siteCollections = GetSiteCollectionsPaged(organization.PackageId, organization.Id, true,
                        new DataQueryOptions()).SiteCollections;

                    foreach (var siteCollection in siteCollections)
                    {
                        try
                        {
                            var spSite = GetSiteCollection(itemId, siteCollection.Id);

                            spSite.MaxSiteStorage = maxStorageMb;
                            spSite.WarningStorage = maxStorageMb == -1 ? -1 : warningStorage;

                            // The local package item is updated before the remote quota call, so a
                            // provider failure can leave the local record ahead of SharePoint.
                            _packageController.UpdatePackageItem(spSite);

                            mos.UpdateSharePointOnlineStorageQuotas(spSite, o365Settings);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex);
                            return -2009;
                        }
                    }


                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// A failed account check returns IsSuccess false with the numeric code as an
        /// invariant-culture string. A missing organization returns IsSuccess false with no code.
        /// Provider exceptions are logged and rethrown.
        /// </summary>
        public SharePointOnlineSiteDiskSpacesResultObject GetSharePointSitesDiskSpace(int itemId)
        {
            SharePointOnlineSiteDiskSpace[] sharePointSitesStorageSpaces = null;

            var accountCheck = _securityContext.CheckAccount(DemandAccount.IsActive);

            if (accountCheck < 0)
                return new SharePointOnlineSiteDiskSpacesResultObject
                {
                    IsSuccess = false,
                    ErrorCodes = [accountCheck.ToString(CultureInfo.InvariantCulture)]
                };

            using (_taskManager.StartTask(TaskSource, "CALCULATE_DISK_SPACE", itemId))
            {
                try
                {
                    var org = (Organization)_packageController.GetPackageItem(itemId);

                    if (org == null)
                        return new SharePointOnlineSiteDiskSpacesResultObject { IsSuccess = false };

                    var o365Settings = GetGetO365SettingsFixed(itemId);

                    var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(
                        _microsoftOnlineServicesController.GetMosServiceId(org.PackageId), itemId);

                    sharePointSitesStorageSpaces = mos.GetSharePointOnlineSitesDiskSpaces(o365Settings);

                    // An empty provider result is replaced by a single entry with DiskSpace 0 and
                    // an empty Url, so a successful result always carries at least one element.
                    if (sharePointSitesStorageSpaces.Length == 0)
                        sharePointSitesStorageSpaces = [new SharePointOnlineSiteDiskSpace { DiskSpace = 0, Url = string.Empty }];
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }

                return new SharePointOnlineSiteDiskSpacesResultObject
                {
                    IsSuccess = true,
                    Value = sharePointSitesStorageSpaces
                };
            }
        }

        /// <summary>
        /// Returns the tenant's storage quota from the provider; errors are logged under their own
        /// task and rethrown.
        /// </summary>
        public double GetTenantStorageQuota(int itemId)
        {
            using (_taskManager.StartTask(TaskSource, "TENANT_STORAGE_QUOTA"))
            {
                try
                {
                    var mos = GetMOService(itemId);
                    var o365Settings = GetGetO365SettingsFixed(itemId);
                    return mos.GetTenantStorageQuota(o365Settings);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the available storage from the provider, with the same log-and-rethrow handling.
        /// UpdateQuota uses this value as the upper bound for a site's maximum.
        /// </summary>
        public double GetAvailableUsage(int itemId)
        {
            using (_taskManager.StartTask(TaskSource, "CALCULATE_AVAILABLE_STORAGE"))
            {
                try
                {
                    var mos = GetMOService(itemId);
                    var o365Settings = GetGetO365SettingsFixed(itemId);
                    return mos.GetAvailableUsage(o365Settings);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Clamps the requested maximum to the available usage, then caps the warning at the
        /// maximum. Example: an available usage of 1024.6 converts to 1025 because Convert.ToInt32
        /// rounds to nearest. A request of max 2000 and warning 1500 then becomes max 1025 and
        /// warning 1025. GetSiteCollection and GetAvailableUsage each start their own task inside
        /// this one.
        /// </summary>
        public void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage)
        {
            using (_taskManager.StartTask(TaskSource, "UPDATE_QUOTA"))
            {
                try
                {
                    var mos = GetMOService(itemId);
                    var package = GetSiteCollection(itemId, siteCollectionId);
                    var o365Settings = GetGetO365SettingsFixed(itemId);
                    var availableQuota = Convert.ToInt32(GetAvailableUsage(itemId));

                    if (maxStorage > availableQuota)
                        maxStorage = availableQuota;

                    package.MaxSiteStorage = maxStorage;
                    package.WarningStorage = warningStorage > maxStorage ? maxStorage : warningStorage;

                    mos.UpdateSharePointOnlineStorageQuotas(package, o365Settings);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns an empty list instead of throwing, so callers that loop over sites keep going.
        /// The logged message carries the organization id and site URL, plus markers built from the
        /// exception.
        /// </summary>
        public List<SiteList> GetSiteContexts(int itemId, string siteUrl)
        {
            try
            {
                MicrosoftOnlineServicesProxy mosService = GetMOService(itemId);
                OrganizationO365Settings organizationAccount = GetGetO365SettingsFixed(itemId);

                return mosService.GetSiteContexts(organizationAccount, siteUrl).ToList();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(TaskSource, "Get_Site_Contexts", siteUrl, itemId))
                {
                    _taskManager.WriteError(ex, $"[Org: {itemId}, Site: {siteUrl}] Reading SharePoint lists failed. {KindMarker(ex)}{ProviderTrace(ex)} [src: {SourceMarker()}]");
                    return new List<SiteList>();
                }
            }
        }

        /// <summary>
        /// The result starts as an empty string and is replaced only if the delegate completes the
        /// lookup; the lambda assigns to the captured local.
        /// </summary>
        public string GetSiteListName(int itemId, string siteUrl, Guid id)
        {
            var result = "";

            _taskManager.RunActionAndTaskWhenError(TaskSource, "Get_Site_List_Name", () =>
            {
                MicrosoftOnlineServicesProxy mosService = GetMOService(itemId);
                OrganizationO365Settings organizationAccount = GetGetO365SettingsFixed(itemId);

                result = mosService.GetSharePointListNameById(organizationAccount, siteUrl, id);
            });
            
            return result;
        }
    }
}
