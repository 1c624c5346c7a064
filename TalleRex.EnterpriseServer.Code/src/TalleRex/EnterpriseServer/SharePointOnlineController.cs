/*
 * Manages an organization's SharePoint Online site collections and storage quotas through the
 * Microsoft Online Services provider. Most methods follow the same route: they read the
 * organization's O365 settings with the decrypted password, load the Organization for the item to
 * get its package, resolve the service id for that package, and call the provider. Each public
 * operation other than CheckAccessToDefaultSite and GetSiteCollectionsPaged opens a TaskManager
 * task under the shared taskSource and closes it in a finally block, and GetSiteCollection also
 * closes it directly on its early return. Failures are reported in three ways depending on the
 * method: negative int codes, a null or placeholder result, or an exception rethrown from
 * TaskManager.WriteError. The methods also call each other, so paging, storage updates and quota
 * changes start nested tasks inside their own.
 */
using System;
using System.Linq;
using System.Data;

using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.SharePoint;

namespace TalleRex.EnterpriseServer
{
    public class SharePointOnlineController
    {
        /// <summary>
        /// Task source name passed to every TaskManager.StartTask call in this class, which groups
        /// these operations in the task log.
        /// </summary>
        private static readonly string taskSource = "SHAREPOINT_ONLINE";

