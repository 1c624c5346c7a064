/*
 * Reads Intune app membership statuses and per-organization app links, assigns apps to an account
 * or a device profile's Azure group, deletes orphaned apps and runs per-organization app syncs
 * five at a time. The status reads resolve an organization item, get a proxy and the O365 settings
 * through GetIntuneMosProxy, and hand both to _intuneAppSyncMembershipsService. When that setup
 * fails they return an empty list instead of an error. Every database read creates its own context
 * and disposes it in finally. Failures are logged through _taskManager, and the exception returned
 * by WriteError is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController
    {
        /// <summary>
        /// Returns the policy membership statuses of one app. orgItemId may be null, and
        /// ResolveIntuneAppOrgItemId settles which organization is used; the method name is passed
        /// along with it.
        /// </summary>
        public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppPolicyMembershipStatuses(
            int? orgItemId,
            int intuneAppId)
        {
            try
            {
                var resolvedOrgItemId = await ResolveIntuneAppOrgItemId(orgItemId, intuneAppId, nameof(GetIntuneAppPolicyMembershipStatuses));
                // An unresolved organization gives an empty list, so callers cannot tell it apart
                // from an app with no memberships.
                if (!resolvedOrgItemId.HasValue)
                {
                    return [];
                }

                // o365Settings is filled through the out parameter and is only passed on when the
                // proxy is not null.
                var mosProxy = GetIntuneMosProxy(out var o365Settings, resolvedOrgItemId.Value);
                if (mosProxy == null)
                {
                    return [];
                }

                return await _intuneAppSyncMembershipsService.GetIntuneAppPolicyMembershipStatusesAsync(intuneAppId, resolvedOrgItemId.Value, o365Settings, mosProxy);
            }
            catch (Exception e)
            {
                // The task scope opens only on failure, so the error is recorded under this
                // method's name and the app id. Callers still receive an exception, not an empty
                // list.
                using (_taskManager.StartTask(
                    MicrosoftOnlineServices,
                    nameof(GetIntuneAppPolicyMembershipStatuses),
                    intuneAppId))
                {
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Looks up the account first so its organization (ItemID) can be access-checked, then
        /// delegates to the sync service.
        /// </summary>
        public async Task<List<IntuneAppMembershipStatus>> GetAccountIntuneAppMembershipStatuses(int accountId)
        {
            try
            {
                var db = _dbContextFactory.Create();
                ExchangeAccountsEntity account;
                // The context is disposed before the proxy and service calls, so no database
                // connection stays open during the remote work.
                try
                {
                    account = await db.ExchangeAccounts
                        .AsNoTracking()
                        .FirstOrDefaultAsync(a => a.AccountID == accountId);
                }
                finally
                {
                    await db.DisposeAsync();
                }

                // A missing account and an organization the caller may not access both return an
                // empty list, the same as having no proxy.
                if (account == null || !_securityContext.HasAccessToOrganization(account.ItemID))
                {
                    return [];
                }

                var mosProxy = GetIntuneMosProxy(out var o365Settings, account.ItemID);
                if (mosProxy == null)
                {
                    return [];
                }

                return await _intuneAppSyncMembershipsService.GetAccountIntuneAppMembershipStatusesAsync(accountId, o365Settings, mosProxy);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(
                    MicrosoftOnlineServices,
                    nameof(GetAccountIntuneAppMembershipStatuses),
                    accountId))
                {
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Same flow as GetIntuneAppPolicyMembershipStatuses, but it asks the service for account
        /// memberships of the app.
        /// </summary>
        public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppAccountMembershipStatuses(
            int? orgItemId,
            int intuneAppId)
        {
            try
            {
                var resolvedOrgItemId = await ResolveIntuneAppOrgItemId(orgItemId, intuneAppId, nameof(GetIntuneAppAccountMembershipStatuses));
                if (!resolvedOrgItemId.HasValue)
                {
                    return [];
                }

                var mosProxy = GetIntuneMosProxy(out var o365Settings, resolvedOrgItemId.Value);
                if (mosProxy == null)
                {
                    return [];
                }

                return await _intuneAppSyncMembershipsService.GetIntuneAppAccountMembershipStatusesAsync(intuneAppId, resolvedOrgItemId.Value, o365Settings, mosProxy);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(
                    MicrosoftOnlineServices,
                    nameof(GetIntuneAppAccountMembershipStatuses),
                    intuneAppId))
                {
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Deletes apps flagged IsDeleted that no organization links to any more, along with their
        /// logo blobs.
        /// </summary>
        private async Task CleanUpDeletedApps()
        {
            var db = _dbContextFactory.Create();
            try
            {
                // The Count == 0 filter keeps any deleted app that an organization still links to.
                // ToList fixes the set before the deletion loop runs.
                var deletedApps = db.IntuneApps.Where(a => a.IsDeleted && a.IntuneAppsOrgs.Count == 0).ToList();
                if (deletedApps.Count > 0)
                {
                    _taskManager.WriteWarning($"Deleting {deletedApps.Count} Intune Apps from Db with IsDeleted = true ({string.Join(", ", deletedApps.Select(a => a.Name))})");

                    // Only apps with a LogoUrl touch blob storage. The connection string is read
                    // once per app, and an empty one silently skips the blob.
                    foreach (var app in deletedApps.Where(a => !string.IsNullOrEmpty(a.LogoUrl)))
                    {
                        try
                        {
                            var blobConnStr = GetBlobConnectionString();
                            if (!string.IsNullOrEmpty(blobConnStr))
                            {
                                var blobService = new BlobService(blobConnStr, _taskManager);
                                blobService.DeleteFile(app.LogoUrl);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A blob failure is only a warning, so the other logos and the
                            // database removal still go ahead.
                            _taskManager.WriteWarning($"Failed to delete logo blob for app {app.Name}: {ex.Message}");
                        }
                    }

                    // Rows are removed even when their blob delete failed or was skipped, so a
                    // logo blob can outlive its app.
                    db.IntuneApps.RemoveRange(deletedApps);
                    await db.SaveChangesAsync();
                }
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        /// <summary>
        /// A null orgItemId syncs every organization from GetAllOrganizations; otherwise only the
        /// given one.
        /// </summary>
        private async Task SyncIntuneAppsParallelly(int? orgItemId, bool skipNotChangedApps)
        {
            // Caps concurrent SyncIntuneApps runs at five. The loop waits before starting each
            // task, so the sixth organization's task starts only after one of the first five
            // releases.
            var semaphore = new SemaphoreSlim(5, 5);
            List<Task> tasks = [];
            IEnumerable<int> orgItemIds = orgItemId.HasValue ?
                [orgItemId.Value] :
                _organizationController.Value.GetAllOrganizations().Select(x => x.Id);
            foreach (var orgId in orgItemIds)
            {
                _taskManager.Write($"[{orgId}] Waiting for semaphore");
                await semaphore.WaitAsync();
                _taskManager.Write($"[{orgId}] semaphore has passed");
                tasks.Add(Task.Run(async () =>
                {
                    try
                    {
                        await this.SyncIntuneApps(orgId, skipNotChangedApps);
                    }
                    finally
                    {
                        _taskManager.Write($"[{orgId}] release semaphore");
                        // Release sits in finally so a failing sync frees its slot. Otherwise five
                        // failures would block the loop forever.
                        semaphore.Release();
                    }
                }));
            }

            // Awaiting WhenAll rethrows a failure from the syncs, but only after every started
            // task has finished.
            await Task.WhenAll(tasks.ToArray());
        }

        /// <summary>
        /// Returns app-to-organization links mapped by EsMapper.ToIntuneAppOrg. A null orgItemId
        /// makes the filter true for every row, returning all organizations' links.
        /// </summary>
        public async Task<List<IntuneAppOrg>> GetOrgIntuneApps(int? orgItemId)
        {
            var apps = new List<IntuneAppsOrgsEntity>();
            try
            {
                var db = _dbContextFactory.Create();
                try
                {
                    // apps is declared outside the try so the catch can log its count. It logs 0
                    // if the query itself failed, and the full count if only the mapping failed.
                    apps = await db.IntuneAppsOrgs
                        .AsNoTracking()
                        .Where(a => orgItemId == null || a.OrgItemId == orgItemId)
                        .ToListAsync();
                    return apps.ToList(EsMapper.ToIntuneAppOrg);
                }
                finally
                {
                    await db.DisposeAsync();
                }
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(
                    MicrosoftOnlineServices,
                    nameof(GetOrgIntuneApps),
                    orgItemId))
                {
                    _taskManager.Write($"Found {apps.Count} apps (orgItemId {orgItemId})");
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Adds a filter that keeps only links whose Account collection contains the given
        /// accountId.
        /// </summary>
        public async Task<List<IntuneAppOrg>> GetOrgIntuneAppsByAccountId(int? orgItemId, int accountId)
        {
            var apps = new List<IntuneAppsOrgsEntity>();
            try
            {
                var db = _dbContextFactory.Create();
                try
                {
                    apps = await db.IntuneAppsOrgs
                        .AsNoTracking()
                        .Where(a => orgItemId == null || a.OrgItemId == orgItemId)
                        .Where(a => a.Account.Any(acc => acc.AccountID == accountId))
                        .ToListAsync();
                    return apps.ToList(EsMapper.ToIntuneAppOrg);
                }
                finally
                {
                    await db.DisposeAsync();
                }
            }
            catch (Exception e)
            {
                // The task is named with a literal, not nameof, so the log name differs from the
                // method name.
                using (_taskManager.StartTask(
                    MicrosoftOnlineServices,
                    "GetIntuneAppsByAccountId",
                    accountId))
                {
                    _taskManager.Write($"Found {apps.Count} apps (accountId: {accountId}, orgItemId {orgItemId})");
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Keeps only links whose Profile collection contains profileId, with the same null
        /// orgItemId rule.
        /// </summary>
        public async Task<List<IntuneAppOrg>> GetOrgIntuneAppsByPolicyId(int? orgItemId, int profileId)
        {
            var apps = new List<IntuneAppsOrgsEntity>();
            try
            {
                var db = _dbContextFactory.Create();
                try
                {
                    apps = await db.IntuneAppsOrgs
                        .AsNoTracking()
                        .Where(a => orgItemId == null || a.OrgItemId == orgItemId)
                        .Where(a => a.Profile.Any(p => p.Id == profileId))
                        .ToListAsync();
                    return apps.ToList(EsMapper.ToIntuneAppOrg);
                }
                finally
                {
                    await db.DisposeAsync();
                }
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(
                    MicrosoftOnlineServices,
                    nameof(GetOrgIntuneAppsByPolicyId),
                    profileId))
                {
                    _taskManager.Write($"Found {apps.Count} apps (accountId: {profileId}, orgItemId {orgItemId})");
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// The task opens before any work, so the whole assignment, including a missing-account
        /// error, is logged under it.
        /// </summary>
        public async Task SetIntuneAppsToAccount(int? orgItemId, int accountId, List<int> appIds)
        {
            using var task = _taskManager.StartTask(
                MicrosoftOnlineServices,
                nameof(SetIntuneAppsToAccount),
                accountId);

            try
            {
                _taskManager.Write($"Assigning apps {JsonConvert.SerializeObject(appIds)} to user {accountId} (orgItemId {orgItemId}).");
                var account = _exchangeServerController.Value.GetAccountById(accountId);
                if (account == null)
                {
                    // Thrown inside the try, so it goes through WriteError like any other failure.
                    throw new InvalidOperationException($"Can't find Account {accountId} in Db.");
                }

                // OrgItemId comes from the account's own ItemId, while the orgItemId parameter is
                // passed separately to SetIntuneAppsToAccountInternal.
                await SetIntuneAppsToAccountInternal(orgItemId, appIds, new AssignAccount
                {
                    AccountId = account.AccountId,
                    OrgItemId = account.ItemId,
                    Name = account.UserPrincipalName,
                    AzureObjectId = account.AzureObjectId,
                });
            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
        }

        /// <summary>
        /// Assigns apps to the Azure group that bears the device profile's name, rather than to a
        /// user.
        /// </summary>
        public async Task SetIntuneAppsToPolicy(int? orgItemId, int profileId, List<int> appIds)
        {
            using var task = _taskManager.StartTask(
                MicrosoftOnlineServices,
                nameof(SetIntuneAppsToPolicy),
                profileId);

            try
            {
                _taskManager.Write($"Assigning apps {JsonConvert.SerializeObject(appIds)} to Policy {profileId} (orgItemId {orgItemId}).");
                var policy = await _windowsAgentController.Value.GetIntuneAgentlessDeviceProfile(profileId);
                if (policy == null)
                {
                    throw new InvalidOperationException($"Can't find Profile {profileId} in Db.");
                }

                _taskManager.Write($"Profile {policy.Name}: {JsonConvert.SerializeObject(policy)}");
                // The group is found by the profile's name within the profile's organization, so a
                // group with a different name is not matched.
                var azureAdGroup = GetMicrosoft365Group(policy.OrgItemId, policy.Name);
                if (azureAdGroup == null)
                {
                    throw new InvalidOperationException($"Can't find Group '{policy.Name}' in Azure related to Profile {profileId}.");
                }

                _taskManager.Write($"Profile {policy.Name} has the next group: {JsonConvert.SerializeObject(azureAdGroup)}");

                // ProfileId is set instead of AccountId, and Name and AzureObjectId come from the
                // Azure group, not from the profile.
                await SetIntuneAppsToAccountInternal(orgItemId, appIds, new AssignAccount
                {
                    ProfileId = policy.Id,
                    OrgItemId = policy.OrgItemId,
                    Name = azureAdGroup.DisplayName,
                    AzureObjectId = azureAdGroup.ObjectId,
                });
            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
        }
    }
}
