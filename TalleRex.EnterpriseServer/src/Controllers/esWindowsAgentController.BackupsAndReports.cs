/*
 * Exposes Windows Agent backup, Veeam O365, report and device-file actions as POST endpoints that
 * forward almost unchanged to `_windowsAgentController`, with a few routed to
 * `_remoteAdController` and `_azureIoTController`. Most actions carry an Access attribute for
 * `ESManager_WindowsAgent` at Read or Write level, and parameter attributes such as `DeviceGuid`,
 * `DeviceId`, `UserId`, `OrgItemId` and `PackageId`. Report queries that accept an optional user
 * id pass it through `ReportUserId` first, so the scope depends on who is calling. Many
 * device-scoped reads call `CheckDeviceAccess` before they delegate, and `GetDeviceBackupUsers`
 * filters its result against `_securityContext` after fetching it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esWindowsAgentController : ControllerBase
    {
        /// <summary>
        /// Records the outcome of a remote AD login for the device found by guid; result and
        /// message reach the inner controller unchanged. The four guid-based update and sync
        /// actions set `AllOrganizations = true` on `DeviceGuid`, while `GetDeviceSettingsByGuid`
        /// and `GetBackupTimeMark` use the plain attribute.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent,
            RoleAccessType.Write)]
        public void UpdateDeviceSettingsAdLastLoginResult([DeviceGuid(AllOrganizations = true)]Guid guid, bool result, string message)
            => _windowsAgentController.UpdateDeviceSettingsAdLastLoginResult(guid, result, message);

        /// <summary>
        /// Same shape as the AD login result action, but records the last Veeam connection attempt.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent,
            RoleAccessType.Write)]
        public void UpdateDeviceSettingsVeeamLastConnectResult([DeviceGuid(AllOrganizations = true)]Guid guid, bool result, string message)
            => _windowsAgentController.UpdateDeviceSettingsVeeamLastConnectResult(guid, result, message);

        /// <summary>
        /// Returns settings only, yet asks for Write access level, unlike the report reads further
        /// down that ask for Read.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        [AiExposed]
        public DeviceSettings GetDeviceSettingsByGuid([DeviceGuid]Guid guid)
            => _windowsAgentController.GetDeviceSettingsByGuid(guid);

        /// <summary>
        /// Takes the numeric device id rather than the GUID and returns nothing.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public void ResetVeeamCheckpoint([DeviceId]int deviceId)
            => _windowsAgentController.ResetVeeamCheckpoint(deviceId);

        /// <summary>
        /// Same inputs and access as `ResetVeeamCheckpoint`, but calls `ForceVeeamSync` on the
        /// inner controller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public void ForceVeeamSync([DeviceId]int deviceId)
            => _windowsAgentController.ForceVeeamSync(deviceId);

        /// <summary>
        /// Passes the whole `BackupPackage` for the device to the inner controller; this layer does
        /// not inspect its contents.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public void SyncBackups([DeviceGuid(AllOrganizations = true)]Guid deviceGuid, BackupPackage package)
            => _windowsAgentController.SyncBackups(deviceGuid, package);

        /// <summary>
        /// Veeam O365 counterpart of `SyncBackups`, taking a `VeeamO365Package` instead.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public void SyncVeeamO365Backups([DeviceGuid(AllOrganizations = true)]Guid deviceGuid, VeeamO365Package package)
            => _windowsAgentController.SyncVeeamO365Backups(deviceGuid, package);

        /// <summary>
        /// Write access level is required here too, although the action only returns a
        /// `BackupTimeMark`.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        [AiExposed]
        public BackupTimeMark GetBackupTimeMark([DeviceGuid]Guid deviceGuid)
            => _windowsAgentController.GetBackupTimeMark(deviceGuid);

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public List<UserInfo> GetDeviceBackupUsers()
        {
            // The full list is fetched first and filtered afterwards, so a non-administrator's
            // request still loads every user.
            var users = _windowsAgentController.GetDeviceBackupUsers();
            // Administrators get the list unchanged. Anyone else keeps only the users for whom
            // `HasAccessToUserId` is true. For example, users 3, 7 and 9 with access only to 7
            // give [7].
            if (!_securityContext.IsAdministrator)
                return users.Where(u => _securityContext.HasAccessToUserId(u.UserId)).ToList();
            return users;
        }

        /// <summary>
        /// Resolves which user a report is scoped to. An explicit id wins, and an explicit 0 comes
        /// back as 0 because only null falls through. With no id, an administrator gets null and
        /// anyone else gets their `EffectiveUserId`. For example, null from a non-administrator
        /// whose effective id is 42 gives 42, and the same call from an administrator gives null.
        /// </summary>
        private int? ReportUserId(int? userId)
        {
            if (userId != null) return userId;
            return _securityContext.IsAdministrator ? null : _securityContext.User.EffectiveUserId;
        }

        /// <summary>
        /// The metrics, details, policy, events and object-by-date reports all route `userId`
        /// through `ReportUserId`, so a non-administrator who omits it gets their own effective
        /// user rather than null.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public DataTable GetDeviceBackupMetrics([UserId(AllowZero = true)] int? userId)
            => _windowsAgentController.GetDeviceBackupMetrics(ReportUserId(userId));

        /// <summary>
        /// Passes `metric` unchanged and uses it to pick which `BackupReportMetric` detail rows
        /// come back.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public DataTable GetDeviceBackupMetricDetails([UserId(AllowZero = true)] int? userId, BackupReportMetric metric)
            => _windowsAgentController.GetDeviceBackupMetricDetails(ReportUserId(userId), metric);

        /// <summary>
        /// `date` picks the policy in force on that day for the resolved user.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed("Windows Agent device backup — Returns the backup report policy that was active on the specified date " +
                   "for the given user.")]
        public BackupReportPolicy GetBackupReportPolicyByDate([UserId(AllowZero = true)] int? userId, DateTime date)
            => _windowsAgentController.GetBackupReportPolicyByDate(ReportUserId(userId), date);

        /// <summary>
        /// Guarded by a separate permission instead of `ESManager_WindowsAgent`, and takes no user
        /// id, so `ReportUserId` plays no part.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESItServiceUser_POST_WindowsAgentGetLatestDeviceBackupReportDate, RoleAccessType.Read)]
        [AiExposed]
        public DateTime? GetLatestDeviceBackupReportDate()
            => _windowsAgentController.GetLatestDeviceBackupReportDate();

        /// <summary>
        /// `start` and `end` are forwarded as given; no check here that `start` precedes `end`.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed("Windows Agent device backup — Returns backup report events for the specified view type and user " +
                   "within the given date range. Use this to retrieve events for a backup report dashboard.")]
        public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, [UserId(AllowZero = true)] int? userId, DateTime start, DateTime end)
            => _windowsAgentController.GetBackupReportEvents(viewType, ReportUserId(userId), start, end);

        /// <summary>
        /// `result` and `category` are nullable ints here, while the Veeam O365 variant below takes
        /// nullable enums.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public DataTable GetBackupReportObjectsByDate([UserId(AllowZero = true)] int? userId, DateTime date, int? result, int? category, BackupReportMetric metric)
            => _windowsAgentController.GetBackupReportObjectsByDate(ReportUserId(userId), date, result, category, metric);

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public DataTable GetBackupReportObjectCopies([DeviceId]int deviceId, int objectId, int? result)
        {
            // The device check runs before the inner lookup. The same order is kept in the object
            // history, restore point, job, session, storage and history item reads below.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetBackupReportObjectCopies(deviceId, objectId, result);
        }

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public DataTable GetObjectHistory([DeviceId]int deviceId, Guid objectId, DateTime date)
        {
            // Checks device access, then returns the full history of objectId on the device around
            // the given date.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetObjectHistory(deviceId, objectId, date);
        }

        /// <summary>
        /// Same inputs and check as `GetObjectHistory`, but calls the brief variant.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public DataTable GetObjectBriefHistory([DeviceId]int deviceId, Guid objectId, DateTime date)
        {
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetObjectBriefHistory(deviceId, objectId, date);
        }

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public BackupRestorePoint[] GetBackupReportCopyRestorePoints([DeviceId]int deviceId, int copyId)
        {
            // `copyId` selects the copy whose restore points are listed within the checked device.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetBackupReportCopyRestorePoints(deviceId, copyId);
        }

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed("Windows Agent device backup — Returns the backup job identified by its GUID for the specified device.")]
        public BackupJob GetBackupJob([DeviceId]int deviceId, Guid id)
        {
            // `id` is the job GUID, looked up only within the checked device.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetBackupJob(deviceId, id);
        }

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed("Windows Agent device backup — Returns the backup job session identified by its GUID for the specified device.")]
        public BackupJobSession GetBackupJobSession([DeviceId]int deviceId, Guid id)
        {
            // `id` is the session GUID, looked up only within the checked device.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetBackupJobSession(deviceId, id);
        }

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed("Windows Agent device backup — Returns the backup storage record for the specified device and session. " +
                   "Use this to inspect which storage location was used for a backup session.")]
        public BackupStorage GetBackupStorage([DeviceId]int deviceId, Guid sessionId)
        {
            // Storage is keyed by the session GUID within the checked device.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetBackupStorage(deviceId, sessionId);
        }

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed("Windows Agent device backup — Returns restore points along with their associated objects for the " +
                   "specified device storage as of the given date.")]
        public BackupRestorePointWithObject[] GetBackupRestorePoints([DeviceId]int deviceId, Guid storageId, DateTime date)
        {
            // `storageId` and `date` are passed through as the storage and as-of point.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetBackupRestorePoints(deviceId, storageId, date);
        }

        /// <summary>
        /// Uses a plain `[UserId]` int without `AllowZero` and without `ReportUserId`, so the
        /// caller must always supply the user.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public BackupReportNotificationSettings GetNotificationSettings([UserId]int userId)
            => _windowsAgentController.GetNotificationSettings(userId);

        /// <summary>
        /// Write counterpart of `GetNotificationSettings`; settings are forwarded as given.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public void SetNotificationSettings([UserId]int userId, BackupReportNotificationSettings settings)
            => _windowsAgentController.SetNotificationSettings(userId, settings);

        /// <summary>
        /// Filters by nullable enum result and category; the user is resolved through
        /// `ReportUserId` like the other report queries.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public VeeamO365ReportObjectRow[] GetVeeamO365ReportObjectsByDate(
            [UserId(AllowZero = true)] int? userId,
            DateTime date,
            BackupReportObjectResult? result,
            BackupReportObjectCategory? category)
            => _windowsAgentController.GetVeeamO365ReportObjectsByDate(ReportUserId(userId), date, result, category);

        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed("Windows Agent device backup — Returns the most recent backup report history item for the " +
                   "specified object on a device, optionally as of a given date.")]
        public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem([DeviceId]int deviceId, Guid objectId, DateTime? date)
        {
            // A null date is passed on as null.
            CheckDeviceAccess(deviceId);
            return _windowsAgentController.GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
        }

        /// <summary>
        /// Stores item as the latest history item for objectId on the device, at Write access
        /// level.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public void SetLastBackupReportObjectHistoryItem([DeviceId]int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
        {
            _windowsAgentController.SetLastBackupReportObjectHistoryItem(deviceId, objectId, item);
        }
        
        
        /// <summary>
        /// `pageIndex`, `pageSize` and `reportId` are forwarded unchanged; no paging bounds are
        /// applied here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public PagedData<VeeamO365ReportObjectSessionRow> GetVeeamO365ReportObjectSessions(int pageIndex, int pageSize, int reportId)
            => _windowsAgentController.GetVeeamO365ReportObjectSessions(pageIndex, pageSize, reportId);

        /// <summary>
        /// Awaits the inner task, so its exceptions surface through this action.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public async Task SetVeeamO365ObjectArchived([DeviceId]int deviceId, string veeamId, bool archived)
            => await _windowsAgentController.SetVeeamO365ObjectArchived(deviceId, veeamId, archived);

        /// <summary>
        /// Reads the edit model keyed by device id and the string `veeamId`.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public async Task<VeeamO365ObjectEditModel> GetVeeamO365ObjectEditModel([DeviceId]int deviceId, string veeamId)
            => await _windowsAgentController.GetVeeamO365ObjectEditModel(deviceId, veeamId);

        /// <summary>
        /// The model alone identifies what is edited; there is no separate device parameter.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Write)]
        public async Task SetVeeamO365ObjectEditModel(VeeamO365ObjectEditModel model)
            => await _windowsAgentController.SetVeeamO365ObjectEditModel(model);

        /// <summary>
        /// Served by `_remoteAdController` rather than the Windows Agent controller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public List<RemoteAdUser> GetOrgUserRemoteUsers([OrgItemId]int itemId, int orgUserId)
            => _remoteAdController.GetOrgUserRemoteUsers(itemId, orgUserId);

        /// <summary>
        /// Returns the inner task directly instead of awaiting it, unlike
        /// `GenerateMissingUpdatesReportFile`. The storage exclusion, location id and grouping flag
        /// pass through unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public Task<byte[]> GenerateDevicesReportFile([OrgItemId] int itemId, [PackageId(false)] int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId,bool groupByLocation)
            => _windowsAgentController.GenerateDevicesReportFile(itemId, packageId, directory, file, excludeDeviceStorage, organizationLocationId,groupByLocation);

        /// <summary>
        /// Synchronous report file generation; `directory` and `file` are forwarded as given.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public byte[] GenerateUnknownLocationsDevicesReportFile([OrgItemId] int itemId, [PackageId(false)] int packageId, string directory, string file)
            => _windowsAgentController.GenerateUnknownLocationsDevicesReportFile(itemId, packageId, directory, file);

        /// <summary>
        /// Awaits the inner report generation and returns its bytes.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public async Task<byte[]> GenerateMissingUpdatesReportFile([OrgItemId] int itemId, [PackageId(false)] int packageId, string directory, string file)
            => await _windowsAgentController.GenerateMissingUpdatesReportFile(itemId, packageId, directory, file);

        /// <summary>
        /// Synchronous, with the same parameters as the unknown-locations report.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        public byte[] GenerateDevicesSoftwareReportFile([OrgItemId] int itemId, [PackageId(false)] int packageId, string directory, string file)
            => _windowsAgentController.GenerateDevicesSoftwareReportFile(itemId, packageId, directory, file);

        /// <summary>
        /// Served by `_remoteAdController`, scoped by the org item id.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public List<DeviceInfo> GetAdSyncEnabledDevices([OrgItemId]int itemId)
            => _remoteAdController.GetAdSyncEnabledDevices(itemId);

        /// <summary>
        /// Delegates to `GetTwin` on `_azureIoTController` for the device id.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ESManager_WindowsAgent, RoleAccessType.Read)]
        [AiExposed]
        public DeviceTwin GetIoTTwin([DeviceId]int deviceId)
            => _azureIoTController.GetTwin(deviceId);
    }
}
