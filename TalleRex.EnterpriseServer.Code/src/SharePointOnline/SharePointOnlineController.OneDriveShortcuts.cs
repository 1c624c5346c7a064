using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    /// <summary>
    /// The members of SharePointOnlineController that its interface and the other parts name:
    /// the OneDrive shortcut reads and overrides, the OneDrive retention setting, and the helpers of the shortcut
    /// sync and the permissions report.
    /// </summary>
    public partial class SharePointOnlineController
    {
        public string GetOneDriveShortcutName(int orgItemId, string siteUrl, Guid listId)
        {
            using (var db = _dbContextFactory.Create())
            {
                return db.SharepointOnlineOneDriveShortcuts
                    .FirstOrDefault(x => x.OrgItemId == orgItemId && x.SiteUrl == siteUrl && x.ListId == listId)?.Name;
            }
        }

        public ICollection<SharepointOnlineOneDriveShortcut> GetOneDriveShoutcuts(int orgItemId)
        {
            using (var db = _dbContextFactory.Create())
            {
                return db.SharepointOnlineOneDriveShortcuts.Where(x => x.OrgItemId == orgItemId).ToArray()
                    .Select(EsMapper.ToSharepointOnlineOneDriveShortcut).ToList();
            }
        }

        /// <summary>
        /// Stores (overriden) or drops (not overriden) the listed users' own shortcut name on the library's shortcut,
        /// creating the library's shortcut row under parentShourtcutName when there is none, then resyncs the library
        /// as SetOneDriveShortcut does.
        /// </summary>
        public void SetOneDriveShoutcutsOverride(int orgItemId, string siteUrl, Guid listId, string listName, string parentShourtcutName, string[] userPrincipalNames, bool overriden, string shourtcutName)
        {
            using (_taskManager.StartTask(TaskSource, "SetOneDriveShoutcutsOverride", orgItemId))
            {
                try
                {
                    shourtcutName = NormalizeOneDriveShortcutName(shourtcutName);
                    _taskManager.Write($"orgItemId: {orgItemId}, siteUrl: {siteUrl}, listName: {listName}, listId: {listId}, " +
                                       $"users: {string.Join(";", userPrincipalNames ?? [])}, overriden: {overriden}, name: {shourtcutName}");

                    using (var db = _dbContextFactory.Create())
                    {
                        var shortcut = db.SharepointOnlineOneDriveShortcuts.FirstOrDefault(x => x.OrgItemId == orgItemId && x.SiteUrl == siteUrl && x.ListId == listId);
                        var shortcutId = shortcut?.Id
                            ?? SetOneDriveShortcutInternal(orgItemId, siteUrl, listId, listName, parentShourtcutName);

                        foreach (var upn in userPrincipalNames ?? [])
                        {
                            var rows = db.SharepointOnlineOneDriveShortcutOverride
                                .Where(x => x.ShortcutId == shortcutId && x.UserPrincipalName == upn).ToArray();
                            db.SharepointOnlineOneDriveShortcutOverride.RemoveRange(rows);
                            if (overriden)
                            {
                                db.SharepointOnlineOneDriveShortcutOverride.Add(new SharepointOnlineOneDriveShortcutOverrideEntity
                                {
                                    ShortcutId = shortcutId,
                                    UserPrincipalName = upn,
                                    Name = shourtcutName
                                });
                            }
                        }

                        db.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }

            UpdateSharepointOnlineOneDriveShortcutsAsync(orgItemId, siteUrl, listId);
        }

        public int GetSharePointOneDriveRetentionDays(int itemId)
        {
            using (_taskManager.StartTask(TaskSource, "GET_ONEDRIVE_RETENTION_DAYS", itemId))
            {
                try
                {
                    return GetMOService(itemId).GetSharePointOneDriveRetentionDays(GetGetO365SettingsFixed(itemId));
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public void SetSharePointOneDriveRetentionDays(int itemId, int retentionDays)
        {
            using (_taskManager.StartTask(TaskSource, "SET_ONEDRIVE_RETENTION_DAYS", itemId))
            {
                try
                {
                    _taskManager.WriteParameter("retentionDays", retentionDays);
                    GetMOService(itemId).SetSharePointOneDriveRetentionDays(GetGetO365SettingsFixed(itemId), retentionDays);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Resyncs one library's shortcuts in the background, so the permission or name change that called it
        /// returns without waiting for every user's OneDrive.
        /// </summary>
        private Task UpdateSharepointOnlineOneDriveShortcutsAsync(int orgItemId, string siteUrl, Guid listId)
        {
            return Task.Run(() =>
            {
                try
                {
                    UpdateSharepointOnlineOneDriveShortcuts(orgItemId, siteUrl, listId);
                }
                catch (Exception ex)
                {
                    using (_taskManager.StartTask(TaskSource, "UpdateSharepointOnlineOneDriveShortcuts", orgItemId))
                    {
                        _taskManager.WriteError(ex, $"[Org: {orgItemId}, Site: {siteUrl}, List: {listId}] Shortcut sync failed. {KindMarker(ex)} [src: {SourceMarker()}]");
                    }
                }
            });
        }

        /// <summary>
        /// The library is gone (its permissions cannot be read): the users' OneDrive shortcuts to it are removed and
        /// the library's shortcut configuration is marked deleted (TalleRex.EnterpriseServer.DataBase migration 4939's logical delete).
        /// </summary>
        private void MarkOneDriveShortcutLibraryDeleted(int orgItemId, string siteUrl, Guid listId, string listName,
            MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings, bool findErrorsOnly, ExternalLog log)
        {
            var message = $"[Site: {siteUrl}, List: {listName ?? listId.ToString()}] The library no longer exists; its OneDrive shortcuts are removed.";
            _taskManager.WriteWarning($"{message} [src: {SourceMarker()}]");
            log.Warning(message);

            if (findErrorsOnly)
                return;

            using (var db = _dbContextFactory.Create())
            {
                var shortcut = db.SharepointOnlineOneDriveShortcuts.FirstOrDefault(x => x.OrgItemId == orgItemId && x.SiteUrl == siteUrl && x.ListId == listId);
                if (shortcut == null)
                    return;

                foreach (var user in db.SharepointOnlineOneDriveShortcutUsers.Where(x => x.ShortcutId == shortcut.Id).ToArray())
                {
                    try
                    {
                        mos.DeleteOneDriveSharepointShortcut(o365Settings, user.UserPrincipalName, user.DriveItemId);
                        db.SharepointOnlineOneDriveShortcutUsers.Remove(user);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"[Site: {siteUrl}, List: {listName}, UPN: {user.UserPrincipalName}] Shortcut \"{user.ShortcutName}\" deleting failed. {KindMarker(ex)} [src: {SourceMarker()}]");
                        log.Error($"[Site: {siteUrl}, List: {listName}, UPN: {user.UserPrincipalName}] Shortcut \"{user.ShortcutName}\" deleting failed: {ex.Message}");
                    }
                }

                shortcut.DeletedAt ??= DateTime.UtcNow;
                db.SaveChanges();
            }
        }

        /// <summary>The user has no OneDrive yet: the agent reports its personal site (mysite) missing.</summary>
        private static bool IsOneDriveNotProvisioned(Exception ex)
        {
            var message = ex?.ToString() ?? "";
            return message.Contains("mysite", StringComparison.OrdinalIgnoreCase)
                   || message.Contains("not provisioned", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>HTTP 409 "nameAlreadyExists": a shortcut folder of that name stands in OneDrive already.</summary>
        private static bool IsUnrecoverableGhostShortcut(Exception ex)
        {
            return (ex?.ToString() ?? "").Contains("nameAlreadyExists", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The cause of an access failure a retry cannot resolve (a locked OneDrive, HTTP 423; access denied, HTTP
        /// 403), or null for any other failure.
        /// </summary>
        private static string GetUnresolvableAccessReason(Exception ex)
        {
            var message = ex?.ToString() ?? "";
            if (message.Contains("(423)") || message.Contains("resourceLocked", StringComparison.OrdinalIgnoreCase)
                || message.Contains(" Locked", StringComparison.Ordinal))
                return "The user's OneDrive is locked (HTTP 423).";
            if (message.Contains("(403)") || message.Contains("accessDenied", StringComparison.OrdinalIgnoreCase))
                return "Access is denied (HTTP 403).";
            return null;
        }

        /// <summary>
        /// Writes the warning once per user and run: a locked OneDrive is kept in lockedOneDrives, so the other
        /// libraries of the run skip that user with the same message.
        /// </summary>
        private void ReportUnresolvableAccess(Exception ex, string upn, string message, ConcurrentDictionary<string, string> lockedOneDrives, ExternalLog log)
        {
            var reason = GetUnresolvableAccessReason(ex);
            if (reason != null && reason.Contains("423") && !lockedOneDrives.TryAdd(upn, reason))
                return;

            _taskManager.WriteWarning($"{message} Detail: {ex.Message} {KindMarker(ex)} [src: {SourceMarker()}]");
            log.Warning(message);
        }

        private static string KindMarker(Exception ex) => $"[kind: {ex?.GetType().Name}]";

        private static string ProviderTrace(Exception ex) =>
            ex?.InnerException == null ? "" : $" [provider: {ex.InnerException.Message}]";

        private static string SourceMarker([CallerMemberName] string member = "") => member;

        /// <summary>
        /// Each document library of the site with its permissions (group members included), for the permissions
        /// report; a library whose permissions cannot be read comes with none.
        /// </summary>
        private Dictionary<SiteList, List<LibraryUserPermission>> GetSiteListsPermissions(int orgItemId, SharePointOnlineSiteCollection site)
        {
            var result = new Dictionary<SiteList, List<LibraryUserPermission>>();
            foreach (var list in GetSiteContexts(orgItemId, site.Url).Where(sl => sl.Type == "DocumentLibrary"))
            {
                try
                {
                    result[list] = GetListUserPermissionsRecursive(orgItemId, site.Url, list.Id, true, false) ?? new List<LibraryUserPermission>();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"[Org: {orgItemId}, Site: {site.Url}, List: {list.Id}] Reading library permissions failed. {KindMarker(ex)} [src: {SourceMarker()}]");
                    result[list] = new List<LibraryUserPermission>();
                }
            }

            return result;
        }

        private static void AppendColumns(Columns columns, List<double> widths)
        {
            for (var i = 0; i < widths.Count; i++)
                columns.AppendChild(new Column { Min = (uint)(i + 1), Max = (uint)(i + 1), Width = widths[i], CustomWidth = true });
        }
    }
}
