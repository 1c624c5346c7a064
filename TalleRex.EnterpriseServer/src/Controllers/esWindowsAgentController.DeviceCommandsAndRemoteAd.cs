/*
 * Exposes device-agent operations as HTTP POST actions. Every action carries a
 * PeerRolesSecurity.Access attribute naming the PeerPerm it requires, sometimes with a
 * RoleAccessType, and tags the argument that identifies the device, user or organization item. The
 * action bodies hold no logic of their own: each forwards to one of three services kept in
 * readonly fields set from the primary constructor. Drive unmap/remap and uptime go through
 * _azureIoTController and are awaited. Remote AD actions go through _remoteAdController, and
 * everything else through _windowsAgentController. Apart from those references no state is kept
 * between requests, and no call order is enforced here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esWindowsAgentController(
        IAzureIoTController azureIoTController,
        IRemoteAdController remoteAdController,
        IWindowsAgentController windowsAgentController) : ControllerBase
    {
        /// <summary>
        /// Only UnmapDrives, RemapDrives and GetUpTime use this service. All three are asynchronous
        /// and awaited rather than blocked on.
        /// </summary>
        private readonly IAzureIoTController _azureIoTController = azureIoTController;
        /// <summary>
        /// Serves the remote AD endpoints from AnyMappedRemoteAdUser through UnmapRemoteAdUsers,
        /// including the SetDeviceRemoteAd switch. The settings endpoints after them go back to the
        /// agent service.
        /// </summary>
        private readonly IRemoteAdController _remoteAdController = remoteAdController;
        /// <summary>
        /// Serves every other endpoint: heartbeat flags, queued device commands, ScreenConnect
        /// links and telemetry, diagnostics, naming and device settings. None of those endpoints
        /// adds checks of its own, so changes to this implementation reach them all at once.
        /// </summary>
        private readonly IWindowsAgentController _windowsAgentController = windowsAgentController;

        /// <summary>
        /// Read endpoints like this use the RemoteControl permission with no RoleAccessType.
        /// Mutating endpoints further down, such as AddDeviceLog, DeleteDevice and RenameDevice,
        /// add Update, Delete or Create to the same permission.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public HeartbeatCommandFlag GetHeartbeatCommandFlagByGuid([PeerRolesSecurity.ParameterAttributes.DeviceGuid] Guid guid)
        {
            return _windowsAgentController.GetHeartbeatCommandFlagByGuid(guid);
        }

        /// <summary>
        /// The guid here is tagged DeviceGuid(AllOrganizations = true), the only device guid in
        /// this class with that setting. GetHeartbeatCommandFlagByGuid and DeleteDevice use the
        /// attribute without it, so this endpoint's check is configured differently from theirs.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        public void RemoveHeartbeatCommandFlagByGuid([PeerRolesSecurity.ParameterAttributes.DeviceGuid(
                                                       AllOrganizations = true)] Guid guid,
            HeartbeatCommandFlag flag)
        {
            _windowsAgentController.RemoveHeartbeatCommandFlagByGuid(guid, flag);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public DeviceCommandInfo[] GetDeviceCommandsByDeviceId([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.GetDeviceCommandsByDeviceId(deviceId);
        }

        /// <summary>
        /// Both deviceId and deviceGuid are tagged for the security attribute. screenConnectId,
        /// clientIp and userName are untagged and passed through as given, and the URL string is
        /// returned exactly as the agent service builds it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        public string GetScreenConnectFrameUrl([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            [PeerRolesSecurity.ParameterAttributes.DeviceGuid] Guid deviceGuid, string screenConnectId,
            string clientIp, string userName)
        {
            return _windowsAgentController.GetScreenConnectFrameUrl(deviceId, deviceGuid, screenConnectId,
                clientIp,
                userName);
        }

        /// <summary>
        /// The session id and date range go through untouched. No check that startDate precedes
        /// endDate happens here, so any such rule lives in the agent service.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public ScreenConnectTelemetry[] GetScreenConnectTimeLineTelemetry(
            [PeerRolesSecurity.ParameterAttributes.DeviceGuid] Guid deviceGuid, string sessionId,
            DateTime startDate, DateTime endDate)
        {
            return _windowsAgentController.GetScreenConnectTimeLineTelemetry(deviceGuid, sessionId,
                startDate, endDate);
        }

        /// <summary>
        /// From here the command endpoints each demand their own dedicated PeerPerm instead of
        /// RemoteControl. Those returning int hand back the agent service's value unchanged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RepairSettings)]
        public int RepairSettings([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.RepairSettings(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RebootDevice)]
        public int RebootDevice([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.RebootDevice(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ResetAipSettings)]
        public int ResetAipSettings([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.ResetAipSettings(deviceId);
        }

        /// <summary>
        /// Requires RemoteControl at Update level, unlike the read endpoints that use RemoteControl
        /// alone. source and message are forwarded without length or null checks.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Update)]
        public int AddDeviceLog([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            WriteLogCommandLogType logType, string source,
            string message)
        {
            return _windowsAgentController.AddDeviceLog(deviceId, logType, source, message);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.UpdateAgent)]
        public int UpdateAgent([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.UpdateAgent(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.InstallUpdates)]
        public int InstallUpdates([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.InstallUpdates(deviceId);
        }

        /// <summary>
        /// updateTitle is untagged and forwarded as given, so the only argument bound to a security
        /// check is deviceId.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HideWindowsUpdate)]
        public int HideWindowsUpdate([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            string updateTitle)
        {
            return _windowsAgentController.HideWindowsUpdate(deviceId, updateTitle);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemediateWindowsUpdate)]
        public void RemediateWindowsUpdate([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            _windowsAgentController.RemediateWindowsUpdate(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RebuildWmiRepository)]
        public void RebuildWmiRepository([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            _windowsAgentController.RebuildWmiRepository(deviceId);
        }

        /// <summary>
        /// Guarded by the same RemediateWindowsUpdate permission as the RemediateWindowsUpdate
        /// endpoint above, so both are gated identically.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemediateWindowsUpdate)]
        public void RecheckCloudUpdateStatus([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            _windowsAgentController.RecheckCloudUpdateStatus(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SendDeleteDeviceCommand)]
        public int SendDeleteDeviceCommand([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.SendDeleteDeviceCommand(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SendFirewallCommand)]
        public int SendFirewallCommand(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            FirewallCommand command)
        {
            return _windowsAgentController.SendFirewallCommand(deviceId, command);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SetInfoCommand)]
        public int SetInfo(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            string info)
        {
            return _windowsAgentController.SetInfo(deviceId, info);
        }

        /// <summary>
        /// Keyed by an organization item rather than a device: orgItemId carries the OrgItemId tag,
        /// while ipAddress is untagged. RemoteControl is required at Create level even though the
        /// name reads as a lookup.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl, RoleAccessType.Create)]
        [AiExposed]
        public int GetLocationByIPAddress(string ipAddress,
            [PeerRolesSecurity.ParameterAttributes.OrgItemId] int orgItemId)
        {
            return _windowsAgentController.GetLocationByIPAddress(ipAddress, orgItemId);
        }

        /// <summary>
        /// Takes a device guid rather than an id. It needs RemoteControl at Delete level and is the
        /// only endpoint here that uses Delete.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Delete)]
        public void DeleteDevice(
            [PeerRolesSecurity.ParameterAttributes.DeviceGuid] Guid guid)
        {
            _windowsAgentController.DeleteDevice(guid);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void RenameDevice(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            string name)
        {
            _windowsAgentController.RenameDevice(deviceId, name);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ReinstallScreenConnectClient)]
        public void ReinstallScreenConnectClient([PeerRolesSecurity.ParameterAttributes.DeviceId] int id)
        {
            _windowsAgentController.ReinstallScreenConnectClient(id);
        }

        /// <summary>
        /// Ends in the same agent-service SendLogs call as RequestDeviceDiagnostics. This one takes
        /// an email and defaults to the AgentLogs profile with no generated diagnosis. Posting only
        /// email and id yields SendLogs(email, id, AgentLogs, false, null, null).
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RequestDeviceDiagnostics)]
        public void SendLogs(string email, [PeerRolesSecurity.ParameterAttributes.DeviceId] int id,
                             DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.AgentLogs,
                             bool generateDiagnosis = false,
                             string complaint = null,
                             int? ticketId = null)
        {
            _windowsAgentController.SendLogs(email, id, profile, generateDiagnosis, complaint, ticketId);
        }

        /// <summary>
        /// Makes the same call with the email fixed to null and heavier defaults. Posting only
        /// deviceId yields SendLogs(null, deviceId, Full, true, null, null). Changing either
        /// endpoint's defaults changes what callers that omit the optional arguments receive.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RequestDeviceDiagnostics)]
        [AiExposed]
        public void RequestDeviceDiagnostics([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
                                             DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.Full,
                                             bool generateDiagnosis = true,
                                             string complaint = null,
                                             int? ticketId = null)
        {
            _windowsAgentController.SendLogs(null, deviceId, profile, generateDiagnosis, complaint, ticketId);
        }

        /// <summary>
        /// Returns the service's task directly rather than awaiting it. An exception thrown before
        /// the service hands back its task escapes synchronously, while a faulted task surfaces
        /// when the framework awaits it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RequestDeviceDiagnostics)]
        [AiExposed]
        public Task<DiagnosticProfileRecommendation> GetRecommendedDiagnosticProfile(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            string complaint = null)
        {
            return _windowsAgentController.GetRecommendedDiagnosticProfile(deviceId, complaint);
        }

        /// <summary>
        /// SetFriendlyName, RenameDevice and UpdateDeviceName all take a device id and a string and
        /// need RemoteControl at Create level. Each calls a distinct agent-service method, and that
        /// method decides which stored name is written.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void SetFriendlyName(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            string friendlyName)
        {
            _windowsAgentController.SetFriendlyName(deviceId, friendlyName);
        }


        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void UpdateDeviceName(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, string name)
        {
            _windowsAgentController.UpdateDeviceName(deviceId, name);
        }

        /// <summary>
        /// Awaiting the IoT call makes its failures surface as a faulted task for this request
        /// instead of being dropped.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.UnmapDrives)]
        public async Task UnmapDrives([PeerRolesSecurity.ParameterAttributes.DeviceId] int id)
        {
            await _azureIoTController.Unmap(id);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemapDrives)]
        public async Task RemapDrives([PeerRolesSecurity.ParameterAttributes.DeviceId] int id)
        {
            await _azureIoTController.Remap(id);
        }

        /// <summary>
        /// A null TimeSpan from the service is passed back as null, so callers must handle a
        /// missing uptime.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public async Task<TimeSpan?> GetUpTime(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return await _azureIoTController.GetUpTime(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        public bool AnyMappedRemoteAdUser([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _remoteAdController.AnyMappedRemoteAdUser(deviceId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public RemoteAdUsersPaged GetRemoteAdUsersPaged(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, bool isImported,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            bool withInfo)
        {
            // The second argument of the underlying call is fixed to null, so callers of this
            // endpoint cannot supply it. The paging values (startRow, maximumRows), filter and
            // sort values are forwarded without range checks.
            return _remoteAdController.GetRemoteAdUsersPaged(deviceId, null, isImported, filterColumn,
                filterValue, sortColumn, startRow, maximumRows, withInfo);
        }

        /// <summary>
        /// Both deviceId and userId are tagged, so the user id is also bound to the security
        /// attribute. The user lists and single user ids taken by the mutating remote AD endpoints
        /// below are untagged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public RemoteAdUser GetRemoteAdUser([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            [PeerRolesSecurity.ParameterAttributes.UserId] int userId)
        {
            return _remoteAdController.GetRemoteAdUser(deviceId, userId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void UpdateRemoteAdUsers(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, List<OrganizationUser> users)
        {
            _remoteAdController.UpdateRemoteAdUsers(deviceId, users);
        }
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void SetDeviceRemoteAd(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, bool isEnabled)
        {
            _remoteAdController.SetDeviceRemoteAd(deviceId, isEnabled);
        }


        /// <summary>
        /// Only deviceId is tagged. The userIds list and the autoMapping flag are forwarded as
        /// given, including a null or empty list.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void ImportRemoteAdUsers([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, List<int> userIds, bool autoMapping)
        {
            _remoteAdController.ImportRemoteAdUsers(deviceId, userIds, autoMapping);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void DetachRemoteAdUsers(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, List<int> userIds)
        {
            _remoteAdController.DetachRemoteAdUsers(deviceId, userIds);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void AddNewRemoteUsers(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, List<int> userIds, string domainName,
            int levelId)
        {
            _remoteAdController.AddNewRemoteUsers(deviceId, userIds, domainName, levelId);
        }

        /// <summary>
        /// remoteUserId and localUserId are untagged plain ints, so the security attribute covers
        /// only the device. Validating the pairing is left to the remote AD service, and
        /// UnmapRemoteAdUsers below takes only the remote id.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void MapRemoteAdUsers(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, int remoteUserId, int localUserId)
        {
            _remoteAdController.MapRemoteAdUsers(deviceId, remoteUserId, localUserId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void UpdateRemoteAdUser(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, RemoteAdUserEditModel user)
        {
            _remoteAdController.UpdateRemoteAdUser(deviceId, user);
        }

        /// <summary>
        /// Although it only reads, it requires RemoteControl at Create level like the editing
        /// endpoints. accountId is untagged, unlike the tagged userId on GetRemoteAdUser.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        [AiExposed]
        public RemoteAdUserEditModel GetRemoteAdUserEditModel([PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId,
            int accountId)
        {
            return _remoteAdController.GetRemoteAdUserEditModel(deviceId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void UnmapRemoteAdUsers(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, int remoteUserId)
        {
            _remoteAdController.UnmapRemoteAdUsers(deviceId, remoteUserId);
        }

        /// <summary>
        /// Stores settings through the agent service. The two endpoints that follow read them back,
        /// one through the policy-applying method and one without it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl,
            RoleAccessType.Create)]
        public void SetDeviceSettings(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId, DeviceSettings settings)
        {
            _windowsAgentController.SetDeviceSettings(deviceId, settings);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public DeviceSettings GetDeviceSettingsWithPolicies(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            // checkQuota is fixed to true on this endpoint. GetDeviceSettings below calls a
            // different method, which is the one without policies applied.
            return _windowsAgentController.GetDeviceSettingsWithPolicies(deviceId, checkQuota: true);
        }

        /// <summary>
        /// Calls the agent service's plain GetDeviceSettings, so neither the policy layer nor the
        /// quota flag of GetDeviceSettingsWithPolicies takes part in this result.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public DeviceSettings GetDeviceSettings(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.GetDeviceSettings(deviceId);
        }

        /// <summary>
        /// A read-only lookup under plain RemoteControl, forwarded by device id with the service's
        /// result returned as is.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.RemoteControl)]
        [AiExposed]
        public BackupReportPolicy GetDeviceBackupReportPolicy(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
        {
            return _windowsAgentController.GetDeviceBackupReportPolicy(deviceId);
        }
    }
}
