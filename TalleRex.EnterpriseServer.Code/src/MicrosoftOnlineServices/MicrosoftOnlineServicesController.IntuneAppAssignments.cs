/*
 * Keeps the links between organization-level Intune app rows (IntuneAppsOrgs) and accounts,
 * policies and Device Settings in step. Read methods query those rows with a short-lived,
 * no-tracking context, filtered by app or target id and by organization when orgItemId is not
 * null. The Set methods compare the requested ids with the current ones. For each account or
 * policy that gains or loses the app, they rebuild that target's whole app-id list and pass it to
 * SetIntuneAppsToAccount or SetIntuneAppsToPolicy. The Save methods run a Set call first, then a
 * reconcile step, then a sync for a positive orgItemId; only the Set step's failure is rethrown,
 * while the other two are logged as warnings. Each writing method opens a _taskManager task and
 * disposes it in finally.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    #region init

    using System;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using TalleRex.Base.Defer;
    using TalleRex.EnterpriseServer.Base.Intune;
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using TalleRex.EnterpriseServer.Code.Data;
    using TalleRex.EnterpriseServer.Code.Data.Entity;
    using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
    using TalleRex.EnterpriseServer.Code.HostedSolution;
    using TalleRex.EnterpriseServer.Code.Mapper;
    using TalleRex.EnterpriseServer.Code.Tasks;
    using TalleRex.EnterpriseServer.Code.WindowsAgent;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
    using Newtonsoft.Json;
    using global::System.Collections.Generic;

    #endregion

    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Get accounts ids by intune app id
        /// </summary>
        /// <param name="intuneAppId">intuneAppId</param>
        public async Task<List<int>> GetAccountIdsByIntuneAppId(int? orgItemId, int intuneAppId)
        {
            // Declared before the try so the catch block can still read its count for the log
            // line.
            List<int> accountIds = new List<int>();

            try
            {
                // Each call builds its own context from the factory, and `await using` disposes it
                // when the try block is left, whether the query succeeds or throws.
                await using EnterpriseServerContext db = _dbContextFactory.Create();

                // A null orgItemId makes the second filter match every organization. SelectMany
                // flattens the accounts of every matching row, so an account linked through two
                // rows appears twice: app 7 linked to accounts 1 and 2 in one org and to account 2
                // in another gives [1, 2, 2] when orgItemId is null.
                accountIds = await db.IntuneAppsOrgs.AsNoTracking()
                    .Where(a => a.IntuneAppId == intuneAppId)
                    .Where(a => orgItemId == null || a.OrgItemId == orgItemId)
                    .SelectMany(a => a.Account.Select(acc => acc.AccountID)).ToListAsync();

                return accountIds;
            }
            catch (Exception e)
            {
                // The task is opened only on failure, so the error is recorded under a named task;
                // leaving the using block by the throw disposes it.
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GetAccountIdsByIntuneAppId", intuneAppId))
                {
                    _taskManager.Write("Found " + accountIds.Count + $" accounts (intuneAppId: {intuneAppId}, orgItemId {orgItemId})");
                    // WriteError returns the exception to throw, so the caller receives it after
                    // it has been written to the task log.
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Assign accounts to selected intune app
        /// </summary>
        /// <param name="intuneAppId">intuneAppId</param>
        /// <param name="accountIds">accountIds</param>
        public async Task SetIntuneAppAccountIds(int? orgItemId, int intuneAppId, List<int> accountIds)
        {
            // Opened before the try and disposed in finally, so the task is closed on success, on
            // the missing-app error and on any failure from a helper call.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SetIntuneAppAccountIds", intuneAppId);
            try
            {
                _taskManager.Write($"Assigning accounts {JsonConvert.SerializeObject(accountIds)} to intune app {intuneAppId} (orgItemId {orgItemId}).");

                // Uses the same orgItemId filter as the request, so the difference below is
                // computed within the same organization scope.
                List<int> currentAccountIds = await GetAccountIdsByIntuneAppId(orgItemId, intuneAppId);

                _taskManager.Write("Current accounts: " + JsonConvert.SerializeObject(currentAccountIds) + ".");

                // The matched row's Id, not intuneAppId, is what gets added to or removed from
                // each account's app list below.
                List<IntuneAppOrg> orgApps = await GetOrgIntuneApps(orgItemId);
                IntuneAppOrg orgApp = orgApps.FirstOrDefault(a =>
                {
                    return a.IntuneAppId == intuneAppId;
                });

                // This check comes before any write, so an unknown app changes no account.
                if (orgApp == null)
                {
                    throw new InvalidOperationException($"Can't find OrgIntuneApp with IntuneAppId {intuneAppId} (orgItemId {orgItemId}).");
                }

                // Except gives a distinct set difference: requested [1, 2, 3, 3] with current [2,
                // 4] gives toAdd [1, 3] and toRemove [4], and account 2 is not touched.
                List<int> toAdd = accountIds.Except(currentAccountIds).ToList();
                List<int> toRemove = currentAccountIds.Except(accountIds).ToList();

                _taskManager.Write("Accounts to add: " + JsonConvert.SerializeObject(toAdd) + ".");
                _taskManager.Write("Accounts to remove: " + JsonConvert.SerializeObject(toRemove) + ".");

                // Accounts are updated one at a time with their own call, so a failure partway
                // leaves the accounts already processed in their new state.
                foreach (int accountId in toAdd)
                {
                    _taskManager.Write($"Adding intune app {intuneAppId} to account {accountId}.");

                    // The account's full current list is read again here because the write below
                    // is given the complete list, not just the new id.
                    List<IntuneAppOrg> currentApps = await GetOrgIntuneAppsByAccountId(orgItemId, accountId);
                    List<int> ids = currentApps.Select(a => a.Id).ToList();

                    // Keeps the list free of a duplicate when the account already holds this org
                    // app.
                    if (!ids.Contains(orgApp.Id))
                    {
                        ids.Add(orgApp.Id);
                    }

                    await SetIntuneAppsToAccount(orgItemId, accountId, ids);
                }

                // Removal uses the same read-then-write pattern, writing the account's list with
                // only this org app's id filtered out.
                foreach (int accountId in toRemove)
                {
                    _taskManager.Write($"Removing intune app {intuneAppId} from account {accountId}.");

                    List<IntuneAppOrg> currentApps = await GetOrgIntuneAppsByAccountId(orgItemId, accountId);
                    List<int> ids = currentApps.Select(a => a.Id).Where(id => id != orgApp.Id).ToList();

                    await SetIntuneAppsToAccount(orgItemId, accountId, ids);
                }
            }
            catch (Exception e)
            {
                // Any failure, including the missing-app exception, is passed through WriteError
                // and rethrown; finally still disposes the task.
                throw _taskManager.WriteError(e);
            }
            finally
            {
                if (task != null)
                {
                    task.Dispose();
                }
            }
        }

        /// <summary>
        /// Save intune app users atomically (assignment first, then reconcile memberships).
        /// </summary>
        /// <param name="orgItemId">orgItemId</param>
        /// <param name="intuneAppId">intuneAppId</param>
        /// <param name="accountIds">accountIds</param>
        public async Task SaveIntuneAppUsers(int? orgItemId, int intuneAppId, List<int> accountIds)
        {
            // Order is assignment, then reconcile, then sync. Only the assignment step can fail
            // the whole call.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SaveIntuneAppUsers", intuneAppId);
            try
            {
                // If assignment throws, the outer catch rethrows and neither reconcile nor sync
                // runs.
                await SetIntuneAppAccountIds(orgItemId, intuneAppId, accountIds);

                try
                {
                    // A reconcile failure is downgraded to a warning, and the sync below is still
                    // attempted.
                    await ReconcileIntuneAppAccountMemberships(intuneAppId);
                }
                catch (Exception e)
                {
                    _taskManager.WriteWarning($"SaveIntuneAppUsers: reconcile step failed for app {intuneAppId}: {e.Message}");
                }

                // Sync runs only for a positive organization id; null or zero skips it.
                if (orgItemId.HasValue && orgItemId.Value > 0)
                {
                    try
                    {
                        await SyncIntuneApps(orgItemId, true);
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteWarning($"SaveIntuneAppUsers: sync step failed for org {orgItemId}: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only by failures of the assignment step, since the later steps catch
                // their own exceptions.
                throw _taskManager.WriteError(e);
            }
            finally
            {
                if (task != null)
                {
                    task.Dispose();
                }
            }
        }

        /// <summary>
        /// Save intune apps for account atomically (assignment first, then reconcile memberships).
        /// </summary>
        /// <param name="orgItemId">orgItemId</param>
        /// <param name="accountId">accountId</param>
        /// <param name="appIds">appIds</param>
        public async Task SaveIntuneAppsForAccount(int? orgItemId, int accountId, List<int> appIds)
        {
            // The task is keyed by accountId here, not by an app id, because this path edits one
            // account's whole app list.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SaveIntuneAppsForAccount", accountId);
            try
            {
                // appIds is passed straight through as the account's complete app list, with no
                // diff against current links in this method.
                await SetIntuneAppsToAccount(orgItemId, accountId, appIds);

                try
                {
                    // Reconciliation is scoped to this single account; its failure only produces a
                    // warning.
                    await ReconcileAccountIntuneAppMemberships(accountId);
                }
                catch (Exception e)
                {
                    _taskManager.WriteWarning($"SaveIntuneAppsForAccount: reconcile step failed for account {accountId}: {e.Message}");
                }

                // Same rule as the other Save methods: a null, zero or negative orgItemId skips
                // the sync.
                if (orgItemId.HasValue && orgItemId.Value > 0)
                {
                    try
                    {
                        await SyncIntuneApps(orgItemId, true);
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteWarning($"SaveIntuneAppsForAccount: sync step failed for org {orgItemId}: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
            finally
            {
                if (task != null)
                {
                    task.Dispose();
                }
            }
        }

        /// <summary>
        /// Save intune app policies atomically (assignment first, then reconcile device memberships).
        /// </summary>
        /// <param name="orgItemId">orgItemId</param>
        /// <param name="intuneAppId">intuneAppId</param>
        /// <param name="policyIds">policyIds</param>
        public async Task SaveIntuneAppPolicies(int? orgItemId, int intuneAppId, List<int> policyIds)
        {
            // Policy counterpart of SaveIntuneAppUsers, with the same failure rules for each step.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SaveIntuneAppPolicies", intuneAppId);
            try
            {
                // Failure here propagates; reconcile and sync are skipped.
                await SetIntuneAppPolicyIds(orgItemId, intuneAppId, policyIds);

                try
                {
                    // Only a warning on failure, so the policy links saved above stay in place.
                    await ReconcileIntuneAppPolicyMemberships(intuneAppId);
                }
                catch (Exception e)
                {
                    _taskManager.WriteWarning($"SaveIntuneAppPolicies: reconcile step failed for app {intuneAppId}: {e.Message}");
                }

                if (orgItemId.HasValue && orgItemId.Value > 0)
                {
                    try
                    {
                        await SyncIntuneApps(orgItemId, true);
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteWarning($"SaveIntuneAppPolicies: sync step failed for org {orgItemId}: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
            finally
            {
                if (task != null)
                {
                    task.Dispose();
                }
            }
        }

        /// <summary>
        /// Save intune apps for policy atomically (assignment first, then reconcile device memberships).
        /// </summary>
        /// <param name="orgItemId">orgItemId</param>
        /// <param name="profileId">profileId</param>
        /// <param name="appIds">appIds</param>
        public async Task SaveIntuneAppsForPolicy(int? orgItemId, int profileId, List<int> appIds)
        {
            // Task keyed by the policy's profileId; the steps mirror SaveIntuneAppsForAccount.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SaveIntuneAppsForPolicy", profileId);
            try
            {
                // appIds becomes the policy's complete app list as given.
                await SetIntuneAppsToPolicy(orgItemId, profileId, appIds);

                try
                {
                    // Reconciliation is scoped to this policy; failure is logged as a warning.
                    await ReconcilePolicyIntuneAppMemberships(profileId);
                }
                catch (Exception e)
                {
                    _taskManager.WriteWarning($"SaveIntuneAppsForPolicy: reconcile step failed for profile {profileId}: {e.Message}");
                }

                if (orgItemId.HasValue && orgItemId.Value > 0)
                {
                    try
                    {
                        await SyncIntuneApps(orgItemId, true);
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteWarning($"SaveIntuneAppsForPolicy: sync step failed for org {orgItemId}: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
            finally
            {
                if (task != null)
                {
                    task.Dispose();
                }
            }
        }

        /// <summary>
        /// Get Policy ids by intune app id
        /// </summary>
        /// <param name="intuneAppId">intuneAppId</param>
        public async Task<List<int>> GetPolicyIdsByIntuneAppId(int? orgItemId, int intuneAppId)
        {
            // Kept outside the try so its count can be logged in the catch.
            List<int> policyIds = new List<int>();

            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();

                // Same filtering as the account query; ids come from each matching row's Profile
                // collection and can repeat when orgItemId is null and several organizations link
                // the same policy.
                policyIds = await db.IntuneAppsOrgs.AsNoTracking()
                    .Where(a => a.IntuneAppId == intuneAppId)
                    .Where(a => orgItemId == null || a.OrgItemId == orgItemId)
                    .SelectMany(a => a.Profile.Select(p => p.Id)).ToListAsync();

                return policyIds;
            }
            catch (Exception e)
            {
                // As with accounts, a task is opened only to record the failure.
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GetPolicyIdsByIntuneAppId", intuneAppId))
                {
                    _taskManager.Write("Found " + policyIds.Count + $" policies (intuneAppId: {intuneAppId}, orgItemId {orgItemId})");
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Assign policies to selected intune app
        /// </summary>
        /// <param name="intuneAppId">intuneAppId</param>
        /// <param name="policyIds">policyIds</param>
        public async Task SetIntuneAppPolicyIds(int? orgItemId, int intuneAppId, List<int> policyIds)
        {
            // Policy counterpart of SetIntuneAppAccountIds, with the same diff and the same
            // per-policy rewrite.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SetIntuneAppPolicyIds", intuneAppId);
            try
            {
                _taskManager.Write($"Assigning policies {JsonConvert.SerializeObject(policyIds)} to intune app {intuneAppId} (orgItemId {orgItemId}).");

                List<int> currentPolicyIds = await GetPolicyIdsByIntuneAppId(orgItemId, intuneAppId);

                _taskManager.Write("Current policies: " + JsonConvert.SerializeObject(currentPolicyIds) + ".");

                // The org-level row's Id is the value written into each policy's app list.
                List<IntuneAppOrg> orgApps = await GetOrgIntuneApps(orgItemId);
                IntuneAppOrg orgApp = orgApps.FirstOrDefault(a =>
                {
                    return a.IntuneAppId == intuneAppId;
                });

                // Throws before any policy is changed.
                if (orgApp == null)
                {
                    throw new InvalidOperationException($"Can't find OrgIntuneApp with IntuneAppId {intuneAppId} (orgItemId {orgItemId}).");
                }

                // Example: requested [5, 6] with current [6, 9] gives toAdd [5] and toRemove [9].
                List<int> toAdd = policyIds.Except(currentPolicyIds).ToList();
                List<int> toRemove = currentPolicyIds.Except(policyIds).ToList();

                _taskManager.Write("Policies to add: " + JsonConvert.SerializeObject(toAdd) + ".");
                _taskManager.Write("Policies to remove: " + JsonConvert.SerializeObject(toRemove) + ".");

                // Each added policy gets its current org app ids plus this app's row id, written
                // back as the full list.
                foreach (int profileId in toAdd)
                {
                    _taskManager.Write($"Adding intune app {intuneAppId} to policy {profileId}.");

                    // Re-read for each policy so the list written reflects that policy's links at
                    // this point.
                    List<IntuneAppOrg> currentApps = await GetOrgIntuneAppsByPolicyId(orgItemId, profileId);
                    List<int> ids = currentApps.Select(a => a.Id).ToList();

                    if (!ids.Contains(orgApp.Id))
                    {
                        ids.Add(orgApp.Id);
                    }

                    await SetIntuneAppsToPolicy(orgItemId, profileId, ids);
                }

                foreach (int profileId in toRemove)
                {
                    _taskManager.Write($"Removing intune app {intuneAppId} from policy {profileId}.");

                    List<IntuneAppOrg> currentApps = await GetOrgIntuneAppsByPolicyId(orgItemId, profileId);
                    // Keeps every current app except this one, so other app links on the policy
                    // are preserved.
                    List<int> ids = currentApps.Select(a => a.Id).Where(id => id != orgApp.Id).ToList();

                    await SetIntuneAppsToPolicy(orgItemId, profileId, ids);
                }
            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
            finally
            {
                if (task != null)
                {
                    task.Dispose();
                }
            }
        }

        /// <summary>
        /// Get IntuneAppOrg for Device Setting
        /// </summary>
        /// <param name="orgItemId">Organization itemid</param>
        /// <param name="settingId">Device Setting id</param>
        /// <returns>List of IntuneAppOrg</returns>
        public async Task<List<IntuneAppOrg>> GetOrgIntuneAppsByDeviceSettingId(int? orgItemId, int settingId)
        {
            // Kept outside the try so the catch can log how many rows had been read.
            List<IntuneAppsOrgsEntity> apps = new List<IntuneAppsOrgsEntity>();

            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();

                // Picks org app rows whose DeviceSetting collection contains the setting, limited
                // to one organization when orgItemId has a value.
                apps = await db.IntuneAppsOrgs.AsNoTracking()
                    .Where(a => orgItemId == null || a.OrgItemId == orgItemId)
                    .Where(a => a.DeviceSetting.Any(s => s.Id == settingId))
                    .ToListAsync();

                // Each entity row is mapped to the IntuneAppOrg model before returning.
                return apps.ToList(a => a.ToIntuneAppOrg());
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GetOrgIntuneAppsByDeviceSettingId", settingId))
                {
                    _taskManager.Write("Found " + apps.Count + $" apps (settingId: {settingId}, orgItemId {orgItemId})");
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Get Device Setting ids by intune app id
        /// </summary>
        /// <param name="intuneAppId">intuneAppId</param>
        public async Task<List<int>> GetDeviceSettingIdsByIntuneAppId(int? orgItemId, int intuneAppId)
        {
            // Kept outside the try for the failure log line.
            List<int> settingIds = new List<int>();

            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();

                // Flattens the Device Setting ids linked to matching rows; as with the other
                // getters, duplicates are possible across organizations.
                settingIds = await db.IntuneAppsOrgs.AsNoTracking()
                    .Where(a => a.IntuneAppId == intuneAppId)
                    .Where(a => orgItemId == null || a.OrgItemId == orgItemId)
                    .SelectMany(a => a.DeviceSetting.Select(s => s.Id)).ToListAsync();

                return settingIds;
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GetDeviceSettingIdsByIntuneAppId", intuneAppId))
                {
                    _taskManager.Write("Found " + settingIds.Count + $" device settings (intuneAppId: {intuneAppId}, orgItemId {orgItemId})");
                    throw _taskManager.WriteError(e);
                }
            }
        }

        /// <summary>
        /// Assign list of apps to the Azure devices group of a Device Setting
        /// </summary>
        /// <param name="orgItemId">Organization itemid</param>
        /// <param name="settingId">Device Setting id</param>
        /// <param name="appIds">Intune app ids</param>
        public async Task SetIntuneAppsToDeviceSetting(int? orgItemId, int settingId, List<int> appIds)
        {
            // Task keyed by settingId, closed in finally.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SetIntuneAppsToDeviceSetting", settingId);
            try
            {
                _taskManager.Write($"Assigning apps {JsonConvert.SerializeObject(appIds)} to Device Setting {settingId} (orgItemId {orgItemId}).");

                // The setting is looked up first; a missing setting fails before any organization
                // or group lookup.
                var setting = _windowsAgentController.Value.GetWinAgentSettings(settingId);
                if (setting == null)
                    throw new InvalidOperationException($"Can't find Device Setting {settingId} in Db.");
                // Any value other than true counts as disabled, so the apps are assigned only when
                // the setting has an Azure devices group enabled.
                if (setting[WinAgentSettingsKey.AzureDevicesGroupEnabled].BoolValue != true)
                    throw new InvalidOperationException($"Device Setting {settingId} ({setting.Name}) has no Azure devices group enabled.");

                // A positive orgItemId wins; otherwise the setting's own ItemId is used, or 0 if
                // it has none. Example: orgItemId null with ItemId 42 gives 42; orgItemId 5 gives
                // 5.
                int orgId = (orgItemId.HasValue && orgItemId.Value > 0)
                    ? orgItemId.Value
                    : setting.ItemId.GetValueOrDefault();

                // The group name is built from the resolved organization's OrganizationId together
                // with the setting.
                string deviceGroupName = GetDeviceGroupName(
                    _organizationController.Value.GetOrganization(orgId).OrganizationId,
                    setting);

                // The group must already exist; a null result stops the assignment with an error.
                Microsoft365Group group = GetMicrosoft365Group(orgId, deviceGroupName);

                if (group == null)
                    throw new InvalidOperationException($"Can't find device group '{deviceGroupName}' in Azure related to Device Setting {settingId}.");

                _taskManager.Write($"Device Setting {setting.Name} has the next group: " + JsonConvert.SerializeObject(group));

                // The caller's orgItemId, possibly null, is passed as the first argument, while
                // the AssignAccount carries the resolved orgId with the group's display name and
                // object id, so the group is treated as the assignment target.
                await SetIntuneAppsToAccountInternal(orgItemId, appIds, new Intune.AssignAccount
                {
                    DeviceSettingId = settingId,
                    OrgItemId = orgId,
                    Name = group.DisplayName,
                    AzureObjectId = group.ObjectId,
                });
            }
            catch (Exception e)
            {
                // Lookup failures and errors from the internal assignment are logged the same way
                // and rethrown.
                throw _taskManager.WriteError(e);
            }
            finally
            {
                if (task != null)
                {
                    task.Dispose();
                }
            }
        }
    }
}
