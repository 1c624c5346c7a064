/*
 * An ASP.NET Core controller that exposes WebDAV portal sign-in, password-policy, password-restore
 * and chat-script operations as POST actions. Each action holds no logic of its own. It forwards
 * its arguments unchanged to the injected IWebDavAuthController and returns that result as the
 * response. Access is gated twice: by the class-level Authorize attribute and by a
 * PeerRolesSecurity attribute on every action.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.Providers.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Code.ExternalLogin;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Because Authorize sits on the class, it applies to every action, including login and
    /// password restore. The route template turns each public method into its own path, such as
    /// esWebDavAuth/Login.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esWebDavAuthController : ControllerBase
    {
        /// <summary>
        /// Assigned only in the constructor. Every action calls through it, so all behaviour lives
        /// in the injected implementation.
        /// </summary>
        private IWebDavAuthController ahr;

        /// <summary>
        /// The dependency container must register IWebDavAuthController, or ASP.NET Core cannot
        /// create this controller.
        /// </summary>
        public esWebDavAuthController(IWebDavAuthController webDavAuth)
        {
            ahr = webDavAuth;
        }

        /// <summary>
        /// All actions carry the same esWebDavAuth Execute permission, so one grant covers the
        /// whole controller.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public ExternalAuthResult ExternalLogin(ExternalLoginType type, KeyValue[] args) => ahr.ExternalLogin(type, args);

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public WebDavAuthResult Login(WebDavAuthLogin data) => ahr.Login(data);

        /// <summary>
        /// These flows take the caller's ip and recaptcha as plain parameters and pass them through
        /// untouched.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public AuthResultBase<UserPasswordPolicy> GetPasswordPolicy(string username, string code, string recaptcha, string ip) =>
            ahr.GetPasswordPolicy(username, code, recaptcha, ip);

        /// <summary>
        /// Unlike the other policy call, this one takes an itemId instead of a username, code,
        /// recaptcha or ip.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public UserPasswordPolicy GetPasswordPolicyForAuthenticatedUser(int itemId)
            => ahr.GetPasswordPolicyForAuthenticatedUser(itemId);

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public AuthResultBase<ReissueRestoreCodeResult> ReissuePasswordRestoreCode(string username, string code, string recaptcha, string ip) =>
            ahr.ReissuePasswordRestoreCode(username, code, recaptcha, ip);

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public AuthResultBase<RestorePasswordResultCode> RestorePassword(string username, string code,
            string password, string recaptcha, string ip) =>
            ahr.RestorePassword(username, code, password, recaptcha, ip);

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public AuthResultBase<bool> SendPasswordRestoreCode(string username, UserPasswordRestoreType type, string recaptcha, string ip) =>
            ahr.SendPasswordRestoreCode(username, type, recaptcha, ip);

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public AuthResultBase<UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip) =>
            ahr.GetPasswordRestoreTypes(username, recaptcha,  ip);

        /// <summary>
        /// The returned string is whatever script the implementation builds from userInfo.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.esWebDavAuth, PeerRoles.RoleAccessType.Execute)]
        public string GenerateChatBeaconIntegrationScriptWebDavPortal(WebDavLoginUserInfo userInfo) =>
            ahr.GenerateChatBeaconIntegrationScriptWebDavPortal(userInfo);
    }
}
