/*
 * Brings the Intune apps linked to one target (an account, an agentless device profile or a device
 * setting) in line with a requested list of app ids. It reads the target's current apps and all
 * the org's apps, then works out which apps to add and which to remove, counting only apps the org
 * has. When the target has an Azure object id, it changes the target's membership in each app's
 * Azure groups through the retrying helpers. Then it updates the links in the database and saves
 * them in one call. Every branch picks the target kind in the same order: AccountId above zero,
 * then a non-null ProfileId, and otherwise DeviceSettingId.
 */
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.AssignLicense;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.HostedSolution;
using TalleRex.Core.Server.Client;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController: IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// appIds is the full set the target should end with, not a delta. An id that is not among
        /// the org's apps is ignored, and any org app that is not listed and is already linked gets
        /// removed.
        /// </summary>
        private async Task SetIntuneAppsToAccountInternal(int? orgItemId, List<int> appIds, AssignAccount assignAccount)
        {
            // When orgItemId is null or not positive, the lifted comparison is false and the org
            // check is skipped, so the target's own OrgItemId is used from here on.
            if (orgItemId > 0 && assignAccount.OrgItemId != orgItemId)
            {
                throw new InvalidOperationException($"Account\\Profile {assignAccount.AccountId}\\{assignAccount.ProfileId} belong to org {assignAccount.OrgItemId}, not {orgItemId}.");
            }

            List<IntuneAppOrg> orgIntuneApps;
            // A null AccountId makes this comparison false, so the code moves on to the profile
            // branch and then to the device-setting branch. The same order is repeated in the
            // database steps below.
            if (assignAccount.AccountId > 0)
            {
                orgIntuneApps = await GetOrgIntuneAppsByAccountId(assignAccount.OrgItemId, assignAccount.AccountId.Value);
            }
            else if (assignAccount.ProfileId != null)
            {
                orgIntuneApps = await GetOrgIntuneAppsByPolicyId(assignAccount.OrgItemId, assignAccount.ProfileId.Value);
            }
            else
            {
                // The target is taken to be a device setting. If DeviceSettingId is also null,
                // Nullable.Value throws InvalidOperationException here, before any Azure or
                // database change.
                orgIntuneApps = await GetOrgIntuneAppsByDeviceSettingId(assignAccount.OrgItemId, assignAccount.DeviceSettingId!.Value);
            }

            // Only the ids are kept, and the add and remove filters below test membership against
            // them.
            List<int> existingApps = orgIntuneApps.Select(a => a.Id).ToList();
            _taskManager.Write($"Account\\Profile {assignAccount.AccountId}\\{assignAccount.ProfileId} {assignAccount.Name} has the next apps: {JsonConvert.SerializeObject(existingApps)}.");

            List<IntuneAppOrg> apps = await GetOrgIntuneApps(assignAccount.OrgItemId);
            _taskManager.Write($"Org {assignAccount.OrgItemId} has the next apps: {JsonConvert.SerializeObject(apps.Select(a => a.Id))}.");

            // Example: the org has apps {1,2,3,4}, existing is {2,3} and appIds is {1,2,9}. Then
            // toAdd is {1} and toRemove is {3}. Id 9 is dropped because the org does not have it,
            // and 4 stays untouched.
            List<IntuneAppOrg> toAdd = apps.Where(a => appIds.Contains(a.Id) && !existingApps.Contains(a.Id)).ToList();
            _taskManager.Write($"toAdd apps: {JsonConvert.SerializeObject(toAdd.Select(a => a.Id))}.");

            List<IntuneAppOrg> toRemove = apps.Where(a => !appIds.Contains(a.Id) && existingApps.Contains(a.Id)).ToList();
            _taskManager.Write($"toRemove apps: {JsonConvert.SerializeObject(toRemove.Select(a => a.Id))}.");

            // One proxy and one settings object are fetched for the target's org. Every group add
            // and remove call below reuses them.
            MicrosoftOnlineServicesProxy microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organizationO365Settings, assignAccount.OrgItemId);

            // ------------------------------------------------------------------
            // Azure group membership changes.
            // ------------------------------------------------------------------
            // Only attempt Azure AD group membership updates when the account /
            // device setting / profile actually has an Azure object id.
            //
            // The Db associations below are written regardless of whether
            // Azure was touched.
            // ------------------------------------------------------------------
            bool hasAzureIdentity = !string.IsNullOrEmpty(assignAccount.AzureObjectId);
            // The missing identity only logs a warning. Execution carries on, so the database
            // associations are still reconciled.
            if (!hasAzureIdentity)
            {
                _taskManager.WriteWarning(
                    $"Account/Profile {assignAccount.AccountId}\\{assignAccount.ProfileId} {assignAccount.Name} has no AzureObjectId — " +
                    "skipping Azure group membership changes; DB associations will still be written.");
            }

            // The same context string goes to every retry call, so their log lines can be tied to
            // this target.
            string contextLog = $"Save user apps: account/profile {assignAccount.AccountId}\\{assignAccount.ProfileId} {assignAccount.Name}, orgItemId {assignAccount.OrgItemId}";
            foreach (IntuneAppOrg toAddApp in toAdd)
            {
                // hasAzureIdentity does not change inside the loop, so without an identity the
                // loop exits on its first pass and makes no Graph calls.
                if (!hasAzureIdentity)
                {
                    // No identity to push — skip Graph entirely.
                    break;
                }

                // Each app has a required group, which is always used, and a Company Portal group,
                // which is optional.
                _taskManager.Write($"Assigning in Azure user/group {assignAccount.Name} ({assignAccount.AccountId}\\{assignAccount.ProfileId}, orgItemId {assignAccount.OrgItemId}) to org app {toAddApp.Id} ({toAddApp.AppId}) using required groupId {toAddApp.AssignedGroupId} and company portal groupId {toAddApp.CompanyPortalGroupId}.");
                // The target's Azure object id is added to the app's required group first, and
                // then to the Company Portal group.
                await IntuneGroupMembershipOps.RetryAddAsync(
                    microsoftOnlineServicesProxy, organizationO365Settings,
                    toAddApp.AssignedGroupId.ToString(), assignAccount.AzureObjectId, _taskManager, contextLog);

                // Skip the Company Portal group when its id is empty.
                if (toAddApp.CompanyPortalGroupId != Guid.Empty)
                {
                    await IntuneGroupMembershipOps.RetryAddAsync(
                        microsoftOnlineServicesProxy, organizationO365Settings,
                        toAddApp.CompanyPortalGroupId.ToString(), assignAccount.AzureObjectId, _taskManager, contextLog);
                }
            }

            // Despite its name, toAddApp holds an app that is being removed in this loop.
            foreach (IntuneAppOrg toAddApp in toRemove)
            {
                if (!hasAzureIdentity)
                {
                    break;
                }

                _taskManager.Write($"Removing in Azure user/group {assignAccount.Name} ({assignAccount.AccountId}\\{assignAccount.ProfileId}, orgItemId {assignAccount.OrgItemId}) from org app {toAddApp.Id} ({toAddApp.AppId}) using required groupId {toAddApp.AssignedGroupId} and company portal groupId {toAddApp.CompanyPortalGroupId}.");
                // Removal goes through the same two groups in the same order as the add loop, with
                // the same empty-id check on the Company Portal group.
                await IntuneGroupMembershipOps.RetryRemoveAsync(
                    microsoftOnlineServicesProxy, organizationO365Settings,
                    toAddApp.AssignedGroupId.ToString(), assignAccount.AzureObjectId, _taskManager, contextLog);

                if (toAddApp.CompanyPortalGroupId != Guid.Empty)
                {
                    await IntuneGroupMembershipOps.RetryRemoveAsync(
                        microsoftOnlineServicesProxy, organizationO365Settings,
                        toAddApp.CompanyPortalGroupId.ToString(), assignAccount.AzureObjectId, _taskManager, contextLog);
                }
            }

            // ------------------------------------------------------------------
            // Db associations writes — INDEPENDENT of Azure.
            // ------------------------------------------------------------------
            // Whether or not AzureObjectId exists, we always update the app\association graph
            // in the local DB.
            await using EnterpriseServerContext db = _dbContextFactory.Create();
            // The ids of the org app list are matched against the IntuneAppsOrgs primary key.
            List<int> toRemoveIds = toRemove.Select(a => a.Id).ToList();
            // All three link collections are loaded with Include, so the link for the target can
            // be found and detached in memory. The context tracks these removals, and they are
            // written by the single save at the end.
            foreach (IntuneAppsOrgsEntity orgIntuneApp in await db.IntuneAppsOrgs
                .Include(a => a.Account)
                .Include(a => a.Profile)
                .Include(a => a.DeviceSetting)
                .Where(a => toRemoveIds.Contains(a.Id))
                .ToListAsync())
            {
                // Only the collection for the chosen target kind is edited. If the link is already
                // absent, nothing happens for that app.
                if (assignAccount.AccountId > 0)
                {
                    // Removing the account from the app's Account collection drops that link on
                    // save. The account row itself stays.
                    ExchangeAccountsEntity accountApp = orgIntuneApp.Account.FirstOrDefault(acc => acc.AccountID == assignAccount.AccountId);
                    if (accountApp != null)
                    {
                        _taskManager.Write($"Removing in Db account {assignAccount.AccountId} from IntuneAppsOrgs {orgIntuneApp.Id}.");
                        orgIntuneApp.Account.Remove(accountApp);
                    }
                }
                else if (assignAccount.ProfileId != null)
                {
                    // The profile is matched by Id within this app's loaded Profile collection.
                    IntuneAgentlessDeviceProfileEntity agentlessDevicePolicyApp = orgIntuneApp.Profile.FirstOrDefault(p => p.Id == assignAccount.ProfileId);
                    if (agentlessDevicePolicyApp != null)
                    {
                        _taskManager.Write($"Removing in Db profile {assignAccount.ProfileId} from IntuneAppsOrgs {orgIntuneApp.Id}.");
                        orgIntuneApp.Profile.Remove(agentlessDevicePolicyApp);
                    }
                }
                else
                {
                    // DeviceSettingId is compared as a nullable. A null value matches no loaded
                    // entity, so nothing is removed.
                    WinAgentSettingsEntity deviceSettingApp = orgIntuneApp.DeviceSetting.FirstOrDefault(s => s.Id == assignAccount.DeviceSettingId);
                    if (deviceSettingApp != null)
                    {
                        _taskManager.Write($"Removing in Db Device Setting {assignAccount.DeviceSettingId} from IntuneAppsOrgs {orgIntuneApp.Id}.");
                        orgIntuneApp.DeviceSetting.Remove(deviceSettingApp);
                    }
                }
            }

            // Add
            List<int> toAddIds = toAdd.Select(a => a.Id).ToList();
            // The apps to gain the target are loaded with the same includes. That lets the filters
            // below check which links already exist.
            List<IntuneAppsOrgsEntity> appsToAddTo = await db.IntuneAppsOrgs
                .Include(a => a.Account)
                .Include(a => a.Profile)
                .Include(a => a.DeviceSetting)
                .Where(a => toAddIds.Contains(a.Id))
                .ToListAsync();

            if (assignAccount.AccountId > 0)
            {
                // The target entity is looked up once and attached to every app that needs it. If
                // the lookup finds nothing, no links are added for this target, with no error and
                // no log line.
                ExchangeAccountsEntity accountEntity = await db.ExchangeAccounts.FirstOrDefaultAsync(a => a.AccountID == assignAccount.AccountId);
                if (accountEntity != null)
                {
                    // Apps that already link this account are skipped, so the join never gets a
                    // duplicate even when the database differs from the earlier read.
                    foreach (IntuneAppsOrgsEntity app in appsToAddTo.Where(app => !app.Account.Any(acc => acc.AccountID == assignAccount.AccountId)))
                    {
                        _taskManager.Write($"Adding in Db account {assignAccount.AccountId} to IntuneAppsOrgs {app.Id} in DB.");
                        app.Account.Add(accountEntity);
                    }
                }
            }
            else if (assignAccount.ProfileId != null)
            {
                // Mirrors the account branch for an agentless device profile, keyed by ProfileId.
                IntuneAgentlessDeviceProfileEntity agentlessDeviceProfileEntity = await db.IntuneAgentlessDeviceProfile.FirstOrDefaultAsync(a => a.Id == assignAccount.ProfileId);
                if (agentlessDeviceProfileEntity != null)
                {
                    foreach (IntuneAppsOrgsEntity app in appsToAddTo.Where(app => !app.Profile.Any(p => p.Id == assignAccount.ProfileId)))
                    {
                        _taskManager.Write($"Adding in Db profile {assignAccount.ProfileId} to IntuneAppsOrgs {app.Id} in DB.");
                        app.Profile.Add(agentlessDeviceProfileEntity);
                    }
                }
            }
            else
            {
                // Mirrors the account branch for a device setting, keyed by DeviceSettingId.
                WinAgentSettingsEntity deviceSettingEntity = await db.WinAgentSettings.FirstOrDefaultAsync(a => a.Id == assignAccount.DeviceSettingId);
                if (deviceSettingEntity != null)
                {
                    foreach (IntuneAppsOrgsEntity app in appsToAddTo.Where(app => !app.DeviceSetting.Any(s => s.Id == assignAccount.DeviceSettingId)))
                    {
                        _taskManager.Write($"Adding in Db Device Setting {assignAccount.DeviceSettingId} to IntuneAppsOrgs {app.Id} in DB.");
                        app.DeviceSetting.Add(deviceSettingEntity);
                    }
                }
            }

            // Removals and additions are saved together in one call, after all Azure group calls
            // have finished.
            await db.SaveChangesAsync();
        }
    }
}
