/*
 * Exposes the Windows agent back end as one web service in which each published operation hands
 * its arguments to a static controller method and returns that method's result as is.
 * WindowsAgentController handles devices, commands, keys, backups, reports and agent settings,
 * RemoteAdController handles remote directory users, and AzureIoTController handles drive mapping
 * and device twins. Each published operation is declared both as an ASMX WebMethod and as a WCF
 * OperationContract, with WebGet or WebInvoke choosing the HTTP verb for the WCF web binding. The
 * class has no fields, so calls share no state here and need no set order; it adds no checks
 * beyond the access attributes on some methods.
 */
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using Microsoft.Web.Services3;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;


namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// The same namespace is given to the ASMX service and to the WCF contract, so both stacks use
    /// one XML namespace for their messages. Policy names the WSE 3 policy applied to SOAP
    /// requests. Because ASP.NET compatibility is Required, the WCF host must enable compatibility
    /// mode or the service will not activate; in that mode WCF calls run through the ASP.NET
    /// pipeline with an HttpContext. ToolboxItem(false) only hides the class from the designer
    /// toolbox.
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [Policy("ServerPolicy")]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class esWindowsAgent : System.Web.Services.WebService
    {
		#region Misc

        /// <summary>
        /// Get Agent Download Url
        /// </summary>
        /// <returns></returns>
		[OperationContract]
		[WebGet]
		[WebMethod]
		public string GetDownloadAgentUrl()
		{
			// The method takes no parameters, so under WebGet it is a plain GET with no query
			// string; the returned string comes straight from the controller.
			return WindowsAgentController.GetDownloadAgentUrl();
		}

		/// <summary>
		/// The device is looked up by its Guid, while GetDeviceById below calls a GetDevice
		/// overload that takes an int; in both, withInfo is passed through unchanged to choose how
		/// much the controller loads.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebGet]
		public DeviceInfo GetDevice(Guid guid, bool withInfo)
		{
			return WindowsAgentController.GetDevice(guid, withInfo);
		}

		/// <summary>
		/// Get devices by account ID
		/// </summary>
		/// <param name="accountId">Account ID</param>
		/// <returns></returns>
		[OperationContract]
		[WebGet]
		[WebMethod]
		public DeviceInfo[] GetDevicesByAccountId(int accountId)
		{
			return WindowsAgentController.GetDevicesByAccountId(accountId);
		}

		/// <summary>
		/// Get device by ID
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns></returns>
		[OperationContract]
		[WebGet]
		[WebMethod]
		public DeviceInfo GetDeviceById(int id, bool withInfo)
		{
			return WindowsAgentController.GetDevice(id, withInfo);
		}

		/// <summary>
		/// All nine arguments go to the controller in the same order. startRow and maximumRows
		/// select the page, and a null settingId is passed through as null. Under WebGet, every
		/// parameter, including the nullable one, comes from the query string.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		public DevicesPaged GetDevicesPaged(int itemId, string filterColumn, string filterValue,
			string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, int? settingId)
		{
			return WindowsAgentController.GetDevicesPaged(itemId, filterColumn, filterValue,
				sortColumn, startRow, maximumRows, deleted, organizationLocationId, settingId);
		}

		[OperationContract]
		[WebGet]
		[WebMethod]
		public DeviceUserInfo GetDeviceUser(Guid deviceUserGuid)
		{
			return WindowsAgentController.GetDeviceUser(deviceUserGuid);
		}

		/// <summary>
		/// Both ids are forwarded as given, and the controller's list is returned without copying
		/// or filtering here.
		/// </summary>
		[OperationContract]
		[WebGet]
		[WebMethod]
		public List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId)
		{
			return WindowsAgentController.GetDeviceUsers(deviceId, itemId);
		}

		/// <summary>
		/// MethodAccessAttribute labels the method with a module name, a permission key ("devices")
		/// and a RoleAccessType level. This class does not read the attribute itself, so whatever
		/// enforces access relies on these exact strings. Renaming a key would change which
		/// permission the method is checked against. The int result comes from the controller
		/// unchanged.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
        [MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
        public int RegisterDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName,
			string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId)
		{
			return WindowsAgentController.RegisterDevice(userGuid, deviceGuid, deviceType, userName,
				deviceName, itemId, accountId, needAzureIoT, firstHeartbeat, settingId);
		}

		/// <summary>
		/// There are two heartbeat paths. This one is a PATCH keyed only by the device Guid.
		/// LightHeartbeat below is a GET that also accepts an optional user Guid, and a null there
		/// is forwarded as null.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public int UpdateLastHeartbeat(Guid deviceGuid)
		{
			return WindowsAgentController.UpdateLastHeartbeat(deviceGuid);
		}
		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public int LightHeartbeat(Guid deviceGuid, Guid? userGuid)
		{
			return WindowsAgentController.LightHeartbeat(deviceGuid, userGuid);
		}

		/// <summary>
		/// The default of true for setLocationByUser only fills in for C# callers that omit the
		/// argument; service callers supply the value in their request. A null
		/// organizationLocationId is passed through to the controller as is.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		public void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser = true)
		{
			WindowsAgentController.UpdateDeviceOrgLocationById(deviceId, organizationLocationId, setLocationByUser);
		}

		/// <summary>
		/// This check, CheckGuidApiKeyAccess and CheckUserlessCredentials carry no
		/// MethodAccessAttribute. Each returns the controller's bool untouched, and the login,
		/// Guid, key or password is forwarded exactly as received.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		public bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey)
		{
			return WindowsAgentController.CheckLoginGuidApiKeyAccess(login, deviceGuid, apiKey);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		public DeviceCommandInfo GetDeviceCommandById(int commandId)
		{
			return WindowsAgentController.GetDeviceCommandById(commandId);
		}

		/// <summary>
		/// Only the device id is sent; the controller decides what registering without a user means
		/// for that device.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="PATCH")]
		[WebMethod]
		public void SetUserlessRegistred(int deviceId)
		{
			WindowsAgentController.SetUserlessRegistred(deviceId);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		public bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey)
		{
			return WindowsAgentController.CheckGuidApiKeyAccess(deviceGuid, apiKey);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		public bool CheckUserlessCredentials(string login, string password)
		{
			return WindowsAgentController.CheckUserlessCredentials(login, password);
		}

		/// <summary>
		/// Reading the key requires only the Execute level on "devices", while RenewUserlessKey
		/// below requires ChangeExecute. Both are keyed by itemId, not by a device.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
        [MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.Execute)]
		public DeviceUserlessCredentials GetUserlessKey(int itemId)
		{
			return WindowsAgentController.GetUserlessKey(itemId);
		}

		[OperationContract]
		[WebMethod]
        [WebGet]
        [MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void RenewUserlessKey(int itemId)
		{
			WindowsAgentController.RenewUserlessKey(itemId);
		}

		/// <summary>
		/// The controller's bool is returned for the given pair of device Guid and command id; no
		/// access attribute is applied.
		/// </summary>
		[OperationContract]
		[WebMethod]
        [WebGet]
        public bool CheckCommandBelongsDevice(Guid deviceGuid, int commandId)
		{
			return WindowsAgentController.CheckCommandBelongsDevice(deviceGuid, commandId);
		}

		/// <summary>
		/// This method and the next several device actions (reboot, AIP reset, agent update,
		/// Windows updates, delete command, firewall) each name their own permission key at the
		/// Full level instead of the shared "devices" key. Access can therefore be granted per
		/// action. Each returns the controller's int without change.
		/// </summary>
		[OperationContract]
		[WebMethod]
        [WebGet]
		[MethodAccessAttribute("SpaceExchangeServer", "repair_settings", RoleAccessType.Full)]
		public int RepairSettings(int deviceId)
		{
			return WindowsAgentController.RepairSettings(deviceId);
		}

		[OperationContract]
		[WebMethod]
        [WebGet]
		[MethodAccessAttribute("SpaceExchangeServer", "reboot_machines", RoleAccessType.Full)]
		public int RebootDevice(int deviceId)
		{
			return WindowsAgentController.RebootDevice(deviceId);
		}

		[OperationContract]
		[WebMethod]
        [WebGet]
		[MethodAccessAttribute("SpaceExchangeServer", "reset_aip_settings", RoleAccessType.Full)]
		public int ResetAipSettings(int deviceId)
		{
			return WindowsAgentController.ResetAipSettings(deviceId);
		}

		/// <summary>
		/// The log entry's type, source and message are passed through unchanged as a POST, and no
		/// access attribute is applied.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method = "POST")]
		public int AddDeviceLog(int deviceId, WriteLogCommandLogType logType, string source, string message)
		{
			return WindowsAgentController.AddDeviceLog(deviceId, logType, source, message);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "update_agent", RoleAccessType.Full)]
		public int UpdateAgent(int deviceId)
		{
			return WindowsAgentController.UpdateAgent(deviceId);
		}

		[OperationContract]
		[WebMethod]
        [WebGet]
		[MethodAccessAttribute("SpaceExchangeServer", "install_win_updates", RoleAccessType.Full)]
		public int InstallUpdates(int deviceId)
		{
			return WindowsAgentController.InstallUpdates(deviceId);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
        [MethodAccessAttribute("SpaceExchangeServer", "delete_device", RoleAccessType.Full)]
		public int SendDeleteDeviceCommand(int deviceId)
		{
			return WindowsAgentController.SendDeleteDeviceCommand(deviceId);
		}

		/// <summary>
		/// The FirewallCommand value is forwarded with the device id; under WebGet it is taken from
		/// the query string like the other arguments.
		/// </summary>
		[OperationContract]
        [WebGet]
        [WebMethod]
        [MethodAccessAttribute("SpaceExchangeServer", "firewall_access", RoleAccessType.Full)]
        public int SendFirewallCommand(int deviceId, FirewallCommand command)
		{
			return WindowsAgentController.SendFirewallCommand(deviceId, command);
		}
        /// <summary>
        /// The info string is stored through the controller as given; this layer does not parse or
        /// check it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [WebMethod]
        [MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
        public int SetInfo(int deviceId, string info)
		{
			return WindowsAgentController.SetInfo(deviceId, info);
		}

		/// <summary>
		/// The IP address string is forwarded as is, and the int the controller returns is handed
		/// back unchanged.
		/// </summary>
		[OperationContract]
		[WebMethod]
        [WebGet]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public int GetLocationByIPAddress(string ipAddress)
		{
			return WindowsAgentController.GetLocationByIPAddress(ipAddress);
		}

		/// <summary>
		/// This is the only method in the class tagged ChangeExecuteDelete; it is keyed by the
		/// device Guid and mapped to HTTP DELETE.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="DELETE")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecuteDelete)]
		public void DeleteDevice(Guid guid)
		{
			WindowsAgentController.DeleteDevice(guid);
		}

		/// <summary>
		/// The rename is a GET. UpdateDeviceName below takes the same arguments as a PATCH but
		/// calls a different controller method, so the two are not interchangeable.
		/// </summary>
		[OperationContract]
		[WebMethod]
        [WebGet]
		public void RenameDevice(int deviceId, string name)
		{
			WindowsAgentController.RenameDevice(deviceId, name);
		}

		/// <summary>
		/// Both this and SendLogs name their own Full level permission keys and pass the id
		/// straight through.
		/// </summary>
		[OperationContract]
		[WebMethod]
        [WebGet]
		[MethodAccessAttribute("SpaceExchangeServer", "reinstall_screenconnect", RoleAccessType.Full)]
		public void ReinstallScreenConnectClient(int id)
		{
			WindowsAgentController.ReinstallScreenConnectClient(id);
		}

		[OperationContract]
		[WebMethod]
        [WebGet]
		[MethodAccessAttribute("SpaceExchangeServer", "send_logs", RoleAccessType.Full)]
		public void SendLogs(int id)
		{
			WindowsAgentController.SendLogs(id);
        }

		/// <summary>
		/// The friendly name is set through its own controller method, separate from the two name
		/// updates.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		public void SetFriendlyName(int deviceId, string friendlyName)
		{
			WindowsAgentController.SetFriendlyName(deviceId, friendlyName);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		public void UpdateDeviceName(int deviceId, string name)
		{
			WindowsAgentController.UpdateDeviceName(deviceId, name);
		}

		/// <summary>
		/// Commands are selected by both the device id and the device user Guid here, while
		/// GetDeviceCommandsByDeviceId below uses the device id alone.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		public DeviceCommandInfo[] GetDeviceCommands(int deviceId, Guid deviceUserGuid)
		{
			return WindowsAgentController.GetDeviceCommands(deviceId, deviceUserGuid);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
        public DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId)
		{
			return WindowsAgentController.GetDeviceCommandsByDeviceId(deviceId);
		}

		/// <summary>
		/// Deleting a command needs only the Execute level on "devices", which is lower than the
		/// ChangeExecute level used by most device changes.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="DELETE")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.Execute)]
		public void DeleteDeviceCommand(int id)
		{
			WindowsAgentController.DeleteDeviceCommand(id);
		}

		/// <summary>
		/// Unmapping and remapping drives go to AzureIoTController rather than
		/// WindowsAgentController, each under its own Full level permission key.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "unmap", RoleAccessType.Full)]
		public void UnmapDrives(int id)
		{
			AzureIoTController.Unmap(id);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "remap", RoleAccessType.Full)]
		public void RemapDrives(int id)
		{
			AzureIoTController.Remap(id);
		}

		/// <summary>
		/// The antivirus status and the API key setter below are both keyed by device Guid and
		/// forward the string exactly as received.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public int SetDeviceAntivirusStatus(Guid guid, string status)
		{
			return WindowsAgentController.SetDeviceAntivirusStatus(guid, status);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public int SetDeviceApiKey(Guid guid, string apiKey)
		{
			return WindowsAgentController.SetDeviceApiKey(guid, apiKey);
		}

		/// <summary>
		/// The version number is returned as the controller's string, with no parsing here.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		public string GetLatestAgentVersionNumber()
		{
			return WindowsAgentController.GetLatestAgentVersionNumber();
		}

		/// <summary>
		/// The controller takes one more argument than this endpoint exposes; null is always passed
		/// in the second position, and the rest keep their order.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		public RemoteAdUsersPaged GetRemoteAdUsersPaged(int deviceId, bool isImported, string filterColumn,
			string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo)
		{
			return RemoteAdController.GetRemoteAdUsersPaged(deviceId, null, isImported, filterColumn,
				filterValue, sortColumn, startRow, maximumRows, withInfo);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		public RemoteAdUser GetRemoteAdUser(int deviceId, int userId)
		{
			return RemoteAdController.GetRemoteAdUser(deviceId, userId);
		}

		/// <summary>
		/// The remote directory operations from here to MapRemoteAdUsers all use the "devices" key
		/// at ChangeExecute and forward their lists and ids unchanged.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void UpdateRemoteAdUsers(int deviceId, List<OrganizationUser> users)
		{
			RemoteAdController.UpdateRemoteAdUsers(deviceId, users);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void SetDeviceRemoteAd(int deviceId, bool isEnabled)
		{
			RemoteAdController.SetDeviceRemoteAd(deviceId, isEnabled);
		}

		[OperationContract]
        [WebInvoke(Method = "POST")]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void ImportRemoteAdUsers(int deviceId, List<int> userIds)
		{
			RemoteAdController.ImportRemoteAdUsers(deviceId, userIds);
		}

		[OperationContract]
        [WebInvoke(Method = "POST")]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void DetachRemoteAdUsers(int deviceId, List<int> userIds)
		{
			RemoteAdController.DetachRemoteAdUsers(deviceId, userIds);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method = "POST")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void AddNewRemoteUsers(int deviceId, List<int> userIds, string domainName, int levelId)
		{
			RemoteAdController.AddNewRemoteUsers(deviceId, userIds, domainName, levelId);
		}

		/// <summary>
		/// Mapping links one remote user to one local user on the device; UnmapRemoteAdUsers below
		/// needs only the remote user id to undo it.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void MapRemoteAdUsers(int deviceId, int remoteUserId, int localUserId)
		{
			RemoteAdController.MapRemoteAdUsers(deviceId, remoteUserId, localUserId);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void UnmapRemoteAdUsers(int deviceId, int remoteUserId)
		{
			RemoteAdController.UnmapRemoteAdUsers(deviceId, remoteUserId);
		}

		/// <summary>
		/// The settings object is passed whole to the controller, so any merging with existing
		/// values happens there, not here.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void SetDeviceSettings(int deviceId, DeviceSettings settings)
		{
			WindowsAgentController.SetDeviceSettings(deviceId, settings);
		}

		/// <summary>
		/// The controller's second argument is fixed to true here, so callers of this endpoint
		/// cannot choose the other value.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.Execute)]
		public DeviceSettings GetDeviceSettingsWithPolicies(int deviceId)
		{
			return WindowsAgentController.GetDeviceSettingsWithPolicies(deviceId, true);
		}

		/// <summary>
		/// These two result setters record a bool and a message against the device Guid, one for
		/// the directory login and one for the Veeam connection.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
		{
			WindowsAgentController.UpdateDeviceSettingsAdLastLoginResult(guid, result, message);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
		{
			WindowsAgentController.UpdateDeviceSettingsVeeamLastConnectResult(guid, result, message);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public DeviceSettings GetDeviceSettingsByGuid(Guid guid)
		{
			return WindowsAgentController.GetDeviceSettingsByGuid(guid);
		}

		/// <summary>
		/// Only the device id is sent; the controller determines what a forced full sync involves.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public void ForceFullBackupSync(int deviceId)
		{
			WindowsAgentController.ForceFullBackupSync(deviceId);
		}

		/// <summary>
		/// The backup package arrives in the POST body and is forwarded with the device Guid;
		/// GetBackupTimeMark below reads back a mark for the same device.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		[WebInvoke(Method = "POST")]
		public void SyncBackups(Guid deviceGuid, BackupPackage package)
		{
			WindowsAgentController.SyncBackups(deviceGuid, package);
		}

		[OperationContract]
        [WebGet]
		[WebMethod]
		[MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
		public BackupTimeMark GetBackupTimeMark(Guid deviceGuid)
		{
			return WindowsAgentController.GetBackupTimeMark(deviceGuid);
		}

        /// <summary>
        /// The backup reporting queries from here on carry no MethodAccessAttribute. Where userId
        /// is nullable, a null is passed through to the controller unchanged.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public List<UserInfo> GetDeviceBackupUsers()
		{
			return WindowsAgentController.GetDeviceBackupUsers();
		}

        /// <summary>
        /// The DataTable returned by this and the other report queries is the controller's own
        /// object; its columns are decided there.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public DataTable GetDeviceBackupMetrics(int? userId)
		{
			return WindowsAgentController.GetDeviceBackupMetrics(userId);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
		{
			return WindowsAgentController.GetDeviceBackupMetricDetails(userId, metric);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
		{
			return WindowsAgentController.GetBackupReportPolicyByDate(userId, date);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public DateTime? GetLatestDeviceBackupReportDate()
		{
			return WindowsAgentController.GetLatestDeviceBackupReportDate();
		}

        /// <summary>
        /// The view type and the start and end dates are forwarded as given; this method does not
        /// check that start precedes end.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId,
			DateTime start, DateTime end)
		{
			return WindowsAgentController.GetBackupReportEvents(viewType, userId, start, end);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result,
			int? category, BackupReportMetric metric)
		{
			return WindowsAgentController.GetBackupReportObjectsByDate(userId, date, result, category, metric);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result)
		{
			return WindowsAgentController.GetBackupReportObjectCopies(deviceId, objectId, result);
		}

        /// <summary>
        /// The full and brief history calls take the same device, object Guid and date, and differ
        /// only in which controller method they reach.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date)
		{
			return WindowsAgentController.GetObjectHistory(deviceId, objectId, date);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date)
		{
			return WindowsAgentController.GetObjectBriefHistory(deviceId, objectId, date);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
		{
			return WindowsAgentController.GetBackupReportCopyRestorePoints(deviceId, copyId);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupJob GetBackupJob(int deviceId, Guid id)
		{
			return WindowsAgentController.GetBackupJob(deviceId, id);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupJobSession GetBackupJobSession(int deviceId, Guid id)
		{
			return WindowsAgentController.GetBackupJobSession(deviceId, id);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
		{
			return WindowsAgentController.GetBackupStorage(deviceId, sessionId);
		}

        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
		{
			return WindowsAgentController.GetBackupRestorePoints(deviceId, storageId, date);
		}

        /// <summary>
        /// This getter and SetNotificationSettings below form a pair keyed by userId; neither
        /// carries an access attribute.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupReportNotificationSettings GetNotificationSettings(int userId)
		{
			return WindowsAgentController.GetNotificationSettings(userId);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
		{
			WindowsAgentController.SetNotificationSettings(userId, settings);
		}

        /// <summary>
        /// The date is nullable and forwarded as is; SetLastBackupReportObjectHistoryItem below
        /// stores an item for the same device and object pair.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date)
		{
			return WindowsAgentController.GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		public void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
		{
			WindowsAgentController.SetLastBackupReportObjectHistoryItem(deviceId, objectId, item);
		}

        /// <summary>
        /// The organization user's remote accounts are looked up through RemoteAdController using
        /// itemId and orgUserId.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public List<RemoteAdUser> GetOrgUserRemoteUsers(int itemId, int orgUserId)
		{
			return RemoteAdController.GetOrgUserRemoteUsers(itemId, orgUserId);
		}

        /// <summary>
        /// This and the three report generators below pass directory and file through as given and
        /// return the controller's ResultObject. This device report also forwards the storage
        /// exclusion flag and location id.
        /// </summary>
        [OperationContract]
        [WebGet]
        [WebMethod]
		public ResultObject GenerateDevicesReportFile(int itemId, int packageId, string directory, string file,
            bool excludeDeviceStorage, int organizationLocationId)
		{
            return WindowsAgentController.GenerateDevicesReportFile(itemId, packageId, directory, file, excludeDeviceStorage, organizationLocationId);
        }

        [OperationContract]
        [WebGet]
        [WebMethod]
        public ResultObject GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file)
		{
			return WindowsAgentController.GenerateUnknownLocationsDevicesReportFile(itemId, packageId, directory, file);
		}

        [OperationContract]
        [WebGet]
        [WebMethod]
		public ResultObject GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file)
		{
			return WindowsAgentController.GenerateMissingUpdatesReportFile(itemId, packageId, directory, file);
		}

        [OperationContract]
        [WebGet]
        [WebMethod]
		public ResultObject GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file)
		{
			return WindowsAgentController.GenerateDevicesSoftwareReportFile(itemId, packageId, directory, file);
		}

        /// <summary>
        /// Devices with directory sync enabled for the item are fetched through RemoteAdController,
        /// not WindowsAgentController.
        /// </summary>
        [OperationContract]
		[WebGet]
		[WebMethod]
		public List<DeviceInfo> GetAdSyncEnabledDevices(int itemId)
		{
			return RemoteAdController.GetAdSyncEnabledDevices(itemId);
		}

        /// <summary>
        /// The twin is read through AzureIoTController; UpdateIoTDesiredProperies below writes a
        /// list of desired properties for the same device id under ChangeExecute.
        /// </summary>
        [OperationContract]
		[WebGet]
		[WebMethod]
		public DeviceTwin GetIoTTwin(int deviceId)
		{
			return AzureIoTController.GetTwin(deviceId);
		}

        [OperationContract]
        [WebInvoke(Method="PATCH")]
        [MethodAccessAttribute("SpaceExchangeServer", "devices", RoleAccessType.ChangeExecute)]
        [WebMethod]
		public void UpdateIoTDesiredProperies(int deviceId, List<TwinProperty> desiredProperties)
		{
			AzureIoTController.UpdateDesiredProperies(deviceId, desiredProperties);
		}

        /// <summary>
        /// A null itemId is forwarded as null to the controller that builds the settings table.
        /// </summary>
        [OperationContract]
		[WebGet]
		[WebMethod]
		public DataTable GetWinAgentSettingsDataSource(int? itemId)
		{
			return WindowsAgentController.GetWinAgentSettingsDataSource(itemId);
		}

		[OperationContract]
        [WebGet]
        [WebMethod]
		public WinAgentSettings GetWinAgentSettings(int id)
		{
			return WindowsAgentController.GetWinAgentSettings(id);
		}

		[OperationContract]
        [WebGet]
        [WebMethod]
		public WinAgentSettings GetWinAgentSettingsDefault()
		{
			return WindowsAgentController.GetWinAgentSettingsDefault();
		}

		/// <summary>
		/// A single POST both creates and updates, and the controller decides which; its int result
		/// is returned unchanged.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="POST")]
		public int CreateOrUpdateWinAgentSettings(WinAgentSettings settings)
		{
			return WindowsAgentController.CreateOrUpdateWinAgentSettings(settings);
		}

		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="DELETE")]
		public void DeleteWinAgentSettings(int id)
		{
			WindowsAgentController.DeleteWinAgentSettings(id);
		}

		/// <summary>
		/// Both the item id and the setting id are forwarded. DeleteWinAgentSettings above takes
		/// only the setting id.
		/// </summary>
		[OperationContract]
        [WebGet]
        [WebMethod]
		public void ResetWinAgentSettings(int itemId, int settingId)
		{
			WindowsAgentController.ResetWinAgentSettings(itemId, settingId);
		}

		/// <summary>
		/// A null settingId is passed through as is to the controller.
		/// </summary>
		[OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		public void SetDeviceWinAgentSettings(int deviceId, int? settingId)
		{
			WindowsAgentController.SetDeviceWinAgentSettings(deviceId, settingId);
		}

        [OperationContract]
        [WebGet]
        [WebMethod]
        public List<AppEntity> GetInstallersByDeviceGuid(Guid deviceGuid)
		{
			return WindowsAgentController.GetInstallersByDeviceGuid(deviceGuid);
		}

        /// <summary>
        /// The lookup uses the device Guid together with the device type; the next method uses the
        /// Guid alone.
        /// </summary>
        [OperationContract]
        [WebGet]
        [WebMethod]
        public WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid guid, DeviceType deviceType)
		{
			return WindowsAgentController.GetWinAgentSettingsByDeviceGuidType(guid, deviceType);
		}

        [OperationContract]
        [WebGet]
        [WebMethod]
        public WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid guid)
		{
			return WindowsAgentController.GetWinAgentSettingsByDeviceGuid(guid);
		}

        /// <summary>
        /// Obsolete only produces compiler warnings for C# callers; the operation is still
        /// published by both stacks.
        /// </summary>
        [OperationContract]
        [WebGet]
        [WebMethod]
        [Obsolete]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login)
		{
			return WindowsAgentController.GetOrganizationDeviceSettingsByLogin(deviceType, login);
		}

        [OperationContract]
        [WebGet]
        [WebMethod]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid)
        {
            return WindowsAgentController.GetOrganizationDeviceSettingsByDeviceGuid(deviceGuid);
        }

        /// <summary>
        /// itemId, the nullable settingId and the device type are forwarded together in that order.
        /// </summary>
        [OperationContract]
        [WebGet]
        [WebMethod]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType)
        {
            return WindowsAgentController.GetOrganizationDeviceSettingsBySettingId(itemId, settingId, deviceType);
        }

        /// <summary>
        /// The bool value is stored against the device Guid exactly as passed.
        /// </summary>
        [OperationContract]
		[WebMethod]
		[WebInvoke(Method="PATCH")]
		public void SetUpdateInProcess(Guid guid, bool value)
		{
			WindowsAgentController.SetUpdateInProcess(guid, value);
        }

        /// <summary>
        /// The file bytes, file name, user id and device Guid go to the controller unchanged, with
        /// no size check here.
        /// </summary>
        [OperationContract]
        [WebGet]
		[WebMethod]
		public void SendLogsEmail(Guid guid, int userId, string fileName, byte[] file)
		{
			WindowsAgentController.SendLogsEmail(guid, userId, fileName, file);
		}

		/// <summary>
		/// This method has no WebMethod or OperationContract attribute, so neither ASMX nor WCF
		/// publishes it as an operation; it runs only when called directly on an instance.
		/// </summary>
		public void RemoveDeviceFromAzureIoTHub(Guid deviceGuid)
		{
			WindowsAgentController.RemoveDeviceFromAzureIoTHub(deviceGuid);
		}

		/// <summary>
		/// The date range is forwarded as given, and the controller's array is returned without
		/// filtering.
		/// </summary>
		[OperationContract]
        [WebGet]
		[WebMethod]
		public TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd)
		{
			return WindowsAgentController.GetTelemetry(deviceId, dateStart, dateEnd);
		}

        [OperationContract]
        [WebGet]
        [WebMethod]
		public string GetGeoLocationApiKey()
		{
			return WindowsAgentController.GetGeoLocationApiKey();
		}

        /// <summary>
        /// The account id is forwarded, and the controller's bool is returned as is.
        /// </summary>
        [OperationContract]
        [WebGet]
        [WebMethod]
		public bool IsRemoteAdUser(int accountId)
		{
			return WindowsAgentController.IsRemoteAdUser(accountId);
		}
		#endregion
	}
}
