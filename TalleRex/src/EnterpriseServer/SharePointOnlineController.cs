/*
 * Wraps SharePoint Online operations for an organization: each public method resolves the
 * organization's Office 365 settings with a decrypted password, finds the Microsoft Online
 * Services service for the organization's package, gets a proxy for it, and forwards the call.
 * Most methods bracket the proxy call with a task from the task manager, opened with StartTask and
 * closed in a finally block by CompleteTask, and log exceptions through WriteError. Failures are
 * reported in one of three ways: negative int codes from the mutating methods, null or placeholder
 * results from some queries, or exceptions rethrown from the value WriteError returns. Methods
 * call each other too, so those calls open tasks inside the caller's task: SetStorageSettings uses
 * the paging and single-site lookups, and UpdateQuota uses GetSiteCollection and
 * GetAvailableUsage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.SharePointOnlineServices;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{

    public class SharePointOnlineController : ISharePointOnlineController
    {
        /// <summary>
        /// Every dependency is held as a Lazy, so the constructor resolves nothing and each service
        /// is created on the first access to its Value.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        /// <summary>
        /// Passed as the source argument to every StartTask call in this class, so all tasks it
        /// opens are grouped under the same source.
        /// </summary>
        private readonly string taskSource = "SHAREPOINT_ONLINE";

        /// <summary>
        /// Only stores the lazy references; no dependency is resolved until a method uses it.
        /// </summary>
        public SharePointOnlineController(Lazy<SecurityContext> securityContext, Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils, Lazy<IOrganizationController> organizationController, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<IPackageController> packageController, Lazy<ITaskManager> taskManager)
        {
            _securityContext = securityContext;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Runs no account or package check and opens no task, so any exception from the settings,
        /// organization or proxy lookups reaches the caller unlogged.
        /// </summary>
        public bool CheckAccessToDefaultSite(int itemId)
        {
            OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
            Organization organization = _organizationController.Value.GetOrganization(itemId);
            int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
            var msProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);
            bool res = msProxy.VerifySharePointOnlineSiteAvailability(settings);

            return res;
        }

        /// <summary>
        /// Only organizationId, startRow, maximumRows and withDetails affect the result; the filter
        /// and sort arguments and packageId are not read.
        /// </summary>
        public SharePointOnlineSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withDetails)
        {
            SharePointOnlineSiteCollectionListPaged result = new SharePointOnlineSiteCollectionListPaged();

            // GetAllSharePointOnlineSiteCollections returns null after a logged failure, and that
            // case becomes an empty sequence here, so an error reads as a page with zero rows.
            var spAll = (GetAllSharePointOnlineSiteCollections(organizationId, withDetails) ?? new SharePointOnlineSiteCollection[] { });
            // With 25 sites, startRow 10 and maximumRows 10, this takes sites 11 to 20. When
            // maximumRows is zero or less, the whole list is kept and startRow is ignored.
            List<SharePointOnlineSiteCollection> sharePointOnlineSiteCollections = (maximumRows > 0) ? spAll.Skip(startRow).Take(maximumRows).ToList() : spAll.ToList();

            // The total is taken from the full sequence, not from the page, so with the example
            // above TotalRowCount is 25 while the page holds 10.
            result.TotalRowCount = spAll.Count();

            // The condition can only be true when maximumRows is not positive, because Take
            // already caps the list otherwise. With maximumRows 0 and 25 sites, RemoveRange(0, 25)
            // empties the page while TotalRowCount still reports 25.
            if (sharePointOnlineSiteCollections.Count > maximumRows)
            {
                sharePointOnlineSiteCollections.RemoveRange(maximumRows, (sharePointOnlineSiteCollections.Count - maximumRows));
            }

            result.SiteCollections = sharePointOnlineSiteCollections;
            return result;
        }

        /// <summary>
        /// Returns itemId on success. It returns the negative code from the account or package
        /// check when a check fails, -2001 when the package has no MicrosoftOnlineServices service,
        /// and -2007 when the service call throws.
        /// </summary>
        public int AddSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            // This check and the package check run before StartTask, so these early returns leave
            // no task open that would need CompleteTask.
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
            Organization organization = _organizationController.Value.GetOrganization(itemId);
            int packageCheck = _securityContext.Value.CheckPackage(organization.PackageId, DemandPackage.IsActive);
            if (packageCheck < 0) return packageCheck;

            //get MicrosoftOnlineServices
            int serviceId = _packageController.Value.GetPackageServiceId(organization.PackageId, "MicrosoftOnlineServices");
            // This package lookup only decides whether the service exists. The proxy below is
            // found through GetMosServiceId instead, which overwrites serviceId.
            if (serviceId == 0)
            {
                return -2001;
            }
            siteProps.MaxSiteStorage = siteProps.MaxSiteStorage;
            // Clamps the warning level to the maximum: a maximum of 100 with a warning of 150
            // gives a warning of 100. A maximum of -1 is passed through as a special value, and
            // the warning becomes -1 too.
            siteProps.WarningStorage =
                    siteProps.MaxSiteStorage == -1 ? -1 : Math.Min(siteProps.WarningStorage, siteProps.MaxSiteStorage);

            //start task
            _taskManager.Value.StartTask(taskSource, "ADD_SITE_COLLECTION", siteProps.Name);

            try
            {
                //call service
                serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                var msProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);
                msProxy.CreateSharePointOnlineSiteCollection(siteProps, settings);

                // Succeeds with the organization item id and not with an id of the new site
                // collection.
                return itemId;
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                // The exception is logged in the task and turned into a code, so callers must
                // check for a negative result rather than catch.
                return -2007;
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns 0 on success, the negative account-check code, or -2008 when any step in the try
        /// block fails, including the settings and organization lookups.
        /// </summary>
        public int RemoveSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }
            //start task
            _taskManager.Value.StartTask(taskSource, "DELETE_SP_ONLINE_SITE", siteProps.Url, itemId);

            try
            {
                OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                Organization organization = _organizationController.Value.GetOrganization(itemId);

                //get MicrosoftOnlineServices
                int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                var msProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);
                msProxy.DeleteSharePointOnlineSiteCollection(siteProps, settings);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                return -2008;
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
            return 0;
        }

        /// <summary>
        /// Returns an empty array when the organization has no tenant id and null when a lookup or
        /// the service call throws. The error is logged in the task in that case, so callers must
        /// handle both results.
        /// </summary>
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId, bool withDetails)
        {
            //start task
            _taskManager.Value.StartTask(taskSource, "GET_SP_ONLINE_SITE_COLLECTIONS_ALL");

            try
            {
                OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                // A missing tenant id is taken to mean that Office 365 is not set up for this
                // organization, so the service is never contacted. The return inside try still
                // runs the finally block and completes the task.
                if (settings.TenantId == null)
                    return new SharePointOnlineSiteCollection[0];

                Organization organization = _organizationController.Value.GetOrganization(itemId);
                int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                var microsoftOnlineServices = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);
                return microsoftOnlineServices.GetAllSharePointOnlineSiteCollections(settings, withDetails);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                return null;
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns a new, empty SharePointOnlineSiteCollection when the tenant id is missing.
        /// Failures inside the try are logged and rethrown.
        /// </summary>
        public SharePointOnlineSiteCollection GetSiteCollection(int itemId, int siteId)
        {
            _taskManager.Value.StartTask(taskSource, "GET_SP_ONLINE_SITE_COLLECTION");
            OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

            if (settings.TenantId == null)
                return new SharePointOnlineSiteCollection();
            try
            {
                Organization organization = _organizationController.Value.GetOrganization(itemId);
                int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                var microsoftOnlineServices = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);
                return microsoftOnlineServices.GetSiteCollecion(siteId, settings);
            }
            catch (Exception ex)
            {
                // WriteError returns the exception to throw, so the caller receives it after it
                // has been recorded in the task.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns a single blank SpoUser when the tenant id is missing or no service is found, and
        /// null when anything throws. A successful call returns the service's list, which is also
        /// logged.
        /// </summary>
        public SpoUser[] GetCompanyAdministrators(int itemId)
        {
            //start task
            _taskManager.Value.StartTask(taskSource, "GET_COMPANY_ADMINISTRATORS");

            try
            {
                OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                Organization organization = _organizationController.Value.GetOrganization(itemId);

                //get MicrosoftOnlineServices
                int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                // Both conditions share one early return, and the inner test only chooses which
                // message to log, so a missing tenant is reported even when a service exists.
                if (settings.TenantId == null || serviceId == 0)
                {
                    if (settings.TenantId == null)
                    {
                        _taskManager.Value.WriteError("Cannot access MOS Service for package {0}. Tenant is empty.", organization.PackageId.ToString());
                    }
                    else
                    {
                        _taskManager.Value.WriteError("Cannot access MOS Service for package {0}.", organization.PackageId.ToString());
                    }
                    return new SpoUser[] { new SpoUser() };
                }
                var msProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);
                SpoUser[] users = msProxy.GetCompanyAdministrators(settings);
                // Logs the administrators' display names joined by semicolons, for example
                // "Company Administrators:Ann;Bob".
                string logResult = string.Join(";", users.Select(user => user.DisplayName).ToArray());
                _taskManager.Value.Write("Company Administrators:" + logResult);
                return users;
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                return null;
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns an empty array when the package has no service. Failures in the proxy call are
        /// logged and rethrown.
        /// </summary>
        public int[] GetSupportedLanguages(int itemId)
        {
            //start task
            _taskManager.Value.StartTask(taskSource, "GET_LANGUAGES");

            //get MicrosoftOnlineServices
            OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
            // The settings and organization lookups sit outside the try, so their exceptions reach
            // the caller without a WriteError entry.
            Organization organization = _organizationController.Value.GetOrganization(itemId);
            int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
            if (serviceId == 0)
                return new int[] { };

            try
            {
                //call service
                var msProxi = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);

                return msProxi.GetSharePointOnlineSupportedLanguages(settings);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Writes the storage limits to the organization item and, if asked, pushes them to every
        /// site collection. Returns 0 when it finishes or when the item is missing, the negative
        /// account-check code, or -2009 when one site fails.
        /// </summary>
        [Obsolete]
        public int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
        {
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }
            //start task
            _taskManager.Value.StartTask(taskSource, "SET_STORAGE_LIMITS", itemId);

            try
            {
                // The package item is cast to Organization, and a null item ends the method with 0
                // and no changes.
                Organization organization = (Organization)_packageController.Value.GetPackageItem(itemId);
                if (organization == null)
                    return 0;


                // recalculate storage max size
                int calculateMaxSize = RecalculateStorageMaxSize(maxStorage, organization.PackageId);
                organization.MaxSharePointOnlineStorage = calculateMaxSize;
                // RecalculateStorageMaxSize returns -1, so both the maximum and the warning stored
                // on the organization become -1 whatever values were passed in.
                organization.WarningSharePointOnlineStorage = calculateMaxSize == -1 ? -1 : Math.Min(warningStorage, calculateMaxSize);

                // update organization parameters
                UpdateOrganization(organization);


                if (applyToSiteCollections)
                {
                    OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

                    var microsoftOnlineServices = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId));

                    // Int32.MaxValue as maximumRows makes the paging step return every site
                    // collection with details. A failed listing gives an empty page, so the loop
                    // does nothing.
                    SharePointOnlineSiteCollectionListPaged sitesPaged = GetSiteCollectionsPaged(organization.PackageId, organization.Id, string.Empty, string.Empty, string.Empty, 0, Int32.MaxValue, true);
                    foreach (SharePointOnlineSiteCollection siteItem in sitesPaged.SiteCollections)
                    {
                        try
                        {
                            // Each site is fetched again by id, and each fetch opens its own
                            // GET_SP_ONLINE_SITE_COLLECTION task inside the current one.
                            SharePointOnlineSiteCollection site = GetSiteCollection(organization.Id, siteItem.Id);

                            // move max size to the site collection
                            site.MaxSiteStorage = calculateMaxSize;
                            // When the maximum is not -1, the warning is copied as passed in and
                            // is not clamped, unlike the organization value above.
                            site.WarningStorage = calculateMaxSize == -1 ? -1 : warningStorage;

                            // The package item is updated before the remote quota call, so if the
                            // remote call throws, the local record already holds the new values.
                            _packageController.Value.UpdatePackageItem(site);
                            microsoftOnlineServices.UpdateSharePointOnlineStorageQuotas(site, settings);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex);
                            // The first failing site stops the loop; sites handled before it keep
                            // their new quotas.
                            return -2009;
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
        }

        [Obsolete]
        private int RecalculateStorageMaxSize(int size, int packageId)
        {
            return -1;
        }

        private int RecalculateMaxSize(int parentSize, int realSize)
        {
            if (parentSize == -1)
            {
                if (realSize == -1 || realSize == 0) return -1;
                return realSize;
            }
            if (realSize == -1 || realSize == 0) return parentSize;

            return Math.Min(parentSize, realSize);
        }

        /// <summary>
        /// Saves the changed organization fields as a package item update.
        /// </summary>
        private void UpdateOrganization(Organization organization)
        {
            _packageController.Value.UpdatePackageItem(organization);
        }

        /// <summary>
        /// errorCode is 0 unless the account check fails, and then it holds that negative code and
        /// the result is null. A missing organization item also yields null with errorCode 0.
        /// </summary>
        public SharePointOnlineSiteDiskSpace[] GetSharePointSitesDiskSpace(int itemId, out int errorCode)
        {
            SharePointOnlineSiteDiskSpace[] result = null;
            errorCode = 0;
            int accountCheck = _securityContext.Value.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                errorCode = accountCheck;
                return null;
            }
            //start task
            _taskManager.Value.StartTask(taskSource, "CALCULATE_DISK_SPACE", itemId);

            try
            {
                Organization organization = (Organization)_packageController.Value.GetPackageItem(itemId);
                if (organization == null)
                    return null;


                OrganizationO365Settings settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);


                //get MicrosoftOnlineServices
                int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                var msProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);

                result = msProxy.GetSharePointOnlineSitesDiskSpaces(settings);
                // An empty answer is replaced by one entry with zero disk space and an empty URL,
                // so callers always get at least one element on success.
                if (result.Length == 0)
                {
                    result = new[] { new SharePointOnlineSiteDiskSpace() { DiskSpace = 0, Url = string.Empty } };
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged in the task and rethrown, so errorCode is only set by the
                // account check.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                //complete task
                _taskManager.Value.CompleteTask();
            }
            return result;
        }

        /// <summary>
        /// Returns the value reported by the service for the tenant. Failures are logged and
        /// rethrown.
        /// </summary>
        public double GetTenantStorageQuota(int itemId)
        {
            _taskManager.Value.StartTask(taskSource, "TENANT_STORAGE_QUOTA");
            try
            {
                // GetMOService returns null when the item is not an existing package item, and the
                // call below then throws. That exception is logged and rethrown like any other.
                var o365Prxy = GetMOService(itemId);
                OrganizationO365Settings adSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                return o365Prxy.GetTenantStorageQuota(adSettings);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the usage value reported by the service for the tenant, which UpdateQuota also
        /// reads to cap a site's maximum storage.
        /// </summary>
        public double GetAvailableUsage(int itemId)
        {
            _taskManager.Value.StartTask(taskSource, "CALCULATE_AVAILABLE_STORAGE");
            try
            {
                var o365Prxy = GetMOService(itemId);
                OrganizationO365Settings adSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                return o365Prxy.GetAvailableUsage(adSettings);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Caps the requested limits by the tenant's available usage before sending them to the
        /// service, and changes no local records.
        /// </summary>
        public void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage)
        {
            _taskManager.Value.StartTask(taskSource, "UPDATE_QUOTA");
            try
            {
                var o365Prxy = GetMOService(itemId);
                // GetSiteCollection and GetAvailableUsage each open and complete their own task
                // inside UPDATE_QUOTA.
                SharePointOnlineSiteCollection group = GetSiteCollection(itemId, siteCollectionId);
                OrganizationO365Settings adSettings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
                // Convert.ToInt32 rounds to the nearest integer, with .5 going to the even
                // neighbour, so an available usage of 500.7 becomes 501.
                Int32 availableUsage = Convert.ToInt32(GetAvailableUsage(itemId));
                // With 501 available, a request of 800 becomes 501; a request of 300 stays 300.
                if (maxStorage > availableUsage)
                {
                    maxStorage = availableUsage;
                }

                group.MaxSiteStorage = maxStorage;
                // Keeps the warning at or below the capped maximum: a warning of 600 with a
                // maximum of 501 becomes 501.
                group.WarningStorage = warningStorage > maxStorage ? maxStorage : warningStorage;
                o365Prxy.UpdateSharePointOnlineStorageQuotas(group, adSettings);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Finds the proxy by casting the package item to Organization, not through GetOrganization
        /// as most other methods do, and returns null when the item does not exist.
        /// </summary>
        private MicrosoftOnlineServices GetMOService(int itemId)
        {
            Organization organization = (Organization)_packageController.Value.GetPackageItem(itemId);
            if (organization == null)
                return null;


            //get MicrosoftOnlineServices;
            return _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId));
        }
    }
}
