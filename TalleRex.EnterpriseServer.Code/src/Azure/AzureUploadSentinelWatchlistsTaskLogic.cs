/*
 * Uploads each organization's location IP addresses to Microsoft Sentinel watchlists and removes
 * watchlists and items that no longer match. Run reads the package owner's settings once to decide
 * on an admin-level sync into one shared workspace. It then walks every organization under the
 * package and, for each one, decides on a customer-level sync into that organization's own enabled
 * Log Analytics workspaces. For each chosen target, the same grouped IP data is written as one
 * watchlist per location, stale items inside each list are deleted, and watchlists whose alias
 * matches no current location are removed. Errors are logged through the task manager and
 * swallowed at organization, workspace and location level, while an OperationCanceledException is
 * rethrown to end the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.EnterpriseServer.Code.Azure
{
    /// <summary>
    /// Holds no per-run state in fields; everything a run needs passes between methods as models,
    /// so one instance can run repeatedly.
    /// </summary>
    public class AzureUploadSentinelWatchlistsTaskLogic : IAzureUploadSentinelWatchlistsTaskLogic
    {
        private readonly ITaskManager _taskManager;
        private readonly TalleRex.Base.Defer.Defer<IOrganizationController> _organizationController;
        private readonly TalleRex.Base.Defer.Defer<IPackageController> _packageController;
        private readonly TalleRex.Base.Defer.Defer<IWindowsAgentController> _windowsAgentController;
        private readonly TalleRex.Base.Defer.Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly TalleRex.Base.Defer.Defer<IIPAddressesReportLogic> _ipAddressesReportLogic;
        private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;

        /// <summary>
        /// Display name for report rows whose location name is blank or whitespace; rows grouped
        /// under it still keep their own LocationId, and the alias comes from that id.
        /// </summary>
        private const string LocationName_UnallocatedIPAddresses = "Unallocated IP Addresses";
        /// <summary>
        /// Prefix of customer-level aliases; in a customer workspace, RemoveExistingWatchLists
        /// treats any watchlist starting with it (ignoring case) as open to deletion.
        /// </summary>
        private const string WatchlistAliasName_Prefix = "CYNEDEX_Location_";
        /// <summary>
        /// Prefix of admin-level aliases; the organization id and "_Location_" follow it, which
        /// lets removal stay within one organization's lists.
        /// </summary>
        private const string WatchlistAliasName_AdminLevel_Prefix = "CYNEDEX_Org_";

        /// <summary>
        /// Only stores the dependencies and makes no calls; each controller is reached through its
        /// Value property at the point of use.
        /// </summary>
        public AzureUploadSentinelWatchlistsTaskLogic(ITaskManager taskManager,
                                                      TalleRex.Base.Defer.Defer<IOrganizationController> organizationController,
                                                      TalleRex.Base.Defer.Defer<IPackageController> packageController,
                                                      TalleRex.Base.Defer.Defer<IWindowsAgentController> windowsAgentController,
                                                      TalleRex.Base.Defer.Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
                                                      TalleRex.Base.Defer.Defer<IIPAddressesReportLogic> ipAddressesReportLogic,
                                                      TalleRex.Base.Defer.Defer<IUserController> userController)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
            _packageController = packageController;
            _windowsAgentController = windowsAgentController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _ipAddressesReportLogic = ipAddressesReportLogic;
            _userController = userController;
        }

        public void Run(int parentPackageId)
        {
            // The package owner is the administrator whose user settings switch on the admin-level
            // sync.
            var admin = _packageController.Value.GetPackageOwner(parentPackageId);
            _taskManager.WriteParameter("user", admin.Username);

            int tenantOrgId;
            string tenantWorkspaceId;
            // tenantOrgId and tenantWorkspaceId stay 0 and empty when the settings are missing or
            // unparsable, and the admin-level check below then treats the sync as disabled.
            var syncSentinelWatchlistsForAdministrator = CheckIfAdminSyncSentinelWatchlistsEnabled(admin, out tenantOrgId, out tenantWorkspaceId);
            _taskManager.WriteParameter("Sync for Admininistator - Enabled", syncSentinelWatchlistsForAdministrator.ToString());
            _taskManager.WriteParameter("Sync for Admininistator - Org Id", tenantOrgId.ToString());
            _taskManager.WriteParameter("Sync for Admininistator - Workspace Id", tenantWorkspaceId);

            // Built once, before the loop, so the admin workspace lookup and its existing
            // watchlists are fetched a single time and reused for every organization. The model's
            // Organization is the tenant organization from the settings, not the organization in
            // the loop.
            var syncForAdminLevelModel = CheckIfSyncNeedForOrganizationAdminLevel(syncSentinelWatchlistsForAdministrator, tenantOrgId, tenantWorkspaceId);

            var organizations = _organizationController.Value.GetOrganizations(parentPackageId, true);
            _taskManager.Write($"Organizations Count: {organizations.Count}.");
            foreach (var org in organizations)
            {
                // Lets the task manager stop the run between organizations; an
                // OperationCanceledException is rethrown by the catch below rather than logged, so
                // it ends the whole loop.
                _taskManager.InterruptionPoint();
                _taskManager.Write($"Start for Organization Id:'{org.Id}'. Org Name:'{org.Name}'.");
                try
                {
                    var syncForCustomerLevelModel = CheckIfSyncNeedForOrganizationCustomerLevel(org);
                    // An organization is skipped only when neither level applies; while
                    // admin-level sync is on, every organization gets its data uploaded, even one
                    // with no workspace of its own.
                    if (syncForCustomerLevelModel == null && syncForAdminLevelModel == null)
                        continue;

                    // One data model feeds both levels, so the IP report is read once per
                    // organization.
                    var watchlistsData = BuildWatchlistsDataModels(org);

                    if (syncForAdminLevelModel != null)
                    {
                        // A fresh model per organization copies the shared admin fields and adds
                        // this organization's data, leaving the cached admin model unchanged.
                        // Azure calls then use the tenant organization's id, while aliases and
                        // display names use this organization from WatchlistsData.
                        SyncWatchListsForWorkspaces(new AzureUploadSentinelSyncWatchListsForWorkspacesModel()
                        {
                            SyncForAdminLevel = syncForAdminLevelModel.SyncForAdminLevel,
                            AzureWorkspaces = syncForAdminLevelModel.AzureWorkspaces,
                            Workspaces = syncForAdminLevelModel.Workspaces,
                            Organization = syncForAdminLevelModel.Organization,
                            ExisitngSentinelWatchlistsForAdminLevel = syncForAdminLevelModel.ExisitngSentinelWatchlistsForAdminLevel,
                            WatchlistsData = watchlistsData
                        });
                    }

                    if (syncForCustomerLevelModel != null)
                    {
                        // The customer model was built for this organization alone, so it is
                        // filled in place.
                        syncForCustomerLevelModel.WatchlistsData = watchlistsData;
                        SyncWatchListsForWorkspaces(syncForCustomerLevelModel);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and the loop moves on to the next organization.
                    _taskManager.WriteError(ex, $"Error on uploading watchlists for organization id: {org.Id}. Exception:{ex.Message}");
                }
            }
        }

        /// <summary>
        /// Both checks must pass: the package needs a "MicrosoftOnlineServices" service id above
        /// zero, and the organization's O365 settings must be set up. The first failing check is
        /// logged and returns false.
        /// </summary>
        private bool CheckIfOrganizationHaveAllSettingsToWorkWithWatchlists(int packageId, int orgId)
        {
            // MOS settings
            var mosServiceId = _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
            if (mosServiceId <= 0)
            {
                _taskManager.Write($"MOS service doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            if (!_organizationController.Value.IsO365SettingsSetUp(orgId))
            {
                _taskManager.Write($"O365 settings doesn't setup for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads three values from the admin's AZURE_POLICY settings independently, and a missing
        /// or unparsable value keeps its default of false, 0 or an empty string. For example, a
        /// flag of "True" with a tenant id of "abc" gives true with tenantOrgId 0, which the
        /// admin-level check then treats as disabled.
        /// </summary>
        public bool CheckIfAdminSyncSentinelWatchlistsEnabled(UserInfo admin, out int tenantOrgId, out string workspaceId)
        {
            var result = false;
            tenantOrgId = 0;
            workspaceId = string.Empty;
            try
            {
                var userSettings = _userController.Value.GetUserSettings(admin.UserId, UserSettings.AZURE_POLICY);
                if (userSettings != null)
                {
                    if (!string.IsNullOrEmpty(userSettings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS])
                        && bool.TryParse(userSettings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS], out var isEnabled))
                        result = isEnabled;

                    if (!string.IsNullOrEmpty(userSettings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_TENANT_ID])
                        && int.TryParse(userSettings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_TENANT_ID], out var orgId))
                        tenantOrgId = orgId;

                    // The workspace id is kept as text with no format check; later it is matched
                    // against Azure CustomerId values after trimming and ignoring case.
                    if (!string.IsNullOrEmpty(userSettings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_WORKSPACE_ID]))
                        workspaceId = userSettings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_WORKSPACE_ID];
                }
            }
            catch (Exception ex)
            {
                // A failure is logged, not thrown; the out values keep whatever was set before it,
                // and the result is returned as it stood.
                _taskManager.WriteError(ex, "Error on CheckIfAdminSyncSentinelWatchlistsEnabled");
            }

            return result;
        }

        /// <summary>
        /// Returns null when there is no subscription or none is active. When subscriptions exist
        /// but their workspace lookups fail or find nothing, it returns an empty or partial list
        /// instead. Callers treat null and empty alike.
        /// </summary>
        private List<AzureUploadSentinelWatchlistWorkspaceModel> GetAzureOMSWorkspaces(int itemId)
        {
            var result = new List<AzureUploadSentinelWatchlistWorkspaceModel>();
            try
            {
                var subscriptions = _microsoftOnlineServicesController.Value.GetAzureSubscriptions(itemId);
                if (subscriptions == null || !subscriptions.Any())
                {
                    _taskManager.Write("No azure subscription was found.");
                    return null;
                }

                // A subscription counts as active unless its State is "Deleted" or "Disabled",
                // compared ignoring case; any other state, including null, is kept.
                var subscriptionsList = subscriptions.Where(x => !string.Equals(x.State, "Deleted", StringComparison.InvariantCultureIgnoreCase) && !string.Equals(x.State, "Disabled", StringComparison.InvariantCultureIgnoreCase));
                if (!subscriptionsList.Any())
                {
                    _taskManager.Write("No active azure subscription was found.");
                    return null;
                }

                foreach (var subscription in subscriptionsList)
                {
                    _taskManager.Write("Start retrieving workspaces for subscription id:" + subscription.SubscriptionId);

                    // Each subscription is tried on its own, so a failing one is logged and the
                    // rest are still read.
                    try
                    {
                        var omsWorkspaces = _microsoftOnlineServicesController.Value.GetAzureWorkspacesSimplify(itemId, subscription.SubscriptionId);
                        if (omsWorkspaces != null && omsWorkspaces.Any())
                        {
                            // Each workspace is tagged with its subscription id, which the later
                            // Sentinel calls need together with the resource group and workspace
                            // name.
                            result.AddRange(omsWorkspaces.Select(x => new AzureUploadSentinelWatchlistWorkspaceModel()
                            {
                                SubscriptionId = subscription.SubscriptionId,
                                CustomerId = x.CustomerId,
                                Name = x.Name,
                                GroupName = x.GroupName
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Error retrieving workspaces for subscription id:" + subscription.SubscriptionId + ".");
                    }
                }
            }
            catch (Exception ex)
            {
                // An outer failure is logged, and whatever was collected so far is returned.
                _taskManager.WriteError(ex, "Error on retrieving workspaces from Azure.");
            }

            return result;
        }

        /// <summary>
        /// Returns a customer-level model, or null meaning no customer-level sync for this
        /// organization. The local check for enabled workspaces runs first, then the settings
        /// check, and only then the Azure lookups.
        /// </summary>
        private AzureUploadSentinelSyncWatchListsForWorkspacesModel CheckIfSyncNeedForOrganizationCustomerLevel(Organization org)
        {
            try
            {
                var workspacesWithWatchLists = _windowsAgentController.Value.GetAzureLogAnalyticsWorkspacesBySP(org.Id)
                                                                                 .Where(x => x.SyncSentinelWatchlists).ToList();
                if (workspacesWithWatchLists == null || !workspacesWithWatchLists.Any())
                {
                    _taskManager.Write("No Log Analytics Workspaces with 'Sync Sentinel Watchlists' enabled.");
                    return null;
                }

                if (!CheckIfOrganizationHaveAllSettingsToWorkWithWatchlists(org.PackageId, org.Id))
                    return null;

                // One configured workspace matching an Azure workspace is enough to build the
                // model; unmatched ones stay in Workspaces and are skipped later in
                // SyncWatchListsForWorkspaces.
                var workspacesIds = workspacesWithWatchLists.Select(x => x.WorkspaceId).ToList();
                var azureWorkspaces = GetAzureOMSWorkspaces(org.Id);
                // Matching compares the panel's WorkspaceId with Azure's CustomerId after trimming
                // and ignoring case, the same rule SyncWatchListsForWorkspaces uses.
                if (azureWorkspaces == null || !azureWorkspaces.Any() || !azureWorkspaces.Any(x => workspacesIds.Any(a => string.Equals(a?.Trim(), x.CustomerId?.Trim(), StringComparison.InvariantCultureIgnoreCase))))
                {
                    _taskManager.WriteWarning("Cannot found any related workspaces at Azure. Make sure you setup it correctly at CYNEDEX Panel.");
                    return null;
                }

                // Existing watchlists are not fetched here; at customer level they are read per
                // workspace during the sync.
                return new AzureUploadSentinelSyncWatchListsForWorkspacesModel()
                {
                    Organization = org,
                    Workspaces = workspacesWithWatchLists,
                    AzureWorkspaces = azureWorkspaces.ToList(),
                    SyncForAdminLevel = false
                };
            }
            catch (Exception ex)
            {
                // Any failure turns off customer-level sync for this organization only.
                _taskManager.WriteError(ex, $"Error on CheckIfSyncNeedForOrganizationCustomerLevel. Org Id:{org.Id}.");
                return null;
            }
        }

        /// <summary>
        /// Returns the admin-level model, or null when the sync is off or anything it needs is
        /// missing. All three inputs must be usable: the flag true, an org id above zero and a
        /// non-blank workspace id.
        /// </summary>
        private AzureUploadSentinelSyncWatchListsForWorkspacesModel CheckIfSyncNeedForOrganizationAdminLevel(bool syncSentinelWatchlistsForAdmin, int orgId, string workspaceId)
        {
            try
            {
                if (!syncSentinelWatchlistsForAdmin
                    || orgId <= 0
                    || string.IsNullOrWhiteSpace(workspaceId))
                {
                    _taskManager.Write("Sync for admin level disabled.");
                    return null;
                }

                // The tenant organization's package and id drive the settings check and select
                // whose Azure access is queried.
                var org = _organizationController.Value.GetOrganization(orgId);
                if (org == null)
                {
                    _taskManager.WriteWarning($"Cannot find organization with id:{orgId} for admin level sync.");
                    return null;
                }

                if (!CheckIfOrganizationHaveAllSettingsToWorkWithWatchlists(org.PackageId, org.Id))
                    return null;

                // Wraps the configured workspace id in a one-item list so
                // SyncWatchListsForWorkspaces handles both levels the same way; of these fields it
                // reads only WorkspaceId and Name.
                var workspaces = new List<AzureLogAnalyticsWorkspace>()
                {
                    new AzureLogAnalyticsWorkspace()
                    {
                        Id = 0,
                        WorkspaceId = workspaceId,
                        Name = $"Admin Workspace",
                        ItemId = org.Id,
                        SyncSentinelWatchlists = true,
                        PrimaryKey = string.Empty
                    },
                };

                var workspacesIds = workspaces.Select(x => x.WorkspaceId).ToList();
                var azureWorkspaces = GetAzureOMSWorkspaces(org.Id);
                if (azureWorkspaces == null || !azureWorkspaces.Any() || !azureWorkspaces.Any(x => workspacesIds.Any(a => string.Equals(a?.Trim(), x.CustomerId?.Trim(), StringComparison.InvariantCultureIgnoreCase))))
                {
                    _taskManager.WriteWarning("Cannot found related workspace at Azure. Make sure you setup it correctly at CYNEDEX Panel.");
                    return null;
                }

                // First cannot fail here, because the check above proved that some Azure workspace
                // matches and the id list holds only this workspace id.
                var azureWorkspace = azureWorkspaces.First(x => string.Equals(x.CustomerId?.Trim(), workspaceId?.Trim(), StringComparison.InvariantCultureIgnoreCase));
                List<SentinelWatchlist> exisitngSentinelWatchlists = null;
                try
                {
                    // Read once for the whole run and reused for every organization; the
                    // per-organization alias prefix in RemoveExistingWatchLists limits each
                    // organization to its own entries in this shared list.
                    exisitngSentinelWatchlists = _microsoftOnlineServicesController.Value.GetSentinelWatchLists(org.Id, new GetSentinelWatchlistsRequest()
                    {
                        SubscriptionId = azureWorkspace.SubscriptionId,
                        ResourceGroupName = azureWorkspace.GroupName,
                        WorkspaceName = azureWorkspace.Name
                    });
                }
                catch
                {
                    // A failure here turns off admin-level sync for the entire run, not just for
                    // one organization.
                    _taskManager.WriteWarning("Cannot retrieve sentinel watchlists. It seems sential doesn't setup for this workspace.");
                    return null;
                }

                return new AzureUploadSentinelSyncWatchListsForWorkspacesModel()
                {
                    Organization = org,
                    Workspaces = workspaces,
                    AzureWorkspaces = azureWorkspaces.ToList(),
                    SyncForAdminLevel = true,
                    ExisitngSentinelWatchlistsForAdminLevel = exisitngSentinelWatchlists
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on CheckIfSyncNeedForOrganizationAdminLevel. Org Id:{orgId}.");
                return null;
            }
        }

        /// <summary>
        /// Groups the organization's IP report into one watchlist model per location, each holding
        /// its distinct external IPs. An empty or null report still returns a model with an empty
        /// Items list, which later leads to removal of the organization's existing watchlists of
        /// this naming.
        /// </summary>
        private AzureUploadSentinelWatchListOrganizationDataModel BuildWatchlistsDataModels(Organization org)
        {
            var result = new AzureUploadSentinelWatchListOrganizationDataModel()
            {
                Organization = org,
                Items = new List<AzureUploadSentinelWatchListDataModel>()
            };

            var ipAddressesReport = _ipAddressesReportLogic.Value.GetLocationsIPAddressesReportItemsForOrganization(org, false, true, string.Empty);
            if (ipAddressesReport == null || !ipAddressesReport.Any())
                return result;

            result.Items = ipAddressesReport.GroupBy(x => new { LocationId = x.LocationId, LocationName = !string.IsNullOrWhiteSpace(x.LocationName) ? x.LocationName : LocationName_UnallocatedIPAddresses }).Select(x => new AzureUploadSentinelWatchListDataModel()
            {
                OrganizationLocationId = x.Key.LocationId,
                Name = x.Key.LocationName,
                Items = x.Select(i => i.ExternalIP).Distinct().Select(i => new AzureUploadSentinelWatchListDataItemModel()
                {
                    IPAddress = i
                }).ToList()
            }).ToList();

            return result;
        }

        /// <summary>
        /// Runs the same steps for each workspace in the model: find its Azure match, get the
        /// watchlists already there, create or update one per location, then remove stale ones.
        /// </summary>
        private void SyncWatchListsForWorkspaces(AzureUploadSentinelSyncWatchListsForWorkspacesModel model)
        {
            foreach (var w in model.Workspaces)
            {
                _taskManager.InterruptionPoint();
                _taskManager.Write($"Start for Workspace ID:'{w.WorkspaceId}'. Workspace Name:'{w.Name}'. Admin Level:'{model.SyncForAdminLevel}'.");
                try
                {
                    var azureWorkspace = model.AzureWorkspaces.FirstOrDefault(x => string.Equals(x.CustomerId?.Trim(), w.WorkspaceId?.Trim(), StringComparison.InvariantCultureIgnoreCase));
                    // A configured workspace with no Azure match is skipped without any create or
                    // delete.
                    if (azureWorkspace == null)
                    {
                        _taskManager.Write("Related workspace doesn't exists at Azure.");
                        continue;
                    }

                    // The existing list is taken before any create or update, so removal judges
                    // only the watchlists present at the start of this workspace's pass.
                    List<SentinelWatchlist> exisitngSentinelWatchlists = null;
                    if (!model.SyncForAdminLevel)
                    {
                        // At customer level each workspace is read fresh. If that read fails, the
                        // whole workspace is skipped, removal included.
                        try
                        {
                            exisitngSentinelWatchlists = _microsoftOnlineServicesController.Value.GetSentinelWatchLists(model.Organization.Id, new GetSentinelWatchlistsRequest()
                            {
                                SubscriptionId = azureWorkspace.SubscriptionId,
                                ResourceGroupName = azureWorkspace.GroupName,
                                WorkspaceName = azureWorkspace.Name
                            });
                        }
                        catch
                        {
                            _taskManager.WriteWarning("Cannot retrieve sentinel watchlists. It seems sential doesn't setup for this workspace.");
                            continue;
                        }
                    }
                    else
                    {
                        // At admin level, the list read once in
                        // CheckIfSyncNeedForOrganizationAdminLevel is reused.
                        exisitngSentinelWatchlists = model.ExisitngSentinelWatchlistsForAdminLevel;
                    }

                    if (model.WatchlistsData != null && model.WatchlistsData.Items != null && model.WatchlistsData.Items.Any())
                    {
                        // Each location has its own try block inside CreateOrUpdateWatchList, so
                        // one failing location does not stop the rest.
                        foreach (var watchlist in model.WatchlistsData.Items)
                            CreateOrUpdateWatchList(model.Organization.Id, azureWorkspace, model.WatchlistsData.Organization, watchlist, model.SyncForAdminLevel);
                    }
                    else
                    {
                        _taskManager.Write("Nothing new to upload. No IP Addresses.");
                    }

                    // Runs even when there is no data, so an organization whose locations lost all
                    // their IPs has its old watchlists removed.
                    RemoveExistingWatchLists(model.Organization.Id, azureWorkspace, model.WatchlistsData, exisitngSentinelWatchlists, model.SyncForAdminLevel);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Other failures are logged and the next workspace is tried.
                    _taskManager.WriteError(ex, "Error on uploading watchlists for workspace. Exception:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes one location's IPs into the watchlist named by its alias, then deletes items left
        /// in it whose IP is no longer in the location. itemId selects the organization whose Azure
        /// access is used, while orgWatchList supplies the id and name used in the alias and
        /// display name.
        /// </summary>
        private void CreateOrUpdateWatchList(int itemId, AzureUploadSentinelWatchlistWorkspaceModel workspace, Organization orgWatchList, AzureUploadSentinelWatchListDataModel watchlist, bool adminLevel)
        {
            _taskManager.Write($"Start create or update watchlist for location:'{watchlist.Name}'. LocationId:'{watchlist.OrganizationLocationId}'.");
            try
            {
                const string itemsSearchKey = "IPAddress";
                var watchlistAlias = BuildWatchlistAlias(watchlist, orgWatchList.Id, adminLevel);
                // Customer level shows the location name alone; admin level prefixes the
                // organization name, so organization "Org A" and location "HQ" display as "Org A -
                // HQ".
                string watchlistDividedName = !adminLevel ? watchlist.Name : orgWatchList.Name + " - " + watchlist.Name;
                var updatedWatchlistRawContent = $"{itemsSearchKey}\n" + string.Join("\n", watchlist.Items.Select(x => x.IPAddress));
                var createResult = _microsoftOnlineServicesController.Value.CreateOrUpdateSentinelWatchList(itemId, new CreateOrUpdateSentinelWatchlistRequest()
                {
                    SubscriptionId = workspace.SubscriptionId,
                    ResourceGroupName = workspace.GroupName,
                    WorkspaceName = workspace.Name,
                    WatchlistName = watchlistAlias,
                    DisplayName = watchlistDividedName,
                    Source = "Local file",
                    Provider = "CYNEDEX Panel",
                    Description = "Watchlist based on location data from CYNEDEX panel",
                    NumberOfLinesToSkip = 0,
                    RawContent = updatedWatchlistRawContent,
                    ItemsSearchKey = itemsSearchKey,
                    ContentType = "text/csv",
                });

                // Item cleanup runs only when Azure returns the watchlist, and the follow-up calls
                // use the name it returns as the alias.
                if (createResult != null)
                {
                    var sentinelWatchListItems = _microsoftOnlineServicesController.Value.GetSentinelWatchListItems(itemId, new GetSentinelWatchlistItemsRequest()
                    {
                        SubscriptionId = workspace.SubscriptionId,
                        ResourceGroupName = workspace.GroupName,
                        WorkspaceName = workspace.Name,
                        WatchlistAlias = createResult.Name
                    });
                    if (sentinelWatchListItems != null && sentinelWatchListItems.Any())
                    {
                        // Deletion errors are logged under their own message, which separates a
                        // failed cleanup from a failed upload.
                        try
                        {
                            var watchListIps = watchlist.Items.Select(x => x.IPAddress).ToList();
                            var itemsForDelete = sentinelWatchListItems.Where(x => !watchListIps.Any(w => x.ItemsKeyValue.Any(p => string.Equals(p.Key?.Trim(), itemsSearchKey?.Trim(), StringComparison.InvariantCultureIgnoreCase) && string.Equals(p.Value?.Trim(), w?.Trim(), StringComparison.InvariantCultureIgnoreCase))));
                            foreach (var item in itemsForDelete)
                            {
                                _microsoftOnlineServicesController.Value.DeleteSentinelWatchListItem(itemId, new DeleteSentinelWatchlistItemRequest()
                                {
                                    SubscriptionId = workspace.SubscriptionId,
                                    ResourceGroupName = workspace.GroupName,
                                    WorkspaceName = workspace.Name,
                                    WatchlistAlias = createResult.Name,
                                    WatchlistItemId = item.Id
                                });
                            }
                        }
                        catch (Exception exc)
                        {
                            _taskManager.WriteError(exc, "Error on removing watchlist items.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown, so the caller goes on to the next location.
                _taskManager.WriteError(ex, "Error on create or update watch list at Azure.");
            }
        }

        /// <summary>
        /// Deletes whole watchlists with this task's naming that match no current location alias.
        /// The aliases are rebuilt with BuildWatchlistAlias from the same data, so a list is kept
        /// exactly when the current upload targets it.
        /// </summary>
        private void RemoveExistingWatchLists(int itemId, AzureUploadSentinelWatchlistWorkspaceModel workspace, AzureUploadSentinelWatchListOrganizationDataModel watchlistsData, List<SentinelWatchlist> azureWatchLists, bool adminLevel)
        {
            try
            {
                if (azureWatchLists == null || !azureWatchLists.Any())
                    return;

                // With no data, the alias list is empty and every watchlist matching the prefix is
                // deleted. At admin level, the organization id in the prefix comes from
                // watchlistsData, not from the tenant organization.
                var watchListsAlias = watchlistsData != null && watchlistsData.Items != null && watchlistsData.Items.Any() ? watchlistsData.Items.Select(x => BuildWatchlistAlias(x, watchlistsData.Organization.Id, adminLevel)).ToList() : new List<string>();

                // Deletes watchlists that follow this task's naming but no longer match a current
                // location. At customer level any "CYNEDEX_Location_" watchlist qualifies. At
                // admin level only this organization's "CYNEDEX_Org_{id}_Location_" prefix
                // qualifies, so other organizations' lists in the shared workspace stay untouched.
                // The prefix test ignores case, but the match against current aliases is
                // case-sensitive. ToList takes a snapshot before any delete call.
                foreach (var existingWatchList in (!adminLevel ? azureWatchLists.Where(x => x.Name.StartsWith(WatchlistAliasName_Prefix, StringComparison.InvariantCultureIgnoreCase) && !watchListsAlias.Any(a => string.Equals(x.Name?.Trim(), a?.Trim(), StringComparison.InvariantCulture))) : azureWatchLists.Where(x => x.Name.StartsWith(WatchlistAliasName_AdminLevel_Prefix + watchlistsData.Organization.Id + "_Location_", StringComparison.InvariantCultureIgnoreCase) && !watchListsAlias.Any(a => string.Equals(x.Name?.Trim(), a?.Trim(), StringComparison.InvariantCulture)))).ToList())
                    _microsoftOnlineServicesController.Value.DeleteSentinelWatchList(itemId, new DeleteSentinelWatchlistRequest()
                    {
                        SubscriptionId = workspace.SubscriptionId,
                        ResourceGroupName = workspace.GroupName,
                        WorkspaceName = workspace.Name,
                        WatchlistAlias = existingWatchList.Name
                    });
            }
            catch (Exception ex)
            {
                // A failure, including one partway through the deletions, is logged, and the
                // remaining deletions are abandoned.
                _taskManager.WriteError(ex, "Error on removing watchlists from Azure.");
            }
        }

        /// <summary>
        /// The alias is built from ids only, so renaming a location or organization keeps the same
        /// watchlist and only its display name changes on the next upload.
        /// </summary>
        private string BuildWatchlistAlias(AzureUploadSentinelWatchListDataModel watchlist, int orgWatchlistId, bool isAdminLevel)
        {
            if (isAdminLevel)
            {
                // Admin-level aliases carry both the organization and the location. For example,
                // organization 42 and location 7 give "CYNEDEX_Org_42_Location_7". Many
                // organizations share the one admin workspace, so the organization id keeps their
                // watchlists apart.
                return $"{WatchlistAliasName_AdminLevel_Prefix}{orgWatchlistId}_Location_{watchlist.OrganizationLocationId}";
            }

            // Customer-level alias, one per location in the customer's own workspace. For example,
            // location 7 gives "CYNEDEX_Location_7". RemoveExistingWatchLists rebuilds the same
            // strings to decide what to keep, so both places must change together.
            return $"{WatchlistAliasName_Prefix}{watchlist.OrganizationLocationId}";
        }
    }
}
