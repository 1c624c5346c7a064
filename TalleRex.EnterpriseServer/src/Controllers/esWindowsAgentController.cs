/*
 * Exposes Windows agent device operations as ASP.NET Core POST actions, routed by controller and
 * action name, and requires an authenticated caller. Apart from GetAllOrgDevices, every action
 * forwards its arguments to _windowsAgentController and returns its result unchanged, awaiting it
 * where the call is asynchronous. The Access attribute on each action pairs a permission with a
 * RoleAccessType, and device and organization parameters carry DeviceId, DeviceGuid or OrgItemId
 * attributes. GetAllOrgDevices is the only action here that trims its result itself, using the
 * SecurityContext to decide which organizations the caller may see.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.BaseApiService;
using TalleRex.EnterpriseServer.Code.Telemetry;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public partial class esWindowsAgentController : ControllerBase
    {
        /// <summary>
        /// Shared per-request security state: GetAllOrgDevices reads IsAdministrator and builds its
        /// organization filter from it, and CheckDeviceAccess delegates to it.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly ISystemController _systemController;
        private readonly ITelemetryHubTokenService _telemetryHubTokenService;
        private readonly ITelemetryRelay _telemetryRelay;
        private readonly IDeviceProblemReportService _deviceProblemReports;

        /// <summary>
        /// The chained this(...) call passes azureIoTController, remoteAdController and
        /// windowsAgentController, in that order, to another constructor of this partial class, and
        /// that constructor runs before this body. The remaining services are kept in readonly
        /// fields assigned here.
        /// </summary>
        public esWindowsAgentController(
            IWindowsAgentController windowsAgentController,
            IAzureIoTController azureIoTController,
            IRemoteAdController remoteAdController,
            SecurityContext securityContext,
            ISystemController systemController,
            ITelemetryHubTokenService telemetryHubTokenService,
            ITelemetryRelay telemetryRelay,
            IDeviceProblemReportService deviceProblemReports)
            : this(azureIoTController, remoteAdController, windowsAgentController)
        {
            _deviceProblemReports = deviceProblemReports;
            _securityContext = securityContext;
            _systemController = systemController;
            _telemetryHubTokenService = telemetryHubTokenService;
            _telemetryRelay = telemetryRelay;
        }

        /// <summary>
        /// Wraps the security context's per-device check for a numeric device id. It returns
        /// nothing, so a refusal can only surface as an exception or side effect of that call.
        /// </summary>
        private void CheckDeviceAccess(int deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public OrgEntities[] GetAllOrgDevices(int[] orgItemIds)
        {
            // The agent controller returns devices for every requested organization, and access is
            // enforced afterwards. Administrators get the full array unfiltered.
            OrgEntities[] result = _windowsAgentController.GetAllOrgDevices(orgItemIds);
            if (_securityContext.IsAdministrator)
                return result;
            // The filter is built once and reused for each entry. For example, if the result holds
            // OrgItemIds 5, 7 and 9 and the filter allows only 5 and 9, a non-administrator gets
            // those two entries, in their original order.
            Func<int, bool> canAccess = _securityContext.CreateOrgAccessFilter();
            return result.Where(o => canAccess(o.OrgItemId)).ToArray();
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public string GetDownloadAgentUrl()
        {
            return _windowsAgentController.GetDownloadAgentUrl();
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public DeviceInfoBase GetDevice([DeviceGuid] Guid guid, bool withInfo, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // orgItemId is optional and reaches the agent controller as null when the caller omits
            // it.
            return _windowsAgentController.GetDevice(guid, withInfo, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public DeviceInfo[] GetDevicesByAccountId(int accountId)
        {
            return _windowsAgentController.GetDevicesByAccountId(accountId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public DeviceInfo GetDeviceById([DeviceId] int id, bool withInfo)
        {
            // Looks the device up by numeric id rather than by guid, with the third argument fixed
            // to false, so callers cannot change it.
            return _windowsAgentController.GetDevice(id, withInfo, false);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public DevicesPaged GetDevicesPaged([OrgItemId] int itemId, string filterColumns, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, int? settingId, bool withInfo = true)
        {

            // Paging and filter values are not checked here, so zero or negative startRow and
            // maximumRows reach the agent controller as given. withInfo defaults to true, while
            // GetDeviceById requires the caller to supply it.
            return _windowsAgentController.GetDevicesPaged(itemId, filterColumns, filterValue, sortColumn, startRow, maximumRows, deleted, organizationLocationId, settingId, withInfo);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public DeviceUserInfo GetDeviceUser(Guid deviceUserGuid)
        {
            return _windowsAgentController.GetDeviceUser(deviceUserGuid);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public List<DeviceUserInfo> GetDeviceUsers([DeviceId] int deviceId, [OrgItemId] int itemId)
        {
            return _windowsAgentController.GetDeviceUsers(deviceId, itemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Edit)]
        public int RegisterDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, [OrgItemId] int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId)
        {
            // Registration needs Edit level, while the read actions above need only Own. The int
            // returned is passed back unchanged.
            return _windowsAgentController.RegisterDevice(userGuid, deviceGuid, deviceType, userName, deviceName, itemId, accountId, needAzureIoT, firstHeartbeat, settingId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Edit)]
        public int UpdateLastHeartbeat([DeviceGuid(AllOrganizations = true)] Guid deviceGuid)
        {
            // The DeviceGuid attribute here sets AllOrganizations, and the action takes no
            // orgItemId. This differs from LightHeartbeat below, which accepts an optional
            // orgItemId.
            return _windowsAgentController.UpdateLastHeartbeat(deviceGuid);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Edit)]
        public int LightHeartbeat([DeviceGuid] Guid deviceGuid, Guid? userGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            return _windowsAgentController.LightHeartbeat(deviceGuid, userGuid, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Edit)]
        public void UpdateDeviceOrgLocationById([DeviceId] int deviceId, int? organizationLocationId, bool setLocationByUser = true)
        {
            // A null organizationLocationId is forwarded as is. setLocationByUser is true unless
            // the caller sends false.
            _windowsAgentController.UpdateDeviceOrgLocationById(deviceId, organizationLocationId, setLocationByUser);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Edit)]
        public void UpdateDeviceDisableIpBasedLocation([DeviceId] int deviceId, bool disableIpBasedLocation)
        {
            _windowsAgentController.UpdateDeviceDisableIpBasedLocation(deviceId, disableIpBasedLocation);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey)
        {
            // This and the other Check actions below return the agent controller's verdict
            // directly, with no further check in this class.
            return _windowsAgentController.CheckLoginGuidApiKeyAccess(login, deviceGuid, apiKey);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public void SetUserlessRegistred([DeviceId] int deviceId)
        {
            _windowsAgentController.SetUserlessRegistred(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey)
        {
            return _windowsAgentController.CheckGuidApiKeyAccess(deviceGuid, apiKey);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public int? CheckGuidApiKeyAccessAndGetOrgItemId(Guid deviceGuid, string apiKey)
        {
            return _windowsAgentController.CheckGuidApiKeyAccessAndGetOrgItemId(deviceGuid, apiKey);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public bool CheckUserlessCredentials(string login, string password, [OrgItemId(AllowZero = true)] int? orgItemId)
        {
            // Shares one agent controller method with CheckUserlessCredentialsWithExceptions. The
            // only difference is the final argument, false here and true there.
            return _windowsAgentController.CheckUserlessCredentials(login, password, orgItemId, false);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public bool CheckUserlessCredentialsWithExceptions(string login, string password, [OrgItemId(AllowZero = true)] int? orgItemId)
        {
            return _windowsAgentController.CheckUserlessCredentials(login, password, orgItemId, true);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgntExt_View, RoleAccessType.Own)]
        [ReturnsSecrets]
        public DeviceUserlessCredentials GetUserlessKey([OrgItemId] int itemId)
        {
            // Needs WinAgntExt_View instead of WinAgnt_View and is marked ReturnsSecrets, because
            // the returned object carries the userless credentials themselves. RenewUserlessKey
            // needs the same permission at Edit level.
            return _windowsAgentController.GetUserlessKey(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgntExt_View, RoleAccessType.Edit)]
        public void RenewUserlessKey([OrgItemId] int itemId, UserlessKeyLifetime lifeTime)
        {
            _windowsAgentController.RenewUserlessKey(itemId, lifeTime);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Edit)]
        public int SetDeviceAntivirusStatus([DeviceGuid(AllOrganizations = true)] Guid guid, string status)
        {
            // Like UpdateLastHeartbeat, the device guid is marked AllOrganizations and no
            // orgItemId is taken. The status string is passed through without validation.
            return _windowsAgentController.SetDeviceAntivirusStatus(guid, status);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Edit)]
        public int SetDeviceApiKey([DeviceGuid] Guid guid, string apiKey, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // The api key string is forwarded as received. orgItemId is null when omitted.
            return _windowsAgentController.SetDeviceApiKey(guid, apiKey, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public string GetLatestAgentVersionNumber()
        {
            return _windowsAgentController.GetLatestAgentVersionNumber();
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public string GetAgentLatestVersionByPackageName(string packageName)
        {
            return _windowsAgentController.GetAgentLatestVersionByPackageName(packageName);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public void SetUpdateInProcess([DeviceGuid] Guid guid, bool value, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // This changes device state, yet it requires only Own level, not Edit.
            _windowsAgentController.SetUpdateInProcess(guid, value, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public void SendLogsEmail([DeviceGuid] Guid guid, byte[] file, Guid? mailRequestGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // The file bytes are forwarded as received with no size check in this class.
            // mailRequestGuid may be null.
            _windowsAgentController.SendLogsEmail(guid, file, mailRequestGuid, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Delete)]
        public void RemoveDeviceFromAzureIoTHub([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // This is the only action in the class that requires Delete level.
            _windowsAgentController.RemoveDeviceFromAzureIoTHub(deviceGuid, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public async Task<DiagnosticBundleUploadTicket?> BeginDiagnosticBundleUpload([DeviceGuid] Guid deviceGuid, DiagnosticBundleUploadBeginRequest request, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // Of the diagnostic bundle upload actions, only this one accepts an orgItemId. Its
            // ticket is nullable, so callers must handle a null result.
            return await _windowsAgentController.BeginDiagnosticBundleUpload(deviceGuid, request, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public async Task<bool> CompleteDiagnosticBundleUpload([DeviceGuid] Guid deviceGuid, DiagnosticBundleUploadCompleteRequest request)
        {
            // Returns the agent controller's bool for the completion request unchanged.
            return await _windowsAgentController.CompleteDiagnosticBundleUpload(deviceGuid, request);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public async Task ReportDiagnosticBundleProgress([DeviceGuid] Guid deviceGuid, DiagnosticBundleProgressRequest request)
        {
            await _windowsAgentController.ReportDiagnosticBundleProgress(deviceGuid, request);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public async Task AbandonDiagnosticBundleUpload([DeviceGuid] Guid deviceGuid, Guid bundleGuid, string reason)
        {
            // Identifies the bundle by its guid together with the device guid. reason is forwarded
            // as given.
            await _windowsAgentController.AbandonDiagnosticBundleUpload(deviceGuid, bundleGuid, reason);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        public DeviceAutoDeepDivePolicy GetDeviceAutoDeepDivePolicy([DeviceId] int deviceId)
        {
            // The policy is read synchronously by numeric device id.
            return _windowsAgentController.GetDeviceAutoDeepDivePolicy(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public async Task<DeviceDiagnosticBundleInfo[]> GetDeviceDiagnosticBundles([DeviceId] int deviceId, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // Lists bundles by numeric device id, optionally scoped by orgItemId, which is null
            // when omitted.
            return await _windowsAgentController.GetDeviceDiagnosticBundles(deviceId, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public async Task<List<DeviceTicketInfo>> GetDeviceTickets([DeviceId] int deviceId, bool refresh = false)
        {
            // refresh defaults to false and is forwarded, so callers get the non-refresh behaviour
            // unless they ask for it.
            return await _windowsAgentController.GetDeviceTickets(deviceId, refresh);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public DeviceProcessRingInfo GetDeviceProcessRing([DeviceId] int deviceId)
        {
            return _windowsAgentController.GetDeviceProcessRing(deviceId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public async Task<DiagnosticSignatureFleet> GetDiagnosticSignatureFleet(string signature, int days = 14, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // days defaults to 14 when omitted and is not range-checked here, so 0 or negative
            // values reach the agent controller unchanged. signature may be any string.
            return await _windowsAgentController.GetDiagnosticSignatureFleet(signature, days, orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.WinAgnt_View, RoleAccessType.Own)]
        [AiExposed]
        public async Task<DeviceDiagnosticBundleInfo> GetDeviceDiagnosticBundle(int bundleId, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            // The bundle is addressed by its numeric bundleId alone, which carries no DeviceId
            // attribute, unlike GetDeviceDiagnosticBundles. The optional orgItemId is the only
            // scoping parameter on this action.
            return await _windowsAgentController.GetDeviceDiagnosticBundle(bundleId, orgItemId);
        }
    }
}
