/*
 * Reads the permissions on a SharePoint Online list for an organization item by calling the
 * provider service from GetMOService, using the item's O365 settings and its Office 365 accounts
 * from the Exchange controller. GetPermissionReadAccounts builds the account set, with duplicates
 * removed, that most reads pass to the provider. The recursive read and the group-member read then
 * join the provider results with the OneDrive shortcut rows stored for the same org, site URL and
 * list id. Those rows mark which users have a shortcut override, and the recursive read also adds
 * each user's last shortcut sync status. Failures are written to the task log and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.Core.Common;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.StorageSpaces;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    public partial class SharePointOnlineController : ISharePointOnlineController
    {
        /// <summary>
        /// Always queries User, SharedMailbox, Room, Equipment and Mailbox accounts, then each type
        /// in groupTypes. Only O365 accounts are kept, and there is one entry per AccountId. If an
        /// account with id 5 comes back under both User and Mailbox, the User copy is kept, because
        /// grouping keeps source order and First takes the earliest match.
        /// </summary>
        private TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] GetPermissionReadAccounts(int itemId, params TalleRex.Providers.Base.HostedSolution.ExchangeAccountType[] groupTypes)
        {
            return (from t in new[]
            {
                ExchangeAccountType.User,
                ExchangeAccountType.SharedMailbox,
                ExchangeAccountType.Room,
                ExchangeAccountType.Equipment,
                ExchangeAccountType.Mailbox
            }.Concat(groupTypes)
                from a in _exchangeServerController.GetAccounts(itemId, t, true)
                where a.IsO365Account
                group a by a.AccountId
                into g
                select g.First()).ToArray();
        }

        /// <summary>
        /// Public form that always writes the provider's log to the task log.
        /// </summary>
        public List<TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.LibraryUserPermission> GetListUserPermissions(int itemId, string siteUrl, string listName)
        {
            return GetListUserPermissions(itemId, siteUrl, listName, true);
        }

        /// <summary>
        /// Looks up the list by name and returns the provider's entries unchanged, with no shortcut
        /// or member handling; extendedLog only decides whether the provider log is copied.
        /// </summary>
        private List<TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.LibraryUserPermission> GetListUserPermissions(int itemId, string siteUrl, string listName, bool extendedLog)
        {
            using (_taskManager.StartTask(SharePointOnlineController.TaskSource, "Get_List_User_Permissions"))
            {
                try
                {
                    var mos = this.GetMOService(itemId);
                    var settings = this.GetGetO365SettingsFixed(itemId);
                    // Distribution lists are added to the base account types so that group
                    // principals on the list can be matched as well as users.
                    var accounts = GetPermissionReadAccounts(itemId, ExchangeAccountType.DistributionList);
                    var result =
                        mos.GetListUserPermissions(settings, siteUrl, accounts, listName);

                    if (extendedLog)
                        _taskManager.Write(result.Log, null, false, "ExternalLog:");

                    return result.Result.ToList();
                }
                catch (global::System.Exception ex)
                {
                    // The error is logged inside the task scope and rethrown unchanged, so callers
                    // still see the original exception.
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads by list id and skips loading group members. A null result means the library was
        /// not found, and that case is turned into an exception. The InvalidOperationException is
        /// raised inside the try, so it also passes through the catch and gets the same org, site
        /// and list context in its message.
        /// </summary>
        public List<TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.LibraryUserPermission> GetListUserPermissionsRecursive(int itemId, string siteUrl, Guid id)
        {
            try
            {
                return GetListUserPermissionsRecursive(itemId, siteUrl, id, false, true, true) 
                    ?? throw new InvalidOperationException($"The library '{id}' no longer exists on site '{siteUrl}'.");
            }
            catch (Exception ex)
            {
                // WriteError returns the exception to throw, so the rethrown exception carries the
                // context message built here.
                throw _taskManager.WriteError(ex,
                    $"[Org: {itemId}, Site: {siteUrl}, List: {id}] Reading library permissions failed. {KindMarker(ex)}{ProviderTrace(ex)} [src: {SourceMarker()}]");
            }
        }

        /// <summary>
        /// Returns the same account set the permission reads use, including distribution lists, so
        /// callers can resolve principals against it.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] GetO365AccountsForPermissions(int orgItemId)
        {
            using (var ctx = _dbContextFactory.Create())
            {
                // The account read runs inside OpenCryptoKey on a fresh context, and the lambda's
                // result becomes the return value; the context is disposed afterwards.
                return ctx.OpenCryptoKey(c => this.GetPermissionReadAccounts(orgItemId,
                    TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.DistributionList));
            }
        }

        /// <summary>
        /// Returns null when the provider finds no list. includeAllMembers is passed through to
        /// member loading and has no effect when skipMembers is true. The stopwatch is restarted
        /// after each stage, so every timing written to the task log covers only that stage.
        /// </summary>
        private List<TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.LibraryUserPermission> GetListUserPermissionsRecursive(int orgItemId, string siteUrl, Guid id,
            bool includeAllMembers, bool extendedLog, bool skipMembers = false)
        {
            using (_taskManager.StartTask(SharePointOnlineController.TaskSource, "GetListUserPermissionsRecursive"))
            {
                var sw = Stopwatch.StartNew();

                var mos = this.GetMOService(orgItemId);
                var settings = this.GetGetO365SettingsFixed(orgItemId);
                _taskManager.Write($"GetMOService + GetSettings: {sw.Elapsed}");
                sw.Restart();

                using (var dbContext = _dbContextFactory.Create())
                {
                    var accounts = dbContext.OpenCryptoKey(c =>
                        GetPermissionReadAccounts(orgItemId, ExchangeAccountType.DistributionList));
                    _taskManager.Write($"GetAccounts (DbContext): {sw.Elapsed}, count: {accounts.Length}");
                    sw.Restart();

                    // At most one shortcut is used for an org, site URL and list id; without one,
                    // the overrides and sync statuses below are empty and every entry gets
                    // ShortcutOverrideEnabled false.
                    var shoutcut = dbContext.SharepointOnlineOneDriveShortcuts.FirstOrDefault(x =>
                        x.OrgItemId == orgItemId
                        && x.SiteUrl == siteUrl
                        && x.ListId == id
                    );
                    var shortcutOverrides = shoutcut is null
                        ? Array.Empty<SharepointOnlineOneDriveShortcutOverrideEntity>()
                        : dbContext.SharepointOnlineOneDriveShortcutOverride
                            .Where(x => x.ShortcutId == shoutcut.Id).ToArray();

                    // Keys are lower-cased UPNs so the lookup below ignores case; ToDictionary
                    // needs at most one status row per user for this shortcut.
                    var syncStatuses = shoutcut is null
                        ? new Dictionary<string, SharepointOnlineOneDriveShortcutSyncStatusEntity>()
                        : dbContext.SharepointOnlineOneDriveShortcutSyncStatus.Where(x =>
                                x.ShortcutId == shoutcut.Id)
                            .ToArray()
                            .ToDictionary(x => x.UserPrincipalName.ToLower(), x => x);
                    // The last sync result of the entry's user, when the shortcut sync stored one.
                    void CheckUserPermissionSyncStatus(LibraryUserPermission p)
                    {
                        // Entries with no UPN or no stored status keep whatever sync fields the
                        // provider set.
                        if (p.UserPrincipalName == null || !syncStatuses.TryGetValue(p.UserPrincipalName.ToLower(), out var st)) return;
                        p.ShortcutSyncStatus = st.Status;
                        p.ShortcutSyncMessage = st.Message;
                        p.ShortcutSyncDate = st.LastSyncDate;
                    }
                    _taskManager.Write($"DB shortcuts/overrides: {sw.Elapsed}");
                    sw.Restart();

                    var result = mos.GetListUserPermissionsById(settings, siteUrl, accounts, id);
                    _taskManager.Write($"GetListUserPermissionsById (provider): {sw.Elapsed}");
                    if (extendedLog)
                        _taskManager.Write(result.Log, null, false, "ExternalLog:");

                    // The null is passed up unchanged; the public wrapper turns it into an
                    // exception.
                    if (result.Result == null) return null;
                    var resultList = result.Result.ToList();

                    // With skipMembers, group entries are returned without members, so the
                    // override loop below sees an empty member array for them.
                    if (skipMembers)
                    {
                        foreach (var p in resultList.Where(p =>
                                     p.MemberType == MemberType.SharePointGroup ||
                                     p.MemberType == MemberType.AzureAdGroup))
                        {
                            // clear group members as we do not need them 
                            p.Members = null;
                        }
                    }
                    else
                    {
                        // Only group entries that have a User and whose members the provider did
                        // not already return are loaded.
                        var toLoadMembers = resultList.Where(p => p.Members == null && p.User != null &&
                                                                  (p.MemberType == MemberType.SharePointGroup ||
                                                                   p.MemberType == MemberType.AzureAdGroup)).ToArray();
                        if (toLoadMembers.Length > 0)
                        {
                            // All member loads run at the same time and block until every one
                            // finishes; GetResult rethrows the first failure itself rather than an
                            // AggregateException.
                            Task.WhenAll(toLoadMembers.Select(d =>
                                d.LoadMembers(mos, settings, accounts, includeAllMembers))).GetAwaiter().GetResult();
                        }
                    }

                    // Overrides are matched by UPN without regard to case, both for each entry and
                    // for each of its members, so a user reached through a group is marked the
                    // same as a direct user.
                    foreach (var permission in resultList)
                    {
                        var s = shortcutOverrides.FirstOrDefault(x => x.UserPrincipalName.EqualsCI(permission.UserPrincipalName));
                        permission.ShortcutOverrideEnabled = s is not null;
                        permission.OverridenShortcutName = s?.Name;
                        CheckUserPermissionSyncStatus(permission);

                        // A null member list is treated as empty, which covers skipped groups and
                        // non-group entries.
                        var members = permission.Members ?? [];
                        for (var i = 0; i < members.Length; i++)
                        {
                            var member = members[i];
                            var memberShortcut = shortcutOverrides.FirstOrDefault(x =>
                                x.UserPrincipalName.EqualsCI(member.UserPrincipalName));
                            member.ShortcutOverrideEnabled = memberShortcut is not null;
                            member.OverridenShortcutName = memberShortcut?.Name;
                            CheckUserPermissionSyncStatus(member);
                        }
                    }

                    return resultList;
                }
            }
        }

        /// <summary>
        /// Returns the members of the named O365 group that match the org's O365 User or
        /// SharedMailbox accounts by UPN. Each member gets the caller's permissionLevels and any
        /// shortcut override, but no sync status.
        /// </summary>
        public List<TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.LibraryUserPermission> GetGroupMembersWithOverrides(int orgItemId, string siteUrl,
            Guid listId, string groupDisplayName, List<RoleDefinition> permissionLevels)
        {
            using (_taskManager.StartTask(SharePointOnlineController.TaskSource, "GetGroupMembersWithOverrides"))
            {
                try
                {
                    var mos = this.GetMOService(orgItemId);
                    var settings = this.GetGetO365SettingsFixed(orgItemId);
                    var accounts = _exchangeServerController.GetAccounts(orgItemId,
                            ExchangeAccountType.User, true)
                        .Union(_exchangeServerController.GetAccounts(orgItemId,
                            ExchangeAccountType.SharedMailbox, true)).Where(a => a.IsO365Account).ToArray();

                    // Members whose UPN matches none of the accounts above, and any distribution
                    // lists, are dropped.
                    var permissions = mos.GetO365GroupMembers(settings, groupDisplayName).Where(x =>
                            x.AccountType != ExchangeAccountType.DistributionList && accounts.Any(acc =>
                                acc.UserPrincipalName.EqualsCI(x.UserPrincipalName)))
                        .Select(x => new LibraryUserPermission()
                        {
                            User = x,
                            PermissionLevels = permissionLevels,
                            MemberType = x.AccountType != ExchangeAccountType.DistributionList
                                ? MemberType.User
                                : MemberType.SharePointGroup
                        }).ToList();

                    using (var dbContext = _dbContextFactory.Create())
                    {
                        var shortcut =
                            dbContext.SharepointOnlineOneDriveShortcuts.FirstOrDefault(x =>
                                x.OrgItemId == orgItemId
                                && x.SiteUrl == siteUrl
                                && x.ListId == listId
                            );
                        // With no shortcut row for this org, site and list, every member ends up
                        // with ShortcutOverrideEnabled false and a null override name.
                        var shortcutOverrides = shortcut is null
                            ? Array.Empty<SharepointOnlineOneDriveShortcutOverrideEntity>()
                            : dbContext.SharepointOnlineOneDriveShortcutOverride
                                .Where(x => x.ShortcutId == shortcut.Id).ToArray();

                        foreach (var member in permissions)
                        {
                            var memberShortcut = shortcutOverrides.FirstOrDefault(x =>
                                x.UserPrincipalName.EqualsCI(member.UserPrincipalName));
                            member.ShortcutOverrideEnabled = memberShortcut is not null;
                            member.OverridenShortcutName = memberShortcut?.Name;
                        }

                        return permissions;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Resolves userPrincipalName to one org account and returns only that principal's
        /// permissions. If no account matches, a null user is passed to the provider. Unlike the
        /// list reads, this one always copies the provider log.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.LibraryUserPermission GetListOneUserPermissions(int itemId, string userPrincipalName, string siteUrl, Guid listId)
        {
            using (_taskManager.StartTask(SharePointOnlineController.TaskSource, "Get_List_OneUser_Permissions"))
            {
                try
                {
                    var mos = this.GetMOService(itemId);
                    var settings = this.GetGetO365SettingsFixed(itemId);
                    // Team accounts are added to the base types so that group principals given in
                    // claim form can be resolved.
                    var accounts = GetPermissionReadAccounts(itemId, ExchangeAccountType.DistributionList, ExchangeAccountType.Team);
                    // SharePoint user types are matched on UPN. Team accounts are matched on a
                    // claim string built from the account's AzureObjectId, and every other type on
                    // a tenant claim string built the same way, so the caller must pass the
                    // matching claim for group principals.
                    var user = accounts.FirstOrDefault(u => u.AccountType.IsSharePointUserType()
                        ? u.UserPrincipalName.EqualsCI(userPrincipalName)
                        : u.AccountType == ExchangeAccountType.Team
                            ? userPrincipalName.EqualsCI($"c:0o.c|federateddirectoryclaimprovider|{u.AzureObjectId}")
                            : userPrincipalName.EqualsCI($"c:0t.c|tenant|{u.AzureObjectId}"));
                    var result = mos.GetListOneUserPermissions(settings, siteUrl, user, listId);

                    _taskManager.Write(result.Log, null, false, "ExternalLog:");

                    return result.Result;
                }
                catch (global::System.Exception ex)
                {
                   _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
    }
}
