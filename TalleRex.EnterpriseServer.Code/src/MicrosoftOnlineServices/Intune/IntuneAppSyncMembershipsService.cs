/*
 * Keeps the members of each Intune app assignment's Required and Company Portal groups in step
 * with the accounts, profiles and Device Settings linked to that assignment, and reports how far
 * each member matches. The reconcile methods load assignment rows from the database and work out
 * two sets of Azure object ids: "managed" ids they may add or remove, and "desired" ids that must
 * be present. Each pair of sets then goes through ReconcileGroupMembership, once per group. The
 * status methods build MembershipTarget lists instead. ComputeMembershipStatusesAsync fetches each
 * distinct group once and checks every target against it. Profile and Device Setting groups are
 * found by name through the Microsoft Online Services proxy.
 */
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;

/// <summary>
/// Concrete implementation of <see cref="IIntuneAppSyncMembershipsService"/>.
/// </summary>
public class IntuneAppSyncMembershipsService : IIntuneAppSyncMembershipsService
{
    /// <summary>
    /// Used for task scopes, progress lines, warnings and errors. WriteError also returns an
    /// exception that several methods rethrow.
    /// </summary>
    private readonly ITaskManager _taskManager;
    /// <summary>
    /// Each public method creates and disposes its own context, so no tracked state is shared
    /// between calls.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory;
    /// <summary>
    /// Builds the OrgContext that ReconcileGroupMembership reads Mos and O365Settings from when a
    /// method is given only raw settings and a proxy.
    /// </summary>
    private readonly IOrgContextFactory _orgContextFactory;

    /// <summary>
    /// Passed as the first argument to every StartTask call in this class.
    /// </summary>
    private const string MicrosoftOnlineServices = "MICROSOFT_ONLINE_SERVICES";

    /// <summary>
    /// Only stores the three collaborators. No argument is checked here.
    /// </summary>
    public IntuneAppSyncMembershipsService(ITaskManager taskManager,
        IDbContextFactory dbContextFactory,
        IOrgContextFactory orgContextFactory)
    {
        _taskManager = taskManager;
        _dbContextFactory = dbContextFactory;
        _orgContextFactory = orgContextFactory;
    }

    /// <summary>
    /// Reconciles the Required + Company Portal groups for every per-account Intune app
    /// assignment in an organization so they match the accounts associated with the app.
    /// </summary>
    /// <remarks>
    /// With <see cref="OrgContext.SkipNotChangedApps"/> set, an app whose
    /// <c>IntuneApp.LastUpdated</c> is earlier than the assignment's <c>LastUpdated</c> is skipped.
    /// Uses the same never-remove-unmanaged rule as <see cref="ReconcileGroupMembership"/>.
    /// </remarks>
    public async Task ReconcileAccountAppMembershipsForOrg(int orgItemId, OrgContext orgContext)
    {
        // Any failure is written through WriteError and swallowed, so an org-wide pass never
        // throws to its caller.
        try
        {
            await using var db = _dbContextFactory.Create();
            // Loads every assignment row of the org with its app and linked accounts, without
            // tracking, because the rows are only read.
            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.Account)
                .Where(a => a.OrgItemId == orgItemId)
                .ToListAsync();

            // Collects the linked account ids across all rows, once each, so that one
            // decrypted-view query can serve the whole pass. When there are none, that query is
            // skipped and an empty map is used.
            var accountIds = orgApps
                .SelectMany(a => a.Account)
                .Select(acc => acc.AccountID)
                .Distinct()
                .ToList();

            // AzureObjectId is read from the decrypted view.
            var azureIdByAccount = accountIds.Count == 0
                ? new Dictionary<int, string>()
                : db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                        .Where(a => accountIds.Contains(a.AccountID)
                                    && !string.IsNullOrEmpty(a.AzureObjectId))
                        .Select(a => new { a.AccountID, a.AzureObjectId })
                        .ToDictionary(a => a.AccountID, a => a.AzureObjectId));

