namespace TalleRex.EnterpriseServer.WebServices
{
    using System.Collections.Generic;
    using Core = TalleRex.EnterpriseServer;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Http;
    using System.Web.Services;
    using TalleRex.EnterpriseServer.Base.HostedSolution;
    using TalleRex.EnterpriseServer.Base.ExternalLogin;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Http.RoutePrefixAttribute("esAuthentication")]
    [TalleRex.Core.Web.SecurityPolicy("CommonPolicy")]
    public class esAuthenticationController : ApiController
    {

        private esAuthentication _service = new esAuthentication();

        [System.Web.Http.FromBody]
        public class AuthenticateUserArgs
        {
            public string username { get; set; }
            public string password { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("AuthenticateUser")]
        public int AuthenticateUser([System.Web.Http.FromBody] AuthenticateUserArgs body)
        {
            return _service.AuthenticateUser(body.username, body.password, body.ip);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetBrandingPolicy")]
        public Core.UserSettings GetBrandingPolicy()
        {
            return _service.GetBrandingPolicy();
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetExternalLoginSettings/{dest}")]
        public Core.UserSettings GetExternalLoginSettings(Core.Base.ExternalLogin.ExternalLoginDest dest)
        {
            return _service.GetExternalLoginSettings(dest);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("UserLoginError")]
        public void UserLoginError([System.Web.Http.FromBody] string message)
        {
            _service.UserLoginError(message);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetUserInfoByExternalIdentity/{type}")]
        public Core.UserInfo GetUserInfoByExternalIdentity(Core.ExternalLoginType type, [System.Web.Http.FromBody] string identity)
        {
            return _service.GetUserInfoByExternalIdentity(type, identity);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetLogotypeImageData")]
        public string GetLogotypeImageData()
        {
            return _service.GetLogotypeImageData();
        }

        [System.Web.Http.FromBody]
        public class AuthenticateUserTwoFactorArgs
        {
            public string username { get; set; }
            public string password { get; set; }
            public string ip { get; set; }
            public bool twoFactorWasCorrect;
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("AuthenticateUserTwoFactor")]
        public int AuthenticateUserTwoFactor([System.Web.Http.FromBody] AuthenticateUserTwoFactorArgs body)
        {
            return _service.AuthenticateUserTwoFactor(body.username, body.password, body.ip, body.twoFactorWasCorrect);
        }

        [System.Web.Http.FromBody]
        public class AuthenticateUserWithInviteCodeArgs
        {
            public string ip { get; set; }
            public string inviteCode { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("AuthenticateUserWithInviteCode")]
        public Core.Base.Users.UserAuth AuthenticateUserWithInviteCode([System.Web.Http.FromBody] AuthenticateUserWithInviteCodeArgs body)
        {
            return _service.AuthenticateUserWithInviteCode(body.ip, body.inviteCode);
        }

        [System.Web.Http.FromBody]
        public class GetUserByUsernamePasswordArgs
        {
            public string username { get; set; }
            public string password { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetUserByUsernamePassword")]
        public TalleRex.EnterpriseServer.UserInfo GetUserByUsernamePassword([System.Web.Http.FromBody] GetUserByUsernamePasswordArgs body)
        {
            return _service.GetUserByUsernamePassword(body.username, body.password, body.ip);
        }

        [System.Web.Http.FromBody]
        public class ChangeUserPasswordByUsernameArgs
        {
            public string username { get; set; }
            public string oldPassword { get; set; }
            public string newPassword { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("ChangeUserPasswordByUsername")]
        public int ChangeUserPasswordByUsername([System.Web.Http.FromBody] ChangeUserPasswordByUsernameArgs body)
        {
            return _service.ChangeUserPasswordByUsername(body.username, body.oldPassword, body.newPassword, body.ip);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("IsFirstInstall")]
        public bool IsFirstInstall([System.Web.Http.FromBody] string ip)
        {
            return _service.IsFirstInstall(ip);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetControlPolicy/{userId}")]
        public TalleRex.EnterpriseServer.UserSettings GetControlPolicy(int userId)
        {
            return _service.GetControlPolicy(userId);
        }

        [System.Web.Http.FromBody]
        public class ChangeUserFirstUsernameAndPasswordArgs
        {
            public int userId;
            public string username { get; set; }
            public string password { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("ChangeUserFirstUsernameAndPassword")]
        public int ChangeUserFirstUsernameAndPassword([System.Web.Http.FromBody] ChangeUserFirstUsernameAndPasswordArgs body)
        {
            return _service.ChangeUserFirstUsernameAndPassword(body.userId, body.username, body.password, body.ip);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetSystemSetupMode")]
        public bool GetSystemSetupMode()
        {
            return _service.GetSystemSetupMode();
        }

        [System.Web.Http.FromBody]
        public class SetupControlPanelAccountsArgs
        {
            public string passwordA { get; set; }
            public string passwordB { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SetupControlPanelAccounts")]
        public int SetupControlPanelAccounts([System.Web.Http.FromBody] SetupControlPanelAccountsArgs body)
        {
            return _service.SetupControlPanelAccounts(body.passwordA, body.passwordB, body.ip);
        }

        [System.Web.Http.FromBody]
        public class SendLoginFailEmailNotificationArgs
        {
            public string login { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SendLoginFailEmailNotification")]
        public void SendLoginFailEmailNotification([System.Web.Http.FromBody] SendLoginFailEmailNotificationArgs body)
        {
            _service.SendLoginFailEmailNotification(body.login, body.ip);
        }

        [System.Web.Http.FromBody]
        public class SendLoginSuccessEmailNotificationArgs
        {
            public string login { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SendLoginSuccessEmailNotification")]
        public void SendLoginSuccessEmailNotification([System.Web.Http.FromBody] SendLoginSuccessEmailNotificationArgs body)
        {
            _service.SendLoginSuccessEmailNotification(body.login, body.ip);
        }

        [System.Web.Http.FromBody]
        public class SendManyUsernamesLoginFailEmailNotificationArgs
        {
            public string[] loginNames { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SendManyUsernamesLoginFailEmailNotification")]
        public void SendManyUsernamesLoginFailEmailNotification([System.Web.Http.FromBody] SendManyUsernamesLoginFailEmailNotificationArgs body)
        {
            _service.SendManyUsernamesLoginFailEmailNotification(body.loginNames, body.ip);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetRecaptchaSettings")]
        public Core.RecaptchaSettings GetRecaptchaSettings()
        {
            return _service.GetRecaptchaSettings();
        }

        [System.Web.Http.FromBody]
        public class SendPeerTwoFactorCodeEmailArgs
        {
            public string username { get; set; }
            public string password { get; set; }
            public string code { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SendPeerTwoFactorCodeEmail")]
        public void SendPeerTwoFactorCodeEmail([System.Web.Http.FromBody] SendPeerTwoFactorCodeEmailArgs body)
        {
            _service.SendPeerTwoFactorCodeEmail(body.username, body.password, body.code, body.ip);
        }

        [System.Web.Http.FromBody]
        public class SendPeerTwoFactorCodeSmsArgs
        {
            public string username { get; set; }
            public string password { get; set; }
            public string code { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SendPeerTwoFactorCodeSms")]
        public void SendPeerTwoFactorCodeSms([System.Web.Http.FromBody] SendPeerTwoFactorCodeSmsArgs body)
        {
            _service.SendPeerTwoFactorCodeSms(body.username, body.password, body.code, body.ip);
        }

        [System.Web.Http.FromBody]
        public class SetTwoFactorTokenArgs
        {
            public string username { get; set; }
            public string password { get; set; }
            public string ip { get; set; }
            public string twoFactorToken { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SetTwoFactorToken")]
        public void SetTwoFactorToken([System.Web.Http.FromBody] SetTwoFactorTokenArgs body)
        {
            _service.SetTwoFactorToken(body.username, body.password, body.ip, body.twoFactorToken);
        }

        [System.Web.Http.FromBody]
        public class ValidTwoFactorTokenArgs
        {
            public string username { get; set; }
            public string password { get; set; }
            public string ip { get; set; }
            public string twoFactorToken { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("ValidTwoFactorToken")]
        public bool ValidTwoFactorToken([System.Web.Http.FromBody] ValidTwoFactorTokenArgs body)
        {
            return _service.ValidTwoFactorToken(body.username, body.password, body.ip, body.twoFactorToken);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetSessionLimit/{userId}")]
        public int GetSessionLimit(int userId)
        {
            return _service.GetSessionLimit(userId);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetTwoFactorRequiredProvider/{userId}")]
        public string GetTwoFactorRequiredProvider(int userId)
        {
            return _service.GetTwoFactorRequiredProvider(userId);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetRestoreTypes/{username}")]
        public List<Core.UserRestoreType> GetRestoreTypes(string username, [System.Web.Http.FromBody] string ip)
        {
            return _service.GetRestoreTypes(username, ip);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SendPasswordReminder/{username}/{type}")]
        public int SendPasswordReminder(string username, [System.Web.Http.FromBody] string ip, Core.UserRestoreTypes type)
        {
            return _service.SendPasswordReminder(username, ip, type);
        }

        [System.Web.Http.FromBody]
        public class VerifyRestoreCodeArgs
        {
            public string username { get; set; }
            public string code { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("VerifyRestoreCode")]
        public int VerifyRestoreCode([System.Web.Http.FromBody] VerifyRestoreCodeArgs body)
        {
            return _service.VerifyRestoreCode(body.username, body.code, body.ip);
        }

        [System.Web.Http.FromBody]
        public class GetPasswordPolicyArgs
        {
            public string username { get; set; }
            public string code { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetPasswordPolicy")]
        public string GetPasswordPolicy([System.Web.Http.FromBody] GetPasswordPolicyArgs body)
        {
            return _service.GetPasswordPolicy(body.username, body.code, body.ip);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetPasswordPolicyForPeer/{username}")]
        public string GetPasswordPolicyForPeer(string username, [System.Web.Http.FromBody] string ip)
        {
            return _service.GetPasswordPolicyForPeer(username, ip);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetPasswordPolicyForUser/{username}")]
        public string GetPasswordPolicyForUser(string username, [System.Web.Http.FromBody] string ip)
        {
            return _service.GetPasswordPolicyForUser(username, ip);
        }

        [System.Web.Http.FromBody]
        public class RestorePasswordChangeArgs
        {
            public string username { get; set; }
            public string code { get; set; }
            public string newPassword { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("RestorePasswordChange")]
        public int RestorePasswordChange([System.Web.Http.FromBody] RestorePasswordChangeArgs body)
        {
            return _service.RestorePasswordChange(body.username, body.code, body.newPassword, body.ip);
        }

        [System.Web.Http.FromBody]
        public class ChangePeerPasswordArgs
        {
            public string username { get; set; }
            public string newPassword { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("ChangePeerPassword")]
        public int ChangePeerPassword([System.Web.Http.FromBody] ChangePeerPasswordArgs body)
        {
            return _service.ChangePeerPassword(body.username, body.newPassword, body.ip);
        }

        [System.Web.Http.FromBody]
        public class ChangeUserPasswordArgs
        {
            public string username { get; set; }
            public string newPassword { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("ChangeUserPassword")]
        public int ChangeUserPassword([System.Web.Http.FromBody] ChangeUserPasswordArgs body)
        {
            return _service.ChangeUserPassword(body.username, body.newPassword, body.ip);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetPeerInvitationByUserId/{userId}")]
        public Core.Base.Users.PeerInvitation GetPeerInvitationByUserId(int userId)
        {
            return _service.GetPeerInvitationByUserId(userId);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetUserInvitationByUserId/{userId}")]
        public Core.Base.Users.UserInvitation GetUserInvitationByUserId(int userId)
        {
            return _service.GetUserInvitationByUserId(userId);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetUserIdByUsername/{username}")]
        public int GetUserIdByUsername(string username, [System.Web.Http.FromBody] string ip)
        {
            return _service.GetUserIdByUsername(username, ip);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("PeerInvitationIsExpired/{userId}")]
        public bool PeerInvitationIsExpired(int userId)
        {
            return _service.PeerInvitationIsExpired(userId);
        }

        [System.Web.Http.FromBody]
        public class ChangePeerPasswordAfterResetArgs
        {
            public string username { get; set; }
            public string newPassword { get; set; }
            public string ip { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("ChangePeerPasswordAfterReset")]
        public int ChangePeerPasswordAfterReset([System.Web.Http.FromBody] ChangePeerPasswordAfterResetArgs body)
        {
            return _service.ChangePeerPasswordAfterReset(body.username, body.newPassword, body.ip);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("AreTablesCreated")]
        public bool AreTablesCreated()
        {
            return _service.AreTablesCreated();
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("IsExternalLoginMfaEnabled/{userId}")]
        public bool IsExternalLoginMfaEnabled(int userId)
        {
            return _service.IsExternalLoginMfaEnabled(userId);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("RestoreMasterKeyWithPassword")]
        public bool RestoreMasterKeyWithPassword([System.Web.Http.FromBody] string password)
        {
            return _service.RestoreMasterKeyWithPassword(password);
        }
    }
}
