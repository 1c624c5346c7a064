/*
 * Reconciles one organization's Intune apps between the database catalogue and the tenant in
 * Azure. SyncIntuneAppsForOrg loads the org's app rows and removes rows whose catalogue app no
 * longer applies, deleting the Azure app and its two groups first. It then adds unsaved rows for
 * catalogue apps the org lacks and passes every row through SyncActiveIntuneAppsForOrgInAzure:
 * version update, create or update in Azure, logo, groups and assignments, and Autopilot cleanup.
 * Rows left with a nonempty Azure id are saved, and three membership reconciliations run
 * afterwards in a fixed order. One OrgContext carries the proxy, tenant settings, skip flag and
 * blob connection string through every step, and one list of Azure apps fetched per run backs all
 * lookups.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
    public class IntuneAppSyncService : IIntuneAppSyncService
    {
        private readonly ITaskManager taskManager;
        private readonly IDbContextFactory dbContextFactory;
        private readonly IIntuneAppExecutorFactory appExecutorFactory;
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IOrgContextFactory orgContextFactory;
        private readonly IIntuneAppSyncMembershipsService membershipsService;
        /// <summary>
        /// Task group name passed to taskManager.StartTask, so every sync for an org is tracked
        /// under the same category.
        /// </summary>
        private const string MicrosoftOnlineServices = "MICROSOFT_ONLINE_SERVICES";
        private const int MaxGroupMailNicknameLength = 64;
        /// <summary>
        /// Appended to the assigned-group name to build the Company Portal group name;
        /// GetIntuneAppGroupName reserves its length when it truncates.
        /// </summary>
        private const string CompanyPortalSuffix = "-p";

        public IntuneAppSyncService(
            ITaskManager taskManager,
            IDbContextFactory dbContextFactory,
            IIntuneAppExecutorFactory appExecutorFactory,
            IHttpClientFactory httpClientFactory,
            IOrgContextFactory orgContextFactory,
            IIntuneAppSyncMembershipsService membershipsService)
        {
            this.taskManager = taskManager;
            this.dbContextFactory = dbContextFactory;
            this.appExecutorFactory = appExecutorFactory;
            this.httpClientFactory = httpClientFactory;
            this.orgContextFactory = orgContextFactory;
            this.membershipsService = membershipsService;
        }

        /// <summary>
        /// Entry point for one org. skipNotChangedApps is stored on the org context and read by the
        /// per-app loop and SetAppLatestVersion; blobConnectionString is used only for logo
        /// downloads. Any exception is logged with the tenant domain and then rethrown, so the
        /// caller sees the failure.
        /// </summary>
        public async Task SyncIntuneAppsForOrg(int orgItemId, bool skipNotChangedApps, OrganizationO365Settings o365Settings, Core.Server.Client.MicrosoftOnlineServicesProxy mos, string? blobConnectionString)
        {
            // The tracked task wraps the whole body, including the early read-only return, so even
            // a skipped org is recorded as a task.
            using (var trackable = taskManager.StartTask(MicrosoftOnlineServices, nameof(SyncIntuneAppsForOrg), orgItemId))
            {
                // A read-only app registration can't change the tenant, so the method returns
                // before it opens the database or calls Azure.
                if (o365Settings.AppPermissionsReadOnly)
                {
                    taskManager.Write($"Skipping Intune apps sync for org {orgItemId} ({o365Settings.TenantDefaultDomain}): tenant app registration is in read-only mode.");
                    return;
                }

                try
                {
                    taskManager.Write($"Start sync for org {orgItemId} - {o365Settings.TenantDefaultDomain}");
                    await using var db = this.dbContextFactory.Create();
                    // Include loads the catalogue entity for each row, because later steps read
                    // IntuneApp.Name, Type, Config and LastUpdated. These rows are tracked by this
                    // context, so changes made to them later are saved by the SaveChangesAsync
                    // call below.
                    var orgApps = db.IntuneAppsOrgs.Include(a => a.IntuneApp).Where(a => a.OrgItemId == orgItemId).ToList();
                    var orgContext = await orgContextFactory.CreateOrgContext(orgItemId, o365Settings, mos, skipNotChangedApps);
                    orgContext.BlobConnectionString = blobConnectionString;

                    // Target set: catalogue apps that are not deleted and are either global
                    // (OrgItemId null) or tied to this org. Example for org 7: A global, B for org
                    // 7, C for org 9, D global but deleted gives A and B.
                    var shouldBeOrgApps = db.IntuneApps.Where(a => !a.IsDeleted)
                        .Where(a => a.OrgItemId == null || a.OrgItemId == orgItemId)
                        .ToList();

                    // Rows whose catalogue app is outside the target set. Continuing the example,
                    // an existing row for C or D is excess.
                    var excessOrgApps = orgApps
                        .Where(a => !shouldBeOrgApps.Any(sa => sa.Id == a.IntuneAppId))
                        .ToList();
                    if (excessOrgApps.Count > 0)
                    {
                        taskManager.WriteWarning($"We have excess apps {string.Join(", ", excessOrgApps.Select(a => a.IntuneApp.Name))} for org {orgItemId}");
                        // Azure cleanup runs before the DB delete, while the rows still hold the
                        // app and group ids. The DB helper reloads the list, so orgApps then holds
                        // only the rows that remain.
                        await DeleteIntuneAppsForOrgInAzure(excessOrgApps, orgContext);
                        orgApps = await DeleteIntuneAppsForOrgInDb(orgItemId, excessOrgApps, db);
                    }

                    // Catalogue apps with no row for this org. Their new rows are not tracked yet
                    // and keep Id 0. The empty AppId makes the per-app loop treat them as new and
                    // makes SyncAppInAzure adopt or create an Azure app. The empty group ids make
                    // SyncSingleGroup find or create both groups.
                    var missingApps = shouldBeOrgApps
                        .Where(a => !orgApps.Any(oa => oa.IntuneAppId == a.Id))
                        .ToList();
                    if (missingApps.Count > 0)
                    {
                        taskManager.Write($"We have missed apps {string.Join(", ", missingApps.Select(a => a.Name))} for org {orgItemId}. Adding them.");
                        orgApps.AddRange(missingApps.Select(a => new IntuneAppsOrgsEntity
                        {
                            IntuneAppId = a.Id,
                            IntuneApp = a,
                            OrgItemId = orgItemId,
                            AppId = Guid.Empty,
                            AssignedGroupId = Guid.Empty,
                            CompanyPortalGroupId = Guid.Empty,
                        }));
                    }

                    // Throws if any app failed, so the detach, save and membership steps below run
                    // only when every app succeeded or was skipped.
                    orgApps = await SyncActiveIntuneAppsForOrgInAzure(orgApps, orgContext);

                    // Id != 0 selects rows that already exist in the database. Detaching drops
                    // their in-memory changes from the context, so their stored rows keep their
                    // old values.
                    foreach (var orgApp in orgApps.Where(a => a.AppId == Guid.Empty && a.Id != 0))
                    {
                        // we already have this org app in Db, but we couldn't create it in Azure
                        // we need to detach it from the context, otherwise we will get an error
                        db.Entry(orgApp).State = EntityState.Detached;
                    }

                    // save only intune org apps which were synced in Azure
                    var orgAppsToSaveInDb = orgApps.Where(a => a.AppId != Guid.Empty).ToList();
                    // The log counts the rows being saved and the rows left out, for example 5
                    // rows with 1 still lacking an Azure id logs 4 saved and 1 skipped.
                    taskManager.Write($"Saving {orgAppsToSaveInDb.Count} org app(s) to Db (skipping {orgApps.Count - orgAppsToSaveInDb.Count} not created in Azure)");
                    // Rows built for missing apps were never tracked, so attaching them brings
                    // them into the context before SaveChangesAsync writes everything in one call.
                    db.AttachRange(orgAppsToSaveInDb);
                    await db.SaveChangesAsync();

                    // Reconcile memberships (accounts, profiles, device settings).
                    await membershipsService.ReconcileAccountAppMembershipsForOrg(orgItemId, orgContext);
                    // Profile and device-setting memberships are reconciled after the account
                    // memberships, and all three run only after the org rows are saved.
                    await membershipsService.ReconcileProfileAppMembershipsForOrg(orgItemId, orgContext);
                    await membershipsService.ReconcileDeviceSettingAppMembershipsForOrg(orgItemId, orgContext);
                }
                catch (Exception e)
                {
                    taskManager.WriteError($"Can't sync org apps for {o365Settings.TenantDefaultDomain} ({orgItemId})");
                    // WriteError(e) logs the original exception and returns the exception that is
                    // thrown here.
                    throw taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Runs every org row through the Azure steps and collects per-app failures instead of
        /// stopping at the first one. It returns the same list instance it was given, now holding
        /// the Azure ids, group ids and timestamps.
        /// </summary>
        private async Task<List<IntuneAppsOrgsEntity>> SyncActiveIntuneAppsForOrgInAzure(List<IntuneAppsOrgsEntity> orgApps, OrgContext orgContext)
        {
            // Fetched once per run. The skip check, the existence and name lookups in
            // SyncAppInAzure, and the Autopilot cleanup all use this snapshot, so apps created
            // during the loop are not in it.
            var apps = await orgContext.Mos.GetAppsAsync(orgContext.O365Settings);
            var failedApps = new List<(string AppName, Exception Error)>();
            foreach (var orgApp in orgApps)
            {
                taskManager.Write("== START " + orgApp.IntuneApp.Name + " ===");
                // This check sits outside the per-app try, so a deleted catalogue app aborts the
                // whole loop instead of being recorded as one failure.
                if (orgApp.IntuneApp.IsDeleted)
                {
                    throw new InvalidOperationException($"SyncActiveIntuneAppsForOrgInAzure syncs only active Intune Apps, but {orgApp.IntuneApp.Name} is deleted ({orgContext.OrgName}).");
                }
                // The app is skipped only when it already exists in Azure, needs no extra update and
                // the catalogue row is older than the last org sync. A new or lost app (AppId empty) is always
                // processed, even in skip mode.
                if (orgContext.SkipNotChangedApps && (orgApp.IntuneApp.LastUpdated < orgApp.LastUpdated) && orgApp.AppId != Guid.Empty
                    && apps.Any(a => a.AppId == orgApp.AppId) && !appExecutorFactory.Create(orgApp.IntuneApp).RequireExtraUpdate(orgContext))
                {
                    taskManager.Write($"Skip updating app {orgApp.IntuneApp.Name} (id {orgApp.AppId}) for org {orgContext.OrgName} because IntuneApp.LastUpdated {orgApp.IntuneApp.LastUpdated.ToLocalString()} and orgApp.LastUpdated {orgApp.LastUpdated.ToLocalString()}");
                    continue;
                }
                try
                {
                    taskManager.Write($"Syncing app {orgApp.IntuneApp.Name} (type {orgApp.IntuneApp.Type}) in Azure for org {orgContext.OrgName} ({orgApp.OrgItemId}, {orgContext.O365Settings.TenantDefaultDomain})");

                    // One executor per app. Its AppInfo carries the Azure id, name, OS and type
                    // through the later steps.
                    var appExecutor = appExecutorFactory.Create(orgApp.IntuneApp);
                    // The version update runs before create or update so that Azure receives the
                    // new config. If the config changed, it also bumps IntuneApp.LastUpdated.
                    await SetAppLatestVersion(orgApp, orgContext, appExecutor);
                    // Sets orgApp.AppId, which the logo, group and assignment steps below depend
                    // on.
                    await SyncAppInAzure(orgApp, orgContext, appExecutor, apps);
                    await SyncAppLogo(orgApp, orgContext);
                    await SyncAssignedGroup(orgApp, appExecutor.AppInfo, orgContext);

                    // Called for every app but returns at once unless the executor's app is an
                    // Autopilot app. The current app's id is already in orgApps, so it is never
                    // treated as obsolete.
                    await CleanUpObsoleteAutopilotApp(apps, orgApps, orgContext, appExecutor);

                    taskManager.Write($"Updating LastUpdated for app {orgApp.IntuneApp.Name} from {orgApp.LastUpdated.ToLocalString()} to {DateTimeOffset.Now.ToLocalString()} (IntuneApp.LastUpdated {orgApp.IntuneApp.LastUpdated.ToLocalString()})");
                    // Stamped only after every step succeeded. The next skip-mode run compares it
                    // with the catalogue time: a catalogue time of 10:00 and a stamp of 11:00 can
                    // be skipped, but a catalogue edit at 12:00 forces processing.
                    orgApp.LastUpdated = DateTimeOffset.Now;
                }
                catch (IntuneAppSyncSkippedException e)
                {
                    // A skip is not a failure: nothing is added to failedApps and LastUpdated
                    // stays as it was, so the app is tried again on the next run.
                    taskManager.Write($"Skipping app {orgApp.IntuneApp.Name} for org {orgContext.OrgName} ({orgApp.OrgItemId}): {e.Message}");
                }
                catch (Exception e)
                {
                    taskManager.WriteError(e, $"Can't sync org app {orgApp.IntuneApp.Name} in Azure (azureAppId {orgApp.AppId}, db orgAppId {orgApp.Id}, db intune app Id {orgApp.IntuneApp.Id})");
                    // The loop goes on with the next app. Only the recorded name and exception are
                    // used after the loop.
                    failedApps.Add((orgApp.IntuneApp.Name, e));
                }

                taskManager.Write("== END " + orgApp.IntuneApp.Name + " ===");
            }
            // After the loop, all failures are reported as one exception. Example: if A and B
            // fail, the message is "Failed to sync 2 app(s): A, B." followed by A's inner
            // exception message, or A's own message when it has no inner exception.
            if (failedApps.Count > 0)
            {
                var names = string.Join(", ", failedApps.Select(f => f.AppName));
                var cause = failedApps[0].Error;
                var detail = cause.InnerException?.Message ?? cause.Message;
                throw new InvalidOperationException($"Failed to sync {failedApps.Count} app(s): {names}. {detail}. See Audit Log for details.");
            }

            taskManager.Write("All necessary apps are synchronized for org " + orgContext.OrgName + " - " + orgContext.O365Settings.TenantDefaultDomain);
            return orgApps;
        }

        /// <summary>
        /// Skipped in skip mode, so the stored config is used as it is. Failures are logged and
        /// swallowed, and the sync goes on with the current config. UpdateAppVersionAndUrl returns
        /// true when it changed IntuneApp.Config; the old and new values are logged.
        /// </summary>
        private async Task SetAppLatestVersion(IntuneAppsOrgsEntity orgApp, OrgContext orgContext, IIntuneAppExecutor appExecutor)
        {
            if (orgContext.SkipNotChangedApps)
            {
                taskManager.Write($"Skip updating the latest version because orgContext.SkipNotChangedApps {orgContext.SkipNotChangedApps}");
                return;
            }

            try
            {
                var currentConfig = orgApp.IntuneApp.Config;
                if (await appExecutor.UpdateAppVersionAndUrl(orgContext))
                {
                    taskManager.Write("SetAppLatestVersion updated Config of App from: " + currentConfig);
                    taskManager.Write("to: " + orgApp.IntuneApp.Config);
                    taskManager.Write("orgApp.IntuneApp.LastUpdated changed from " + orgApp.IntuneApp.LastUpdated.ToLocalString() + " to " + DateTimeOffset.Now.ToLocalString());
                    // The catalogue entity was loaded through the same context as the rows, so
                    // this timestamp can be written by the later SaveChangesAsync.
                    orgApp.IntuneApp.LastUpdated = DateTimeOffset.Now;
                    return;
                }

                taskManager.Write("SetAppLatestVersion: Config of App wasn't changed");
            }
            catch (Exception e)
            {
                taskManager.WriteError(e, $"Can't update version to latest for app {orgApp.IntuneApp.Name} (orgAppId {orgApp.Id}). Skipped.");
            }
        }

        private async Task SyncAppInAzure(IntuneAppsOrgsEntity orgApp, OrgContext orgContext, IIntuneAppExecutor appExecutor, IntuneAppInfo[] existingApps)
        {
            // A stored id that is missing from the fetched Azure list is treated as lost.
            // Resetting it sends the app down the adopt-or-create path.
            if (orgApp.AppId != Guid.Empty && existingApps.All(a => a.AppId != orgApp.AppId))
            {
                taskManager.WriteWarning($"Can't find {orgApp.IntuneApp.Name} in Azure with guid {orgApp.AppId} for org {orgApp.OrgItemId}. App Org will be recreated.");
                orgApp.AppId = Guid.Empty;
            }

            var adoptedByName = false;
            if (orgApp.AppId == Guid.Empty)
            {
                // Matches names case-insensitively and orders by AppId, so the same duplicate is
                // adopted on every run.
                var sameNameApps = existingApps
                    .Where(a => orgApp.IntuneApp.Name.Equals(a.Name, StringComparison.InvariantCultureIgnoreCase))
                    .OrderBy(a => a.AppId)
                    .ToList();

                if (sameNameApps.Count == 0)
                {
                    taskManager.Write($"Create app {orgApp.IntuneApp.Name} in Azure for org {orgApp.OrgItemId}");
                    // A new app is created with the current config, so no update call follows. The
                    // returned id is written to both the row and the executor.
                    orgApp.AppId = appExecutor.AppInfo.AppId = await appExecutor.CreateAppInAzure(orgContext);
                    taskManager.Write($"App Id is {orgApp.AppId} in Azure");
                    return;
                }

                if (sameNameApps.Count > 1)
                {
                    taskManager.WriteWarning($"Found {sameNameApps.Count} Azure apps named '{orgApp.IntuneApp.Name}' for org {orgApp.OrgItemId} ({string.Join(", ", sameNameApps.Select(m => m.AppId))}). Adopting {sameNameApps[0].AppId}; the rest are duplicates and should be cleaned up manually.");
                }

                // Adopts the app with the lowest id; the warning above lists any others.
                var foundAppId = sameNameApps[0].AppId;
                taskManager.Write($"Found Intune App {orgApp.IntuneApp.Name} in Azure for org {orgApp.OrgItemId} with Id {foundAppId}, assigning this id to new Org App");
                orgApp.AppId = appExecutor.AppInfo.AppId = foundAppId;
                adoptedByName = true;
            }

            // An app that skip mode leaves alone never gets here: the loop in
            // SyncActiveIntuneAppsForOrgInAzure has already passed over it.
            taskManager.Write($"Update app {orgApp.IntuneApp.Name} ({orgApp.AppId}) in Azure for org {orgApp.OrgItemId}");
            // Keeps the executor in step with the row when the stored id was already valid and no
            // adoption took place.
            appExecutor.AppInfo.AppId = orgApp.AppId;
            try
            {
                var updateMessage = await appExecutor.UpdateAppInAzure(orgContext);
                if (!string.IsNullOrWhiteSpace(updateMessage))
                    taskManager.Write(updateMessage);
            }
            catch (Exception e) when (adoptedByName && IsUpstreamServerError(e))
            {
                taskManager.WriteWarning($"Update of adopted app {orgApp.IntuneApp.Name} ({orgApp.AppId}) failed with an upstream server error; the Azure object appears broken. Deleting it and recreating. Cause: {e.Message}");
                await TryDeleteBrokenApp(orgApp.AppId, orgApp.IntuneApp.Name, orgContext);
                orgApp.AppId = appExecutor.AppInfo.AppId = await appExecutor.CreateAppInAzure(orgContext);
                taskManager.Write($"Recreated app {orgApp.IntuneApp.Name} in Azure for org {orgApp.OrgItemId} with new Id {orgApp.AppId}");
            }
        }

        // Walks the exception chain looking for a 5xx status stored in Data["UpstreamHttpStatus"].
        private static bool IsUpstreamServerError(Exception? exception)
        {
            // Checks the outer exception and then each inner one. Example: a wrapper without Data
            // around an inner exception holding 503 gives true; a chain holding only 404 gives
            // false.
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current.Data.Contains("UpstreamHttpStatus")
                    && current.Data["UpstreamHttpStatus"] is int status
                    && status >= 500 && status <= 599)
                {
                    return true;
                }
            }
            return false;
        }

        // A failed delete is tolerated: we just log and move on to recreating.
        private async Task TryDeleteBrokenApp(Guid appId, string appName, OrgContext orgContext)
        {
            try
            {
                await orgContext.Mos.DeleteIntuneAppAsync(orgContext.O365Settings, appId);
                taskManager.Write($"Deleted broken Azure app {appName} ({appId}) for org {orgContext.O365Settings.TenantDefaultDomain}");
            }
            catch (Exception e)
            {
                taskManager.WriteWarning($"Failed to delete broken Azure app {appName} ({appId}): {e.Message}. Creating a fresh app anyway.");
            }
        }

        /// <summary>
        /// Needs an Azure id, so it returns without doing anything when the app has none. Every
        /// error is logged as a warning, so a logo problem never fails the app sync.
        /// </summary>
        private async Task SyncAppLogo(IntuneAppsOrgsEntity orgApp, OrgContext orgContext)
        {
            if (orgApp.AppId == Guid.Empty)
                return;

            try
            {
                if (string.IsNullOrEmpty(orgApp.IntuneApp.LogoUrl))
                {
                    taskManager.Write("Clearing logo for app " + orgApp.IntuneApp.Name + " in Azure");
                    // An empty LogoUrl clears the Azure logo by sending null, so removing a logo
                    // from the catalogue also removes it in Azure.
                    await orgContext.Mos.SetIntuneAppLogoAsync(orgContext.O365Settings, orgApp.AppId, null);
                    taskManager.Write("Logo cleared for app " + orgApp.IntuneApp.Name);
                    return;
                }

                taskManager.Write("Syncing logo for app " + orgApp.IntuneApp.Name + " from " + orgApp.IntuneApp.LogoUrl);

                byte[] logoBytes = await DownloadLogoAsync(orgApp.IntuneApp.LogoUrl, orgContext.BlobConnectionString);

                await orgContext.Mos.SetIntuneAppLogoAsync(orgContext.O365Settings, orgApp.AppId, logoBytes);
                taskManager.Write($"Logo synced for app {orgApp.IntuneApp.Name} ({logoBytes.Length} bytes)");
            }
            catch (Exception e)
            {
                taskManager.WriteWarning($"Failed to sync logo for app {orgApp.IntuneApp.Name}: {e.Message}");
            }
        }

        /// <summary>
        /// Reads through the blob service when a connection string is set and the URL's host
        /// belongs to that storage account. Otherwise it fetches the URL with a plain HTTP GET from
        /// the factory's client.
        /// </summary>
        private async Task<byte[]> DownloadLogoAsync(string logoUrl, string blobConnectionString)
        {
            if (!string.IsNullOrEmpty(blobConnectionString) && IsOwnedBlobUrl(logoUrl, blobConnectionString))
            {
                var blobService = new BlobService(blobConnectionString, taskManager);
                var (bytes, _) = blobService.DownloadByExternalPath(logoUrl);
                return bytes;
            }
            var httpClient = httpClientFactory.CreateClient();
            return await httpClient.GetByteArrayAsync(logoUrl);
        }

        /// <summary>
        /// Parses "key=value" pairs split on ';' and takes the AccountName value. The split limit
        /// of 2 keeps any '=' that appears inside a value. Relative or malformed URLs return false
        /// and go to the HTTP download.
        /// </summary>
        private static bool IsOwnedBlobUrl(string logoUrl, string blobConnectionString)
        {
            if (!Uri.TryCreate(logoUrl, UriKind.Absolute, out var uri)) return false;
            var account = blobConnectionString.Split(';')
                .Select(part => part.Split(new[] { '=' }, 2))
                .Where(kv => kv.Length == 2 && kv[0].Trim().Equals("AccountName", StringComparison.OrdinalIgnoreCase))
                .Select(kv => kv[1].Trim()).FirstOrDefault();
            // The trailing dot makes the match exact on the first host label: account "media"
            // matches a host starting "media." but not one starting "mediax.".
            return !string.IsNullOrEmpty(account) && uri.Host.StartsWith(account + ".", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Ensures the assigned and Company Portal groups exist with the expected names, stores
        /// their ids on the row, and then sets the app's assignments to those two groups. The
        /// all-devices and all-users flags can be true only for Autopilot apps, and only when the
        /// org settings ask for them.
        /// </summary>
        private async Task SyncAssignedGroup(IntuneAppsOrgsEntity orgApp, IntuneAppInfo appInfo, OrgContext orgContext)
        {
            orgApp.AssignedGroupId = await SyncSingleGroup(orgApp.AssignedGroupId, GetIntuneAppGroupName(orgContext.OrgName, appInfo.Os, appInfo.Name), orgContext);
            orgApp.CompanyPortalGroupId = await SyncSingleGroup(orgApp.CompanyPortalGroupId, GetIntuneAppCompanyPortalGroupName(orgContext.OrgName, appInfo.Os, appInfo.Name), orgContext);

            var isAutopilot = appInfo.Type == IntuneAppType.WindowsAutopilotApp;
            await orgContext.Mos.SetAppAssignmentsAsync(orgContext.O365Settings, orgApp.AppId, [orgApp.AssignedGroupId], [orgApp.CompanyPortalGroupId],
                                isAutopilot && orgContext.AssignRequiredAllDevices,
                                isAutopilot && orgContext.AssignRequiredAllUsers);

            // ESP linking needs an Azure id and runs only for Autopilot apps in orgs that turn on
            // LinkToEsp.
            if (isAutopilot && orgContext.LinkToEsp && orgApp.AppId != Guid.Empty)
                await LinkAutopilotAppToEspBlockingApps(orgApp, orgContext);
        }

        /// <summary>
        /// Adds a synced Autopilot app to the blocking apps of the org's ESP profiles.
        /// DB updated first, then synced to Intune.
        /// </summary>
        private async Task LinkAutopilotAppToEspBlockingApps(IntuneAppsOrgsEntity orgApp, OrgContext orgContext)
        {
            try
            {
                var appIdStr = orgApp.AppId.ToString();
                // The id is stored as its standard string form, which is also the form compared
                // case-insensitively in the profiles' JSON lists.
                var updatedProfiles = await AddAppToEspBlockingAppsInDb(orgApp.OrgItemId, appIdStr);
                // Only profiles that actually changed are pushed to Intune, so a repeat run where
                // the id is already present makes no Intune calls. Any failure ends as a warning
                // and does not fail the app.
                if (updatedProfiles.Count > 0)
                    await SyncEspProfilesToIntune(updatedProfiles, appIdStr, orgContext);
            }
            catch (Exception e)
            {
                taskManager.WriteWarning("Failed to link Autopilot app to ESP: " + e.Message);
            }
        }

        private async Task<List<IntuneEspProfileEntity>> AddAppToEspBlockingAppsInDb(int orgItemId, string appIdStr)
        {
            // Uses its own context, separate from the one the main sync saves through. The org
            // profiles are included because their Graph ids are needed to push changes.
            await using var db = dbContextFactory.Create();
            var profiles = await db.IntuneEspProfile
                .Include(p => p.IntuneEspOrganizationProfile)
                .Where(p => p.OrgItemId == orgItemId)
                .ToListAsync();

            var updatedProfiles = new List<IntuneEspProfileEntity>();
            foreach (var profile in profiles)
            {
                if (AddAppIdToBlockingList(profile, appIdStr))
                    updatedProfiles.Add(profile);
            }

            // Saves only when at least one profile gained the id.
            if (updatedProfiles.Count > 0)
            {
                await db.SaveChangesAsync();
                taskManager.Write($"Linked Autopilot app {appIdStr} to ESP blocking apps in DB for org {orgItemId}");
            }

            return updatedProfiles;
        }

        /// <summary>
        /// SelectedMobileAppIds holds a JSON array of strings; empty, null or JSON "null" becomes
        /// an empty list. Example: ["a1"] plus "b2" becomes ["a1","b2"] and returns true, while
        /// adding "A1" returns false and leaves the profile unchanged.
        /// </summary>
        private static bool AddAppIdToBlockingList(IntuneEspProfileEntity profile, string appIdStr)
        {
            var appIds = !string.IsNullOrEmpty(profile.SelectedMobileAppIds)
                ? JsonConvert.DeserializeObject<List<string>>(profile.SelectedMobileAppIds) ?? new List<string>()
                : new List<string>();

            if (appIds.Contains(appIdStr, StringComparer.OrdinalIgnoreCase))
                return false;

            appIds.Add(appIdStr);
            profile.SelectedMobileAppIds = JsonConvert.SerializeObject(appIds);
            return true;
        }

        /// <summary>
        /// One ESP profile can map to several org profiles in Intune. Those without a Graph id are
        /// skipped.
        /// </summary>
        private async Task SyncEspProfilesToIntune(List<IntuneEspProfileEntity> profiles, string appIdStr, OrgContext orgContext)
        {
            foreach (var profile in profiles)
            {
                foreach (var orgProfile in profile.IntuneEspOrganizationProfile)
                {
                    if (!string.IsNullOrEmpty(orgProfile.GraphId))
                        await SyncSingleEspProfileToIntune(profile, orgProfile.GraphId, appIdStr, orgContext);
                }
            }
        }

        /// <summary>
        /// A failure is logged per Graph profile, so the remaining profiles are still pushed.
        /// </summary>
        private async Task SyncSingleEspProfileToIntune(IntuneEspProfileEntity profile, string graphId, string appIdStr, OrgContext orgContext)
        {
            try
            {
                var enrollmentStatusPage = MapEspEntityToProviderDto(profile, graphId);
                await orgContext.Mos.UpdateEnrollmentStatusPageAsync(orgContext.O365Settings, enrollmentStatusPage);
                taskManager.Write($"Synced ESP profile '{profile.DisplayName}' (Graph: {graphId}) with blocking app {appIdStr}");
            }
            catch (Exception e)
            {
                taskManager.WriteWarning("Failed to sync ESP profile " + graphId + " to Intune: " + e.Message);
            }
        }

        /// <summary>
        /// Copies the whole profile, so the update sends every ESP setting and not only the app
        /// list. An empty app list is sent as null.
        /// </summary>
        private static IntuneEnrollmentStatusPage MapEspEntityToProviderDto(IntuneEspProfileEntity profile, string graphId)
        {
            return new IntuneEnrollmentStatusPage
            {
                Id = graphId,
                DisplayName = profile.DisplayName,
                Description = profile.Description,
                ShowInstallationProgress = profile.ShowInstallationProgress,
                BlockDeviceSetupRetryByUser = profile.BlockDeviceSetupRetryByUser,
                AllowDeviceResetOnInstallFailure = profile.AllowDeviceResetOnInstallFailure,
                AllowLogCollectionOnInstallFailure = profile.AllowLogCollectionOnInstallFailure,
                CustomErrorMessage = profile.CustomErrorMessage,
                InstallProgressTimeoutInMinutes = profile.InstallProgressTimeoutInMinutes,
                AllowDeviceUseOnInstallFailure = profile.AllowDeviceUseOnInstallFailure,
                SelectedMobileAppIds = string.IsNullOrEmpty(profile.SelectedMobileAppIds) ? null : JsonConvert.DeserializeObject<string[]>(profile.SelectedMobileAppIds),
                AllowNonBlockingAppInstallation = profile.AllowNonBlockingAppInstallation,
                InstallQualityUpdates = profile.InstallQualityUpdates,
                TrackInstallProgressForAutopilotOnly = profile.TrackInstallProgressForAutopilotOnly,
                DisableUserStatusTrackingAfterFirstUser = profile.DisableUserStatusTrackingAfterFirstUser,
            };
        }

        /// <summary>
        /// Four cases: no stored id, or a stored id whose group is gone, goes to find-or-create by
        /// name; a group with the wrong display name is renamed and keeps its id; a matching group
        /// keeps its id. The returned id replaces the one on the row.
        /// </summary>
        private async Task<Guid> SyncSingleGroup(Guid existingGroupId, string expectedGroupName, OrgContext orgContext)
        {
            if (existingGroupId == Guid.Empty)
                return await FindOrCreateGroup(expectedGroupName, orgContext);

            taskManager.Write($"Find existing group {existingGroupId}");
            var group = await orgContext.Mos.GetMicrosoft365GroupAsync(orgContext.O365Settings, existingGroupId.ToString());
            if (group == null)
            {
                taskManager.Write($"Group {existingGroupId} does not exist, creating new group.");
                return await FindOrCreateGroup(expectedGroupName, orgContext);
            }
            else if (group.DisplayName != expectedGroupName)
            {
                taskManager.Write($"Group {existingGroupId} has incorrect name {group.DisplayName}, updating it to {expectedGroupName}.");
                await orgContext.Mos.UpdateMicrosoft365GroupAsync(orgContext.O365Settings, existingGroupId.ToString(), expectedGroupName, expectedGroupName, "Intune App Group", []);
            }
            else
                taskManager.Write($"Found existing group id {existingGroupId} - {group.DisplayName}");

            return existingGroupId;
        }

        /// <summary>
        /// Looks the group up by name through the same Get call that SyncSingleGroup uses with an
        /// id, and creates a security group if none is found. Guid.Parse throws on a non-GUID id,
        /// and that exception fails this app.
        /// </summary>
        private async Task<Guid> FindOrCreateGroup(string groupName, OrgContext orgContext)
        {
            taskManager.Write($"Find group " + groupName);
            var groupId = (await orgContext.Mos.GetMicrosoft365GroupAsync(orgContext.O365Settings, groupName))?.ObjectId;
            if (string.IsNullOrEmpty(groupId))
            {
                taskManager.Write("Creating group " + groupName);
                groupId = await orgContext.Mos.CreateO365SecurityGroupIfNotExistsAsync(orgContext.O365Settings, groupName, "Intune App Group", groupName);
            }
            else
            {
                taskManager.Write("Found group id " + groupId);
            }

            return Guid.Parse(groupId);
        }

        /// <summary>
        /// Example: a prefix of 20 chars leaves 64 - 20 - 2 = 42, so a 50-char cleaned name is cut
        /// to 42, giving a 62-char group name and a 64-char Company Portal name. The floor of 1
        /// keeps at least one character of the name.
        /// </summary>
        private static string GetIntuneAppGroupName(string orgId, IntuneAppOs appOs, string appName)
        {
            var safeAppName = appName.RemoveSpecialCharacters();
            var prefix = $"{orgId}-app-{appOs.ToString()}-";
            // Group mailNickname is capped at 64 chars; truncate the app name so the
            // "-p" suffix for the Company Portal variant still fits.
            var maxNameLength = MaxGroupMailNicknameLength - prefix.Length - CompanyPortalSuffix.Length;
            if (maxNameLength < 1)
                maxNameLength = 1;
            if (safeAppName.Length > maxNameLength)
                safeAppName = safeAppName.Substring(0, maxNameLength);
            return prefix + safeAppName;
        }

        private static string GetIntuneAppCompanyPortalGroupName(string orgId, IntuneAppOs appOs, string appName)
        {
            string appGroupName = GetIntuneAppGroupName(orgId, appOs, appName);
            // Built from the truncated assigned-group name, so both names share the same prefix
            // and name part.
            return $"{appGroupName}{CompanyPortalSuffix}";
        }

        /// <summary>
        /// Removes the rows and saves, then reloads the org's rows with their catalogue apps so the
        /// caller continues with what the database now holds.
        /// </summary>
        private async Task<List<IntuneAppsOrgsEntity>> DeleteIntuneAppsForOrgInDb(int orgItemId, List<IntuneAppsOrgsEntity> intuneAppsOrgs, EnterpriseServerContext db)
        {
            taskManager.Write($"Deleting apps {string.Join(", ", intuneAppsOrgs.Select(a => a.IntuneApp.Name))} from Db for org {intuneAppsOrgs.FirstOrDefault()?.OrgItemId}");
            db.IntuneAppsOrgs.RemoveRange(intuneAppsOrgs);
            await db.SaveChangesAsync();
            return db.IntuneAppsOrgs.Include(a => a.IntuneApp).Where(a => a.OrgItemId == orgItemId).ToList();
        }

        /// <summary>
        /// An app delete error is logged and ignored, but the group deletes are not wrapped, so a
        /// group failure propagates and ends the org sync through the outer catch.
        /// </summary>
        private async Task DeleteIntuneAppsForOrgInAzure(List<IntuneAppsOrgsEntity> orgApps, OrgContext orgContext)
        {
            foreach (var orgApp in orgApps)
            {
                taskManager.Write($"Deleting app {orgApp.IntuneApp.Name} (Guid {orgApp.AppId}) in Azure for org {orgContext.O365Settings.TenantDefaultDomain} {orgContext.O365Settings.TenantId}");
                try
                {
                    await orgContext.Mos.DeleteIntuneAppAsync(orgContext.O365Settings, orgApp.AppId);
                }
                catch (Exception e)
                {
                    taskManager.WriteError(e, $"Skipping the error of deleting app {orgApp.IntuneApp.Name} {orgApp.AppId}.");
                }
                await DeleteGroupIfExists(orgApp.AssignedGroupId, orgContext);
                await DeleteGroupIfExists(orgApp.CompanyPortalGroupId, orgContext);
            }
        }

        /// <summary>
        /// Removes assignments from obsolete 'Sytera Autopilot' apps that are no longer managed
        /// (present in Azure with the name but without a corresponding Org App).
        /// </summary>
        private async Task CleanUpObsoleteAutopilotApp(IntuneAppInfo[] existingApps, List<IntuneAppsOrgsEntity> orgApps, OrgContext orgContext, IIntuneAppExecutor appExecutor)
        {
            try
            {
                // Only an Autopilot app's sync triggers the cleanup; other app types return here.
                if (appExecutor.AppInfo.Type != IntuneAppType.WindowsAutopilotApp)
                    return;

                // Ids from every row of the org, including apps created earlier in this run.
                var managedAppIds = orgApps
                    .Where(a => a.AppId != Guid.Empty)
                    .Select(a => a.AppId)
                    .ToHashSet();

                // Candidates are Azure apps that carry the fixed Autopilot name but no managed id.
                var obsoleteApps = existingApps
                    .Where(a => "Sytera Autopilot".Equals(a.Name, StringComparison.OrdinalIgnoreCase)
                        && !managedAppIds.Contains(a.AppId))
                    .ToList();

                foreach (var app in obsoleteApps)
                {
                    var assignment = await orgContext.Mos.GetAppAssignmentsAsync(orgContext.O365Settings, app.AppId);
                    if (assignment == null)
                        continue;

                    // An app with nothing assigned is left alone. A null group list fails its
                    // `?.Count == 0` test, so such an app counts as assigned and gets cleared.
                    if (assignment.RequiredGroupIds?.Count == 0 && assignment.AvailableGroupIds?.Count == 0
                        && !assignment.RequiredAllUsers && !assignment.RequiredAllDevices && !assignment.AvailableAllUsers)
                        continue;

                    taskManager.WriteWarning($"Found obsolete 'Sytera Autopilot' app ({app.AppId}) with assignments in Intune for org {orgContext.OrgName}. Removing assignments.");
                    // Clearing means empty group lists and both all-target flags false. The app
                    // itself is kept.
                    await orgContext.Mos.SetAppAssignmentsAsync(orgContext.O365Settings, app.AppId, [], [], false, false);
                    taskManager.WriteWarning($"Assignments removed from obsolete Sytera Autopilot app {app.AppId}.");
                }
            }
            catch (Exception e)
            {
                // Logged only, so a cleanup failure never fails the current app.
                taskManager.WriteError(e, "Failed to clean up obsolete Sytera Autopilot app");
            }
        }

        /// <summary>
        /// Empty ids, such as rows whose groups were never created, are skipped. The lookup first
        /// means a group that is already gone is not an error.
        /// </summary>
        private async Task DeleteGroupIfExists(Guid groupId, OrgContext orgContext)
        {
            if (groupId == Guid.Empty)
                return;

            taskManager.Write($"Deleting group {groupId} in Azure for org {orgContext.O365Settings.TenantDefaultDomain} {orgContext.O365Settings.TenantId}");
            // Check if group exists first
            var group = await orgContext.Mos.GetMicrosoft365GroupAsync(orgContext.O365Settings, groupId.ToString());
            if (group != null)
                await orgContext.Mos.DeleteMicrosoft365GroupAsync(orgContext.O365Settings, groupId.ToString());
        }
    }
}