            // azureIdByAccount holds only accounts that have a non-empty AzureObjectId, so it
            // doubles as a filter in the loop below.
            foreach (var orgApp in orgApps)
            {
                // An assignment is skipped only when all three hold: skipping is enabled, the
                // app's LastUpdated is earlier than the row's, and AppId is not Guid.Empty. For
                // example, an app updated on day 3 with a row updated on day 5 is skipped, but
                // with AppId empty it is reconciled anyway.
                if (orgContext.SkipNotChangedApps
                    && orgApp.IntuneApp.LastUpdated < orgApp.LastUpdated
                    && orgApp.AppId != Guid.Empty)
                {
                    _taskManager.Write(
                        $"Skip reconciling memberships for app {orgApp.IntuneApp.Name} (id {orgApp.AppId}) for org {orgItemId} because IntuneApp.LastUpdated {orgApp.IntuneApp.LastUpdated.ToLocalString()} and orgApp.LastUpdated {orgApp.LastUpdated.ToLocalString()}");
                    continue;
                }

                // Accounts without a resolved AzureObjectId drop out here and are never added to
                // or removed from the groups.
                var accounts = orgApp.Account
                    .Where(a => azureIdByAccount.ContainsKey(a.AccountID))
                    .Select(a => new { a.AccountID, a.IsO365Account, AzureObjectId = azureIdByAccount[a.AccountID] })
                    .ToList();

                // With no usable accounts the row is skipped, so nothing is removed from its
                // groups either.
                if (accounts.Count == 0)
                {
                    continue;
                }

                // Managed covers every linked account with an Azure id, whatever its IsO365Account
                // flag. Only these ids may be removed later.
                var managedAzureIds = accounts.Select(a => a.AzureObjectId)
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);
                // Desired is the subset flagged IsO365Account. Example: accounts x (flag set) and
                // y (flag clear) give managed {x, y} and desired {x}, so x is added if absent and
                // y removed if present.
                var desiredAzureIds = accounts
                    .Where(a => a.IsO365Account)
                    .Select(a => a.AzureObjectId)
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);

                // The same two sets are applied to both groups of the row. A Guid.Empty group id
                // is a no-op inside the helper.
                await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "required");
                await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "company portal");
            }
        }
        catch (Exception exception)
        {
            // The exception is logged and not rethrown, unlike the single-item reconcile methods
            // further down.
            _taskManager.WriteError(exception,
                $"Failed to reconcile per-account Intune app memberships for org {orgItemId}");
        }
    }

    /// <summary>
    /// Reconciles the Required + Company Portal groups for every per-Intune-Profile app
    /// assignment in an organization so they contain the profiles' Azure groups.
    /// </summary>
    /// <remarks>
    /// Each profile's Azure group is resolved by the profile name.
    /// With <see cref="OrgContext.SkipNotChangedApps"/> set, an app whose
    /// <c>IntuneApp.LastUpdated</c> is earlier than the assignment's <c>LastUpdated</c> is skipped.
    /// Uses the same never-remove-unmanaged rule as <see cref="ReconcileGroupMembership"/>.
    /// </remarks>
    public async Task ReconcileProfileAppMembershipsForOrg(int orgItemId, OrgContext orgContext)
    {
        // As in the account pass, failures are logged and swallowed.
        try
        {
            await using var db = _dbContextFactory.Create();
            // Same row load as the account pass, but with the linked profiles included instead of
            // accounts.
            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.Profile)
                .Where(a => a.OrgItemId == orgItemId)
                .ToListAsync();

            // Several rows can share a profile. Grouping by Id keeps one instance each, so each
            // profile name is looked up in Azure only once.
            var profiles = orgApps
                .SelectMany(a => a.Profile)
                .GroupBy(p => p.Id)
                .Select(g => g.First())
                .ToList();

            // Maps profile Id to its Azure group object id. Profiles whose group name does not
            // resolve, or whose lookup fails, are left out of the map.
            var azureIdByProfile = new Dictionary<int, string>();
            foreach (var profile in profiles)
            {
                var azureObjectId = await ResolveProfileAzureObjectIdAsync(profile.Name, orgContext.Mos,
                    orgContext.O365Settings);
                // A null or empty id from the resolver means "not found or failed", and the
                // profile is skipped.
                if (!string.IsNullOrEmpty(azureObjectId))
                {
                    azureIdByProfile[profile.Id] = azureObjectId;
                }
            }

            foreach (var orgApp in orgApps)
            {
                // Same skip rule as the account pass, but here the skip is not logged.
                if (orgContext.SkipNotChangedApps
                    && orgApp.IntuneApp.LastUpdated < orgApp.LastUpdated
                    && orgApp.AppId != Guid.Empty)
                {
                    continue;
                }

                // Managed ids are the resolved groups of this row's profiles. Unresolved profiles
                // contribute nothing and are neither added nor removed.
                var managedAzureIds = orgApp.Profile
                    .Where(p => azureIdByProfile.ContainsKey(p.Id))
                    .Select(p => azureIdByProfile[p.Id])
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);

                // With no resolvable profile group the row is skipped entirely.
                if (managedAzureIds.Count == 0)
                {
                    continue;
                }

                // Desired equals managed here, so removal never happens through this pass. A new
                // set is built rather than sharing the same instance.
                var desiredAzureIds = new HashSet<string>(managedAzureIds, StringComparer.OrdinalIgnoreCase);

                // Profile group ids are added as members of the assignment's groups.
                await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "required");
                await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "company portal");
            }
        }
        catch (Exception exception)
        {
            // Logged and swallowed like the other org-wide passes.
            _taskManager.WriteError(exception,
                $"Failed to reconcile per-profile Intune app memberships for org {orgItemId}");
        }
    }

    /// <summary>
    /// Reconciles the Required + Company Portal groups for every per-Device-Setting app
    /// assignment in an organization so they contain the Device Settings' Azure device groups.
    /// </summary>
    /// <remarks>
    /// Each Device Setting's Azure device group is resolved by the name
    /// <c>OrganizationId + "-" + WinAgentSettings.Name</c>.
    /// With <see cref="OrgContext.SkipNotChangedApps"/> set, an app whose
    /// <c>IntuneApp.LastUpdated</c> is earlier than the assignment's <c>LastUpdated</c> is skipped.
    /// Uses the same never-remove-unmanaged rule as <see cref="ReconcileGroupMembership"/>.
    /// </remarks>
    public async Task ReconcileDeviceSettingAppMembershipsForOrg(int orgItemId, OrgContext orgContext)
    {
        try
        {
            await using var db = _dbContextFactory.Create();
            // Loads the org's rows with their linked Device Settings for a single pass.
            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.DeviceSetting)
                .Where(a => a.OrgItemId == orgItemId)
                .ToListAsync();

            // The Azure device group name is OrganizationId + "-" + DeviceSetting.Name.
            // Load the Org's OrganizationId once for the whole pass.
            var organizationId = await db.ExchangeOrganizations.AsNoTracking()
                .Where(o => o.ItemID == orgItemId)
                .Select(o => o.OrganizationID)
                .FirstOrDefaultAsync();

            // Removes duplicate Device Settings shared across rows so each device group name is
            // resolved once. organizationId is the same for all of them, so the group name depends
            // only on the setting name.
            var settings = orgApps
                .SelectMany(a => a.DeviceSetting)
                .GroupBy(s => s.Id)
                .Select(g => g.First())
                .ToList();

            var azureIdBySetting = new Dictionary<int, string>();
            foreach (var setting in settings)
            {
                // Resolution returns null when organizationId is null or empty, which happens when
                // no ExchangeOrganizations row matches orgItemId. In that case no setting resolves
                // and every row is skipped below.
                var azureObjectId = await ResolveDeviceSettingAzureObjectIdAsync(organizationId, setting.Name,
                    orgContext.Mos, orgContext.O365Settings);
                if (!string.IsNullOrEmpty(azureObjectId))
                {
                    azureIdBySetting[setting.Id] = azureObjectId;
                }
            }

            foreach (var orgApp in orgApps)
            {
                // Same skip rule as the other passes, again without a log line.
                if (orgContext.SkipNotChangedApps
                    && orgApp.IntuneApp.LastUpdated < orgApp.LastUpdated
                    && orgApp.AppId != Guid.Empty)
                {
                    continue;
                }

                // Only settings whose device group was found count as managed for this row.
                var managedAzureIds = orgApp.DeviceSetting
                    .Where(s => azureIdBySetting.ContainsKey(s.Id))
                    .Select(s => azureIdBySetting[s.Id])
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);

                if (managedAzureIds.Count == 0)
                {
                    continue;
                }

                // Desired mirrors managed, so this pass only adds device groups and never removes
                // them.
                var desiredAzureIds = new HashSet<string>(managedAzureIds, StringComparer.OrdinalIgnoreCase);

                await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "required");
                await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "company portal");
            }
        }
        catch (Exception exception)
        {
            // Logged and swallowed.
            _taskManager.WriteError(exception,
                $"Failed to reconcile per-Device-Setting Intune app memberships for org {orgItemId}");
        }
    }

    /// <summary>
    /// Reconciles a single Intune app's Required + Company Portal groups
    /// so they match the associated accounts that have the <c>IsO365Account</c> flag set.
    /// </summary>
    /// <param name="intuneAppId">Target Intune app id.</param>
    /// <param name="o365Settings">Tenant credentials.</param>
    /// <param name="mos">Authenticated proxy for Microsoft Online Services.</param>
    public async Task ReconcileIntuneAppAccountMembershipsAsync(int intuneAppId,
        OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        // The task scope is disposed when the method exits, including on early returns and on the
        // rethrow below.
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "ReconcileIntuneAppAccountMemberships", intuneAppId);
        try
        {
            await using var db = _dbContextFactory.Create();
            // Takes the first assignment row whose IntuneAppId matches, with no org filter. Only
            // that one row's groups are reconciled.
            var orgApp = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.Account)
                .FirstOrDefaultAsync(a => a.IntuneAppId == intuneAppId);

            // No row means the app is not assigned to any org, which is logged as a warning rather
            // than treated as an error.
            if (orgApp == null)
            {
                _taskManager.WriteWarning($"ReconcileIntuneAppAccountMemberships: app {intuneAppId} has no org assignment.");
                return;
            }

            // The account ids come from the row's navigation collection and feed the
            // decrypted-view query below.
            var assignedAccountIds = orgApp.Account.Select(a => a.AccountID).ToList();
            if (assignedAccountIds.Count == 0)
            {
                _taskManager.Write($"ReconcileIntuneAppAccountMemberships: app {intuneAppId} ({orgApp.IntuneApp.Name}) has no account associations — nothing to reconcile.");
                return;
            }

            // AzureObjectId and IsO365Account are read from the decrypted view.
            var accounts = db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                .Where(a => assignedAccountIds.Contains(a.AccountID))
                .Select(a => new
                {
                    a.AccountID,
                    a.UserPrincipalName,
                    a.AzureObjectId,
                    a.IsO365Account
                })
                .ToList());

            // Managed = every assigned account with an AzureObjectId.
            var managedAzureIds = new HashSet<string>(
                accounts.Where(a => !string.IsNullOrEmpty(a.AzureObjectId)).Select(a => a.AzureObjectId),
                StringComparer.OrdinalIgnoreCase);

            // Desired = accounts flagged for this specific app assignment.
            var desiredAzureIds = new HashSet<string>(
                accounts.Where(a => a.IsO365Account && !string.IsNullOrEmpty(a.AzureObjectId))
                    .Select(a => a.AzureObjectId),
                StringComparer.OrdinalIgnoreCase);

            // This check comes after both sets are built. When no linked account has an Azure id,
            // nothing can be managed, so neither group is touched.
            if (managedAzureIds.Count == 0)
            {
                _taskManager.Write($"ReconcileIntuneAppAccountMemberships: app {intuneAppId} ({orgApp.IntuneApp.Name}) has assigned accounts but none have AzureObjectId — nothing to reconcile.");
                return;
            }

            // The counts logged here are those of the hash sets, so two accounts sharing one Azure
            // id count once.
            _taskManager.Write($"Reconciling memberships for app {intuneAppId} ({orgApp.IntuneApp.Name}): {managedAzureIds.Count} managed account(s), {desiredAzureIds.Count} desired");

            // An OrgContext is built from the row's org id and the caller's settings and proxy,
            // because ReconcileGroupMembership reads Mos and O365Settings from it.
            var orgContext = await _orgContextFactory.CreateOrgContext(orgApp.OrgItemId, o365Settings, mos,
                false);
            // Required first, then Company Portal. Each group is fetched and changed
            // independently, so a failure reaching the group in one does not stop the other.
            await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds, managedAzureIds,
                orgApp.IntuneApp.Name, "required");
            await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds, managedAzureIds,
                orgApp.IntuneApp.Name, "company portal");
        }
        catch (Exception exception)
        {
            // Unlike the org-wide passes, the exception returned by WriteError is thrown to the
            // caller.
            throw _taskManager.WriteError(exception,
                $"Failed to reconcile Intune app account memberships for app {intuneAppId}");
        }
    }

    /// <summary>
    /// Reconciles every assignment in the account's own org that links this account, so that the
    /// account's Azure object is in or out of each Required and Company Portal group according to
    /// its IsO365Account flag.
    /// </summary>
    public async Task ReconcileAccountIntuneAppMembershipsAsync(int accountId,
        OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        // Task scope keyed by the account id and disposed on every exit path.
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "ReconcileAccountIntuneAppMemberships", accountId);
        try
        {
            await using var db = _dbContextFactory.Create();

            // Reads the account's org (ItemID), UPN, Azure id and flag from the decrypted view in
            // one query.
            var account = db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                .Where(a => a.AccountID == accountId)
                .Select(a => new
                {
                    a.AccountID,
                    a.ItemID,
                    a.UserPrincipalName,
                    a.AzureObjectId,
                    a.IsO365Account
                })
                .FirstOrDefault());

            // An unknown account id is a warning and ends the method without throwing.
            if (account == null)
            {
                _taskManager.WriteWarning($"ReconcileAccountIntuneAppMemberships: account {accountId} not found.");
                return;
            }

            // Without an Azure id there is nothing to put into or take out of a group.
            if (string.IsNullOrEmpty(account.AzureObjectId))
            {
                _taskManager.Write($"ReconcileAccountIntuneAppMemberships: account {accountId} ({account.UserPrincipalName}) has no AzureObjectId — nothing to reconcile.");
                return;
            }

            // The account's ItemID is used as the org id both for the OrgContext and for filtering
            // assignment rows.
            var orgItemId = account.ItemID;

            var orgContext = await _orgContextFactory.CreateOrgContext(orgItemId, o365Settings, mos,
                false);

            // Only this account's Azure id is managed, so no other member of any group can be
            // removed by this method.
            var managedAzureIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { account.AzureObjectId };

            // Finds the org's rows that link this account. The Account collection is used only in
            // the filter and is not loaded.
            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Where(a => a.OrgItemId == orgItemId && a.Account.Any(acc => acc.AccountID == accountId))
                .ToListAsync();

            if (orgApps.Count == 0)
            {
                _taskManager.Write($"ReconcileAccountIntuneAppMemberships: account {accountId} ({account.UserPrincipalName}) has no Intune app associations — nothing to reconcile.");
                return;
            }

            _taskManager.Write($"Reconciling {orgApps.Count} Intune app association(s) for account {accountId} ({account.UserPrincipalName}, AzureObjectId {account.AzureObjectId}, IsO365Account {account.IsO365Account})");

            // Flag set gives desired {id}, so the id is added where missing. Flag clear gives an
            // empty desired set, so the id is removed wherever it is currently a member.
            var desiredAzureIds = account.IsO365Account
                ? new HashSet<string>(managedAzureIds, StringComparer.OrdinalIgnoreCase)
                : new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // The same two sets are reused for every row. Each row's groups are fetched again from
            // Azure before any change is made.
            foreach (var orgApp in orgApps)
            {
                await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "required");
                await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "company portal");
            }
        }
        catch (Exception exception)
        {
            // Rethrown after logging, like the other single-item reconcile methods.
            throw _taskManager.WriteError(exception,
                $"Failed to reconcile Intune app memberships for account {accountId}");
        }
    }

    /// <summary>
    /// Computes the Required + Company Portal membership state (plus any missing groups) for
    /// a single account against the Azure transitive membership of every assigned app group.
    /// </summary>
    /// <returns>
    /// One entry per <see cref="IntuneAppsOrgsEntity"/> association row for the account,
    /// or an empty list if the account is unknown or has no Azure object id / associations.
    /// </returns>
    public async Task<List<IntuneAppMembershipStatus>> GetAccountIntuneAppMembershipStatusesAsync(
        int accountId, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        // Task scope for the status query, keyed by the account id.
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "GetAccountIntuneAppMembershipStatuses", accountId);
        try
        {
            await using var db = _dbContextFactory.Create();

            var account = db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                .Where(a => a.AccountID == accountId)
                .Select(a => new { a.AccountID, a.ItemID, a.AzureObjectId })
                .FirstOrDefault());

            // An unknown account and an account without an Azure id both produce an empty list
            // rather than a failure.
            if (account == null || string.IsNullOrEmpty(account.AzureObjectId))
            {
                return [];
            }

            // Only rows in the account's own org that link this account are checked.
            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Where(a => a.OrgItemId == account.ItemID && a.Account.Any(acc => acc.AccountID == accountId))
                .ToListAsync();

            if (orgApps.Count == 0)
            {
                return [];
            }

            // One target per row, all carrying the same account id and Azure id. The shared
            // pipeline then checks that id against each row's two groups.
            var targets = orgApps.Select(a => MembershipTarget.ForAccount(account.AccountID, account.AzureObjectId, a)).ToList();
            return await ComputeMembershipStatusesAsync(targets, o365Settings, mos);
        }
        catch (Exception exception)
        {
            // Failures are logged and an empty list is returned, so callers cannot tell an error
            // from "no associations".
            _taskManager.WriteError(exception,
                $"Failed to compute Intune app membership statuses for account {accountId}");
            return [];
        }
    }

    /// <summary>
    /// Computes the per-app Required + Company Portal membership statuses for a single
    /// Intune app in an Org, for every associated Exchange account.
    /// </summary>
    /// <returns>
    /// One <see cref="IntuneAppMembershipStatus"/> per (assignment × associated account)
    /// pair, or an empty list if the app has no associations or the query fails.
    /// </returns>
    public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppAccountMembershipStatusesAsync(int intuneAppId,
        int orgItemId, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "GetIntuneAppAccountMembershipStatuses", intuneAppId);
        try
        {
            await using var db = _dbContextFactory.Create();

            // The rows are filtered by both app id and org id, and their linked accounts are
            // included.
            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.Account)
                .Where(a => a.IntuneAppId == intuneAppId && a.OrgItemId == orgItemId)
                .ToListAsync();

            if (orgApps.Count == 0)
            {
                return [];
            }

            // Distinct account ids across the rows. With none, the method returns before querying
            // the decrypted view.
            var accountIds = orgApps
                .SelectMany(a => a.Account)
                .Select(acc => acc.AccountID)
                .Distinct()
                .ToList();
            if (accountIds.Count == 0)
            {
                return [];
            }

            // Only accounts with a non-empty Azure id enter the map, and its keys decide which
            // accounts get a status row.
            var azureIdByAccount = db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                .Where(a => accountIds.Contains(a.AccountID) && !string.IsNullOrEmpty(a.AzureObjectId))
                .Select(a => new { a.AccountID, a.AzureObjectId })
                .ToDictionary(a => a.AccountID, a => a.AzureObjectId));

            // Targets are built per row and per linked account. Two rows linking three resolvable
            // accounts give six targets.
            var targets = new List<MembershipTarget>();
            foreach (var orgApp in orgApps)
            {
                foreach (var account in orgApp.Account)
                {
                    // Accounts without an Azure id are left out silently instead of getting a
                    // non-resolved row.
                    if (!azureIdByAccount.TryGetValue(account.AccountID, out var azureObjectId))
                    {
                        continue;
                    }

                    targets.Add(MembershipTarget.ForAccount(account.AccountID, azureObjectId, orgApp));
                }
            }

            return await ComputeMembershipStatusesAsync(targets, o365Settings, mos);
        }
        catch (Exception exception)
        {
            // Logged, then an empty list is returned.
            _taskManager.WriteError(exception,
                $"Failed to compute Intune app membership statuses for app {intuneAppId}");
            return [];
        }
    }

    /// <summary>
    /// Computes the per-association Required + Company Portal membership statuses for a
    /// single Intune Profile, across every app assigned to it via <c>IntuneAppsOrgsEntity.Profile</c>.
    /// </summary>
    /// <remarks>
    /// The member id is the Profile's own Azure group, resolved by name.
    /// </remarks>
    /// <returns>
    /// One entry per <see cref="IntuneAppsOrgsEntity"/> that has this <paramref name="profileId"/>
    /// in its <c>Profile</c> collection. Empty list if the profile no longer exists, has no
    /// resolvable Azure group, or has no app associations.
    /// </returns>
    public async Task<List<IntuneAppMembershipStatus>> GetPolicyIntuneAppMembershipStatusesAsync(int profileId,
        OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "GetPolicyIntuneAppMembershipStatuses", profileId);
        try
        {
            await using var db = _dbContextFactory.Create();
            // Loads the profile to get its name, which is the Azure group name, and its org id.
            var profile = await db.IntuneAgentlessDeviceProfile.AsNoTracking()
                .FirstOrDefaultAsync(p => p.Id == profileId);
            if (profile == null)
            {
                return [];
            }

            // A missing group, an empty name or a failed lookup all yield null here, and the
            // method then returns an empty list.
            var policyAzureObjectId = await ResolveProfileAzureObjectIdAsync(profile.Name, mos, o365Settings);
            if (string.IsNullOrEmpty(policyAzureObjectId))
            {
                return [];
            }

            // Only rows in the profile's own org that link this profile are checked.
            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Where(a => a.OrgItemId == profile.OrgItemId
                            && a.Profile.Any(p => p.Id == profileId))
                .ToListAsync();

            if (orgApps.Count == 0)
            {
                return [];
            }

            // The profile's own group id is the member checked in each row's Required and Company
            // Portal groups.
            var targets = orgApps
                .Select(a => MembershipTarget.ForProfile(profileId, policyAzureObjectId, a))
                .ToList();

            return await ComputeMembershipStatusesAsync(targets, o365Settings, mos);
        }
        catch (Exception exception)
        {
            // Logged, and an empty list is returned.
            _taskManager.WriteError(exception,
                $"Failed to compute Intune app membership statuses for policy {profileId}");
            return [];
        }
    }

    /// <summary>
    /// Computes the per-app Required + Company Portal membership statuses for a single Intune
    /// app in an Org, for every Intune Profile associated with it.
    /// </summary>
    /// <returns>
    /// One entry per (assignment × associated profile with a resolvable Azure group), or an
    /// empty list if the app has no associations or no profile resolves to an Azure group.
    /// </returns>
    public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppPolicyMembershipStatusesAsync(int intuneAppId,
        int orgItemId, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "GetIntuneAppPolicyMembershipStatuses", intuneAppId);
        try
        {
            await using var db = _dbContextFactory.Create();

            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.Profile)
                .Where(a => a.IntuneAppId == intuneAppId && a.OrgItemId == orgItemId)
                .ToListAsync();

            if (orgApps.Count == 0)
            {
                return [];
            }

            // Profiles shared across rows are looked up only once.
            var profiles = orgApps
                .SelectMany(a => a.Profile)
                .GroupBy(p => p.Id)
                .Select(g => g.First())
                .ToList();

            // Only profiles whose group resolves are mapped. Unresolved ones produce no status
            // row.
            var azureIdByProfile = new Dictionary<int, string>();
            foreach (var profile in profiles)
            {
                var azureObjectId = await ResolveProfileAzureObjectIdAsync(profile.Name, mos, o365Settings);
                if (!string.IsNullOrEmpty(azureObjectId))
                {
                    azureIdByProfile[profile.Id] = azureObjectId;
                }
            }

            // When no profile resolves there is nothing to check, and an empty list is returned
            // before any group fetch.
            if (azureIdByProfile.Count == 0)
            {
                return [];
            }

            // One target per row and per resolved profile. The groups of all targets are fetched
            // together later.
            var targets = new List<MembershipTarget>();
            foreach (var orgApp in orgApps)
            {
                foreach (var profile in orgApp.Profile)
                {
                    if (!azureIdByProfile.TryGetValue(profile.Id, out var azureObjectId))
                    {
                        continue;
                    }

                    targets.Add(MembershipTarget.ForProfile(profile.Id, azureObjectId, orgApp));
                }
            }

            return await ComputeMembershipStatusesAsync(targets, o365Settings, mos);
        }
        catch (Exception exception)
        {
            // Logged, then an empty list is returned.
            _taskManager.WriteError(exception,
                $"Failed to compute Intune app membership statuses for app {intuneAppId} (policy side)");
            return [];
        }
    }

    /// <summary>
    /// Reconciles the Required + Company Portal groups for every Intune app association
    /// of a single Intune Profile so they contain the profile's Azure group.
    /// </summary>
    public async Task ReconcilePolicyIntuneAppMembershipsAsync(int profileId,
        OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "ReconcilePolicyIntuneAppMemberships", profileId);
        try
        {
            await using var db = _dbContextFactory.Create();
            // The profile supplies both the group name to resolve and the org whose rows are
            // reconciled.
            var profile = await db.IntuneAgentlessDeviceProfile.AsNoTracking()
                .FirstOrDefaultAsync(p => p.Id == profileId);

            if (profile == null)
            {
                _taskManager.WriteWarning($"ReconcilePolicyIntuneAppMemberships: profile {profileId} not found.");
                return;
            }

            // Without the profile's Azure group there is no member to add or remove, so the method
            // stops with a warning.
            var policyAzureObjectId = await ResolveProfileAzureObjectIdAsync(profile.Name, mos, o365Settings);
            if (string.IsNullOrEmpty(policyAzureObjectId))
            {
                _taskManager.WriteWarning($"ReconcilePolicyIntuneAppMemberships: profile {profileId} ({profile.Name}) has no Azure group — nothing to reconcile.");
                return;
            }

            // Rows of the profile's org that link this profile. Only the app itself is included,
            // for its name in log lines.
            var assignedApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Where(a => a.OrgItemId == profile.OrgItemId && a.Profile.Any(p => p.Id == profileId))
                .ToListAsync();

            if (assignedApps.Count == 0)
            {
                _taskManager.Write($"ReconcilePolicyIntuneAppMemberships: profile {profileId} ({profile.Name}) has no Intune app associations — nothing to reconcile.");
                return;
            }

            _taskManager.Write($"Reconciling {assignedApps.Count} Intune app association(s) for policy {profileId} ({profile.Name}, AzureObjectId {policyAzureObjectId})");

            // The OrgContext is built only after the early exits above, so a method with nothing
            // to do never builds one.
            var orgContext = await _orgContextFactory.CreateOrgContext(profile.OrgItemId, o365Settings, mos,
                false);

            // The single managed id is the profile's own group, so other members of the app groups
            // are never removed.
            var managedAzureIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { policyAzureObjectId };
            // Desired equals managed, so this method only ever adds the profile group.
            var desiredAzureIds = new HashSet<string>(managedAzureIds, StringComparer.OrdinalIgnoreCase);

            foreach (var orgApp in assignedApps)
            {
                await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "required");
                await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "company portal");
            }
        }
        catch (Exception exception)
        {
            // Logged and rethrown.
            throw _taskManager.WriteError(exception,
                $"Failed to reconcile Intune app memberships for policy {profileId}");
        }
    }

    /// <summary>
    /// Per-app reconcile partner to <see cref="ReconcilePolicyIntuneAppMembershipsAsync"/>.
    /// Given an Intune app id, puts each associated Profile's Azure group
    /// into the app's Required + Company Portal groups.
    /// </summary>
    public async Task ReconcileIntuneAppPolicyMembershipsAsync(int intuneAppId,
        OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "ReconcileIntuneAppPolicyMemberships", intuneAppId);
        try
        {
            await using var db = _dbContextFactory.Create();
            // Takes the first row for this app id, with no org filter, along with its linked
            // profiles.
            var orgApp = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.Profile)
                .FirstOrDefaultAsync(a => a.IntuneAppId == intuneAppId);

            if (orgApp == null)
            {
                _taskManager.WriteWarning($"ReconcileIntuneAppPolicyMemberships: app {intuneAppId} has no org assignment.");
                return;
            }

            // No linked profiles means nothing to add, and the method returns before building an
            // OrgContext.
            if (orgApp.Profile.Count == 0)
            {
                _taskManager.Write($"ReconcileIntuneAppPolicyMemberships: app {intuneAppId} ({orgApp.IntuneApp.Name}) has no policy associations — nothing to reconcile.");
                return;
            }

            // Each profile name is resolved one after another. Failures are only warned about, so
            // one bad profile does not stop the rest.
            var managedAzureIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var profile in orgApp.Profile)
            {
                var azureObjectId = await ResolveProfileAzureObjectIdAsync(profile.Name, mos, o365Settings);
                if (!string.IsNullOrEmpty(azureObjectId))
                {
                    managedAzureIds.Add(azureObjectId);
                }
                else
                {
                    _taskManager.WriteWarning($"ReconcileIntuneAppPolicyMemberships: profile {profile.Id} ({profile.Name}) has no Azure group — skipping.");
                }
            }

            // Profiles were linked but none resolved, so neither group is touched.
            if (managedAzureIds.Count == 0)
            {
                _taskManager.Write($"ReconcileIntuneAppPolicyMemberships: app {intuneAppId} ({orgApp.IntuneApp.Name}) has assigned policies but none resolve to Azure groups — nothing to reconcile.");
                return;
            }

            _taskManager.Write($"Reconciling memberships for app {intuneAppId} ({orgApp.IntuneApp.Name}): {managedAzureIds.Count} managed policy group(s)");

            var orgContext = await _orgContextFactory.CreateOrgContext(orgApp.OrgItemId, o365Settings, mos,
                false);

            // Desired equals managed, so only additions happen. Nothing is removed for profiles
            // that failed to resolve.
            var desiredAzureIds = new HashSet<string>(managedAzureIds, StringComparer.OrdinalIgnoreCase);

            await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                managedAzureIds, orgApp.IntuneApp.Name, "required");
            await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                managedAzureIds, orgApp.IntuneApp.Name, "company portal");
        }
        catch (Exception exception)
        {
            throw _taskManager.WriteError(exception,
                $"Failed to reconcile Intune app policy memberships for app {intuneAppId}");
        }
    }

    /// <summary>
    /// Computes the per-association Required + Company Portal membership statuses for a
    /// single Device Setting, across every app assigned to it via
    /// <c>IntuneAppsOrgsEntity.DeviceSetting</c>.
    /// </summary>
    /// <remarks>
    /// The member id is the Device Setting's own Azure device group, resolved by the name
    /// <c>OrganizationId + "-" + settingName</c>.
    /// </remarks>
    /// <returns>
    /// One entry per <see cref="IntuneAppsOrgsEntity"/> that has this
    /// <paramref name="settingId"/> in its <c>DeviceSetting</c> collection. Empty list if
    /// the setting no longer exists, has no resolvable Azure group, or has no app
    /// associations.
    /// </returns>
    public async Task<List<IntuneAppMembershipStatus>> GetDeviceSettingIntuneAppMembershipStatusesAsync(
        int settingId, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "GetDeviceSettingIntuneAppMembershipStatuses", settingId);
        try
        {
            await using var db = _dbContextFactory.Create();
            // Loads the setting for its name, which forms half of its device group name.
            var setting = await db.WinAgentSettings.AsNoTracking()
                .FirstOrDefaultAsync(s => s.Id == settingId);
            if (setting == null)
            {
                return [];
            }

            // Rows are matched only by the linked setting, with no org filter.
            var assignedApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Where(a => a.DeviceSetting.Any(s => s.Id == settingId))
                .ToListAsync();

            if (assignedApps.Count == 0)
            {
                return [];
            }

            // The org id is taken from the first matching row, and its OrganizationID forms the
            // group name prefix. When no organization row matches, the prefix is null and
            // resolution returns null.
            var orgItemId = assignedApps[0].OrgItemId;
            var organizationId = await db.ExchangeOrganizations.AsNoTracking()
                .Where(o => o.ItemID == orgItemId)
                .Select(o => o.OrganizationID)
                .FirstOrDefaultAsync();

            // For example, an OrganizationID "org1" and a setting named "Laptops" resolve the
            // group named "org1-Laptops".
            var settingAzureObjectId = await ResolveDeviceSettingAzureObjectIdAsync(organizationId,
                setting.Name, mos, o365Settings);
            if (string.IsNullOrEmpty(settingAzureObjectId))
            {
                return [];
            }

            // The setting's own device group id is the member checked in every row's two groups.
            var targets = assignedApps
                .Select(a => MembershipTarget.ForDeviceSetting(settingId, settingAzureObjectId, a))
                .ToList();

            return await ComputeMembershipStatusesAsync(targets, o365Settings, mos);
        }
        catch (Exception exception)
        {
            _taskManager.WriteError(exception,
                $"Failed to compute Intune app membership statuses for Device Setting {settingId}");
            return [];
        }
    }

    /// <summary>
    /// Computes the per-app Required + Company Portal membership statuses for a single
    /// Intune app, iterating the Org's Device Settings the app is associated with.
    /// </summary>
    /// <remarks>
    /// Each setting's Azure device group (<c>OrganizationId + '-' + settingName</c>) is
    /// resolved once; a setting whose group cannot be resolved yields a non-resolved status row.
    /// </remarks>
    public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppDeviceSettingMembershipStatusesAsync(
        int intuneAppId, int orgItemId, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "GetIntuneAppDeviceSettingMembershipStatuses", intuneAppId);
        try
        {
            await using var db = _dbContextFactory.Create();

            var orgApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.DeviceSetting)
                .Where(a => a.IntuneAppId == intuneAppId && a.OrgItemId == orgItemId)
                .ToListAsync();

            if (orgApps.Count == 0)
            {
                return [];
            }

            // OrganizationID is loaded once for this org and used as the prefix for every
            // setting's group name.
            var organizationId = await db.ExchangeOrganizations.AsNoTracking()
                .Where(o => o.ItemID == orgItemId)
                .Select(o => o.OrganizationID)
                .FirstOrDefaultAsync();

            // Settings shared across rows are looked up only once.
            var settings = orgApps
                .SelectMany(a => a.DeviceSetting)
                .GroupBy(s => s.Id)
                .Select(g => g.First())
                .ToList();

            var azureIdBySetting = new Dictionary<int, string>();
            foreach (var setting in settings)
            {
                var azureObjectId = await ResolveDeviceSettingAzureObjectIdAsync(organizationId, setting.Name, mos, o365Settings);
                if (!string.IsNullOrEmpty(azureObjectId))
                {
                    azureIdBySetting[setting.Id] = azureObjectId;
                }
            }

            // Resolved pairs go through the shared pipeline. Unresolved pairs get status rows
            // built right here.
            var targets = new List<MembershipTarget>();
            // Unresolved rows keep the row's group ids but have no AccountId or ProfileId,
            // IsResolved false, and a Note naming the group that was searched for.
            var unresolved = new List<IntuneAppMembershipStatus>();
            foreach (var orgApp in orgApps)
            {
                foreach (var setting in orgApp.DeviceSetting)
                {
                    if (azureIdBySetting.TryGetValue(setting.Id, out var azureObjectId))
                    {
                        targets.Add(MembershipTarget.ForDeviceSetting(setting.Id, azureObjectId, orgApp));
                    }
                    else
                    {
                        // Setting has no resolvable Azure device group for its Org — surface as
                        // a non-resolved status row.
                        unresolved.Add(new IntuneAppMembershipStatus
                        {
                            SettingId = setting.Id,
                            IntuneAppId = orgApp.IntuneAppId,
                            AssignedGroupId = orgApp.AssignedGroupId,
                            CompanyPortalGroupId = orgApp.CompanyPortalGroupId,
                            IsResolved = false,
                            Note = $"Entra device group '{organizationId}-{setting.Name}' was not found."
                        });
                    }
                }
            }

            // The unresolved rows are appended after the computed ones, so the result holds one
            // row per (row, linked setting) pair.
            var resolved = await ComputeMembershipStatusesAsync(targets, o365Settings, mos);
            resolved.AddRange(unresolved);
            return resolved;
        }
        catch (Exception exception)
        {
            // Unlike the other status methods, this one rethrows after logging instead of
            // returning an empty list.
            throw _taskManager.WriteError(exception,
                $"Failed to compute Intune app membership statuses for app {intuneAppId} in organization {orgItemId} (device setting side)");
        }
    }

    /// <summary>
    /// Reconciles the Required + Company Portal groups for every Intune app association
    /// of a single Device Setting so they contain the setting's Azure device group.
    /// </summary>
    public async Task ReconcileDeviceSettingIntuneAppMembershipsAsync(int settingId,
        OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "ReconcileDeviceSettingIntuneAppMemberships", settingId);
        try
        {
            await using var db = _dbContextFactory.Create();
            var setting = await db.WinAgentSettings.AsNoTracking()
                .FirstOrDefaultAsync(s => s.Id == settingId);

            if (setting == null)
            {
                _taskManager.WriteWarning($"ReconcileDeviceSettingIntuneAppMemberships: Device Setting {settingId} not found.");
                return;
            }

            // Rows linking this setting, across any org. The app is included only for log text.
            var assignedApps = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Where(a => a.DeviceSetting.Any(s => s.Id == settingId))
                .ToListAsync();

            if (assignedApps.Count == 0)
            {
                _taskManager.Write($"ReconcileDeviceSettingIntuneAppMemberships: Device Setting {settingId} ({setting.Name}) has no Intune app associations — nothing to reconcile.");
                return;
            }

            // The first row's org decides both the group name prefix and the OrgContext used for
            // every row in the loop below.
            var orgItemId = assignedApps[0].OrgItemId;
            var organizationId = await db.ExchangeOrganizations.AsNoTracking()
                .Where(o => o.ItemID == orgItemId)
                .Select(o => o.OrganizationID)
                .FirstOrDefaultAsync();

            // A missing organization prefix, a missing group or a failed lookup all end the method
            // here with a warning.
            var settingAzureObjectId = await ResolveDeviceSettingAzureObjectIdAsync(organizationId,
                setting.Name, mos, o365Settings);

            if (string.IsNullOrEmpty(settingAzureObjectId))
            {
                _taskManager.WriteWarning($"ReconcileDeviceSettingIntuneAppMemberships: Device Setting {settingId} ({setting.Name}) has no Azure device group — nothing to reconcile.");
                return;
            }

            _taskManager.Write($"Reconciling {assignedApps.Count} Intune app association(s) for Device Setting {settingId} ({setting.Name}, AzureObjectId {settingAzureObjectId})");

            var orgContext = await _orgContextFactory.CreateOrgContext(orgItemId, o365Settings, mos, false);

            // The setting's device group is the only managed id, so no other member of the app
            // groups can be removed.
            var managedAzureIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { settingAzureObjectId };
            var desiredAzureIds = new HashSet<string>(managedAzureIds, StringComparer.OrdinalIgnoreCase);

            foreach (var orgApp in assignedApps)
            {
                await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "required");
                await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                    managedAzureIds, orgApp.IntuneApp.Name, "company portal");
            }
        }
        catch (Exception exception)
        {
            throw _taskManager.WriteError(exception,
                $"Failed to reconcile Intune app memberships for Device Setting {settingId}");
        }
    }

    /// <summary>
    /// Per-app reconcile partner to <see cref="ReconcileDeviceSettingIntuneAppMembershipsAsync"/>.
    /// Given an Intune app id, puts each associated Device Setting's
    /// Azure device group into the app's Required + Company Portal groups.
    /// </summary>
    public async Task ReconcileIntuneAppDeviceSettingMembershipsAsync(int intuneAppId,
        OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices,
            "ReconcileIntuneAppDeviceSettingMemberships", intuneAppId);
        try
        {
            await using var db = _dbContextFactory.Create();
            // First row for this app id, with no org filter, along with its linked Device
            // Settings.
            var orgApp = await db.IntuneAppsOrgs.AsNoTracking()
                .Include(a => a.IntuneApp)
                .Include(a => a.DeviceSetting)
                .FirstOrDefaultAsync(a => a.IntuneAppId == intuneAppId);

            if (orgApp == null)
            {
                _taskManager.WriteWarning($"ReconcileIntuneAppDeviceSettingMemberships: app {intuneAppId} has no org assignment.");
                return;
            }

            if (orgApp.DeviceSetting.Count == 0)
            {
                _taskManager.Write($"ReconcileIntuneAppDeviceSettingMemberships: app {intuneAppId} ({orgApp.IntuneApp.Name}) has no Device Setting associations — nothing to reconcile.");
                return;
            }

            // The prefix comes from the row's own org. A null result makes every resolution below
            // return null.
            var organizationId = await db.ExchangeOrganizations.AsNoTracking()
                .Where(o => o.ItemID == orgApp.OrgItemId)
                .Select(o => o.OrganizationID)
                .FirstOrDefaultAsync();

            // Settings are resolved one after another. Failures are warned about and skipped, so
            // the resolved ones can still be added.
            var managedAzureIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var setting in orgApp.DeviceSetting)
            {
                var azureObjectId = await ResolveDeviceSettingAzureObjectIdAsync(organizationId, setting.Name,
                    mos, o365Settings);
                if (!string.IsNullOrEmpty(azureObjectId))
                {
                    managedAzureIds.Add(azureObjectId);
                }
                else
                {
                    _taskManager.WriteWarning($"ReconcileIntuneAppDeviceSettingMemberships: Device Setting {setting.Id} ({setting.Name}) has no Azure device group — skipping.");
                }
            }

            // Settings were linked but none resolved, so neither group is touched.
            if (managedAzureIds.Count == 0)
            {
                _taskManager.Write($"ReconcileIntuneAppDeviceSettingMemberships: app {intuneAppId} ({orgApp.IntuneApp.Name}) has assigned Device Settings but none resolve to Azure groups — nothing to reconcile.");
                return;
            }

            _taskManager.Write($"Reconciling memberships for app {intuneAppId} ({orgApp.IntuneApp.Name}): {managedAzureIds.Count} managed Device Setting group(s)");

            var orgContext = await _orgContextFactory.CreateOrgContext(orgApp.OrgItemId, o365Settings, mos, false);

            var desiredAzureIds = new HashSet<string>(managedAzureIds, StringComparer.OrdinalIgnoreCase);

            await ReconcileGroupMembership(orgContext, orgApp.AssignedGroupId, desiredAzureIds,
                managedAzureIds, orgApp.IntuneApp.Name, "required");
            await ReconcileGroupMembership(orgContext, orgApp.CompanyPortalGroupId, desiredAzureIds,
                managedAzureIds, orgApp.IntuneApp.Name, "company portal");
        }
        catch (Exception exception)
        {
            throw _taskManager.WriteError(exception,
                $"Failed to reconcile Intune app Device Setting memberships for app {intuneAppId}");
        }
    }

    /// <summary>
    /// Builds the device group name from the organization id and the setting name, and returns the
    /// group's object id. It returns null when either part is empty, when no group is found, or
    /// when the lookup throws.
    /// </summary>
    private async Task<string> ResolveDeviceSettingAzureObjectIdAsync(string organizationId,
        string settingName, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
    {
        // Checked first so that no lookup is made with a half-built name such as "-Laptops".
        if (string.IsNullOrEmpty(organizationId) || string.IsNullOrEmpty(settingName))
        {
            return null;
        }

        var groupName = organizationId + "-" + settingName;
        try
        {
            // The group name is passed as the lookup key. A null result maps to a null id through
            // the null-conditional access.
            var group = await mos.GetMicrosoft365GroupAsync(o365Settings, groupName);
            return group?.ObjectId;
        }
        catch (Exception ex)
        {
            // Lookup errors are downgraded to warnings, so callers need only test for null or
            // empty.
            _taskManager.WriteWarning(
                $"Could not resolve Azure device group '{groupName}' for Device Setting '{settingName}': {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Resolves a profile's Azure group by using the profile name itself as the group name. It
    /// returns null on an empty name, when no group is found, or on any lookup error, which is
    /// logged as a warning.
    /// </summary>
    private async Task<string> ResolveProfileAzureObjectIdAsync(string profileName,
        MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
    {
        if (string.IsNullOrEmpty(profileName))
        {
            return null;
        }
        try
        {
            // Same proxy call as the device-setting resolver, but with the bare profile name as
            // the key.
            var group = await mos.GetMicrosoft365GroupAsync(o365Settings, profileName);
            return group?.ObjectId;
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"Could not resolve Azure group for profile '{profileName}': {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Shared fan-out + membership-check pipeline behind the membership status methods.
    /// Resolves each unique assigned group's name and Azure transitive member set exactly once,
    /// then computes each target's Required + Company Portal verdict against that shared set
    /// and builds the missing-group list.
    /// </summary>
    /// <remarks>
    /// The per-target <c>AzureObjectId</c> differs by caller (account, profile group or
    /// device setting group), so it lives on <see cref="MembershipTarget"/>.
    /// </remarks>
    private async Task<List<IntuneAppMembershipStatus>> ComputeMembershipStatusesAsync(
        List<MembershipTarget> targets, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
    {
        // An empty target list returns at once, with no calls to Azure.
        if (targets.Count == 0)
        {
            return [];
        }

        // Collects every non-empty group id across all targets, once each. Two targets on the same
        // row with groups G1 and G2 give two fetches, not four.
        var uniqueGroups = targets
            .SelectMany(t => new[] { t.OrgApp.AssignedGroupId, t.OrgApp.CompanyPortalGroupId })
            .Where(g => g != Guid.Empty)
            .Distinct()
            .ToList();

        // Per-group outcome: the member set if there is one, plus — when there isn't,
        // because the group failed to resolve — the reason text.
        async Task<(Guid GroupId, string DisplayName, HashSet<string> Members, string Error)> FetchGroup(Guid groupId)
        {
            // Both calls start before either is awaited, so the name and member lookups for a
            // group run at the same time.
            var nameTask = SafeGetGroupNameAsync(mos, o365Settings, groupId);
            var membersTask = SafeGetGroupMembersAsync(mos, o365Settings, groupId);
            var name = await nameTask;
            var (members, error) = await membersTask;
            return (groupId, name, members, error);
        }

        var groupNames = new Dictionary<Guid, string>();
        var memberSets = new Dictionary<Guid, HashSet<string>>();
        var memberErrors = new Dictionary<Guid, string>();
        // All groups are fetched concurrently. Task.WhenAll returns results in input order, and
        // each tuple carries its own group id anyway.
        var fetches = await Task.WhenAll(uniqueGroups.Select(FetchGroup).ToList());
        foreach (var (groupId, displayName, members, error) in fetches)
        {
            // A missing or empty display name is simply left out. The missing-group list then uses
            // the fallback label.
            if (!string.IsNullOrEmpty(displayName))
            {
                groupNames[groupId] = displayName;
            }

            // A null member set means the fetch failed, and its reason is kept for the status
            // Note.
            if (members != null)
            {
                memberSets[groupId] = members;
            }
            else
            {
                memberErrors[groupId] = error;
            }
        }

        // Applies a single group's verdict to the status under construction: a target with no
        // group counts as a member; a group whose members could not be loaded clears IsResolved
        // and records the reason; a group the target is missing from is added to MissingGroupNames.
        void ApplyGroupCheck(IntuneAppMembershipStatus status, string azureObjectId, Guid groupId,
            string fallbackLabel, Action<bool> setIsMember)
        {
            // An assignment without this group cannot be missing from it, so the target counts as
            // a member.
            if (groupId == Guid.Empty)
            {
                setIsMember(true);
                return;
            }

            // Only failed fetches are absent from memberSets, because every non-empty group id was
            // fetched above.
            if (!memberSets.TryGetValue(groupId, out var set))
            {
                status.IsResolved = false;
                // The Required check runs first. If both groups fail, the Company Portal reason is
                // the one left in Note.
                status.Note = memberErrors.TryGetValue(groupId, out var error) ? error : "Group not loaded";
                setIsMember(false);
                return;
            }

            // The set compares case-insensitively, so an id in upper case still matches the same
            // id in lower case. Membership is transitive, so a member through a nested group
            // counts as well.
            var isMember = set.Contains(azureObjectId);
            setIsMember(isMember);

            if (!isMember)
            {
                // For example, a failed or empty name lookup on the Required group makes
                // "Required" the entry in MissingGroupNames.
                var name = groupNames.TryGetValue(groupId, out var friendly) && !string.IsNullOrEmpty(friendly)
                    ? friendly
                    : fallbackLabel;
                status.MissingGroupNames.Add(name);
            }
        }

        // Exactly one status per target, in target order.
        var statuses = new List<IntuneAppMembershipStatus>(targets.Count);
        foreach (var target in targets)
        {
            // Each status starts resolved and is cleared only by a failed group fetch in
            // ApplyGroupCheck.
            var status = new IntuneAppMembershipStatus
            {
                AccountId = target.AccountId,
                ProfileId = target.ProfileId,
                SettingId = target.SettingId,
                IntuneAppId = target.OrgApp.IntuneAppId,
                AssignedGroupId = target.OrgApp.AssignedGroupId,
                CompanyPortalGroupId = target.OrgApp.CompanyPortalGroupId,
                IsResolved = true
            };

            // The setter lambdas write into this status's own flags, so one ApplyGroupCheck serves
            // both group kinds.
            ApplyGroupCheck(status, target.AzureObjectId, target.OrgApp.AssignedGroupId, "Required",
                isMember => status.IsRequiredGroupMember = isMember);
            ApplyGroupCheck(status, target.AzureObjectId, target.OrgApp.CompanyPortalGroupId, "Company Portal",
                isMember => status.IsCompanyPortalGroupMember = isMember);

            statuses.Add(status);
        }

        return statuses;
    }

    /// <summary>
    /// Best-effort group name lookup. Swallows exceptions (logs a warning instead) and
    /// returns <c>null</c>, so the caller falls back to a default label.
    /// </summary>
    private async Task<string> SafeGetGroupNameAsync(MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings o365Settings, Guid groupId)
    {
        try
        {
            // The group id string is passed to the same proxy lookup the resolvers use with names.
            // Only DisplayName is read from the result.
            var group = await mos.GetMicrosoft365GroupAsync(o365Settings, groupId.ToString());
            return group?.DisplayName;
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"Could not fetch name of group {groupId}: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Best-effort transitive-members fetch for a group. Returns <c>(null, reason)</c> on
    /// failure so the caller can mark the status non-resolved and surface the underlying
    /// reason text.
    /// </summary>
    private async Task<(HashSet<string> Set, string Error)> SafeGetGroupMembersAsync(MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings o365Settings, Guid groupId)
    {
        try
        {
            // A null id list becomes an empty set, and null or empty ids are dropped. An empty
            // group therefore yields an empty set, while a failed fetch yields null.
            var ids = await mos.GetO365GroupTransitiveMemberIdsAsync(o365Settings, groupId.ToString());
            var set = new HashSet<string>((ids ?? []).Where(id => !string.IsNullOrEmpty(id)),
                StringComparer.OrdinalIgnoreCase);
            return (set, null);
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"Could not fetch members of group {groupId}: {ex.Message}");
            // The exception message is both logged and returned, so the status methods can show it
            // as the Note.
            return (null, ex.Message);
        }
    }

    /// <summary>
    /// Resolves <paramref name="groupId"/>'s transitive Azure object-id membership once,
    /// then adds the missing members from <paramref name="desiredAzureIds"/> (via
    /// <see cref="IntuneGroupMembershipOps.RetryAddAsync"/>) and removes every managed member
    /// (via <see cref="IntuneGroupMembershipOps.RetryRemoveAsync"/>) that is not in
    /// <paramref name="desiredAzureIds"/>.
    /// </summary>
    /// <remarks>
    /// <c>managedAzureIds</c> is the set of ids this reconcile is allowed to remove.
    /// Members in neither set are never removed.
    /// </remarks>
    private async Task ReconcileGroupMembership(OrgContext orgContext,
        Guid groupId, HashSet<string> desiredAzureIds, HashSet<string> managedAzureIds,
        string appName, string groupKind)
    {
        if (groupId == Guid.Empty)
        {
            return; // group was never created for this app assignment
        }

        // All returned values are transitive Azure object ids.
        var (currentAzureIds, _) = await SafeGetGroupMembersAsync(orgContext.Mos, orgContext.O365Settings, groupId);
        if (currentAzureIds == null)
        {
            return; // group unreachable — don't remove anyone
        }

        // Adds are computed against transitive membership, so a desired id already present through
        // a nested group is not added again directly.
        var toAdd = desiredAzureIds.Where(id => !currentAzureIds.Contains(id)).ToList();
        // Removal needs an id that is current and managed but not desired. With current {y, z},
        // managed {x, y} and desired {x}: x is added, y is removed, and z is kept because it is
        // unmanaged.
        var toRemove = currentAzureIds.Where(id => managedAzureIds.Contains(id) && !desiredAzureIds.Contains(id)).ToList();

        _taskManager.Write(
            $"{groupKind} group {groupId} for app {appName}: {currentAzureIds.Count} current member(s), {desiredAzureIds.Count} desired, {toAdd.Count} to add, {toRemove.Count} to remove");

        // Shared context text passed to every add and remove call for this group.
        var contextLog = $"app {appName}, {groupKind} group";
        // All adds run before any removal, one id at a time, each through the retrying helper.
        foreach (var azureId in toAdd)
        {
            await IntuneGroupMembershipOps.RetryAddAsync(orgContext.Mos, orgContext.O365Settings, groupId.ToString(),
                azureId, _taskManager, contextLog);
        }

        // Removals follow the adds, again one at a time. The membership read at the start is not
        // refreshed between the two loops.
        foreach (var azureId in toRemove)
        {
            await IntuneGroupMembershipOps.RetryRemoveAsync(orgContext.Mos, orgContext.O365Settings, groupId.ToString(),
                azureId, _taskManager, contextLog);
        }
    }
}