        /// <summary>
        /// Returns the provider's verdict on whether the tenant's SharePoint Online site can be
        /// reached with the organization's stored settings. It opens no task, so exceptions from
        /// the lookups or the provider reach the caller without being logged here.
        /// </summary>
        public static bool CheckAccessToDefaultSite(int itemId)
        {
            OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
            Organization org = OrganizationController.GetOrganization(itemId);
            return MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId), 0).VerifySharePointOnlineSiteAvailability(settings);
        }

        /// <summary>
        /// packageId, filterColumn, filterValue and sortColumn are not used. Paging is done in
        /// memory over the full list fetched from the provider.
        /// </summary>
        public static SharePointOnlineSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId,
            string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, bool withDetails)
        {
            SharePointOnlineSiteCollectionListPaged result = new SharePointOnlineSiteCollectionListPaged();

            // GetAllSharePointOnlineSiteCollections returns null when it catches an error, so that
            // case becomes an empty page with a total of zero.
            SharePointOnlineSiteCollection[] items = GetAllSharePointOnlineSiteCollections(organizationId, withDetails) ?? new SharePointOnlineSiteCollection[0];
            // Example: with 25 items, startRow 10 and maximumRows 10, the page holds items 10
            // through 19. A maximumRows of zero or less takes the whole list instead of a page.
            var list = maximumRows > 0 ? items.Skip(startRow).Take(maximumRows).ToList() : items.ToList();

            // The total is counted before paging, so it reflects every item rather than the page
            // size.
            result.TotalRowCount = items.Count();

            // After Take, the list can exceed maximumRows only when the full list was taken. With
            // maximumRows of 0 it is cut to nothing, leaving only TotalRowCount filled.
            if (list.Count > maximumRows)
            {
                list.RemoveRange(maximumRows, list.Count - maximumRows);
            }

            result.SiteCollections = list;

            return result;
        }

        /// <summary>
        /// Returns itemId on success and a negative value on failure. That value is the account or
        /// package check code, -2001 when the package has no MicrosoftOnlineServices service, or
        /// -2007 when the provider call throws.
        /// </summary>
        public static int AddSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            // The checks run before any task is started, so a rejected call leaves no task-log
            // entry.
            int accountCheck = SecurityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
            Organization organization = OrganizationController.GetOrganization(itemId);
            int packageCheck = SecurityContext.CheckPackage(organization.PackageId, DemandPackage.IsActive);
            if (packageCheck < 0)
            {
                return packageCheck;
            }

            // This lookup only gates the call. The provider itself is resolved below through
            // GetMosServiceId.
            int mosServiceId = PackageController.GetPackageServiceId(organization.PackageId, "MicrosoftOnlineServices");
            if (mosServiceId == 0) return -2001;

            siteProps.MaxSiteStorage = siteProps.MaxSiteStorage;
            // Keeps the warning at or below the maximum. A max of 100 with a warning of 150 stores
            // 100, while a max of -1 forces the warning to -1 as well.
            siteProps.WarningStorage = siteProps.MaxSiteStorage == -1 ? -1 : Math.Min(siteProps.WarningStorage, siteProps.MaxSiteStorage);

            // start logging
            TaskManager.StartTask(taskSource, "ADD_SITE_COLLECTION", siteProps.Name);
            try
            {
                MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId), 0)
                    .CreateSharePointOnlineSiteCollection(siteProps, settings);
                return itemId;
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                // The exception is logged, not rethrown, so callers see only -2007.
                return -2007;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns 0 on success, the account check code when the account is rejected, or -2008 when
        /// any lookup or the provider delete throws. The task is started before the lookups, so
        /// failures in them are logged too.
        /// </summary>
        public static int RemoveSiteCollection(int itemId, SharePointOnlineSiteCollection siteProps)
        {
            int accountCheck = SecurityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0) return accountCheck;

            TaskManager.StartTask(taskSource, "DELETE_SP_ONLINE_SITE", siteProps.Url, itemId);

            try
            {
                OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
                Organization org = OrganizationController.GetOrganization(itemId);
                int mosId = MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId);
                MicrosoftOnlineServices mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosId, 0);
                mos.DeleteSharePointOnlineSiteCollection(siteProps, settings);
                return 0;
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return -2008;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns an empty array when TenantId is null, in which case the provider is not
        /// contacted. Otherwise it returns the provider's list, or null when anything throws, since
        /// the exception is only logged.
        /// </summary>
        public static SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId, bool withDetails)
        {
            TaskManager.StartTask(taskSource, "GET_SP_ONLINE_SITE_COLLECTIONS_ALL");

            try
            {
                OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                if (settings.TenantId == null)
                {
                    return new SharePointOnlineSiteCollection[0];
                }
                else
                {
                    Organization org = OrganizationController.GetOrganization(itemId);
                    int mosId = MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId);
                    MicrosoftOnlineServices mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosId, 0);
                    return mos.GetAllSharePointOnlineSiteCollections(settings, withDetails);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return null;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Unlike the list method, this one logs provider errors and then rethrows them.
        /// </summary>
        public static SharePointOnlineSiteCollection GetSiteCollection(int itemId, int siteId)
        {
            TaskManager.StartTask(taskSource, "GET_SP_ONLINE_SITE_COLLECTION");
            // The settings are read before the try block, so the early return below has to close
            // the task itself.
            var settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
            if (settings.TenantId == null)
            {
                TaskManager.CompleteTask();
                // When TenantId is null an empty object is returned, not null. Callers such as
                // SetStorageSettings and UpdateQuota therefore get an instance with default
                // fields.
                return new SharePointOnlineSiteCollection();
            }
            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                int mosId = MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId);
                MicrosoftOnlineServices mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosId, 0);
                return mos.GetSiteCollecion(siteId, settings);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Has three outcomes: the provider's administrator array; a one-element array holding an
        /// empty SpoUser when TenantId is null or the service id is 0; or null when an exception is
        /// caught and logged.
        /// </summary>
        public static Providers.MicrosoftOnlineServices.Office365.SpoUser[] GetCompanyAdministrators(int itemId)
        {
            TaskManager.StartTask(taskSource, "GET_COMPANY_ADMINISTRATORS");

            try
            {
                TalleRex.Providers.HostedSolution.OrganizationO365Settings settings =
                    MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                var organization = OrganizationController.GetOrganization(itemId);
                int mosId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);

                if (settings.TenantId == null || mosId == 0)
                {
                    // Both conditions share one return. The inner test only picks the log message,
                    // and the tenant message wins when both hold.
                    if (settings.TenantId == null)
                    {
                        TaskManager.WriteError("Cannot access MOS Service for package {0}. Tenant is empty.", organization.PackageId.ToString());
                    }
                    else
                    {
                        TaskManager.WriteError("Cannot access MOS Service for package {0}.", organization.PackageId.ToString());
                    }

                    return new Providers.MicrosoftOnlineServices.Office365.SpoUser[] { new Providers.MicrosoftOnlineServices.Office365.SpoUser() };
                }
                else
                {
                    Providers.MicrosoftOnlineServices.Office365.SpoUser[] admins =
                        MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosId, 0)
                            .GetCompanyAdministrators(settings);

                    // Display names are joined with semicolons into one log line, for example
                    // "Company Administrators:A;B".
                    var str = string.Join(";", admins.Select(a => a.DisplayName).ToArray());
                    TaskManager.Write("Company Administrators:" + str);
                    return admins;
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return null;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// A service id of 0 yields an empty array. Failures inside the try block are logged and
        /// rethrown.
        /// </summary>
        public static int[] GetSupportedLanguages(int itemId)
        {
            TaskManager.StartTask(taskSource, "GET_LANGUAGES");
            var settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
            Organization org = OrganizationController.GetOrganization(itemId);
            int mosId = MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId);

            try
            {
                if (mosId == 0) return new int[] { };
                return MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosId, 0).GetSharePointOnlineSupportedLanguages(settings);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the account check code, 0 when the item is not found or all updates succeed, or
        /// -2009 at the first site collection that fails. Other errors are logged and rethrown.
        /// </summary>
        [Obsolete]
        public static int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
        {
            int accountCheck = SecurityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0) return accountCheck;
            TaskManager.StartTask(taskSource, "SET_STORAGE_LIMITS", itemId);
            try
            {
                Organization org = (Organization)PackageController.GetPackageItem(itemId);
                if (org == null) return 0;
                // RecalculateStorageMaxSize returns -1 for every input, so maxStorageValue is -1.
                // Both organization limits are therefore stored as -1, whatever maxStorage and
                // warningStorage hold.
                int maxStorageValue = RecalculateStorageMaxSize(maxStorage, org.PackageId);
                org.MaxSharePointOnlineStorage = maxStorageValue;
                org.WarningSharePointOnlineStorage = maxStorageValue == -1 ? -1 : Math.Min(warningStorage, maxStorageValue);
                // The organization is saved before any site collection is touched. A later -2009
                // therefore leaves it updated, along with any sites already processed.
                UpdateOrganization(org);

                //update site collections
                if (applyToSiteCollections)
                {
                    OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
                    var services = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId), 0);
                    // Passing Int32.MaxValue as maximumRows fetches every site collection in one
                    // page. This call and each GetSiteCollection below start their own nested
                    // tasks.
                    var sites = GetSiteCollectionsPaged(org.PackageId, org.Id, string.Empty, string.Empty, string.Empty, 0, Int32.MaxValue, true).SiteCollections;
                    foreach (SharePointOnlineSiteCollection site in sites)
                    {
                        try
                        {
                            // Each site is re-read individually before its quota changes. It is
                            // then saved as a package item and pushed to the provider, in that
                            // order.
                            SharePointOnlineSiteCollection curSite = GetSiteCollection(itemId, site.Id);
                            curSite.MaxSiteStorage = maxStorageValue;
                            // Unlike the organization branch above, the warning is not clamped to
                            // the maximum here.
                            curSite.WarningStorage = maxStorageValue == -1 ? -1 : warningStorage;
                            PackageController.UpdatePackageItem(curSite);
                            services.UpdateSharePointOnlineStorageQuotas(curSite, settings);
                        }
                        catch (Exception ex)
                        {
                            TaskManager.WriteError(ex);
                            return -2009;
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        [Obsolete]
        private static int RecalculateStorageMaxSize(int size, int packageId)
        {
            return -1;
        }

        /// <summary>
        /// Combines two limits, where -1 or 0 in realSize counts as no value of its own. Parent -1
        /// with real 0 gives -1, parent -1 with real 40 gives 40, parent 100 with real 0 gives 100,
        /// and parent 100 with real 40 gives 40.
        /// </summary>
        private static int RecalculateMaxSize(int parentSize, int realSize)
        {
            if (parentSize == -1)
            {
                if (realSize == -1 || realSize == 0) return -1;
                return realSize;
            }
            if (realSize == -1 || realSize == 0) return parentSize;
            return Math.Min(parentSize, realSize);
        }

        private static void UpdateOrganization(Organization organization)
        {
            PackageController.UpdatePackageItem(organization);
        }

        /// <summary>
        /// errorCode is set only by the account check. A missing organization returns null with
        /// errorCode 0, and provider errors are logged and rethrown instead of being reported
        /// through errorCode.
        /// </summary>
        public static SharePointOnlineSiteDiskSpace[] GetSharePointSitesDiskSpace(int itemId, out int errorCode)
        {
            SharePointOnlineSiteDiskSpace[] diskSpaceCollection = null;
            errorCode = 0;

            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                errorCode = accountCheck;
                return null;
            }

            TaskManager.StartTask(taskSource, "CALCULATE_DISK_SPACE", itemId);
            try
            {
                Organization organization = (Organization)PackageController.GetPackageItem(itemId);
                if (organization == null)
                {
                    return null;
                }
                OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
                int mosId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                MicrosoftOnlineServices mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosId, 0);
                diskSpaceCollection = mos.GetSharePointOnlineSitesDiskSpaces(settings);
                // An empty provider result is replaced by one placeholder entry with zero disk
                // space and an empty Url. A found organization therefore never yields an empty
                // array.
                if (diskSpaceCollection.Length == 0)
                {
                    diskSpaceCollection = new[] { new SharePointOnlineSiteDiskSpace { DiskSpace = 0, Url = String.Empty } };
                }
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return diskSpaceCollection;
        }

        /// <summary>
        /// Passes the provider's tenant quota through unchanged. Errors are logged and rethrown.
        /// </summary>
        public static double GetTenantStorageQuota(int itemId)
        {
            TaskManager.StartTask(taskSource, "TENANT_STORAGE_QUOTA");

            try
            {
                MicrosoftOnlineServices mos = GetMOService(itemId);
                OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
                return mos.GetTenantStorageQuota(settings);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Passes the provider's available usage through. UpdateQuota uses this value as the upper
        /// bound for a site's maximum.
        /// </summary>
        public static double GetAvailableUsage(int itemId)
        {
            TaskManager.StartTask(taskSource, "CALCULATE_AVAILABLE_STORAGE");

            try
            {
                MicrosoftOnlineServices mos = GetMOService(itemId);
                OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
                return mos.GetAvailableUsage(settings);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Caps the requested sizes before pushing them to the provider. The site, the settings and
        /// the available usage are each fetched separately, and the nested calls open their own
        /// tasks.
        /// </summary>
        public static void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage)
        {
            TaskManager.StartTask(taskSource, "UPDATE_QUOTA");
            try
            {
                MicrosoftOnlineServices mos = GetMOService(itemId);
                SharePointOnlineSiteCollection siteCollection = GetSiteCollection(itemId, siteCollectionId);
                OrganizationO365Settings settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

                // Convert.ToInt32 rounds to the nearest integer with ties to even, so 500.4 gives
                // 500 and 500.6 gives 501.
                int all = Convert.ToInt32(GetAvailableUsage(itemId));
                // Example: with 500 available, a maxStorage of 800 and warningStorage of 600 both
                // become 500. A maxStorage of 300 with a warningStorage of 200 passes through
                // unchanged.
                if (maxStorage > all)
                {
                    maxStorage = all;
                }

                siteCollection.MaxSiteStorage = maxStorage;
                // Changes made here go only to the provider; unlike SetStorageSettings, no
                // PackageController.UpdatePackageItem call follows.
                siteCollection.WarningStorage = warningStorage > maxStorage ? maxStorage : warningStorage;
                mos.UpdateSharePointOnlineStorageQuotas(siteCollection, settings);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns null when no package item exists for itemId. The callers here use the result
        /// inside their try blocks, so that case ends in their logged, rethrown exception.
        /// </summary>
        private static MicrosoftOnlineServices GetMOService(int itemId)
        {
            Organization org = (Organization)PackageController.GetPackageItem(itemId);
            if (org == null) return null;
            // Resolves the provider the same way as the other methods, through the package's
            // service id.
            return MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId), 0);
        }
    }
}
