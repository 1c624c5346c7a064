/*
 * Brings one SharePoint library's OneDrive shortcuts, for each user who has access to it, into
 * line with the names stored for that library and its per-user overrides. Users with access are
 * found from the library's permissions. They are compared with the stored per-user rows, and each
 * difference becomes an add, a rename or a delete through the provider returned by GetMOService.
 * Each successful provider call is followed by a database save. Stored users who no longer have
 * access are then removed. Last, the per-user sync status rows are replaced with the results of
 * this run. A named mutex serializes runs for the same library, and lockedOneDrives is shared
 * state that is read during the run and handed on when an access error is reported.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    public partial class SharePointOnlineController : ISharePointOnlineController
    {
        /// <summary>
        /// repeirMode limits the run to adding shortcuts that are missing; renames and deletes of
        /// stored shortcuts are skipped. findErrorsOnly logs every planned change but calls no
        /// provider write and saves nothing. The returned ExternalLog collects Info, Warning and
        /// Error lines for the caller.
        /// </summary>
        private ExternalLog UpdateSharepointOnlineOneDriveShortcuts(int orgItemId, string siteUrl, Guid listId, string listName, bool repeirMode, bool findErrorsOnly, bool extendedLogs, ConcurrentDictionary<string, string> lockedOneDrives)
        {
            using (var task = _taskManager.StartTask(TaskSource, "UpdateSharepointOnlineOneDriveShortcuts"))
            {
                _taskManager.Write($"UpdateSharepointOnlineOneDriveShortcuts orgItemId: {orgItemId}, siteUrl: {siteUrl}, listId: {listId}, listName: {listName}");

                // The name is built from the org item, site URL and list id, so a named system
                // mutex holds runs for the same library apart, even across processes. Different
                // libraries do not block each other.
                var mutex = new Mutex(false, $"SharepointOnlineOneDriveShortcuts_{orgItemId}_{siteUrl}_{listId}");
                var log = new ExternalLog();

                try
                {
                    // WaitOne has no timeout, so a second run for the same library waits until the
                    // first one releases the mutex in the finally block.
                    mutex.WaitOne();

                    var resultObj = GetMOService(orgItemId);
                    var o365Settings = GetGetO365SettingsFixed(orgItemId);

                    // A null result is taken to mean the library no longer exists. An empty list
                    // is different: it makes every stored user an orphan, so their shortcuts are
                    // deleted further down.
                    List<LibraryUserPermission> permissions = GetListUserPermissionsRecursive(orgItemId, siteUrl, listId, false, extendedLogs, false);
                    if (permissions == null)
                    {
                        // findErrorsOnly is passed on, and the method returns at once. The finally
                        // block still releases the mutex.
                        MarkOneDriveShortcutLibraryDeleted(orgItemId, siteUrl, listId, listName, resultObj, o365Settings, findErrorsOnly, log);
                        return log;
                    }

                    // Users come from direct permissions and from the members of permission
                    // entries. Union and Distinct give each UPN once. Members with a null UPN
                    // are skipped, as a null key would make the ToDictionary call below throw.
                    var userPrincipalNames = permissions.Where(x => x.UserPrincipalName != null).Select(x => x.UserPrincipalName).Union(permissions.Where(x => x.Users != null).SelectMany(x => x.Users).Select(y => y.UserPrincipalName).Where(y => y != null)).Distinct();

                    using (var db = _dbContextFactory.Create())
                    {
                        // The library-level row gives the default shortcut name. When it is null,
                        // there are no stored users and no overrides, and the desired name for
                        // every user is null.
                        var shoutcut = db.SharepointOnlineOneDriveShortcuts.FirstOrDefault(x => x.OrgItemId == orgItemId && x.SiteUrl == siteUrl && x.ListId == listId);
                        var userShortcuts = shoutcut == null ? Array.Empty<SharepointOnlineOneDriveShortcutUsersEntity>() : db.SharepointOnlineOneDriveShortcutUsers.Where(x => x.ShortcutId == shoutcut.Id).ToArray();
                        // Each UPN may have at most one override per shortcut. A duplicate makes
                        // ToDictionary throw, and the outer catch reports that as a failure for
                        // the whole site.
                        var overrides = shoutcut == null ? new Dictionary<string, string>() : db.SharepointOnlineOneDriveShortcutOverride.Where(x => x.ShortcutId == shoutcut.Id).ToArray().ToDictionary(x => x.UserPrincipalName, x => x.ShortcutName);

                        // The same rule applies here: a UPN stored twice for this shortcut throws,
                        // and the whole library is reported as failed.
                        var currentUserSettings = userShortcuts.ToDictionary(x => x.UserPrincipalName, x => x);
                        // An override takes precedence over the library name. For example, if the
                        // library name is "Sales" and alice has the override "Team Sales", then
                        // alice is mapped to "Team Sales" and every other user is mapped to
                        // "Sales".
                        var toBe = userPrincipalNames.ToDictionary(x => x, x => overrides.ContainsKey(x) ? overrides[x] : (shoutcut == null ? null : shoutcut.ShortcutName));
                        // Status is 0 when the user is in sync or nothing was done, 1 when the
                        // user was skipped or a warning was raised, and 2 when an unexpected error
                        // occurred. Only users in the desired set get an entry; orphans never do.
                        var resultByUpn = new Dictionary<string, (byte Status, string Message)>();

                        foreach (var upn in toBe.Keys)
                        {
                            var userShortcutSettings = currentUserSettings.ContainsKey(upn) ? currentUserSettings[upn] : null;
                            var toBeShortcutName = toBe[upn];
                            var currentShortcutName = userShortcutSettings?.ShortcutName;

                            // Starting every user at 0 means users with no difference, and users
                            // skipped by repair mode, are still recorded as in sync.
                            resultByUpn[upn] = (0, null);

                            // Null and empty names count as equal. With no shortcut row, both
                            // sides are null, so nothing happens for that user. An add can
                            // therefore only be reached when the shortcut row exists, which is why
                            // shoutcut.Id is safe to read in the add branch.
                            if ((toBeShortcutName ?? "") != (currentShortcutName ?? ""))
                            {
                                // In repair mode, a user who already has a shortcut skips the
                                // locked check because the rename and delete branches below
                                // continue anyway. Only adds, or any change outside repair mode,
                                // are held back by a lock.
                                if (string.IsNullOrEmpty(currentShortcutName) || !repeirMode)
                                {
                                    // The user's OneDrive was already found locked (HTTP 423) in this run: report it
                                    // once and record the same message as this library's status instead of
                                    // re-attempting the write. The next run re-attempts it.
                                    if (lockedOneDrives.TryGetValue(upn, out var lockedMessage))
                                    {
                                        // For a delete, the desired name is empty, so the message
                                        // shows the current name instead.
                                        var shortcutDisplayName = string.IsNullOrEmpty(toBeShortcutName) ? currentShortcutName : toBeShortcutName;
                                        _taskManager.Write($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut \"{shortcutDisplayName}\" not attempted: the user's OneDrive is locked (HTTP 423), already reported in this run. [src: {SourceMarker()}]");
                                        resultByUpn[upn] = (1, $"[Site: {siteUrl}, List: {listName}, UPN: {upn}] {lockedMessage} Shortcut \"{shortcutDisplayName}\" skipped.");
                                        continue;
                                    }
                                }

                                try
                                {
                                    // Both names are non-empty and they differ, so this is a
                                    // rename. An example is a stored "Sales" when the desired name
                                    // is "Team Sales".
                                    if (!string.IsNullOrEmpty(currentShortcutName) && !string.IsNullOrEmpty(toBeShortcutName))
                                    {
                                        if (repeirMode)
                                        {
                                            continue;
                                        }

                                        _taskManager.Write($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut renaming from \"{currentShortcutName}\" to \"{toBeShortcutName}\"");

                                        // The provider rename runs before the row update, so a
                                        // failed rename leaves the old name stored and the
                                        // difference is found again on the next run.
                                        if (!findErrorsOnly)
                                        {
                                            resultObj.RenameOneDriveSharepointShortcut(o365Settings, upn, userShortcutSettings.DriveItemId, toBeShortcutName);
                                            userShortcutSettings.ShortcutName = toBeShortcutName;

                                            db.Update<SharepointOnlineOneDriveShortcutUsersEntity>(userShortcutSettings);
                                            db.SaveChanges();
                                        }

                                        log.Info($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut renamed from \"{currentShortcutName}\" to \"{toBeShortcutName}\"");
                                    }
                                    else if (string.IsNullOrEmpty(currentShortcutName))
                                    {
                                        // This is the add branch: the user has no stored shortcut
                                        // and a desired name exists.
                                        _taskManager.Write($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut \"{toBeShortcutName}\" adding");

                                        if (!findErrorsOnly)
                                        {
                                            userShortcutSettings = new SharepointOnlineOneDriveShortcutUsersEntity();
                                            userShortcutSettings.ShortcutId = shoutcut.Id;
                                            userShortcutSettings.UserPrincipalName = upn;
                                            // The row is first saved with the library's own name.
                                            // If the rename further down fails, the stored name
                                            // still differs from the desired one, so a later run
                                            // that is not in repair mode tries the rename again.
                                            userShortcutSettings.ShortcutName = listName;
                                            // The shortcut is created in OneDrive before the row
                                            // is saved, because the row needs the DriveItemId that
                                            // the provider returns.
                                            var driveItemId = resultObj.AddOneDriveSharepointShortcut(o365Settings, upn, toBeShortcutName, siteUrl, listId);
                                            userShortcutSettings.DriveItemId = driveItemId;
                                            db.Add<SharepointOnlineOneDriveShortcutUsersEntity>(userShortcutSettings);
                                            try
                                            {
                                                db.SaveChanges();
                                            }
                                            catch
                                            {
                                                // Removing the unsaved entity stops it being tracked as added, so
                                                // later saves in this context do not retry it.
                                                db.Remove<SharepointOnlineOneDriveShortcutUsersEntity>(userShortcutSettings);
                                                _taskManager.Write($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Failed to persist DriveItemId '{driveItemId}' for shortcut \"{toBeShortcutName}\"; deleting the OneDrive shortcut to avoid a ghost 409. [src: {SourceMarker()}]");
                                                try
                                                {
                                                    // When the row can't be saved, the OneDrive shortcut
                                                    // that was just created is deleted. Without a stored
                                                    // DriveItemId, a later add would hit the existing
                                                    // item and get a 409.
                                                    resultObj.DeleteOneDriveSharepointShortcut(o365Settings, upn, driveItemId);
                                                }
                                                catch (Exception rollbackEx)
                                                {
                                                    _taskManager.WriteError(rollbackEx, $"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Failed to roll back OneDrive shortcut '{driveItemId}' after DB persist failure. Manual cleanup may be required. {KindMarker(rollbackEx)} [src: {SourceMarker()}]");
                                                    log.Error($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] OneDrive shortcut '{driveItemId}' was created but could not be saved or removed. Manual cleanup may be required: {rollbackEx.Message}");
                                                }
                                                // Rethrowing sends the save failure to the per-user
                                                // catches below, so the user is recorded with the
                                                // matching status.
                                                throw;
                                            }

                                            // The rename runs only after the row with its
                                            // DriveItemId has been saved, so a rename failure
                                            // leaves a shortcut that is tracked and can be renamed
                                            // later.
                                            try
                                            {
                                                resultObj.RenameOneDriveSharepointShortcut(o365Settings, upn, driveItemId, toBeShortcutName);
                                                userShortcutSettings.ShortcutName = toBeShortcutName;

                                                db.Update<SharepointOnlineOneDriveShortcutUsersEntity>(userShortcutSettings);
                                                db.SaveChanges();
                                            }
                                            catch (Exception renameEx)
                                            {
                                                // The Add+Save already landed, so the user has the shortcut and its
                                                // DriveItemId is stored. The next run detects the name mismatch and
                                                // retries the rename. Treat as warning.
                                                var warningMessage = $"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut created and saved (id '{driveItemId}') but renaming to \"{toBeShortcutName}\" failed. It will be retried on the next run.";
                                                _taskManager.WriteWarning($"{warningMessage} Detail: {renameEx.Message} {KindMarker(renameEx)} [src: {SourceMarker()}]");
                                                log.Warning(warningMessage + " Detail: " + renameEx.Message);
                                                resultByUpn[upn] = (1, warningMessage);
                                            }
                                        }

                                        // This line is also logged when findErrorsOnly is set and
                                        // nothing was created. A rename failure above adds a
                                        // warning but still reaches this line.
                                        log.Info($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut \"{toBeShortcutName}\" added");
                                    }
                                    else
                                    {
                                        // Otherwise the current name is non-empty and the desired
                                        // name is empty, which is a delete. Repair mode never
                                        // deletes.
                                        if (repeirMode)
                                        {
                                            continue;
                                        }

                                        _taskManager.Write($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut \"{currentShortcutName}\" deleting");
                                        if (!findErrorsOnly)
                                        {
                                            // The provider delete runs before the row is removed.
                                            // If it throws, the row stays and the delete is tried
                                            // again on the next run.
                                            resultObj.DeleteOneDriveSharepointShortcut(o365Settings, upn, userShortcutSettings.DriveItemId);
                                            db.Remove<SharepointOnlineOneDriveShortcutUsersEntity>(userShortcutSettings);
                                            db.SaveChanges();
                                        }

                                        log.Info($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut \"{currentShortcutName}\" deleted");
                                    }
                                }
                                catch (Exception ex) when (IsOneDriveNotProvisioned(ex))
                                {
                                    // The user has no OneDrive at all (no license, or OneDrive never created): the shortcut can't
                                    // be applied yet. Nothing is stored for the user, so the next run retries and the shortcut
                                    // appears on its own once OneDrive shows up.
                                    var message = $"[Site: {siteUrl}, List: {listName}, UPN: {upn}] OneDrive is not provisioned for the user (mysite missing): the account either has no OneDrive/SharePoint license or has never signed in. Shortcut \"{toBeShortcutName}\" skipped - it will be created automatically once OneDrive appears.";
                                    // Nothing is written to the log here, only to the task output,
                                    // with status 1. Nothing is stored for the user, so a later
                                    // run tries again.
                                    _taskManager.Write($"{message} Detail: {ex.Message} {KindMarker(ex)} [src: {SourceMarker()}]");
                                    resultByUpn[upn] = (1, message);
                                }
                                catch (Exception ex) when (GetUnresolvableAccessReason(ex) != null)
                                {
                                    // Access that a retry can't resolve: the message carries the cause reported by
                                    // GetUnresolvableAccessReason.
                                    var unresolvableMessage = $"[Site: {siteUrl}, List: {listName}, UPN: {upn}] {GetUnresolvableAccessReason(ex)} Shortcut \"{toBeShortcutName}\" skipped.";
                                    // ReportUnresolvableAccess receives lockedOneDrives, the same
                                    // dictionary that the locked checks in both loops read later
                                    // in this run and in other calls that share it.
                                    ReportUnresolvableAccess(ex, upn, unresolvableMessage, lockedOneDrives, log);
                                    resultByUpn[upn] = (1, unresolvableMessage);
                                }
                                catch (Exception ex) when (IsUnrecoverableGhostShortcut(ex))
                                {
                                    // HTTP 409 "nameAlreadyExists" with no recoverable driveItem.id:
                                    // a stale, orphan shortcut folder exists in OneDrive and
                                    // cannot be deleted via the API - it will block any future
                                    // recreate of a shortcut with this name until the user
                                    // (or an IT admin) manually removes it.
                                    var ghostMessage = $"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut \"{toBeShortcutName}\" already exists in OneDrive as an unrecoverable ghost (409); its id was lost and cannot be recovered via Graph. The user must delete it in OneDrive so it can be re-created.";
                                    // Status 1 is set without any log line. The user has to act
                                    // before the next run can succeed.
                                    _taskManager.Write($"{ghostMessage} {KindMarker(ex)} [src: {SourceMarker()}]");
                                    resultByUpn[upn] = (1, ghostMessage);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.WriteError(ex, $"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut updating from \"{currentShortcutName}\" to \"{toBeShortcutName}\" failed. {KindMarker(ex)} [src: {SourceMarker()}]");
                                    log.Error($"[Site: {siteUrl}, List: {listName}, UPN: {upn}] Shortcut updating from \"{currentShortcutName}\" to \"{toBeShortcutName}\" failed: {ex.Message}");
                                    // Only this fallback gives status 2, and it stores the
                                    // exception message as the user's status text.
                                    resultByUpn[upn] = (2, ex.Message);
                                }
                            }
                        }

                        // Reconciliation pass: delete the stored shortcuts of users that are no longer
                        // in the desired set.
                        foreach (var orphan in currentUserSettings.Where(kvp => !toBe.ContainsKey(kvp.Key)))
                        {
                            // An orphan is a stored user with no entry in the desired set, for
                            // example someone whose access to the library was removed.
                            var orphanUpn = orphan.Key;
                            var orphanEntry = orphan.Value;

                            // The orphan's OneDrive was already found locked (HTTP 423) in this run: report it
                            // once and move on. The row stays so the delete retries next run.
                            if (lockedOneDrives.ContainsKey(orphanUpn))
                            {
                                _taskManager.Write($"[Site: {siteUrl}, List: {listName}, UPN: {orphanUpn}] Shortcut \"{orphanEntry.ShortcutName}\" deletion not attempted: the user's OneDrive is locked (HTTP 423), already reported in this run. [src: {SourceMarker()}]");
                                continue;
                            }

                            try
                            {
                                _taskManager.Write($"[Site: {siteUrl}, List: {listName}, UPN: {orphanUpn}] Shortcut \"{orphanEntry.ShortcutName}\" deleting");
                                if (!findErrorsOnly)
                                {
                                    // As in the per-user delete, the row is removed only after the
                                    // OneDrive delete succeeds.
                                    resultObj.DeleteOneDriveSharepointShortcut(o365Settings, orphanUpn, orphanEntry.DriveItemId);
                                    db.Remove(orphanEntry);
                                    db.SaveChanges();
                                }

                                log.Info($"[Site: {siteUrl}, List: {listName}, UPN: {orphanUpn}] Shortcut \"{orphanEntry.ShortcutName}\" deleted");
                            }
                            catch (Exception ex) when (GetUnresolvableAccessReason(ex) != null)
                            {
                                var orphanMessage = $"[Site: {siteUrl}, List: {listName}, UPN: {orphanUpn}] {GetUnresolvableAccessReason(ex)} Shortcut \"{orphanEntry.ShortcutName}\" deletion skipped.";
                                ReportUnresolvableAccess(ex, orphanUpn, orphanMessage, lockedOneDrives, log);
                            }
                            catch (Exception ex)
                            {
                                // A failed orphan delete is only logged. No status row is written
                                // for orphans, and the row that is kept brings the delete back on
                                // the next run.
                                _taskManager.WriteError(ex, $"[Site: {siteUrl}, List: {listName}, UPN: {orphanUpn}] Shortcut \"{orphanEntry.ShortcutName}\" deleting failed. {KindMarker(ex)} [src: {SourceMarker()}]");
                                log.Error($"[Site: {siteUrl}, List: {listName}, UPN: {orphanUpn}] Shortcut \"{orphanEntry.ShortcutName}\" deleting failed: {ex.Message}");
                            }
                        }

                        // Replace the per-user sync status rows with the results of this run.
                        if (!findErrorsOnly && shoutcut != null)
                        {
                            // With findErrorsOnly set, or with no shortcut row, the existing
                            // status rows are left as they are.
                            var statuses = db.SharepointOnlineOneDriveShortcutSyncStatus.Where(x => x.ShortcutId == shoutcut.Id).ToArray();
                            if (statuses.Length > 0)
                            {
                                // All earlier rows for this shortcut are removed, so users who are
                                // no longer in the desired set lose their old status.
                                db.RemoveRange(statuses);
                            }

                            foreach (var entry in resultByUpn)
                            {
                                db.Add(new SharepointOnlineOneDriveShortcutSyncStatusEntity
                                {
                                    ShortcutId = shoutcut.Id,
                                    UserPrincipalName = entry.Key,
                                    Status = entry.Value.Status,
                                    Message = entry.Value.Message,
                                    LastSyncDate = DateTime.UtcNow
                                });
                            }

                            // The removals and additions are saved in one call, so the status
                            // table goes from the old results to the new ones in a single save.
                            db.SaveChanges();
                        }
                    }
                }
                catch (Exception op) when (GetUnresolvableAccessReason(op) != null)
                {
                    // The whole library is blocked by an access problem a retry can't resolve:
                    // aggregate into one warning line.
                    var opMessage = $"[Site: {siteUrl}, List: {listName}] {GetUnresolvableAccessReason(op)} Shortcut sync skipped for this site.";
                    // This catch sees exceptions from outside the per-user handlers, such as the
                    // provider lookup, the permission scan or the database queries, when they are
                    // access problems a retry can't resolve. They are logged as a warning instead
                    // of an error.
                    _taskManager.WriteWarning($"{opMessage} Detail: {op.Message} {KindMarker(op)}{ProviderTrace(op)} [src: {SourceMarker()}]");
                    log.Warning(opMessage + " Detail: " + op.Message);
                }
                catch (Exception ex)
                {
                    // Any other exception that leaves the loops, including a rethrow from the add
                    // rollback path that gets past every per-user filter, ends the run for this
                    // library as one error.
                    _taskManager.WriteError(ex, $"[Site: {siteUrl}, List: {listName}] Shortcut sync failed for this site. {KindMarker(ex)}{ProviderTrace(ex)} [src: {SourceMarker()}]");
                    log.Error($"[Site: {siteUrl}, List: {listName}] Shortcut sync failed for this site: {ex.Message}");
                }
                finally
                {
                    // Release happens on every path, including the early return after a deleted
                    // library and any caught exception, so waiting runs for the same library can
                    // go ahead.
                    mutex.ReleaseMutex();
                }

                // The log is returned even after a failure. Its Error and Warning lines tell the
                // caller how the run went.
                return log;
            }
        }
    }
}
