using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Commands;

namespace TalleRex.EnterpriseServer.WebServices
{
        [System.Web.Http.RoutePrefix("esWindowsAgent")]
	[ToolboxItem(false)]
	[System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
	[DesignerCategory("")]
	[SecurityPolicy("ServerPolicy")]
	[System.Diagnostics.DebuggerStepThrough]
	public class esWindowsAgentController : System.Web.Http.ApiController
		{

		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetIoTTwin/{deviceId}")]
		public DeviceTwin GetIoTTwin (int deviceId) {
			return this._service.GetIoTTwin(deviceId);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("UpdateIoTDesiredProperies/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void UpdateIoTDesiredProperies (int deviceId, [System.Web.Http.FromBody]System.Collections.Generic.List < TwinProperty > desiredProperties) {
			this._service.UpdateIoTDesiredProperies(deviceId, desiredProperties);
		}
		[System.Web.Http.Route("GetWinAgentSettingsDataSource/{itemId}")]
		[System.Web.Http.HttpGet]
		public DataTable GetWinAgentSettingsDataSource (int? itemId) {
			return this._service.GetWinAgentSettingsDataSource(itemId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetWinAgentSettings/{id}")]
		public WinAgentSettings GetWinAgentSettings (int id) {
			return this._service.GetWinAgentSettings(id);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetWinAgentSettingsDefault")]
		public WinAgentSettings GetWinAgentSettingsDefault () {
			return this._service.GetWinAgentSettingsDefault();
		}
		[System.Web.Http.Route("CreateOrUpdateWinAgentSettings")]
		[System.Web.Http.HttpPost]
		public int CreateOrUpdateWinAgentSettings ([System.Web.Http.FromBody]WinAgentSettings settings) {
			return this._service.CreateOrUpdateWinAgentSettings(settings);
		}
		[System.Web.Http.HttpDelete]
		[System.Web.Http.Route("DeleteWinAgentSettings/{id}")]
		public void DeleteWinAgentSettings (int id) {
			this._service.DeleteWinAgentSettings(id);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("ResetWinAgentSettings/{itemId}/{settingId}")]
		public void ResetWinAgentSettings (int itemId, int settingId) {
			this._service.ResetWinAgentSettings(itemId, settingId);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetDeviceWinAgentSettings/{deviceId}/{settingId}")]
		public void SetDeviceWinAgentSettings (int deviceId, int? settingId) {
			this._service.SetDeviceWinAgentSettings(deviceId, settingId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetInstallersByDeviceGuid/{deviceGuid}")]
		public List < AppEntity > GetInstallersByDeviceGuid (Guid deviceGuid) {
			return this._service.GetInstallersByDeviceGuid(deviceGuid);
		}
		[System.Web.Http.Route("GetWinAgentSettingsByDeviceGuidType/{guid}/{deviceType}")]
		[System.Web.Http.HttpGet]
		public WinAgentSettings GetWinAgentSettingsByDeviceGuidType (Guid guid, DeviceType deviceType) {
			return this._service.GetWinAgentSettingsByDeviceGuidType(guid, deviceType);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetWinAgentSettingsByDeviceGuid/{guid}")]
		public WinAgentSettings GetWinAgentSettingsByDeviceGuid (Guid guid) {
			return this._service.GetWinAgentSettingsByDeviceGuid(guid);
		}
		[System.Web.Http.Route("GetOrganizationDeviceSettingsByLogin/{deviceType}")]
		[System.Web.Http.HttpPost]
		[System.Obsolete]
		public OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin (DeviceType deviceType, [System.Web.Http.FromBody]string login) {
			return this._service.GetOrganizationDeviceSettingsByLogin(deviceType, login);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetOrganizationDeviceSettingsByDeviceGuid/{deviceGuid}")]
		public OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid (Guid deviceGuid) {
			return this._service.GetOrganizationDeviceSettingsByDeviceGuid(deviceGuid);
		}
		[System.Web.Http.Route("GetOrganizationDeviceSettingsBySettingId/{itemId}/{settingId}/{deviceType}")]
		[System.Web.Http.HttpGet]
		public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId (int itemId, int? settingId, DeviceType deviceType) {
			return this._service.GetOrganizationDeviceSettingsBySettingId(itemId, settingId, deviceType);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetUpdateInProcess/{guid}/{value}")]
		public void SetUpdateInProcess (Guid guid, bool value) {
			this._service.SetUpdateInProcess(guid, value);
		}
		[System.Web.Http.Route("SendLogsEmail")]
		[System.Web.Http.HttpPost]
		public void SendLogsEmail ([System.Web.Http.FromBody]SendLogsEmailArgs body) {
			this._service.SendLogsEmail(body.guid, body.userId, body.fileName, body.file);
		}
        [System.Web.Http.FromBody]
        public class SendLogsEmailArgs
        {
            public Guid guid;
            public int userId;
            public string fileName { get; set; }
            public byte[] file { get; set; }
        }
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetTelemetry/{deviceId}/{dateStart}/{dateEnd}")]
		public TelemetryInfo[] GetTelemetry (int deviceId, DateTime dateStart, DateTime dateEnd) {
			return this._service.GetTelemetry(deviceId, dateStart, dateEnd);
		}
		[System.Web.Http.Route("GetGeoLocationApiKey")]
		[System.Web.Http.HttpGet]
		public string GetGeoLocationApiKey () {
			return this._service.GetGeoLocationApiKey();
		}
		[System.Web.Http.Route("IsRemoteAdUser/{accountId}")]
		[System.Web.Http.HttpGet]
		public bool IsRemoteAdUser (int accountId) {
			return this._service.IsRemoteAdUser(accountId);
		}
		[System.Web.Http.Route("GetDownloadAgentUrl")]
		[System.Web.Http.HttpGet]
		public string GetDownloadAgentUrl () {
			return this._service.GetDownloadAgentUrl();
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDevice/{guid}/{withInfo}")]
		public DeviceInfo GetDevice (Guid guid, bool withInfo) {
			return this._service.GetDevice(guid, withInfo);
		}
		[System.Web.Http.Route("GetDevicesByAccountId/{accountId}")]
		[System.Web.Http.HttpGet]
		public DeviceInfo[] GetDevicesByAccountId (int accountId) {
			return this._service.GetDevicesByAccountId(accountId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDeviceById/{id}/{withInfo}")]
		public DeviceInfo GetDeviceById (int id, bool withInfo) {
			return this._service.GetDeviceById(id, withInfo);
		}
		[System.Web.Http.Route("GetDevicesPaged")]
		[System.Web.Http.HttpPost]
		public DevicesPaged GetDevicesPaged ([System.Web.Http.FromBody]GetDevicesPagedArgs body) {
			return this._service.GetDevicesPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.deleted, body.organizationLocationId, body.settingId);
		}
        [System.Web.Http.FromBody]
        public class GetDevicesPagedArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public bool deleted;
            public int organizationLocationId;
            public int? settingId;
        }
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDeviceUser/{deviceUserGuid}")]
		public DeviceUserInfo GetDeviceUser (Guid deviceUserGuid) {
			return this._service.GetDeviceUser(deviceUserGuid);
		}
		[System.Web.Http.Route("GetDeviceUsers/{deviceId}/{itemId}")]
		[System.Web.Http.HttpGet]
		public System.Collections.Generic.List < DeviceUserInfo > GetDeviceUsers (int deviceId, int itemId) {
			return this._service.GetDeviceUsers(deviceId, itemId);
		}
		[System.Web.Http.Route("RegisterDevice")]
		[System.Web.Http.HttpPost]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public int RegisterDevice ([System.Web.Http.FromBody]RegisterDeviceArgs body) {
			return this._service.RegisterDevice(body.userGuid, body.deviceGuid, body.deviceType, body.userName, body.deviceName, body.itemId, body.accountId, body.needAzureIoT, body.firstHeartbeat, body.settingId);
		}
        [System.Web.Http.FromBody]
        public class RegisterDeviceArgs
        {
            public Guid userGuid;
            public Guid deviceGuid;
            public DeviceType deviceType { get; set; }
            public string userName { get; set; }
            public string deviceName { get; set; }
            public int itemId;
            public int accountId;
            public bool needAzureIoT;
            public bool firstHeartbeat;
            public int? settingId;
        }
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("UpdateLastHeartbeat/{deviceGuid}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public int UpdateLastHeartbeat (Guid deviceGuid) {
			return this._service.UpdateLastHeartbeat(deviceGuid);
		}
		[System.Web.Http.Route("LightHeartbeat/{deviceGuid}/{userGuid}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public int LightHeartbeat (Guid deviceGuid, Guid? userGuid) {
			return this._service.LightHeartbeat(deviceGuid, userGuid);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("UpdateDeviceOrgLocationById/{deviceId}/{organizationLocationId}/{setLocationByUser?}")]
		public void UpdateDeviceOrgLocationById (int deviceId, int? organizationLocationId, bool setLocationByUser = true) {
			this._service.UpdateDeviceOrgLocationById(deviceId, organizationLocationId, setLocationByUser);
		}
		[System.Web.Http.Route("CheckLoginGuidApiKeyAccess")]
		[System.Web.Http.HttpPost]
		public bool CheckLoginGuidApiKeyAccess ([System.Web.Http.FromBody]CheckLoginGuidApiKeyAccessArgs body) {
			return this._service.CheckLoginGuidApiKeyAccess(body.login, body.deviceGuid, body.apiKey);
		}
        [System.Web.Http.FromBody]
        public class CheckLoginGuidApiKeyAccessArgs
        {
            public string login { get; set; }
            public Guid deviceGuid;
            public string apiKey { get; set; }
        }
		[System.Web.Http.Route("GetDeviceCommandById/{commandId}")]
		[System.Web.Http.HttpGet]
		public DeviceCommandInfo GetDeviceCommandById (int commandId) {
			return this._service.GetDeviceCommandById(commandId);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetUserlessRegistred/{deviceId}")]
		public void SetUserlessRegistred (int deviceId) {
			this._service.SetUserlessRegistred(deviceId);
		}
		[System.Web.Http.Route("CheckGuidApiKeyAccess/{deviceGuid}")]
		[System.Web.Http.HttpPost]
		public bool CheckGuidApiKeyAccess (Guid deviceGuid, [System.Web.Http.FromBody]string apiKey) {
			return this._service.CheckGuidApiKeyAccess(deviceGuid, apiKey);
		}
		[System.Web.Http.Route("CheckUserlessCredentials")]
		[System.Web.Http.HttpPost]
		public bool CheckUserlessCredentials ([System.Web.Http.FromBody]CheckUserlessCredentialsArgs body) {
			return this._service.CheckUserlessCredentials(body.login, body.password);
		}
        [System.Web.Http.FromBody]
        public class CheckUserlessCredentialsArgs
        {
            public string login { get; set; }
            public string password { get; set; }
        }
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetUserlessKey/{itemId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Read)]
		public DeviceUserlessCredentials GetUserlessKey (int itemId) {
			return this._service.GetUserlessKey(itemId);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("RenewUserlessKey/{itemId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void RenewUserlessKey (int itemId) {
			this._service.RenewUserlessKey(itemId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("CheckCommandBelongsDevice/{deviceGuid}/{commandId}")]
		public bool CheckCommandBelongsDevice (Guid deviceGuid, int commandId) {
			return this._service.CheckCommandBelongsDevice(deviceGuid, commandId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("RepairSettings/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "repair_settings", RoleAccessType.Execute)]
		public int RepairSettings (int deviceId) {
			return this._service.RepairSettings(deviceId);
		}
		[System.Web.Http.Route("RebootDevice/{deviceId}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "reboot_machines", RoleAccessType.Execute)]
		public int RebootDevice (int deviceId) {
			return this._service.RebootDevice(deviceId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("ResetAipSettings/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "reset_aip_settings", RoleAccessType.Execute)]
		public int ResetAipSettings (int deviceId) {
			return this._service.ResetAipSettings(deviceId);
		}
		[System.Web.Http.Route("AddDeviceLog")]
		[System.Web.Http.HttpPost]
		public int AddDeviceLog ([System.Web.Http.FromBody]AddDeviceLogArgs body) {
			return this._service.AddDeviceLog(body.deviceId, body.logType, body.source, body.message);
		}
        [System.Web.Http.FromBody]
        public class AddDeviceLogArgs
        {
            public int deviceId;
            public WriteLogCommandLogType logType { get; set; }
            public string source { get; set; }
            public string message { get; set; }
        }
		[System.Web.Http.Route("UpdateAgent/{deviceId}")]
		[System.Web.Http.HttpPatch]
		[MethodAccess("SpaceExchangeServer", "update_agent", RoleAccessType.Execute)]
		public int UpdateAgent (int deviceId) {
			return this._service.UpdateAgent(deviceId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("InstallUpdates/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "install_win_updates", RoleAccessType.Execute)]
		public int InstallUpdates (int deviceId) {
			return this._service.InstallUpdates(deviceId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("SendDeleteDeviceCommand/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "delete_device", RoleAccessType.Execute)]
		public int SendDeleteDeviceCommand (int deviceId) {
			return this._service.SendDeleteDeviceCommand(deviceId);
		}
		[System.Web.Http.Route("SendFirewallCommand/{deviceId}/{command}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "firewall_access", RoleAccessType.Execute)]
		public int SendFirewallCommand (int deviceId, FirewallCommand command) {
			return this._service.SendFirewallCommand(deviceId, command);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetInfo/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public int SetInfo (int deviceId, [System.Web.Http.FromBody]string info) {
			return this._service.SetInfo(deviceId, info);
		}
		[System.Web.Http.Route("GetLocationByIPAddress")]
		[System.Web.Http.HttpPost]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public int GetLocationByIPAddress ([System.Web.Http.FromBody]string ipAddress) {
			return this._service.GetLocationByIPAddress(ipAddress);
		}
		[System.Web.Http.HttpDelete]
		[System.Web.Http.Route("DeleteDevice/{guid}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Delete)]
		public void DeleteDevice (Guid guid) {
			this._service.DeleteDevice(guid);
		}
		[System.Web.Http.Route("RenameDevice/{deviceId}/{name}")]
		[System.Web.Http.HttpGet]
		public void RenameDevice (int deviceId, string name) {
			this._service.RenameDevice(deviceId, name);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("ReinstallScreenConnectClient/{id}")]
		[MethodAccess("SpaceExchangeServer", "reinstall_screenconnect", RoleAccessType.Execute)]
		public void ReinstallScreenConnectClient (int id) {
			this._service.ReinstallScreenConnectClient(id);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("SendLogs/{id}")]
		[MethodAccess("SpaceExchangeServer", "send_logs", RoleAccessType.Execute)]
		public void SendLogs (int id) {
			this._service.SendLogs(id);
		}
		[System.Web.Http.Route("SetFriendlyName/{deviceId}/{friendlyName}")]
		[System.Web.Http.HttpPatch]
		public void SetFriendlyName (int deviceId, string friendlyName) {
			this._service.SetFriendlyName(deviceId, friendlyName);
		}
		[System.Web.Http.Route("UpdateDeviceName/{deviceId}/{name}")]
		[System.Web.Http.HttpPatch]
		public void UpdateDeviceName (int deviceId, string name) {
			this._service.UpdateDeviceName(deviceId, name);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDeviceCommands/{deviceId}/{deviceUserGuid}")]
		public DeviceCommandInfo[] GetDeviceCommands (int deviceId, Guid deviceUserGuid) {
			return this._service.GetDeviceCommands(deviceId, deviceUserGuid);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDeviceCommandsByDeviceId/{deviceId}")]
		public DeviceCommandInfo[] GetDeviceCommandsByDeviceId (int deviceId) {
			return this._service.GetDeviceCommandsByDeviceId(deviceId);
		}
		[System.Web.Http.Route("DeleteDeviceCommand/{id}")]
		[System.Web.Http.HttpDelete]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Delete)]
		public void DeleteDeviceCommand (int id) {
			this._service.DeleteDeviceCommand(id);
		}
		[System.Web.Http.Route("UnmapDrives/{id}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "unmap", RoleAccessType.Execute)]
		public void UnmapDrives (int id) {
			this._service.UnmapDrives(id);
		}
		[System.Web.Http.Route("RemapDrives/{id}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "remap", RoleAccessType.Execute)]
		public void RemapDrives (int id) {
			this._service.RemapDrives(id);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetDeviceAntivirusStatus/{guid}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public int SetDeviceAntivirusStatus (Guid guid, [System.Web.Http.FromBody]string status) {
			return this._service.SetDeviceAntivirusStatus(guid, status);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetDeviceApiKey/{guid}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public int SetDeviceApiKey (Guid guid, [System.Web.Http.FromBody]string apiKey) {
			return this._service.SetDeviceApiKey(guid, apiKey);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetLatestAgentVersionNumber")]
		public string GetLatestAgentVersionNumber () {
			return this._service.GetLatestAgentVersionNumber();
		}
		[System.Web.Http.Route("GetRemoteAdUsersPaged")]
		[System.Web.Http.HttpPost]
		public RemoteAdUsersPaged GetRemoteAdUsersPaged ([System.Web.Http.FromBody]GetRemoteAdUsersPagedArgs body) {
			return this._service.GetRemoteAdUsersPaged(body.deviceId, body.isImported, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.withInfo);
		}
        [System.Web.Http.FromBody]
        public class GetRemoteAdUsersPagedArgs
        {
            public int deviceId;
            public bool isImported;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public bool withInfo;
        }
		[System.Web.Http.Route("GetRemoteAdUser/{deviceId}/{userId}")]
		[System.Web.Http.HttpGet]
		public RemoteAdUser GetRemoteAdUser (int deviceId, int userId) {
			return this._service.GetRemoteAdUser(deviceId, userId);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("UpdateRemoteAdUsers/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void UpdateRemoteAdUsers (int deviceId, [System.Web.Http.FromBody]System.Collections.Generic.List < OrganizationUser > users) {
			this._service.UpdateRemoteAdUsers(deviceId, users);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetDeviceRemoteAd/{deviceId}/{isEnabled}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void SetDeviceRemoteAd (int deviceId, bool isEnabled) {
			this._service.SetDeviceRemoteAd(deviceId, isEnabled);
		}
		[System.Web.Http.Route("ImportRemoteAdUsers/{deviceId}")]
		[System.Web.Http.HttpPost]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void ImportRemoteAdUsers (int deviceId, [System.Web.Http.FromBody]System.Collections.Generic.List < int > userIds) {
			this._service.ImportRemoteAdUsers(deviceId, userIds);
		}
		[System.Web.Http.Route("DetachRemoteAdUsers/{deviceId}")]
		[System.Web.Http.HttpPost]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void DetachRemoteAdUsers (int deviceId, [System.Web.Http.FromBody]System.Collections.Generic.List < int > userIds) {
			this._service.DetachRemoteAdUsers(deviceId, userIds);
		}
		[System.Web.Http.Route("AddNewRemoteUsers")]
		[System.Web.Http.HttpPost]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void AddNewRemoteUsers ([System.Web.Http.FromBody]AddNewRemoteUsersArgs body) {
			this._service.AddNewRemoteUsers(body.deviceId, body.userIds, body.domainName, body.levelId);
		}
        [System.Web.Http.FromBody]
        public class AddNewRemoteUsersArgs
        {
            public int deviceId;
            public System.Collections.Generic.List < int > userIds { get; set; }
            public int levelId;
            public string domainName { get; set; }
        }
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("MapRemoteAdUsers/{deviceId}/{remoteUserId}/{localUserId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void MapRemoteAdUsers (int deviceId, int remoteUserId, int localUserId) {
			this._service.MapRemoteAdUsers(deviceId, remoteUserId, localUserId);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("UnmapRemoteAdUsers/{deviceId}/{remoteUserId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void UnmapRemoteAdUsers (int deviceId, int remoteUserId) {
			this._service.UnmapRemoteAdUsers(deviceId, remoteUserId);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("SetDeviceSettings/{deviceId}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void SetDeviceSettings (int deviceId, [System.Web.Http.FromBody]DeviceSettings settings) {
			this._service.SetDeviceSettings(deviceId, settings);
		}
		[System.Web.Http.Route("GetDeviceSettingsWithPolicies/{deviceId}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Read)]
		public DeviceSettings GetDeviceSettingsWithPolicies (int deviceId) {
			return this._service.GetDeviceSettingsWithPolicies(deviceId);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("UpdateDeviceSettingsAdLastLoginResult/{guid}/{result}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void UpdateDeviceSettingsAdLastLoginResult (Guid guid, bool result, [System.Web.Http.FromBody]string message) {
			this._service.UpdateDeviceSettingsAdLastLoginResult(guid, result, message);
		}
		[System.Web.Http.HttpPatch]
		[System.Web.Http.Route("UpdateDeviceSettingsVeeamLastConnectResult/{guid}/{result}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void UpdateDeviceSettingsVeeamLastConnectResult (Guid guid, bool result, [System.Web.Http.FromBody]string message) {
			this._service.UpdateDeviceSettingsVeeamLastConnectResult(guid, result, message);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDeviceSettingsByGuid/{guid}")]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public DeviceSettings GetDeviceSettingsByGuid (Guid guid) {
			return this._service.GetDeviceSettingsByGuid(guid);
		}
		[System.Web.Http.Route("ForceFullBackupSync/{deviceId}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void ForceFullBackupSync (int deviceId) {
			this._service.ForceFullBackupSync(deviceId);
		}
		[System.Web.Http.Route("SyncBackups/{deviceGuid}")]
		[System.Web.Http.HttpPost]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public void SyncBackups (Guid deviceGuid, [System.Web.Http.FromBody]BackupPackage package) {
			this._service.SyncBackups(deviceGuid, package);
		}
		[System.Web.Http.Route("GetBackupTimeMark/{deviceGuid}")]
		[System.Web.Http.HttpGet]
		[MethodAccess("SpaceExchangeServer", "devices", RoleAccessType.Update)]
		public BackupTimeMark GetBackupTimeMark (Guid deviceGuid) {
			return this._service.GetBackupTimeMark(deviceGuid);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDeviceBackupUsers")]
		public System.Collections.Generic.List < UserInfo > GetDeviceBackupUsers () {
			return this._service.GetDeviceBackupUsers();
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetDeviceBackupMetrics/{userId}")]
		public DataTable GetDeviceBackupMetrics (int? userId) {
			return this._service.GetDeviceBackupMetrics(userId);
		}
		[System.Web.Http.Route("GetDeviceBackupMetricDetails/{userId}/{metric}")]
		[System.Web.Http.HttpGet]
		public DataTable GetDeviceBackupMetricDetails (int? userId, BackupReportMetric metric) {
			return this._service.GetDeviceBackupMetricDetails(userId, metric);
		}
		[System.Web.Http.Route("GetBackupReportPolicyByDate/{userId}/{date}")]
		[System.Web.Http.HttpGet]
		public BackupReportPolicy GetBackupReportPolicyByDate (int? userId, DateTime date) {
			return this._service.GetBackupReportPolicyByDate(userId, date);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetLatestDeviceBackupReportDate")]
		public DateTime? GetLatestDeviceBackupReportDate () {
			return this._service.GetLatestDeviceBackupReportDate();
		}
		[System.Web.Http.Route("GetBackupReportEvents")]
		[System.Web.Http.HttpPost]
		public BackupReportEvent[] GetBackupReportEvents ([System.Web.Http.FromBody]GetBackupReportEventsArgs body) {
			return this._service.GetBackupReportEvents(body.viewType, body.userId, body.start, body.end);
		}
        [System.Web.Http.FromBody]
        public class GetBackupReportEventsArgs
        {
            public BackupReportViewType viewType { get; set; }
            public int? userId;
            public DateTime start;
            public DateTime end;
        }
		[System.Web.Http.Route("GetBackupReportObjectsByDate")]
		[System.Web.Http.HttpPost]
		public DataTable GetBackupReportObjectsByDate ([System.Web.Http.FromBody]GetBackupReportObjectsByDateArgs body) {
			return this._service.GetBackupReportObjectsByDate(body.userId, body.date, body.result, body.category, body.metric);
		}
        [System.Web.Http.FromBody]
        public class GetBackupReportObjectsByDateArgs
        {
            public int? userId;
            public DateTime date;
            public int? result;
            public int? category;
            public BackupReportMetric metric { get; set; }
        }
		[System.Web.Http.Route("GetBackupReportObjectCopies/{deviceId}/{objectId}/{result}")]
		[System.Web.Http.HttpGet]
		public DataTable GetBackupReportObjectCopies (int deviceId, int objectId, int? result) {
			return this._service.GetBackupReportObjectCopies(deviceId, objectId, result);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetObjectHistory/{deviceId}/{objectId}/{date}")]
		public DataTable GetObjectHistory (int deviceId, Guid objectId, DateTime date) {
			return this._service.GetObjectHistory(deviceId, objectId, date);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetObjectBriefHistory/{deviceId}/{objectId}/{date}")]
		public DataTable GetObjectBriefHistory (int deviceId, Guid objectId, DateTime date) {
			return this._service.GetObjectBriefHistory(deviceId, objectId, date);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetBackupReportCopyRestorePoints/{deviceId}/{copyId}")]
		public BackupRestorePoint[] GetBackupReportCopyRestorePoints (int deviceId, int copyId) {
			return this._service.GetBackupReportCopyRestorePoints(deviceId, copyId);
		}
		[System.Web.Http.Route("GetBackupJob/{deviceId}/{id}")]
		[System.Web.Http.HttpGet]
		public BackupJob GetBackupJob (int deviceId, Guid id) {
			return this._service.GetBackupJob(deviceId, id);
		}
		[System.Web.Http.Route("GetBackupJobSession/{deviceId}/{id}")]
		[System.Web.Http.HttpGet]
		public BackupJobSession GetBackupJobSession (int deviceId, Guid id) {
			return this._service.GetBackupJobSession(deviceId, id);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetBackupStorage/{deviceId}/{sessionId}")]
		public BackupStorage GetBackupStorage (int deviceId, Guid sessionId) {
			return this._service.GetBackupStorage(deviceId, sessionId);
		}
		[System.Web.Http.Route("GetBackupRestorePoints/{deviceId}/{storageId}/{date}")]
		[System.Web.Http.HttpGet]
		public BackupRestorePointWithObject[] GetBackupRestorePoints (int deviceId, Guid storageId, DateTime date) {
			return this._service.GetBackupRestorePoints(deviceId, storageId, date);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetNotificationSettings/{userId}")]
		public BackupReportNotificationSettings GetNotificationSettings (int userId) {
			return this._service.GetNotificationSettings(userId);
		}
		[System.Web.Http.Route("SetNotificationSettings/{userId}")]
		[System.Web.Http.HttpPatch]
		public void SetNotificationSettings (int userId, [System.Web.Http.FromBody]BackupReportNotificationSettings settings) {
			this._service.SetNotificationSettings(userId, settings);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetLastBackupReportObjectHistoryItem/{deviceId}/{objectId}/{date}")]
		public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem (int deviceId, Guid objectId, DateTime? date) {
			return this._service.GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
		}
		[System.Web.Http.Route("SetLastBackupReportObjectHistoryItem/{deviceId}/{objectId}")]
		[System.Web.Http.HttpPatch]
		public void SetLastBackupReportObjectHistoryItem (int deviceId, Guid objectId, [System.Web.Http.FromBody]BackupReportObjectHistoryItem item) {
			this._service.SetLastBackupReportObjectHistoryItem(deviceId, objectId, item);
		}
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetOrgUserRemoteUsers/{itemId}/{orgUserId}")]
		public System.Collections.Generic.List < RemoteAdUser > GetOrgUserRemoteUsers (int itemId, int orgUserId) {
			return this._service.GetOrgUserRemoteUsers(itemId, orgUserId);
		}
		[System.Web.Http.Route("GenerateDevicesReportFile")]
		[System.Web.Http.HttpPost]
		public ResultObject GenerateDevicesReportFile ([System.Web.Http.FromBody]GenerateDevicesReportFileArgs body) {
			return this._service.GenerateDevicesReportFile(body.itemId, body.packageId, body.directory, body.file, body.excludeDeviceStorage, body.organizationLocationId);
		}
        [System.Web.Http.FromBody]
        public class GenerateDevicesReportFileArgs
        {
            public int itemId;
            public int packageId;
            public string directory { get; set; }
            public string file { get; set; }
            public bool excludeDeviceStorage;
            public int organizationLocationId;
        }
		[System.Web.Http.Route("GenerateUnknownLocationsDevicesReportFile")]
		[System.Web.Http.HttpPost]
		public ResultObject GenerateUnknownLocationsDevicesReportFile ([System.Web.Http.FromBody]GenerateUnknownLocationsDevicesReportFileArgs body) {
			return this._service.GenerateUnknownLocationsDevicesReportFile(body.itemId, body.packageId, body.directory, body.file);
		}
        [System.Web.Http.FromBody]
        public class GenerateUnknownLocationsDevicesReportFileArgs
        {
            public int itemId;
            public int packageId;
            public string directory { get; set; }
            public string file { get; set; }
        }
		[System.Web.Http.Route("GenerateMissingUpdatesReportFile")]
		[System.Web.Http.HttpPost]
		public ResultObject GenerateMissingUpdatesReportFile ([System.Web.Http.FromBody]GenerateMissingUpdatesReportFileArgs body) {
			return this._service.GenerateMissingUpdatesReportFile(body.itemId, body.packageId, body.directory, body.file);
		}
        [System.Web.Http.FromBody]
        public class GenerateMissingUpdatesReportFileArgs
        {
            public int itemId;
            public int packageId;
            public string directory { get; set; }
            public string file { get; set; }
        }
		[System.Web.Http.Route("GenerateDevicesSoftwareReportFile")]
		[System.Web.Http.HttpPost]
		public ResultObject GenerateDevicesSoftwareReportFile ([System.Web.Http.FromBody]GenerateDevicesSoftwareReportFileArgs body) {
			return this._service.GenerateDevicesSoftwareReportFile(body.itemId, body.packageId, body.directory, body.file);
		}
        [System.Web.Http.FromBody]
        public class GenerateDevicesSoftwareReportFileArgs
        {
            public int itemId;
            public int packageId;
            public string directory { get; set; }
            public string file { get; set; }
        }
		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("GetAdSyncEnabledDevices/{itemId}")]
		public List < DeviceInfo > GetAdSyncEnabledDevices (int itemId) {
			return this._service.GetAdSyncEnabledDevices(itemId);
		}
		private esWindowsAgent _service = new esWindowsAgent();
	}
}
