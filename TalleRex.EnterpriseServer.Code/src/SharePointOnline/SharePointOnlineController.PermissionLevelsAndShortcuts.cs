using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    public partial class SharePointOnlineController : ISharePointOnlineController
    {
        /// <summary>
        /// Grants the role on the list, then resyncs the shortcuts for that list so they reflect
        /// the new permissions.
        /// </summary>
        public void AddListUserPermissionLevel(int itemId, string siteUrl, string userPrincipalName,
            Guid listId, RoleDefinition roleDefinition)
        {
            _taskManager.RunActionInsideTask(TaskSource, "Add_List_User_Permission_Level",
                () =>
                {
                    var mos = GetMOService(itemId);
                    var o365Settings = GetGetO365SettingsFixed(itemId);

                    mos.AddListUserPermissionLevel(o365Settings, siteUrl, userPrincipalName,
                        listId, roleDefinition);
                    _taskManager.WriteParameter("userPrincipalName", userPrincipalName);
                    _taskManager.WriteParameter("roleDefinition",
                        PermissionsHelper.GetName(roleDefinition));
                    // Runs after the permission change so the resync reads the updated state.
                    UpdateSharepointOnlineOneDriveShortcutsAsync(itemId, siteUrl, listId);
                });
        }

        /// <summary>
        /// Revokes the role and resyncs the shortcuts for that list, in the same order as the
        /// grant.
        /// </summary>
        public void RemoveListUserPermissionLevel(int itemId, string siteUrl, string userPrincipalName,
            Guid listId, RoleDefinition roleDefinition)
        {
            _taskManager.RunActionInsideTask(TaskSource, "Remove_List_User_Permission_Level",
                () =>
                {
                    var mos = GetMOService(itemId);
                    var o365Settings = GetGetO365SettingsFixed(itemId);

                    mos.RemoveListUserPermissionLevel(o365Settings, siteUrl, userPrincipalName,
                        listId, roleDefinition);
                    _taskManager.WriteParameter("userPrincipalName", userPrincipalName);
                    _taskManager.WriteParameter("roleDefinition",
                        PermissionsHelper.GetName(roleDefinition));
                    UpdateSharepointOnlineOneDriveShortcutsAsync(itemId, siteUrl, listId);
                });
        }

        [Obsolete]
        private int RecalculateStorageMaxSize(int size, int packageId)
        {
            return -1;
        }

        private void UpdateOrganization(Organization organization)
        {
            _packageController.UpdatePackageItem(organization);
        }

        /// <summary>
        /// Returns null when the organisation item does not exist; callers here call it without a
        /// null check.
        /// </summary>
        private MicrosoftOnlineServicesProxy GetMOService(int itemId)
        {
            var org = (Organization)_packageController.GetPackageItem(itemId);

            if (org == null)
            {
                return null;
            }

            var serviceId = _microsoftOnlineServicesController.GetMosServiceId(org.PackageId);
            return _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId);
        }

        /// <summary>
        /// Saves the shortcut first so the sync and the reconcile step that follow see the new
        /// entry.
        /// </summary>
        public void SetOneDriveShortcut(int orgItemId, string siteUrl, Guid listId, string listName, string name)
        {
            SetOneDriveShortcutInternal(orgItemId, siteUrl, listId, listName, name);
            UpdateSharepointOnlineOneDriveShortcutsAsync(orgItemId, siteUrl, listId);
            _organizationController.ReconcileRepairOneDriveShortcutsTaskForOrg(orgItemId);
        }

        private static string NormalizeOneDriveShortcutName(string name)
        {
            return name?.Trim();
        }

        /// <summary>
        /// Returns the inserted or updated shortcut item id.
        /// </summary>
        public int SetOneDriveShortcutInternal(int orgItemId, string siteUrl, Guid listId, string listName,
            string name)
        {
            using (_taskManager.StartTask(TaskSource, "SetOneDriveShortcut", orgItemId))
            {
                try
                {
                    // Normalized before logging and saving, so the stored and logged name have no
                    // surrounding whitespace; null stays null.
                    name = NormalizeOneDriveShortcutName(name);
                    _taskManager.Write($"orgItemId: {orgItemId}, siteUrl: {siteUrl}, listName: {listName}, " +
                                       $"listId: {listId}, name: {name}");

                    using (var db = _dbContextFactory.Create())
                    {
                        var item = db.SharepointOnlineOneDriveShortcuts.Where(x => x.OrgItemId == orgItemId
                                                                                   && x.SiteUrl == siteUrl
                                                                                   && x.ListId == listId)
                            .FirstOrDefault();

                        if (item != null)
                        {
                            item.Name = name;
                            db.SharepointOnlineOneDriveShortcuts.Update(item);
                        }
                        else
                        {
                            item = new SharepointOnlineOneDriveShortcutsEntity
                            {
                                ListName = listName,
                                ListId = listId,
                                Name = name,
                                SiteUrl = siteUrl,
                                OrgItemId = orgItemId
                            };
                            db.SharepointOnlineOneDriveShortcuts.Add(item);
                        }

                        // The id is read after SaveChanges because a new entity gets its id on
                        // save.
                        db.SaveChanges();

                        return item.Id;
                    }
                }
                catch (Exception ex)
                {
                    // The error is written to the task log and then rethrown to the caller.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

#if SPO_REPAIR_OLD // a second copy of RepairSharepointOnlineOneDriveShortcuts; .PermissionsReport holds the one built
        /// <summary>
        /// Checks every saved OneDrive shortcut of the organisation and returns the problems as a
        /// log instead of throwing them one by one; findErrorsOnly keeps missing or failing lists
        /// out of the returned log.
        /// </summary>
        public async Task<ExternalLog> RepairSharepointOnlineOneDriveShortcuts(int orgItemId, bool findErrorsOnly)
        {
            var log = new ExternalLog();

            // Reset before the task starts so a value left over from an earlier run is not shown.
            _taskManager.ProgressReady = 0;

            using (_taskManager.StartTask(TaskSource, "REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUT",
                       orgItemId, null, null, true, out var taskId))
            {
                try
                {
                    var packageId = _organizationController.GetOrganizationById(orgItemId).PackageId;
                    _taskManager.Write($"packageId: {packageId}");

                    var org = (Organization)_packageController.GetPackageItem(orgItemId);
                    var o365Settings = GetGetO365SettingsFixed(orgItemId);

                    var affectedUsers = new HashSet<string>();

                    var entries = GetAllOneDriveShortcutEntries(orgItemId);

                    // An empty or null entry list skips the checks, so total is never zero when it
                    // is used as a divisor.
                    if (entries != null && entries.Count > 0)
                    {
                        var caml = "<View><RowLimit>1</RowLimit></View>";
                        var mos = GetMOService(orgItemId);

                        var total = (double)entries.Count;
                        var processed = 0.0;

                        var licensedUserIds = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                        var lockObject = new object();

                        // Runs the shortcut update first, which fills affectedUsers and
                        // licensedUserIds; both collections must be populated before the loop
                        // below reads them.
                        await UpdateSharepointOnlineOneDriveShortcutsAsync(orgItemId, false, true, true,
                            affectedUsers, licensedUserIds, false, taskId);

                        foreach (var entry in entries)
                        {
                            // A lookup failure for one entry is recorded and the loop continues
                            // with the next entry.
                            try
                            {
                                var list = mos.GetListFromUrl(o365Settings, entry.SiteUrl, entry.ListId,
                                    entry.ListName, caml);

                                // A list lookup that returns null means the shortcut points to a
                                // location that no longer resolves; it is reported only when
                                // findErrorsOnly is false.
                                if (list == null && !findErrorsOnly)
                                {
                                    log.AddException(new BusinessException(
                                        $"One Drive location not found: {entry.ListName}, site: {entry.SiteUrl}\n" +
                                        $"List ID: {entry.ListId}. Administrators: {string.Join("; ", affectedUsers)}"));
                                }
                            }
                            catch (Exception ex)
                            {
                                if (!findErrorsOnly)
                                {
                                    log.AddException(new Exception(
                                        $"Error validation OneDrive shortcut: {entry.ListName}, site: {entry.SiteUrl}" +
                                        $"List ID: {entry.ListId}. Administrators: {string.Join("; ", affectedUsers)}",
                                        ex));
                                }
                            }

                            // Each affected user is checked against the current entry in parallel,
                            // so every failure is caught and only written to the task log; one
                            // user's error never stops the other users or the remaining entries.
                            Parallel.ForEach(affectedUsers, affectedUser =>
                            {
                                try
                                {
                                    var logAffectedUser =
                                        mos.CheckUserListPermission(o365Settings, entry.SiteUrl, entry.ListId, affectedUser);

                                    if (!logAffectedUser.IsSuccess)
                                    {
                                        foreach (var logErrorCode in logAffectedUser.ErrorCodes)
                                        {
                                            var errorMessage = $"{logErrorCode}";

                                            _taskManager.Write($"TODO Warnings case ERROR: {errorMessage} " +
                                                               $"User: {affectedUser}");
                                        }
                                    }
                                    else
                                    {
                                        _taskManager.Write(
                                            $"No issues found, permissions verification completed for " +
                                            $"user: :{affectedUser}");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.Write(ex);
                                    _taskManager.Write($"Error checking user permissions: {affectedUser}");
                                }
                            });

                            // The counter is updated under the lock. With 4 entries, progress
                            // moves 0.25, 0.5, 0.75, 1.0.
                            lock (lockObject)
                            {
                                processed++;
                                _taskManager.ProgressReady = processed  / total;
                            }
                        }
                    }
                    else
                    {
                        _taskManager.Write("TODO: Entries count is 0");
                    }

                    // Runs after all entries are processed, and also when the organisation has no
                    // entries.
                    _organizationController.ReconcileRepairOneDriveShortcutsTaskForOrg(orgItemId);
                    // Forces progress to complete even when there were no entries to divide by.
                    _taskManager.ProgressReady = 1;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }

            return log;
        }

#endif
        public void UpdateSharepointOnlineOneDriveShortcuts(int orgItemId, string siteUrl, Guid listId)
        {
            // Runs the full overload with a fresh case-insensitive dictionary, so no licensed-user
            // data is kept between calls.
            UpdateSharepointOnlineOneDriveShortcuts(orgItemId, siteUrl, listId, null, false, false, true, new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase));
            return;
        }
        
    }
}
