/*
 * Manages Intune app records in the database and starts syncing and membership reconciliation
 * against an organization's Intune tenant. Most public operations open a named background task for
 * logging, create their own database context, and pass failures through the task manager's error
 * writer before rethrowing. Org-scoped operations first find the organization id from the
 * database, then get an Intune Mos proxy and settings for it and hand the work to the sync or
 * membership service. A missing organization or proxy ends the call early with a logged message.
 * Update checks name uniqueness through a scope-aware conflict lookup.
 */
using Azure.Storage.Blobs;
using Microsoft.AspNetCore.Http;
using Microsoft.Azure.Devices.Shared;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using TalleRex.Base.Access;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Linq;
using Task = System.Threading.Tasks.Task;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Loads the stored row by Id, rejects an organization change or a name clash, copies the
        /// incoming fields onto the tracked row, stamps LastUpdated and saves. The lookup does not
        /// filter on IsDeleted.
        /// </summary>
        public async Task UpdateIntuneApp(IntuneApp app)
        {
            using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "UpdateIntuneApp", app.Name);
            // Validation exceptions thrown inside this block also reach the catch, so they are
            // logged to the task before being rethrown.
            try
            {
                // The whole incoming app is serialized into the task log.
                _taskManager.Write("Updating app: " + JsonConvert.SerializeObject(app));

                // The context is created per call and disposed asynchronously when the method
                // exits.
                await using EnterpriseServerContext db = _dbContextFactory.Create();

                var dbApp = await db.IntuneApps
                    .FirstOrDefaultAsync(a => a.Id == app.Id);

                if (dbApp == null)
                {
                    // Reached when no row has this Id, whatever its organization or deleted flag.
                    throw new InvalidOperationException($"Can't find app with Id {app.Id} ({app.Name})");
                }

                // Customer may not retag the app to a different organization (hijack a global app or another customer's app).
                if (dbApp.OrgItemId != app.OrgItemId)
                {
                    // The comparison is between nullable ints, so moving a global app (null) to a
                    // customer, or a customer app to global, is refused as well.
                    throw new UnauthorizedAccessException("Access to the application is denied.");
                }

                // Reject a name that collides with another app in a conflicting organization scope.
                IntuneAppsEntity? nameConflict = await FindIntuneAppNameConflict(db, app.Name, app.OrgItemId, excludeAppId: app.Id);
                // Passing the app's own Id as excludeAppId stops the row from clashing with itself
                // when the name has not changed.
                if (nameConflict != null)
                {
                    throw new InvalidOperationException(BuildNameConflictMessage(app, nameConflict));
                }

                _taskManager.Write("Map app " + app.Name);
                // Field values are copied onto the tracked entity, so the later save writes the
                // mapped changes.
                EsMapper.UpdateIntuneAppsEntity(app, dbApp);

                _taskManager.Write($"Add app {app.Name} to db and update LastUpdated to {DateTimeOffset.Now.ToLocalString()}");
                // The logged timestamp and the stored one come from two separate
                // DateTimeOffset.Now reads and may differ slightly.
                dbApp.LastUpdated = DateTimeOffset.Now;

                // The entity is already tracked from the query; Update marks it Modified for
                // SaveChangesAsync.
                db.IntuneApps.Update(dbApp);
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                // The exception returned by WriteError is what is thrown to the caller.
                throw _taskManager.WriteError(ex);
            }
        }

        // Returns another app with the same name that would collide on a create/update, or null.
        // A customer (orgItemId set) may not use a global app's name, and a global app (orgItemId null) may not
        // use any customer's name.
        private static async Task<IntuneAppsEntity?> FindIntuneAppNameConflict(EnterpriseServerContext db, string name, int? orgItemId, int? excludeAppId = null)
        {
            // For a customer, only global rows or rows of the same customer conflict. For example,
            // customer 5 saving "Foo" clashes with a global "Foo" or customer 5's "Foo", but not
            // customer 7's. For a global app, any row with that name conflicts. Soft-deleted rows
            // are not excluded, which is why the message reports IsDeleted.
            return orgItemId.HasValue
                ? await db.IntuneApps.FirstOrDefaultAsync(a => a.Name == name && (a.OrgItemId == null || a.OrgItemId == orgItemId) && (excludeAppId == null || a.Id != excludeAppId))
                : await db.IntuneApps.FirstOrDefaultAsync(a => a.Name == name && (excludeAppId == null || a.Id != excludeAppId));
        }

        private static string BuildNameConflictMessage(IntuneApp attempted, IntuneAppsEntity conflict)
        {
            // For example, OrgItemId 5 gives "customer 5", and null gives "global".
            string attemptedScope = attempted.OrgItemId.HasValue ? $"customer {attempted.OrgItemId}" : "global";
            string conflictScope = conflict.OrgItemId.HasValue ? $"an app in customer {conflict.OrgItemId}" : "a global app";
            return $"Cannot save {attemptedScope} app '{attempted.Name}' — name is already used by {conflictScope} " +
                   $"(Id {conflict.Id}, IsDeleted {conflict.IsDeleted}). " +
                   "Two different customers may share a name, but a global name cannot coexist with any customer name.";
        }

        /// <summary>
        /// Soft delete: the row stays and only IsDeleted is set. A null orgItemId matches the app
        /// under any organization; otherwise the app must belong to that organization.
        /// </summary>
        public async Task DeleteIntuneApp(int? orgItemId, int appId)
        {
            using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "DeleteIntuneApp", appId);
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();

                var app = await db.IntuneApps
                    .FirstOrDefaultAsync(a => a.Id == appId && (orgItemId == null || a.OrgItemId == orgItemId));

                // Id is a non-nullable int, so app?.Id is null only when no row matched.
                if (app?.Id == null)
                {
                    throw new InvalidOperationException($"Can't find app with Id {appId} and orgItemId {orgItemId})");
                }

                _taskManager.Write("Deleting app: " + JsonConvert.SerializeObject(app));

                // The org mapping rows are left untouched by this soft delete.
                app.IsDeleted = true;

                db.IntuneApps.Update(app);

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Detach removes an IntuneApps record from TalleRex WITHOUT deleting the underlying Azure
        /// App / Intune object — it remains in Azure/M365.
        ///
        /// Unlike the soft delete of <see cref="DeleteIntuneApp"/>, the row (and its org mappings) is removed
        /// from the database.
        /// </summary>
        public async Task DetachIntuneApp(int? orgItemId, int appId)
        {
            using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "DetachIntuneApp", appId);
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();

                // Include loads the org mappings so they can be removed in the same save as the
                // app row.
                var app = await db.IntuneApps
                    .Include(a => a.IntuneAppsOrgs)
                    .FirstOrDefaultAsync(a => a.Id == appId && (orgItemId == null || a.OrgItemId == orgItemId));

                // A null orgItemId matches any app with this Id; a given one must match the app's
                // OrgItemId.
                if (app == null)
                {
                    throw new InvalidOperationException($"Can't find app with Id {appId} and orgItemId {orgItemId})");
                }

                _taskManager.Write($"Detaching app (removing from TalleRex only, leaving Azure/Intune object): Id {app.Id}, Name '{app.Name}', OrgItemId {app.OrgItemId}, {app.IntuneAppsOrgs.Count} org mapping(s)");

                if (app.IntuneAppsOrgs.Count > 0)
                {
                    // The mappings and the app row are removed by a single SaveChangesAsync below,
                    // so they are written together.
                    db.IntuneAppsOrgs.RemoveRange(app.IntuneAppsOrgs);
                }

                db.IntuneApps.Remove(app);

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// A null orgItemId runs the global parallel sync, which opens its own task. Otherwise one
        /// organization is synced and deleted apps are cleaned up. The task is disposed in the
        /// finally rather than with a using declaration.
        /// </summary>
        public async Task SyncIntuneApps(int? orgItemId, bool skipNotChangedApps)
        {
            RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "SyncIntuneApps", orgItemId);

            try
            {
                try
                {
                    // Global sync (orgItemId is null).
                    if (!orgItemId.HasValue)
                    {
                        // This return still passes through the outer finally, so the task is
                        // disposed.
                        await SyncIntuneAppsTask(null, skipNotChangedApps);
                        return;
                    }

                    // The out parameter also supplies the organization's O365 settings, which the
                    // sync service needs.
                    MicrosoftOnlineServicesProxy? proxy = GetIntuneMosProxy(out OrganizationO365Settings? settings, orgItemId.Value);
                    if (proxy == null)
                    {
                        // A missing proxy is logged and the call returns normally, without an
                        // error.
                        _taskManager.Write($"Skipping org {orgItemId}. Mos proxy is null.");
                        return;
                    }

                    // The blob connection string is passed along with the proxy and settings.
                    await _intuneAppSyncService.SyncIntuneAppsForOrg(orgItemId.Value, skipNotChangedApps, settings, proxy, GetBlobConnectionString());

                    // Cleanup runs only after the org sync has completed without throwing.
                    await CleanUpDeletedApps();
                }
                catch (Exception ex1)
                {
                    // A context line naming the org is written first, then the exception itself.
                    _taskManager.WriteError($"Can't sync org apps for org {orgItemId}");
                    throw _taskManager.WriteError(ex1);
                }
            }
            finally
            {
                task?.Dispose();
            }
        }
        
        /// <summary>
        /// Syncs Intune apps in parallel under one background task, then cleans up deleted apps.
        /// </summary>
        public async Task SyncIntuneAppsTask(int? orgItemId, bool skipNotChangedApps)
        {
            // This task is disposed only at the end, after the parallel sync has finished.
            RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "SyncIntuneApps", orgItemId);
            // There is no catch here, so exceptions propagate without WriteError; the finally
            // still disposes the task.
            try
            {
                // From SyncIntuneApps this is always called with a null orgItemId.
                await SyncIntuneAppsParallelly(orgItemId, skipNotChangedApps);

                await CleanUpDeletedApps();
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Reconciles one account's Intune app memberships (adds and removes).
        /// </summary>
        public async Task ReconcileAccountIntuneAppMemberships(int accountId)
        {
            using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "ReconcileAccountIntuneAppMemberships", accountId);
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();
                // The account is read without tracking; its ItemID is used as the organization id.
                ExchangeAccountsEntity? account = await db.ExchangeAccounts.AsNoTracking().FirstOrDefaultAsync(a => a.AccountID == accountId);

                if (account == null)
                {
                    // A missing account is only a warning; the method returns without throwing.
                    _taskManager.WriteWarning($"ReconcileAccountIntuneAppMemberships: account {accountId} not found.");
                    return;
                }

                // Resolve the org's Intune Mos proxy.
                MicrosoftOnlineServicesProxy? intuneMosProxy = GetIntuneMosProxy(out OrganizationO365Settings? intuneSettings, account.ItemID);
                if (intuneMosProxy == null)
                {
                    _taskManager.Write($"ReconcileAccountIntuneAppMemberships: org {account.ItemID} has no Intune Mos proxy — skipping.");
                    return;
                }

                // Adding and removing memberships is done by the membership service using this
                // org's proxy and settings.
                await _intuneAppSyncMembershipsService.ReconcileAccountIntuneAppMembershipsAsync(accountId, intuneSettings, intuneMosProxy);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Reverse of <see cref="ReconcileAccountIntuneAppMemberships"/>: reconciles which user accounts are members of ONE Intune
        /// app (adds missing, removes extras).
        /// </summary>
        public async Task ReconcileIntuneAppAccountMemberships(int intuneAppId)
        {
            using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "ReconcileIntuneAppAccountMemberships", intuneAppId);
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();
                // The cast to int? makes a missing mapping yield null instead of 0. With no
                // ordering, an app mapped to several organizations uses whichever mapping row the
                // query returns first.
                int? orgItemId = await db.IntuneAppsOrgs.AsNoTracking().Where(o => o.IntuneAppId == intuneAppId).Select(o => (int?)o.OrgItemId).FirstOrDefaultAsync();

                if (orgItemId == null)
                {
                    _taskManager.WriteWarning($"ReconcileIntuneAppAccountMemberships: app {intuneAppId} has no org assignment.");
                    return;
                }

                MicrosoftOnlineServicesProxy? intuneMosProxy = GetIntuneMosProxy(out OrganizationO365Settings? intuneSettings, orgItemId.Value);
                if (intuneMosProxy == null)
                {
                    _taskManager.Write($"ReconcileIntuneAppAccountMemberships: org {orgItemId.Value} has no Intune Mos proxy — skipping.");
                    return;
                }

                await _intuneAppSyncMembershipsService.ReconcileIntuneAppAccountMembershipsAsync(intuneAppId, intuneSettings, intuneMosProxy);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Reconciles the Intune app memberships of one device profile.
        /// </summary>
        public async Task ReconcilePolicyIntuneAppMemberships(int profileId)
        {
            using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "ReconcilePolicyIntuneAppMemberships", profileId);
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();
                // The result is null both when the profile does not exist and when its OrgItemId
                // is null; the warning reports "not found" in either case.
                int? orgItemId = await db.IntuneAgentlessDeviceProfile.AsNoTracking().Where(p => p.Id == profileId).Select(p => p.OrgItemId).FirstOrDefaultAsync();

                if (orgItemId == null)
                {
                    _taskManager.WriteWarning($"ReconcilePolicyIntuneAppMemberships: profile {profileId} not found.");
                    return;
                }

                MicrosoftOnlineServicesProxy? intuneMosProxy = GetIntuneMosProxy(out OrganizationO365Settings? intuneSettings, orgItemId.Value);
                if (intuneMosProxy == null)
                {
                    _taskManager.Write($"ReconcilePolicyIntuneAppMemberships: org {orgItemId.Value} has no Intune Mos proxy — skipping.");
                    return;
                }

                await _intuneAppSyncMembershipsService.ReconcilePolicyIntuneAppMembershipsAsync(profileId, intuneSettings, intuneMosProxy);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Reverse of <see cref="ReconcilePolicyIntuneAppMemberships"/>: reconciles the policy memberships of ONE Intune app.
        /// </summary>
        public async Task ReconcileIntuneAppPolicyMemberships(int intuneAppId)
        {
            using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "ReconcileIntuneAppPolicyMemberships", intuneAppId);
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();
                // Same org lookup as ReconcileIntuneAppAccountMemberships: the first mapping row,
                // with null when none exists.
                int? orgItemId = await db.IntuneAppsOrgs.AsNoTracking().Where(o => o.IntuneAppId == intuneAppId).Select(o => (int?)o.OrgItemId).FirstOrDefaultAsync();

                if (orgItemId == null)
                {
                    _taskManager.WriteWarning($"ReconcileIntuneAppPolicyMemberships: app {intuneAppId} has no org assignment.");
                    return;
                }

                MicrosoftOnlineServicesProxy? intuneMosProxy = GetIntuneMosProxy(out OrganizationO365Settings? intuneSettings, orgItemId.Value);
                if (intuneMosProxy == null)
                {
                    _taskManager.Write($"ReconcileIntuneAppPolicyMemberships: org {orgItemId.Value} has no Intune Mos proxy — skipping.");
                    return;
                }

                await _intuneAppSyncMembershipsService.ReconcileIntuneAppPolicyMembershipsAsync(intuneAppId, intuneSettings, intuneMosProxy);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Returns the Intune app membership statuses of one device profile; an empty list when the profile has no
        /// organization or the organization has no Intune Mos proxy.
        /// </summary>
        public async Task<List<IntuneAppMembershipStatus>> GetPolicyIntuneAppMembershipStatuses(int profileId)
        {
            // No background task is opened on the success path; one is only started in the catch
            // block to record a failure.
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();
                int? orgItemId = await db.IntuneAgentlessDeviceProfile.AsNoTracking().Where(p => p.Id == profileId).Select(p => p.OrgItemId).FirstOrDefaultAsync();

                if (orgItemId == null)
                {
                    // An empty list is returned instead of an error, so callers can tell "nothing
                    // to show" apart from a failure only through the exception.
                    return new List<IntuneAppMembershipStatus>();
                }

                MicrosoftOnlineServicesProxy? intuneMosProxy = GetIntuneMosProxy(out OrganizationO365Settings? intuneSettings, orgItemId.Value);
                if (intuneMosProxy == null)
                {
                    return new List<IntuneAppMembershipStatus>();
                }

                return await _intuneAppSyncMembershipsService.GetPolicyIntuneAppMembershipStatusesAsync(profileId, intuneSettings, intuneMosProxy);
            }
            catch (Exception ex)
            {
                using RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "GetPolicyIntuneAppMembershipStatuses", profileId);
                // The task started in the catch block names the operation, so the error is
                // recorded under it. It is disposed as the throw leaves the block.
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Resolves the organization an Intune app action should run against. An app can be assigned to several orgs through
        /// <see cref="IntuneAppsOrgsEntity"/>; the app's organizations (limited to <c>orgItemId</c> when given) are
        /// intersected with the ones the caller has access to, and the first is returned. When no <c>orgItemId</c> was
        /// given and several organizations match, a warning is written.
        /// </summary>
        private async Task<int?> ResolveIntuneAppOrgItemId(int? orgItemId, int intuneAppId, string operation)
        {
            await using EnterpriseServerContext db = _dbContextFactory.Create();
            // Distinct lists each organization once even if the app has several mapping rows for
            // it.
            List<int> appOrgItemIds = await db.IntuneAppsOrgs.AsNoTracking()
                .Where(o => o.IntuneAppId == intuneAppId && (orgItemId == null || o.OrgItemId == orgItemId))
                .Select(o => o.OrgItemId)
                .Distinct()
                .ToListAsync();

            // The access check runs in memory on the already-fetched ids.
            appOrgItemIds = appOrgItemIds.Where(_securityContext.HasAccessToOrganization).ToList();
            // For example, an app mapped to organizations 3 and 8, both accessible, with no
            // orgItemId gives a warning and uses whichever id is first. The query has no ordering.
            // When orgItemId is given, the list holds at most that one id.
            if (orgItemId == null && appOrgItemIds.Count > 1)
            {
                using RunningBackgroundTask? task = _taskManager.StartTask(
                    MicrosoftOnlineServices,
                    operation,
                    intuneAppId);

                _taskManager.WriteWarning(
                    $"Intune app {intuneAppId} is used by {appOrgItemIds.Count} organizations " +
                    $"({string.Join(", ", appOrgItemIds)}) and no orgItemId was given; reporting only organization " +
                    $"{appOrgItemIds[0]}. Pass orgItemId to pick the organization.");
            }

            // Null means the app has no mapping to any organization the caller can access.
            return appOrgItemIds.Count > 0 ? appOrgItemIds[0] : null;
        }
    }
}
