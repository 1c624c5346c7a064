using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;

using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using DeviceHealth = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using Infos = TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esWindowsAgentController : ControllerBase
    {
		[HttpPost]
		[Access(PeerPerm.Integration_Connect, RoleAccessType.Change)]
		public void UpdateDeviceSettingsVeeamO365LastConnectResult([DeviceGuid(AllOrganizations = true)] Guid guid, bool result, string message)
		{
			// The device GUID attribute here sets AllOrganizations = true, unlike the plain
			// DeviceGuid used by GetDeviceOrgItemId and GetApplicationsWithBlockedUpdates. The
			// action is void, so the caller gets no confirmation beyond the request itself
			// succeeding.
			_windowsAgentController.UpdateDeviceSettingsVeeamO365LastConnectResult(guid, result, message);
		}

		[HttpPost]
		[Access(PeerPerm.Integration_Connect, RoleAccessType.Change)]
		[AiExposed]
		public int? GetDeviceOrgItemId([DeviceGuid] Guid deviceGuid)
		{
			// The nullable int? is passed straight through, so a null from the inner controller
			// reaches the client as null rather than being turned into an error.
			return _windowsAgentController.GetDeviceOrgItemId(deviceGuid);
		}

		[HttpPost]
		[Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
		[AiExposed]
		public DeviceDefenderStats GetDeviceDefenderStats([DeviceId] int deviceId)
		{
			// The Defender actions all key on the integer DeviceId and require
			// Assets_DeviceDetails with Change, even though they only read.
			return _windowsAgentController.GetDeviceDefenderStats(deviceId);
		}

		[HttpPost]
		[Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
		[AiExposed]
		public DeviceDefenderRecommendation[] GetDeviceDefenderRecommendations([DeviceId] int deviceId)
		{
			// The returned array is passed on as is, so an empty or null result from the inner
			// controller is what the client receives.
			return _windowsAgentController.GetDeviceDefenderRecommendations(deviceId);
		}

		[HttpPost]
		[Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
		[AiExposed]
		public DeviceDefenderVulnerability[] GetDeviceDefenderVulnerabilities([DeviceId] int deviceId)
		{
			return _windowsAgentController.GetDeviceDefenderVulnerabilities(deviceId);
		}

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public PagedData<DeviceDexEvent> GetDeviceDexEvents([DeviceId] int deviceId, DateTime dateStart, DateTime dateEnd, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Paging here uses startRow and maximumRows, whereas the notification group and Intune
            // lists use pageSize and pageIndex; callers must use the convention of the action they
            // call, because nothing here converts one to the other.
            return _windowsAgentController.GetDeviceDexEvents(deviceId, dateStart, dateEnd, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public DeviceDexSummary GetDeviceDexSummary([DeviceId] int deviceId, DateTime dateStart, DateTime dateEnd)
        {
            // The date range is forwarded as received; this layer neither checks that dateStart
            // precedes dateEnd nor adjusts time zones.
            return _windowsAgentController.GetDeviceDexSummary(deviceId, dateStart, dateEnd);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public Task<DeviceHealth.DeviceStatsRollup> GetDeviceStats([DeviceId] int deviceId)
        {
            // The Task is returned without await, so an exception the inner call throws before
            // producing its task leaves this action directly instead of being stored in the task.
            return _windowsAgentController.GetDeviceStats(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public DeviceHealth.DexRollupIssue? GetDeviceRollupIssue([DeviceId] int deviceId)
        {
            // The rollup issue is nullable, so a device with no issue yields null rather than an
            // empty object.
            return _windowsAgentController.GetDeviceRollupIssue(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public Task<DeviceHealth.DeviceStatsYearlySummary> GetDeviceStatsYearly([DeviceId] int deviceId)
        {
            return _windowsAgentController.GetDeviceStatsYearly(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public TelemetryAggregation[] GetTelemetryAggregated([DeviceId] int deviceId, DateTime dateStart, DateTime dateEnd,
            string[] metrics, string bucket, string stat)
        {
            // metrics, bucket and stat are free strings that are forwarded unparsed; any check on
            // accepted names has to happen in the inner controller.
            return _windowsAgentController.GetTelemetryAggregated(deviceId, dateStart, dateEnd, metrics, bucket, stat);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public DexEventCounts GetDeviceDexEventCounts([DeviceId] int deviceId, DateTime dateStart, DateTime dateEnd,
            string groupBy, int? minSeverity)
        {
            // minSeverity is optional; a null is forwarded as null, leaving the inner controller
            // to decide whether that means no severity filter.
            return _windowsAgentController.GetDeviceDexEventCounts(deviceId, dateStart, dateEnd, groupBy, minSeverity);
        }

        [HttpPost]
        [Access(PeerPerm.Assets, RoleAccessType.Change)]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public DeviceDexSummary[] GetDeviceDexSummariesByFilter([OrgItemId(PeerPerm.Assets)] DevicesFilterPaged filter, DateTime dateStart, DateTime dateEnd)
        {
            // Requires both Assets and Assets_DeviceDetails, and the filter object itself carries
            // an OrgItemId attribute tied to Assets, so the organization is named inside the
            // filter rather than as a separate argument.
            return _windowsAgentController.GetDeviceDexSummariesByFilter(filter, dateStart, dateEnd);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public DeviceAzureAdMigrationLogInfo[] GetDeviceAzureAdMigrationLog([DeviceId] int deviceId)
        {
            return _windowsAgentController.GetDeviceAzureAdMigrationLog(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public AutopatchDeviceStatus GetAutopatchDeviceStatus([DeviceId] int deviceId)
        {
            // Same single-device pattern as the Defender reads: the DeviceId is forwarded and the
            // status object returned unchanged.
            return _windowsAgentController.GetAutopatchDeviceStatus(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.Integration_Connect, RoleAccessType.Change)]
        [AiExposed]
        public Task<string[]> GetApplicationsWithBlockedUpdates([DeviceGuid] Guid deviceGuid)
        {
            // Keyed by DeviceGuid under Integration_Connect rather than by DeviceId under
            // Assets_DeviceDetails, and, like GetDeviceStats, it returns the Task without awaiting
            // it.
            return _windowsAgentController.GetApplicationsWithBlockedUpdates(deviceGuid);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_UnmanagedDevices, RoleAccessType.Change)]
        public async Task<byte[]> ExportUnmanagedDevices([OrgItemId] int orgItemId, UnmanagedDevicesFilterPaged filter)
        {
            // Returns the exported file as raw bytes; the format and any size limit are decided by
            // the inner controller.
            return await _windowsAgentController.ExportUnmanagedDevices(orgItemId, filter);
        }

        [HttpPost]
        [Access(PeerPerm.Integration_Connect, RoleAccessType.Change)]
        public void SendRebootRequiredLetter(List<Infos.DeviceInfo_AppUpdateInfo> appsUpdateInfo, [DeviceId] int deviceId)
        {
            // appsUpdateInfo comes first and deviceId second, unlike most actions here, so
            // positional callers must keep that order.
            _windowsAgentController.SendRebootRequiredLetter(appsUpdateInfo, deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        [AiExposed]
        public async Task<int[]> GetDeviceNotificationGroups([DeviceId] int deviceId)
        {
            // Runs before delegating, so this device check is applied ahead of the lookup; the
            // other device actions in this file rely only on their attributes.
            CheckDeviceAccess(deviceId);

            return await _windowsAgentController.GetDeviceNotificationGroups(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.Assets_DeviceDetails, RoleAccessType.Change)]
        public async Task<NotificationGroupInfo[]> GetDeviceLinkedGlobalNotificationGroups([DeviceId] int deviceId)
        {
            // Has the same permission as GetDeviceNotificationGroups but no CheckDeviceAccess call
            // and no AiExposed tag.
            return await _windowsAgentController.GetDeviceLinkedGlobalNotificationGroups(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.NotificationGroups, RoleAccessType.Change)]
        [AiExposed]
        public async Task<PagedData<DeviceInfo>> GetNotificationGroupDevices(int notificationGroupId, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            // notificationGroupId carries no parameter attribute, so only the NotificationGroups
            // permission on the action guards which group can be listed.
            return await _windowsAgentController.GetNotificationGroupDevices(notificationGroupId, filterValue, orderBy, pageSize, pageIndex);
        }

        [HttpPost]
        [Access(PeerPerm.NotificationGroups, RoleAccessType.Delete)]
        public async Task DeleteDeviceNotificationGroupConnection([DeviceId] int deviceId, int notificationGroupId)
        {
            // This is the only action in the file that requires the Delete access type; it removes
            // one device to group link identified by both ids.
            await _windowsAgentController.DeleteDeviceNotificationGroupConnection(deviceId, notificationGroupId);
        }

        [HttpPost]
        [Access(PeerPerm.NotificationGroups, RoleAccessType.Edit)]
        public async Task SetDeviceNotificationGroups([DeviceId] int deviceId, int[] notificationGroupIds)
        {
            // Passes the whole id array on, so whether it replaces the existing set or adds to it
            // is decided by the inner controller; an empty or duplicate array goes through as
            // received.
            await _windowsAgentController.SetDeviceNotificationGroups(deviceId, notificationGroupIds);
        }

        [HttpPost]
        [Access(PeerPerm.SoftwareLibrary_Template, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.RequestList)]
        [AiExposed]
        public async Task<PagedData<IntuneSetting>> GetIntuneSettings(int templateId, string filterColumn, string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            // Carries the same three RequestList permissions as the other catalog reads, except
            // LoadDependentIntuneCatalogSettings and GetChildIntuneCatalogSettings, which add
            // SoftwareLibrary_IntuneCustomOMA; keep these sets matched when changing any one.
            return await _windowsAgentController.GetIntuneSettings(templateId, filterColumn, filterValue, orderBy, pageSize, pageIndex, platform, category);
        }

        [HttpPost]
        [Access(PeerPerm.SoftwareLibrary_Template, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.RequestList)]
        [AiExposed]
        public async Task<PagedData<IntuneSetting>> GetIntuneSettingsForTemplate(int templateId, string filterColumn, string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            // Takes the same arguments as GetIntuneSettings and calls a separate inner method; the
            // two differ only in the inner controller.
            return await _windowsAgentController.GetIntuneSettingsForTemplate(templateId, filterColumn, filterValue, orderBy, pageSize, pageIndex, platform, category);
        }

        [HttpPost]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.Edit)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.Edit)]
        public async  Task UpdateIntuneDeviceTemplate(IntuneDeviceTemplate template)
        {
            // Update and Create share the same pair of Edit permissions; Create returns the new
            // template id as an int.
            await _windowsAgentController.UpdateIntuneDeviceTemplate(template);
        }

        [HttpPost]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.Edit)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.Edit)]
        public async Task<int> CreateIntuneDeviceTemplate(IntuneDeviceTemplate template)
        {
            // The returned int is what the inner controller produces for the new template; this
            // action does not check it.
            return await _windowsAgentController.CreateIntuneDeviceTemplate(template);
        }

        [HttpPost]
        [Access(PeerPerm.SoftwareLibrary_Template, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.RequestList)]
        [AiExposed]
        public async Task<IntuneSetting[]> LoadTemplateIntuneCatalogSettings(DeviceIntuneSettings templateIntuneSettings, IntuneSettingsPlatformType platform)
        {
            // The platform argument is forwarded with the template settings, so the same settings
            // object can be loaded against different platforms.
            return await _windowsAgentController.LoadTemplateIntuneCatalogSettings(templateIntuneSettings, platform);
        }

        [HttpPost]
        [Access(PeerPerm.SoftwareLibrary_Template, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.RequestList)]
        [Access(PeerPerm.SoftwareLibrary_IntuneCustomOMA, RoleAccessType.RequestList)]
        [AiExposed]
        public async Task<IntuneSetting[]> LoadDependentIntuneCatalogSettings(string[] setingsIds)
        {
            // The id array is passed through unchanged, so an empty array or repeated ids reach
            // the inner controller as sent.
            return await _windowsAgentController.LoadDependentIntuneCatalogSettings(setingsIds);
        }

        [HttpPost]
        [Access(PeerPerm.SoftwareLibrary_Template, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.RequestList)]
        [AiExposed]
        public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromFile(byte[] fileContent, IntuneSettingsPlatformType platform)
        {
            // The whole uploaded file arrives as a byte array in the request and is handed over
            // unparsed.
            return await _windowsAgentController.LoadIntuneCatalogSettingsFromFile(fileContent, platform);
        }

        [HttpPost]
        [Access(PeerPerm.SoftwareLibrary_Template, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.RequestList)]
        [Access(PeerPerm.SoftwareLibrary_IntuneCustomOMA, RoleAccessType.RequestList)]
        [AiExposed]
        public async Task<IntuneSetting[]> GetChildIntuneCatalogSettings(string settingId)
        {
            // Loads the children of one setting id; like LoadDependentIntuneCatalogSettings it
            // also accepts SoftwareLibrary_IntuneCustomOMA.
            return await _windowsAgentController.GetChildIntuneCatalogSettings(settingId);
        }

        [HttpPost]
        [Access(PeerPerm.SoftwareLibrary_Template, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_IntuneDeviceTemplates, RoleAccessType.RequestList)]
        [Access(PeerPerm.ConfigManager_Policies, RoleAccessType.RequestList)]
        [AiExposed]
        public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromTemplates(int[] templateIds, IntuneSettingsPlatformType platform)
        {
            // Returns the same ImportedIntuneSettings type as the file import, so clients can
            // handle both import sources with one code path.
            return await _windowsAgentController.LoadIntuneCatalogSettingsFromTemplates(templateIds, platform);
        }
    }
}
