using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The routes the desktop agent calls (api/v2/segment/Method), each in the form the agent sends it:
    /// a POST whose JSON body is the one argument (or whose properties are the arguments), query
    /// arguments where the agent puts them in the URL. authentication/* sign the agent in and are
    /// anonymous; the others take the agent's bearer token (RequestUserToken), whose claims name the
    /// device, its organization and, for a signed-in user, the user's login.
    /// </summary>
    [Authorize]
    [Route("api/v2")]
    public class DesktopAgentApiController : ControllerBase, IActionFilter
    {
        private const string AgentSignIn = "Desktop agent sign-in: the action checks the credentials it is given";
        private const string AgentToken = "Desktop agent: acts on the device its token names";

        private readonly SecurityContext _securityContext;
        private readonly IAuthController _authController;
        private readonly IWindowsAgentController _windowsAgentController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IRemoteAdController> _remoteAdController;
        private readonly Defer<ICynedexCloudFoldersController> _cloudFoldersController;

        public DesktopAgentApiController(SecurityContext securityContext, IAuthController authController, IWindowsAgentController windowsAgentController,
            Defer<IOrganizationController> organizationController, Defer<IRemoteAdController> remoteAdController,
            Defer<ICynedexCloudFoldersController> cloudFoldersController)
        {
            _securityContext = securityContext;
            _authController = authController;
            _windowsAgentController = windowsAgentController;
            _organizationController = organizationController;
            _remoteAdController = remoteAdController;
            _cloudFoldersController = cloudFoldersController;
        }

        private Guid DeviceGuid => Guid.Parse(_securityContext.User.FindFirst(AuthController.AgentDeviceGuidClaim).Value);
        private int OrgItemId => int.Parse(_securityContext.User.FindFirst(AuthController.AgentOrgItemIdClaim).Value);
        private DeviceType DeviceType => (DeviceType)int.Parse(_securityContext.User.FindFirst(AuthController.AgentDeviceTypeClaim).Value);
        private string Login => _securityContext.User.FindFirst(AuthController.AgentLoginClaim)?.Value;
        private int DeviceId => _windowsAgentController.GetDeviceLiteForOrg(DeviceGuid, OrgItemId).Id;

        /// <summary>
        /// A signed-in route refuses a token that names no device (a portal user's).
        /// </summary>
        [NonAction]
        public void OnActionExecuting(ActionExecutingContext context)
        {
            if (!context.ActionDescriptor.EndpointMetadata.OfType<IAllowAnonymous>().Any() && _securityContext.User.FindFirst(AuthController.AgentDeviceGuidClaim) == null)
            {
                context.Result = StatusCode(403, "Only a desktop agent's token is served here.");
            }
        }

        [NonAction]
        public void OnActionExecuted(ActionExecutedContext context)
        {
        }

        #region authentication

        [HttpPost("authentication/[action]"), AllowAnonymous, UnrestrictedAccess(AgentSignIn)]
        public ActionResult<JwtCynedexToken> RequestUserToken(AgentAccount account)
        {
            return _authController.RequestAgentToken(account) is { } token ? token : Unauthorized();
        }

        [HttpPost("authentication/[action]"), AllowAnonymous, UnrestrictedAccess(AgentSignIn)]
        public ActionResult<JwtCynedexToken> RefreshAgentToken(RefreshAgentTokenRequest request)
        {
            return _authController.RefreshAgentToken(request, HttpContext.Connection.RemoteIpAddress?.ToString()) is { } token ? token : Unauthorized();
        }

        [HttpPost("authentication/[action]"), AllowAnonymous, UnrestrictedAccess(AgentSignIn)]
        public DeviceAuthInitiateResult DeviceAuthInitiate(DeviceAuthInitiateRequest request)
        {
            return _authController.DeviceAuthInitiate(request);
        }

        [HttpPost("authentication/[action]"), AllowAnonymous, UnrestrictedAccess(AgentSignIn)]
        public DeviceAuthPollResult DeviceAuthPoll(DeviceAuthPollRequest request)
        {
            return _authController.DeviceAuthPoll(request);
        }

        [HttpPost("authentication/[action]"), AllowAnonymous, UnrestrictedAccess(AgentSignIn)]
        public bool Validate(string login, string password)
        {
            return _authController.ValidateAgentCredentials(login, password, null);
        }

        [HttpPost("authentication/[action]"), AllowAnonymous, UnrestrictedAccess(AgentSignIn)]
        public bool ValidateNewCred(string login, string password, Guid? deviceGuid)
        {
            return _authController.ValidateAgentCredentials(login, password, deviceGuid);
        }

        #endregion

        #region heartbeats

        [HttpPost("heartbeats/[action]"), UnrestrictedAccess(AgentToken)]
        public AgentResult Heartbeat(HeartbeatModel model)
        {
            return _windowsAgentController.Heartbeat(DeviceGuid, DeviceType, OrgItemId, Login, model);
        }

        /// <summary>
        /// Answers whether commands wait, so the agent then sends a full heartbeat for them.
        /// </summary>
        [HttpPost("heartbeats/[action]"), UnrestrictedAccess(AgentToken)]
        public object LightHeartbeat(Guid? userGuid)
        {
            _windowsAgentController.LightHeartbeat(DeviceGuid, userGuid, OrgItemId);
            return new { HasCommands = _windowsAgentController.GetHeartbeatCommandFlagByGuid(DeviceGuid) != HeartbeatCommandFlag.None };
        }

        /// <summary>
        /// A heartbeat command's id is its flag (GetDeviceCommandsByDeviceId).
        /// </summary>
        [HttpPost("heartbeats/[action]"), UnrestrictedAccess(AgentToken)]
        public void CommandExecuted(int commandId)
        {
            _windowsAgentController.RemoveHeartbeatCommandFlagByGuid(DeviceGuid, (HeartbeatCommandFlag)commandId);
        }

        #endregion

        #region setting

        [HttpPost("setting/[action]"), UnrestrictedAccess(AgentToken)]
        public OrganizationDeviceSettings GetOrgDeviceSettings()
        {
            return _windowsAgentController.GetOrganizationDeviceSettingsByDeviceGuid(DeviceGuid, OrgItemId);
        }

        [HttpPost("setting/[action]"), UnrestrictedAccess(AgentToken)]
        public DeviceSettings GetSingleDeviceSettings()
        {
            return _windowsAgentController.GetDeviceSettingsByGuid(DeviceGuid);
        }

        [HttpPost("setting/[action]"), UnrestrictedAccess(AgentToken)]
        public string GetWsusCertificate()
        {
            return _windowsAgentController.GetWsusCertificate(DeviceGuid);
        }

        [HttpPost("setting/[action]"), UnrestrictedAccess(AgentToken)]
        public Task<string[]> GetUpdateBlockedApps()
        {
            return _windowsAgentController.GetApplicationsWithBlockedUpdates(DeviceGuid);
        }

        [HttpPost("setting/[action]"), UnrestrictedAccess(AgentToken)]
        public void UpdateDeviceSettingsAdLastLoginResult(bool result, string message)
        {
            _windowsAgentController.UpdateDeviceSettingsAdLastLoginResult(DeviceGuid, result, message);
        }

        [HttpPost("setting/[action]"), UnrestrictedAccess(AgentToken)]
        public void UpdateDeviceSettingsVeeamLastConnectResult(bool result, string message)
        {
            _windowsAgentController.UpdateDeviceSettingsVeeamLastConnectResult(DeviceGuid, result, message);
        }

        #endregion

        #region device

        /// <summary>
        /// The address the agent's call came from, as the device's external address.
        /// </summary>
        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public DeviceInfo_Ip GetIp()
        {
            var address = HttpContext.Connection.RemoteIpAddress;
            if (address != null && address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }

            bool v4 = address?.AddressFamily == AddressFamily.InterNetwork;
            return new DeviceInfo_Ip { ExternalIp = v4 ? address.ToString() : null, ExternalIpV6 = v4 ? null : address?.ToString() };
        }

        /// <summary>
        /// The status of the migration of the device's user whose SID the agent sends; the device's
        /// status description names that user.
        /// </summary>
        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public Task SetAzureAdMigrationStatus(AzureAdMigrationStatus status, string message, string userSid)
        {
            return _windowsAgentController.SetAzureAdMigrationStatus(DeviceGuid, status, string.IsNullOrEmpty(userSid) ? message : $"{userSid}: {message}", OrgItemId);
        }

        /// <summary>
        /// The directory's users, whose fields are the organization user's (RemoteAdController.MapOrgToAdSyncUser).
        /// </summary>
        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public AgentResult AdSync(AdSyncModel model)
        {
            var users = JsonConvert.DeserializeObject<List<OrganizationUser>>(JsonConvert.SerializeObject(model.Users ?? []));
            _remoteAdController.Value.UpdateRemoteAdUsers(DeviceId, users);
            return new AgentResult();
        }

        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public string GetApiKey()
        {
            return _windowsAgentController.GetAgentApiKey(DeviceGuid, OrgItemId);
        }

        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public string GetEmailSignatureHtml()
        {
            return _windowsAgentController.GetAgentUserEmailSignature(OrgItemId, Login)?.Item1;
        }

        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public string GetEmailSignatureText()
        {
            return _windowsAgentController.GetAgentUserEmailSignature(OrgItemId, Login)?.Item2;
        }

        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public MapiModel GetMapiModel()
        {
            return _windowsAgentController.GetAgentUserMapiModel(OrgItemId, Login);
        }

        /// <summary>
        /// The user's cloud folders mapped to drives; the body is the user's password, checked first.
        /// </summary>
        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public UserDrivesResult GetUserDrivesResult(string password)
        {
            if (!_organizationController.Value.ValidateCredentials(Login, password, OrgItemId, true))
            {
                return new UserDrivesResult { Error = UserDrivesError.InvalidCredentials, CloudFoldersDrives = [] };
            }

            var folders = _cloudFoldersController.Value.GetUserFoldersWithErrors(Login, true, null);
            return new UserDrivesResult
            {
                Error = folders.Errors?.Count > 0 ? UserDrivesError.InternalErrorCloudFolders : UserDrivesError.None,
                CloudFoldersDrives = (folders.Folders ?? []).Select(f => new UserDrive { Id = f.Name, Url = f.Url, DriveLetter = f.DriveLetter }).ToArray()
            };
        }

        /// <summary>
        /// Answers 501 Not Implemented: no model holds the RDP files and icons of a user's remote
        /// applications (TalleRex.Providers.Base's RemoteApplication has no members).
        /// </summary>
        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public ActionResult<UserRemoteAppsResult> GetUserRemoteApps(GetUserRemoteAppsRequest request)
        {
            return StatusCode(501, "No model of the remote applications' RDP files and icons is held here.");
        }

        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public Task<bool> IsUserValidForAadMigration(string username, string password)
        {
            return _windowsAgentController.IsUserValidForAadMigration(OrgItemId, username, password);
        }

        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public string GetMigrationDestinationUpn(string currentUserName)
        {
            return _windowsAgentController.GetAgentUserMigrationDestinationUpn(OrgItemId, currentUserName);
        }

        [HttpPost("device/[action]"), UnrestrictedAccess(AgentToken)]
        public DeviceRenamedResult DeviceRenamed(string name)
        {
            return _windowsAgentController.DeviceRenamed(DeviceGuid, name, OrgItemId);
        }

        /// <summary>
        /// Windows Search's federated search (the agent's search connector): the user's credentials
        /// are in the query, the password encrypted with the agent scheme; the answer is an RSS feed of
        /// the files found in the user's cloud folders.
        /// </summary>
        [HttpGet("device/[action]"), AllowAnonymous, UnrestrictedAccess(AgentSignIn)]
        public IActionResult GetFederatedSearchFiles(string searchText, string username, string password)
        {
            if (!_organizationController.Value.ValidateCredentials(username, CryptoUtils.DecryptForAgent(password), null, true))
            {
                return Unauthorized();
            }

            var paths = _cloudFoldersController.Value.GetUserFolders(username, true).Select(f => f.FullName).ToArray();
            var files = _cloudFoldersController.Value.SearchFiles(_organizationController.Value.GetUserOrgItemId(username) ?? 0, paths, searchText, username, true);
            var rss = new XElement("rss", new XAttribute("version", "2.0"), new XElement("channel", new XElement("title", searchText),
                files.Select(f => new XElement("item", new XElement("title", f.Name), new XElement("link", f.Url), new XElement("description", f.FullName)))));
            return Content(rss.ToString(), "application/rss+xml");
        }

        #endregion

        #region backup

        [HttpPost("backup/[action]"), UnrestrictedAccess(AgentToken)]
        public void SyncBackups(BackupPackage package)
        {
            _windowsAgentController.SyncBackups(DeviceGuid, package);
        }

        [HttpPost("backup/[action]"), UnrestrictedAccess(AgentToken)]
        public BackupTimeMark GetBackupTimeMark()
        {
            return _windowsAgentController.GetBackupTimeMark(DeviceGuid);
        }

        #endregion
    }
}
