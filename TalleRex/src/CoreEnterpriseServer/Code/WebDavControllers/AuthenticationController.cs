/*
 * Serves login, two-factor and password-recovery calls, mostly by passing them straight to the
 * user controller or the system controller. Only a few methods add logic of their own. The
 * first-install credential change runs three updates in a chain. Recaptcha settings fall back to
 * defaults for missing keys. Session limit and two-factor provider are read from the
 * "TalleRexPolicy" user settings. Email notifications are handed to a lazily resolved background
 * controller, and the master key is restored only when a test encryption fails with a specific
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.ExternalLogin;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.CoreEnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer;
using System;

namespace TalleRex.CoreEnterpriseServer.Code.WebDavControllers
{
    public class AuthenticationController : IAuthenticationController
    {
        private readonly IUserController _userController;
        private readonly ISystemController _systemController;
        /// <summary>
        /// Lazy, so the background controller is resolved only when a notification is actually
        /// sent.
        /// </summary>
        private readonly Lazy<IBackgroundController> _backgroundController;

        public AuthenticationController(IUserController userController, ISystemController systemController, Lazy<IBackgroundController> backgroundController)
        {
            _userController = userController;
            _systemController = systemController;
            _backgroundController = backgroundController;
        }

        public int AuthenticateUser(string username, string password, string ip)
        {
            return _userController.AuthenticateUser(username, password, ip);
        }

        /// <summary>
        /// The branding policy is always read on behalf of user id 1, not the caller.
        /// </summary>
        public UserSettings GetBrandingPolicy()
        {
            return _userController.GetUserSettingsBehalfOfUser(1, "BrandingPolicy");
        }

        public UserSettings GetExternalLoginSettings(ExternalLoginDest dest)
        {
            // ExternalLoginDest.Portal selects the "ExternalLogin_Portal" settings, and every
            // other value selects "ExternalLogin_Webdav". Both are read for user id 1.
            return _userController.GetUserSettingsBehalfOfUser(1, dest == ExternalLoginDest.Portal ? "ExternalLogin_Portal" : "ExternalLogin_Webdav");
        }

        public void UserLoginError(string message)
        {
            _userController.UserLoginError(message);
        }

        public UserInfo GetUserInfoByExternalIdentity(ExternalLoginType type, string identity)
        {
            return _userController.GetUserInfoByExternalIdentity(type, identity);
        }

        public string GetLogotypeImageData()
        {
            return _userController.GetLogotypeImageData();
        }

        /// <summary>
        /// Uses the same AuthenticateUser call as AuthenticateUser, with the two-factor outcome
        /// passed as an extra argument.
        /// </summary>
        public int AuthenticateUserTwoFactor(string username, string password, string ip, bool twoFactorWasCorrect)
        {
            return _userController.AuthenticateUser(username, password, ip, twoFactorWasCorrect);
        }

        public UserAuth AuthenticateUserWithInviteCode(string ip, string inviteCode)
        {
            return _userController.AuthenticateUserWithInviteCode(ip, inviteCode);
        }

        public UserInfo GetUserByUsernamePassword(string username, string password, string ip)
        {
            return _userController.GetUserByUsernamePassword(username, password, ip);
        }

        public bool IsFirstInstall(string ip)
        {
            return _userController.IsFirstInstall(ip);
        }

        public UserSettings GetControlPolicy(int userId)
        {
            return _userController.GetUserSettingsBehalfOfUser(userId, "TalleRexPolicy");
        }

        /// <summary>
        /// Works only while IsFirstInstall reports true for the ip; otherwise it returns -604 and
        /// changes nothing. The updates run in order: username, password, then dates. Each step
        /// runs only if the previous result is non-negative. If the password change returns a
        /// negative code, that code is returned, the dates are not touched, and the new username
        /// stays in place.
        /// </summary>
        public int ChangeUserFirstUsernameAndPassword(int userId, string username, string password, string ip)
        {
            if (_userController.IsFirstInstall(ip) == false)
            {
                return -604;
            }

            // Read once, so the created and changed dates get exactly the same timestamp.
            var now = DateTime.Now;

            var result = _userController.ChangeUserUsername(userId, username);

            if (result >= 0)
            {
                result = _userController.ChangeUserPassword(userId, password, null, true);
            }

            if (result >= 0)
            {
                result = _userController.ChangeUserCreatedAndChangedDates(userId, now, now);
            }

            return result;
        }

        public bool GetSystemSetupMode()
        {
            return _systemController.GetSystemSetupMode();
        }

        public int SetupControlPanelAccounts(string passwordA, string passwordB, string ip)
        {
            return _systemController.SetupControlPanelAccounts(passwordA, passwordB, ip);
        }

        public void SendLoginFailEmailNotification(string login, string ip)
        {
            // The send is handed to the background controller, which runs the lambda against an
            // IUserController it supplies.
            _backgroundController.Value.Start<IUserController>(controller => controller.SendLoginFailEmailNotification(login, ip));
        }

        public void SendLoginSuccessEmailNotification(string login, string ip)
        {
            _backgroundController.Value.Start<IUserController>(controller => controller.SendLoginSuccessEmailNotification(login, ip));
        }

        public void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
        {
            _backgroundController.Value.Start<IUserController>(controller => controller.SendManyUsernamesLoginFailEmailNotification(loginNames, ip));
        }

        public RecaptchaSettings GetRecaptchaSettings()
        {
            // If there is no "RecaptchaSettings" entry, a freshly constructed RecaptchaSettings is
            // returned as is. Otherwise each missing key falls back separately: disabled, empty
            // keys, 3 attempts and 2 minutes. The "Rechaptcha" key spelling has to match the
            // stored names.
            var settings = _systemController.GetSystemSettings("RecaptchaSettings");
            var recaptchaSettings = new RecaptchaSettings();
            if (settings == null)
            {
                return recaptchaSettings;
            }
            recaptchaSettings.Enable = settings.GetValueOrDefault("RechaptchaEnable", false);
            recaptchaSettings.PublicKey = settings.GetValueOrDefault("RechaptchaPublicKey", "");
            recaptchaSettings.PrivateKey = settings.GetValueOrDefault("RechaptchaPrivateKey", "");
            recaptchaSettings.AttempsCount = settings.GetValueOrDefault("RechaptchaAttemptsCount", 3);
            recaptchaSettings.RememberMinutes = settings.GetValueOrDefault("RechaptchaRememberMinutes", 2);

            return recaptchaSettings;
        }

        public void SendPeerTwoFactorCodeEmail(string username, string password, string code, string ip)
        {
            // The user found by these credentials is passed to the send exactly as the lookup
            // returns it.
            var user = GetUserByUsernamePassword(username, password, ip);
            _userController.SendPeerTwoFactorEmail(user, code);
        }

        public void SendPeerTwoFactorCodeSms(string username, string password, string code, string ip)
        {
            var user = GetUserByUsernamePassword(username, password, ip);
            _userController.SendPeerTwoFactorCodeSms(user, code);
        }

        public void SetTwoFactorToken(string username, string password, string ip, string twoFactorToken)
        {
            // The token is stored against the Id of the user matching the credentials.
            var userInfo = _userController.GetUserByUsernamePassword(username, password, ip);

            _userController.ChangeUserTwoFactorToken(userInfo.Id, twoFactorToken);
        }
        public bool ValidTwoFactorToken(string username, string password, string ip, string twoFactorToken)
        {
            return _userController.VerifyUserTwoFactorToken(username, password, ip, twoFactorToken);
        }

        public int GetSessionLimit(int userId)
        {
            // The raw "SessionAuthLimit" string goes to Utils.ParseInt with 20 as its default.
            var sessionLimit = _userController.GetUserSettings(userId, "TalleRexPolicy")["SessionAuthLimit"];
            return Utils.ParseInt(sessionLimit, 20);
        }

        public string GetTwoFactorRequiredProvider(int userId)
        {
            // The password policy is stored as one semicolon-separated string. Index 16 is read as
            // the two-factor requirement flag (default false), and index 17 as the provider
            // (default ""). If the flag reads false, the result is null. If it reads true and part
            // 17 is "Sms", the result is "Sms". If it reads true and part 17 is missing, the
            // result is "".
            var userSettings = _userController.GetUserSettings(userId, "TalleRexPolicy")["PasswordPolicy"];
            var pswPolicySettings = userSettings.Split(';');
            var requireTwoFactor = Utils.GetPartsValueSafe(pswPolicySettings, 16, false);

            return (requireTwoFactor) ? Utils.GetPartsValueSafe(pswPolicySettings, 17, "") : null;
        }

        public List<UserRestoreType> GetRestoreTypes(string username, string ip)
        {
            return _userController.GetRestoreTypes(username, ip);
        }

        public int SendPasswordReminder(string username, string ip, UserRestoreTypes type)
        {
            return _userController.SendPasswordReminder(username, ip, type);
        }

        public int VerifyRestoreCode(string username, string code, string ip)
        {
            return _userController.VerifyRestoreCode(username, code, ip);
        }

        public string GetPasswordPolicy(string username, string code, string ip)
        {
            return _userController.GetPasswordPolicy(username, code, ip);
        }

        public string GetPasswordPolicyForPeer(string username, string ip)
        {
            return _userController.GetPasswordPolicyForPeer(username, ip);
        }

        public string GetPasswordPolicyForUser(string username, string ip)
        {
            return _userController.GetPasswordPolicyForUser(username, ip);
        }

        public int RestorePasswordChange(string username, string code, string newPassword, string ip)
        {
            return _userController.RestorePasswordChange(username, code, newPassword, ip);
        }

        public int ChangePeerPassword(string username, string newPassword, string ip)
        {
            return _userController.ChangePeerPassword(username, newPassword, ip);
        }

        public int ChangeUserPassword(string username, string newPassword, string ip)
        {
            return _userController.ChangeUserPassword(username, newPassword, ip);
        }

        public PeerInvitation GetPeerInvitationByUserId(int userId)
        {
            return _userController.GetPeerInvitationByUserId(userId);
        }

        public UserInvitation GetUserInvitationByUserId(int userId)
        {
            return _userController.GetUserInvitationByUserId(userId);
        }

        public int GetUserIdByUsername(string username, string ip)
        {
            // Returns 0 when no user is found; otherwise returns that user's UserId.
            var user = _userController.GetUserByUsername(username, ip);
            if (user != null)
            {
                return user.UserId;
            }
            return 0;
        }

        public bool PeerInvitationIsExpired(int userId)
        {
            return _userController.PeerInvitationIsExpired(userId);
        }

        public int ChangePeerPasswordAfterReset(string username, string newPassword, string ip)
        {
            return _userController.ChangePeerPasswordAfterReset(username, newPassword, ip);
        }

        public bool AreTablesCreated()
        {
            return _userController.AreTablesCreated();
        }

        public bool IsExternalLoginMfaEnabled(int userId) => _userController.IsExternalLoginMfaEnabled(userId);

        /// <summary>
        /// Tests the database key by encrypting a fixed string. Only an exception whose message
        /// contains the exact missing-master-key text triggers a restore with the given password,
        /// and that path returns true. A successful test, or any other exception, returns false and
        /// the exception is not rethrown. The check depends on the database's error wording.
        /// </summary>
        public bool RestoreMasterKeyWithPassword(string password)
        {
            try
            {
                _systemController.Encrypt("test");
            }
            catch (System.Exception e)
            {
                var message = e.Message;
                if (message.Contains("Please create a master key in the database or open the master key in the session before performing this operation"))
                {
                    _systemController.RestoreMasterKeyWithPassword(password);
                    return true;
                }
            }

            return false;
        }
    }
}
