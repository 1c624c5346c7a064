/*
 * Keeps a device's stored local-user group memberships in step with what the agent reports, builds
 * local-users reports either directly or in a fire-and-forget background run that emails the
 * result, and manages Azure Log Analytics workspaces per item. Most public methods open a named
 * task on _taskManager so that errors are logged under it before they are rethrown or swallowed.
 * Workspace reads and writes go through short-lived contexts from _dbContextFactory, and
 * _securityContext checks the owning item before data is returned or changed. The workspace
 * PrimaryKey is encrypted through _systemController when it is written and decrypted only by the
 * single-workspace getter.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using static TalleRex.EnterpriseServer.Code.Mapper.EsMapper;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Reconciles stored rows with the reported list, matching on ClassName plus Sid. For
        /// example, if the stored groups are A and B and the agent reports B and C, then C is
        /// added, B is rewritten only if it differs, and A is deleted.
        /// </summary>
        private void SyncLocalMemberOfGroups(int deviceId,
            LocalUsersInfo_MemberOfGroup[] memberOfGroups)
        {
            var infos = memberOfGroups;
            try
            {
                // A null list means nothing was reported, so stored rows are left alone. An empty
                // list is different: it falls through and deletes every stored row.
                if (infos == null)
                {
                    return;
                }
                var currentInfos = _windowsAgentDataProvider.GetDeviceLocalUserMemberOf(deviceId);
                if (infos.Length == 0 && currentInfos.Count == 0)
                {
                    return;
                }

                // Stored rows without a MemberOfGroup are left out of the match set, so they can
                // never satisfy the add or update checks.
                var currentMemberOfGroupsSidsNotEmpty = currentInfos.Where(o => o.MemberOfGroup != null).Select(o =>
                    new
                    {
                        o.MemberOfGroup.ClassName,
                        o.MemberOfGroup.Sid
                    }).ToList();

                // This loop handles reported groups that have no stored match on ClassName and
                // Sid, so each one becomes a new row stamped with the device and the current time.
                foreach (var info in infos
                             .Where(o => !currentMemberOfGroupsSidsNotEmpty.Any(p => p.ClassName == o.ClassName && p.Sid == o.Sid))
                             .ToList())
                {
                    var memberOf =
                        new DeviceLocalUserMemberOf(info)
                        {
                            DeviceId = deviceId,
                            LastUpdate = DateTime.Now
                        };
                    _windowsAgentDataProvider.AddDeviceLocalUserMemberOf(memberOf);
                }


                foreach (var info in infos
                             .Where(o => currentMemberOfGroupsSidsNotEmpty.Any(p => p.ClassName == o.ClassName && p.Sid == o.Sid)).ToList())
                {
                    // First always finds a row here, because this loop only visits infos that
                    // matched a key taken from currentInfos. If two stored rows share a key, the
                    // earlier one is used.
                    var current = currentInfos.First(o => o.MemberOfGroup != null && o.MemberOfGroup.ClassName == info.ClassName && o.MemberOfGroup.Sid == info.Sid);

                    // The row is written only when Equals reports a difference. Reusing current.Id
                    // makes the update target the existing row instead of inserting a new one.
                    if (!current.Equals(info))
                    {
                        var memberOfNew = new DeviceLocalUserMemberOf(info)
                        {
                            Id = current.Id,
                            DeviceId = deviceId,
                            LastUpdate = DateTime.Now
                        };
                        _windowsAgentDataProvider.UpdateDeviceLocalUserMemberOf(memberOfNew);
                    }
                }

                // Stored rows whose key is absent from the report are removed. The
                // null-conditional access lets rows with no MemberOfGroup be checked too.
                foreach (var deviceLocalUserMemberOf in currentInfos.Where(o => !infos.Any(p => p.ClassName == o.MemberOfGroup?.ClassName && p.Sid == o.MemberOfGroup?.Sid)).ToList())
                    _windowsAgentDataProvider.DeleteDeviceLocalUserMemberOf(deviceLocalUserMemberOf.Id);
            }
            catch (Exception ex)
            {
                // The task is opened only on failure, just to log the error under it. The bare
                // throw then rethrows the original exception with its stack intact.
                using (_taskManager.StartTask("WINDOWS_AGENT", "SYNC_LOCAL_MEMBER_OF_GROUPS", deviceId))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public byte[] GenerateDevicesLocalUsersReportExcel(int itemId)
        {
            using (_taskManager.StartTask("DEVICE", "GENERATE_DEVICES_LOCAL_USERS_REPORT", itemId))
            {
                try
                {
                    return _devicesLocalUsersReportLogic.Value.GenerateDevicesLocalUsersReportExcel(itemId);
                }

                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                    // Failures are logged and turned into a null result instead of an exception,
                    // so callers must handle null.
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns as soon as the background job is queued. Report and email errors surface only in
        /// the background task's log, never to this caller.
        /// </summary>
        public void GenerateAllDevicesLocalUsersReportAndSendEmail(string emailToNotify)
        {
            using (_taskManager.StartTask("DEVICE", "GENERATE_ALL_DEVICES_LOCAL_USERS_REPORT"))
            {
                try
                {
                    //not waiting for response 
                    _backgroundController.Value
                        .StartAsync<IWindowsAgentController>(
                            async controller => await controller.GenerateAllDevicesLocalUsersReportAndSendEmailBackgroundTask(emailToNotify));
                    return;
                }
                catch (Exception e)
                {
                    // This catch covers only a failure to start the background job. WriteError
                    // returns the exception that is thrown.
                    throw _taskManager.WriteError(e);
                }
            }
        }

        public async Task GenerateAllDevicesLocalUsersReportAndSendEmailBackgroundTask(string emailToNotify)
        {
            using (var task = _taskManager.StartTask("DEVICE", "GENERATE_ALL_DEVICES_LOCAL_USERS_REPORT_BACKGROUND"))
            {
                try
                {

                    await _devicesLocalUsersReportLogic.Value.GenerateAllDevicesLocalUsersReportAndSendEmail(emailToNotify);
                 
                }
                catch (Exception e)
                {
                    // Errors are logged and swallowed, so the returned task always completes
                    // without a fault.
                    _taskManager.WriteError(e);
                }
            }

        }

        // ========================================
        // Azure Log Analytics Workspace Management
        // ========================================
        public AzureLogAnalyticsWorkspace[] GetAzureLogAnalyticsWorkspaces(int itemId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "GetAzureLogAnalyticsWorkspaces", itemId))
            {
                try
                {
                    // Access is checked before any query runs, so a denied caller never reaches
                    // the database.
                    _securityContext.CheckAccess(itemId);

                    using (var db = _dbContextFactory.Create())
                    {
                        // The first ToArray runs the query, and the mapping then happens in
                        // memory. PrimaryKey is passed through exactly as stored.
                        return db.AzureLogAnalyticsWorkspaces
                            .Where(o => o.ItemId == itemId)
                            .ToArray()
                            .Select(item => ToAzureLogAnalyticsWorkspace(item))
                            .ToArray();
                    }

                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public bool IsLogAnalyticsPolicyEnabled()
        {
            using (var db = _dbContextFactory.Create())
            {
                // Reads one policy value from the settings row of user 1. A missing row gives
                // null, and any value other than the exact text bool.TrueString counts as
                // disabled.
                var LogAnalyticsStr = db.UserSettings
                    .Where(o => o.UserID == 1 && o.SettingsName == UserSettings.AZURE_POLICY &&
                                o.PropertyName == UserSettings.AZURE_DEVICE_LOG_ANALYTICS_ENABLED)
                    .Select(o => o.PropertyValue).FirstOrDefault();

                return (LogAnalyticsStr == bool.TrueString);
            }
        }

        /// <summary>
        /// Returns null when the policy is off. Otherwise it behaves like
        /// GetAzureLogAnalyticsWorkspace, including throwing for an unknown id.
        /// </summary>
        private AzureLogAnalyticsWorkspace GetAzureLogAnalyticsWorkspaceIfPolicyEnabled(int id)
        {
            if (!IsLogAnalyticsPolicyEnabled())
            {
                return null;
            }

            return GetAzureLogAnalyticsWorkspace(id);
        }

        public AzureLogAnalyticsWorkspace GetAzureLogAnalyticsWorkspace(int id)
        {
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    // First throws when no workspace has this id. The catch below logs that
                    // exception and rethrows it.
                    var workspace = db.AzureLogAnalyticsWorkspaces.First(o => o.Id == id);
                    _securityContext.CheckAccess(workspace.ItemId);

                    // The decrypted key is written onto the loaded entity only for mapping.
                    // SaveChanges is never called, so the decrypted value is not persisted.
                    workspace.PrimaryKey = _systemController.Value.Decrypt(workspace.PrimaryKey);
                    return ToAzureLogAnalyticsWorkspace(workspace);
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "GetAzureLogAnalyticsWorkspace", id))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public int CreateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "CreateAzureLogAnalyticsWorkspace",
                       workspace.ItemId))
            {
                try
                {
                    // The caller must have access to the target item before anything is written.
                    _securityContext.CheckAccess(workspace.ItemId);

                    using (var db = _dbContextFactory.Create())
                    {
                        workspace.KeepExisting();

                        var entity = ToAzureLogAnalyticsWorkspacesEntity(workspace);
                        // Only the encrypted form of the key reaches the database.
                        entity.PrimaryKey = _systemController.Value.Encrypt(entity.PrimaryKey);

                        db.Add(entity);
                        db.SaveChanges();
                        // SaveChanges fills in the generated Id on the entity, and that Id is
                        // returned.
                        return entity.Id;
                    }

                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void UpdateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "UpdateAzureLogAnalyticsWorkspace", workspace.Id))
            {
                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        // Get existing workspace data - using entity query with AsNoTracking
                        var existingData = db.AzureLogAnalyticsWorkspaces.AsNoTracking()
                            .Where(o => o.Id == workspace.Id)
                            .Select(o => new { o.ItemId, o.WorkspaceId, o.PrimaryKey })
                            .FirstOrDefault() ?? throw new KeyNotFoundException("Azure Log Analytics workspace not found.");

                        // Both the old and the new ItemId are checked, so moving a workspace
                        // requires access to both items.
                        _securityContext.CheckAccess(existingData.ItemId);
                        _securityContext.CheckAccess(workspace.ItemId);

                        var isExisting = workspace.WantsExisting();
                        var isWorkspaceHere = ( existingData.ItemId == workspace.ItemId && existingData.WorkspaceId == workspace.WorkspaceId);
                        // The flag from WantsExisting asks to keep the stored key. That is refused
                        // with business error -3951 when the item or WorkspaceId has changed and a
                        // stored key exists.
                        if (isExisting && !isWorkspaceHere
                            && !string.IsNullOrEmpty(existingData.PrimaryKey))
                        {
                            throw BusinessErrorCodes.Exception(-3951);
                        }

                        workspace.KeepExisting();

                        var entity = ToAzureLogAnalyticsWorkspacesEntity(workspace);
                        // If the flag is set and the workspace is unchanged, the stored encrypted
                        // key is kept as is. If the flag is set and the workspace has moved with
                        // no stored key, an empty string is encrypted. If the flag is not set, the
                        // incoming key is encrypted, with null treated as an empty string.
                        entity.PrimaryKey = isExisting && isWorkspaceHere
                            ? existingData.PrimaryKey
                            : _systemController.Value.Encrypt(!isExisting ? workspace.PrimaryKey ?? "" : "");

                        // Update marks the entity as modified, so every mapped column is written
                        // from the incoming workspace, not only the changed ones.
                        db.Update(entity);
                        db.SaveChanges();
                    }

                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void DeleteAzureLogAnalyticsWorkspace(int id)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "DeleteAzureLogAnalyticsWorkspace", id))
            {
                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        // Find looks in the context first and then in the database. A missing id
                        // becomes a KeyNotFoundException, which is logged and rethrown.
                        var entity = db.AzureLogAnalyticsWorkspaces.Find(id) ?? throw new KeyNotFoundException("Azure Log Analytics workspace not found.");

                        _securityContext.CheckAccess(entity.ItemId);

                        db.Remove(entity);
                        db.SaveChanges();
                    }

                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public AzureLogAnalyticsWorkspace[] GetAzureLogAnalyticsWorkspacesBySP(int itemId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "GetAzureLogAnalyticsWorkspacesBySP", itemId))
            {
                try
                {
                    // Reads through _dataProvider instead of a database context and maps each
                    // result with the same mapper as the other getters.
                    return _dataProvider.GetAzureLogAnalyticsWorkspaces(itemId)
                        .Select(item => ToAzureLogAnalyticsWorkspace(item))
                        .ToArray();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
    }
}
