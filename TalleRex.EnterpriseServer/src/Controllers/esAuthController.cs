/*
 * Serves the sign-in endpoints that a portal calls before or outside a signed-in session:
 * branding, first-install setup, external login, password restore, peer invitations, two-factor
 * delivery, JWT issue and refresh, captcha settings and login-fail notices. Almost every action is
 * a one-line hand-off to the injected auth, user or system controller, so the real rules live
 * there. This class fixes the routes, the access attributes and a few guards of its own. Every
 * action is a POST routed as controller/action. The class-wide AllowAnonymous stops ASP.NET from
 * demanding a signed-in identity, which leaves each action's protection to its access attribute
 * and its own code.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Route("[controller]/[action]")]
    [AllowAnonymous]
    public class esAuthController : ControllerBase
    {
        /// <summary>
        /// The three collaborators are injected through the constructor and are the only state.
        /// Nothing else is kept between calls.
        /// </summary>
        private IAuthController _authController;
        private IUserController _userController;
        private ISystemController _systemController;

        public esAuthController(IAuthController authController, IUserController userController, ISystemController systemController)
        {
            _authController = authController;
            _userController = userController;
            _systemController = systemController;
        }

        [HttpPost]
        [UnrestrictedAccessForCurrentUser]
        public UserSettings GetBrandingPolicy ()
        {
            // Branding is always read from the settings of user id 1, whoever the caller is, so
            // every visitor gets the same policy. The two URLs below are then written into that
            // same settings object.
            var settings = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.BRANDING_POLICY);

            // Any failure while reading system settings is swallowed so that the branding policy
            // is still returned. If the first lookup throws, neither URL key is added; if the
            // second throws, only the portal URL is set.
            try
            {
                var accountSettings = _systemController.GetSystemSettings("AccountSettings");
                // Whitespace is trimmed before the trailing slashes, so a stored " portal// "
                // becomes "portal". A missing settings group or key yields an empty string rather
                // than null.
                settings[UserSettings.BRANDING_POLICY_PORTAL_URL] = accountSettings?["PortalUrl"]?.Trim().TrimEnd('/') ?? string.Empty;

                var webdavPortalSettings = _systemController.GetSystemSettings("WebdavPortalSettings");
                settings[UserSettings.BRANDING_POLICY_WEBDAV_PORTAL_URL] = webdavPortalSettings?["WebdavPortalUrl"]?.Trim().TrimEnd('/') ?? string.Empty;
            }
            catch (Exception)
            {
                // No action needed
            }

            return settings;
        }

        [HttpPost]
        [UnrestrictedAccess("Available only before first install setup")]
        public UserPasswordPolicy GetFirstInstallPasswordPolicy([UserId] int userId, string ip)
        {
            // Outside first-install setup this action throws business error -100, whereas
            // ChangeUserFirstUsernameAndPassword returns the same code as a value, so callers must
            // handle the two actions differently.
            if (!_userController.IsFirstInstall(ip))
                throw BusinessErrorCodes.Exception(-100);
            return _userController.GetPasswordPolicy(userId);
        }

        [HttpPost]
        [UnrestrictedAccess("Returns only if it's the first install setup")]
        public bool IsFirstInstall(string ip)
        {
            return _userController.IsFirstInstall(ip);
        }

        [HttpPost]
        [UnrestrictedAccess("Available only before first install setup")]
        public int ChangeUserFirstUsernameAndPassword([UserId] int userId, string username, string password, string ip)
        {
            // This is the same first-install gate, but here the code is returned instead of
            // thrown.
            if (!_userController.IsFirstInstall(ip))
                return -100;
            // One timestamp is taken up front so that the created and changed dates written at the
            // end are identical.
            var dt = DateTime.UtcNow;
            // Each step runs only while the previous result is non-negative, so the first negative
            // code is returned and later steps are skipped. A username change that succeeded stays
            // in place if the password change then fails.
            var result = _userController.ChangeUserUsername(userId, username);
            if (result >= 0)
                result = _userController.ChangeUserPassword(userId, password, null, true);
            if (result >= 0)
                result = _userController.ChangeUserCreatedAndChangedDates(userId, dt, dt);
            return result;
        }

        [HttpPost]
        [UnrestrictedAccess("External login")]
        public bool IsExternalLoginEnabled(ExternalLoginDest destination, ExternalLoginType externalLoginType)
        {
            return _authController.IsExternalLoginEnabled(destination, externalLoginType);
        }

        [HttpPost]
        [UnrestrictedAccess("External login")]
        public string GetExternalLoginChallengeUrl(ExternalLoginDest destination, ExternalLoginType externalLoginType)
        {
            return _authController.GetExternalLoginChallengeUrl(destination, externalLoginType);
        }

        [HttpPost]
        [UnrestrictedAccess("External login")]
        public string GetExternalLoginLogoutUrl(ExternalLoginType externalLoginType)
        {
            return _authController.GetExternalLoginLogoutUrl(externalLoginType);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip)
        {
            // This controller does not check the recaptcha answer or the ip itself; the restore
            // and policy actions hand them on unchanged.
            return _authController.GetPasswordRestoreTypes(username, recaptcha, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<bool> SendPasswordRestoreCode(string username, UserPasswordRestoreType type, string recaptcha, string ip)
        {
            return _authController.SendPasswordRestoreCode(username, type, recaptcha, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<ReissueRestoreCodeResult> ReissuePasswordRestoreCode(string username, string code, string recaptcha, string ip)
        {
            return _authController.ReissuePasswordRestoreCode(username, code, recaptcha, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<RestorePasswordResultCode> RestorePassword(string username, string code, string password, string recaptcha, string ip)
        {
            return _authController.RestorePassword(username, code, password, recaptcha, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<UserPasswordPolicy> GetPasswordPolicy(string username, string code, string recaptcha, string ip)
        {
            return _authController.GetPasswordPolicy(username, code, recaptcha, ip);
        }

        /// <summary>The id of the account of that name, 0 when there is none (the restore page asks before it offers a way).</summary>
        [HttpPost]
        [AnonymousAccess]
        public int GetUserIdByUsername(string username, string ip)
        {
            return _userController.GetUserByUsername(username, ip)?.UserId ?? 0;
        }

        /// <summary>The peer's pending invitation, null when there is none: such a peer signs in with the invitation's code instead of restoring a password.</summary>
        [HttpPost]
        [AnonymousAccess]
        public PeerInvitation GetPeerInvitationByUserId(int userId)
        {
            return _userController.GetPeerInvitationByUserId(userId);
        }

        [HttpPost]
        [AnonymousAccess]
        public bool PeerInvitationIsExpired(int userId)
        {
            return _userController.PeerInvitationIsExpired(userId);
        }

        [HttpPost]
        [AnonymousAccess]
        public bool IsPasswordCompromised(string password, int breachTolerance)
        {
            return _systemController.IsPasswordCompromised(password, breachTolerance);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResult Login(AuthLogin data)
        {
            return _authController.Login(data);
        }

        /// <summary>Keeps the second factor's code the portal made for the account these credentials sign in to; esAuth/Login checks the code the user enters against it.</summary>
        [HttpPost]
        [AnonymousAccess]
        public void SetTwoFactorToken(string username, string password, string ip, string twoFactorToken)
        {
            // The username and password are checked again on this call rather than relying on an
            // earlier login, and a mismatch throws before any token is stored.
            _userController.ChangeUserTwoFactorToken(GetUserByCredentials(username, password, ip).UserId, twoFactorToken);
        }

        /// <summary>Mails the second factor's code to the account these credentials sign in to.</summary>
        [HttpPost]
        [AnonymousAccess]
        public void SendPeerTwoFactorCodeEmail(string username, string password, string code, string ip)
        {
            // As with SetTwoFactorToken, the mail goes out only after the credentials resolve to a
            // user, and the caller supplies the code itself.
            _userController.SendPeerTwoFactorEmail(GetUserByCredentials(username, password, ip), code);
        }

        /// <summary>Sends the second factor's code by SMS to the account these credentials sign in to.</summary>
        [HttpPost]
        [AnonymousAccess]
        public void SendPeerTwoFactorCodeSms(string username, string password, string code, string ip)
        {
            _userController.SendPeerTwoFactorCodeSms(GetUserByCredentials(username, password, ip), code);
        }

        /// <summary>
        /// Shared by the three two-factor actions: it returns the user for these credentials and
        /// throws UnauthorizedAccessException when the lookup gives null, so none of those actions
        /// acts on a wrong name or password.
        /// </summary>
        private UserInfo GetUserByCredentials(string username, string password, string ip)
        {
            return _userController.GetUserByUsernamePassword(username, password, ip)
                ?? throw new UnauthorizedAccessException("The user name or password is wrong.");
        }

        /// <summary>Tells the account holder of a failed sign-in to the portal (its notice mail, when its policy asks for one).</summary>
        [HttpPost]
        [AnonymousAccess]
        public void SendLoginFailEmailNotification(string login, string ip)
        {
            _userController.SendLoginFailEmailNotification(login, ip);
        }

        /// <summary>Tells the holders of the accounts tried in a row of failed sign-ins from one address.</summary>
        [HttpPost]
        [AnonymousAccess]
        public void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
        {
            _userController.SendManyUsernamesLoginFailEmailNotification(loginNames, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public JwtTokenResponse IssueJwtToken(JwtTokenRequest request, string ip)
        {
            return _authController.IssueJwtToken(request, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public JwtTokenResponse RefreshJwtToken(string refreshToken, string ip)
        {
            return _authController.RefreshJwtToken(refreshToken, ip);
        }

        [HttpPost]
        [UnrestrictedAccessForCurrentUser]
        public bool RevokeJwtRefreshToken([UserId] int userId)
        {
            // Because of the class-wide AllowAnonymous, ASP.NET admits this request without a
            // signed-in identity. This explicit check rejects callers with no authenticated user
            // before any refresh token is revoked, and a null HttpContext, user or identity counts
            // as unauthenticated.
            if (HttpContext?.User?.Identity?.IsAuthenticated != true)
                throw new UnauthorizedAccessException("Authentication is required.");

            return _authController.RevokeJwtRefreshToken(userId);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<UserPasswordPolicy> GetPasswordPolicyByPassword(string username, string password, bool isExternalLogin, string recaptcha, string ip)
        {
            return _authController.GetPasswordPolicyByPassword(username, password, isExternalLogin, recaptcha, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public ExternalAuthResult ExternalLogin(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
        {
            return _authController.ExternalLogin(dest, type, args);
        }

        [HttpPost]
        [AnonymousAccess]
        public string SaveExternalLoginIdentitySession(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
        {
            return _authController.SaveExternalLoginIdentitySession(dest, type, args);
        }

        [HttpPost]
        [AnonymousAccess]
        public bool IsCaptchaRequired(string username, string ip)
        {
            return _authController.IsCaptchaRequired(username, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public string GetRecaptchaPublicKey()
        {
            return _authController.GetRecaptchaPublicKey();
        }

        [HttpPost]
        [AnonymousAccess]
        public void WriteAuditLog(AuditLogSeverity severity, AuditLogSource source, string taskName, string itemName, string message)
        {
            _authController.WriteAuditLog(severity, source, taskName, itemName, message);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<InviteUserPasswordPolicyResult> GetInviteUserPasswordPolicyByLinkCode(string linkCode, string recaptcha, string ip)
        {
            return _authController.GetInviteUserPasswordPolicyByLinkCode(linkCode, recaptcha, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public AuthResultBase<int> ChangePasswordByLinkCode(string linkCode, string password, string recaptcha, string ip)
        {
            return _authController.ChangePasswordByLinkCode(linkCode, password, recaptcha, ip);
        }

        [HttpPost]
        [AnonymousAccess]
        public string GenerateChatBeaconIntegrationScript(UserInfo userInfo)
        {
            return _userController.GenerateChatBeaconIntegrationScript(userInfo);
        }

        [HttpPost]
        [AnonymousAccess]
        public RecaptchaSettingsSafe GetRecaptchaSettings()
        {
            // Despite its name, this variable holds the RecaptchaSettings group.
            var accountSettings = _systemController.GetSystemSettings("RecaptchaSettings");

            var result = new RecaptchaSettingsSafe();

            // With no stored group, the result keeps whatever defaults RecaptchaSettingsSafe sets
            // for itself.
            if (accountSettings == null) return result;

            // The keys use the Rechaptcha spelling as stored. Each missing key falls back to its
            // literal default: disabled, an empty public key, 3 attempts and 2 minutes. Only these
            // four values are copied, so nothing else from the stored group reaches anonymous
            // callers.
            result.Enable = accountSettings.GetValueOrDefault("RechaptchaEnable", false);
            result.PublicKey = accountSettings.GetValueOrDefault("RechaptchaPublicKey", "");
            result.AttempsCount = accountSettings.GetValueOrDefault("RechaptchaAttemptsCount", 3);
            result.RememberMinutes = accountSettings.GetValueOrDefault("RechaptchaRememberMinutes", 2);

            return result;
        }
    }
}
