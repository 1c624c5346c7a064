/*
 * Declares the sign-in surface: password, two-factor and invite-code authentication, and branding,
 * logo, reCAPTCHA and external-login settings. It also covers first-install and setup checks,
 * password restore and change flows, login notification emails and invitation lookups. Many
 * methods take the caller's IP next to the username.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.ExternalLogin;
using TalleRex.CoreEnterpriseServer.Base.Users;

namespace TalleRex.CoreEnterpriseServer.Code.WebDavControllers
{

    public interface IAuthenticationController
    {
        /// <summary>
        /// Unlike IUserController.AuthenticateUser, there is no optional two-factor flag here;
        /// AuthenticateUserTwoFactor takes it as a plain bool.
        /// </summary>
        int AuthenticateUser(string username, string password, string ip);
        UserSettings GetBrandingPolicy();
        UserSettings GetExternalLoginSettings(ExternalLoginDest dest);
        void UserLoginError(string message);
        UserInfo GetUserInfoByExternalIdentity(ExternalLoginType type, string identity);
        string GetLogotypeImageData();
        int AuthenticateUserTwoFactor(string username, string password, string ip, bool twoFactorWasCorrect);
        /// <summary>
        /// Returns a UserAuth rather than an int, from the invite code and IP alone.
        /// </summary>
        UserAuth AuthenticateUserWithInviteCode(string ip, string inviteCode);
        UserInfo GetUserByUsernamePassword(string username, string password, string ip);
        int ChangeUserPasswordByUsername(string username, string oldPassword, string newPassword, string ip);
        bool IsFirstInstall(string ip);
        UserSettings GetControlPolicy(int userId);
        int ChangeUserFirstUsernameAndPassword(int userId, string username, string password, string ip);
        bool GetSystemSetupMode();
        /// <summary>
        /// Takes two passwords and an IP but no usernames.
        /// </summary>
        int SetupControlPanelAccounts(string passwordA, string passwordB, string ip);
        void SendLoginFailEmailNotification(string login, string ip);
        void SendLoginSuccessEmailNotification(string login, string ip);
        void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip);
        RecaptchaSettings GetRecaptchaSettings();
        /// <summary>
        /// The email and SMS senders take identical arguments, including the password, besides the
        /// code.
        /// </summary>
        void SendPeerTwoFactorCodeEmail(string username, string password, string code, string ip);
        void SendPeerTwoFactorCodeSms(string username, string password, string code, string ip);
        /// <summary>
        /// SetTwoFactorToken and ValidTwoFactorToken share the username, password and IP arguments;
        /// only the second returns a result.
        /// </summary>
        void SetTwoFactorToken(string username, string password, string ip, string twoFactorToken);
        bool ValidTwoFactorToken(string username, string password, string ip, string twoFactorToken);
        int GetSessionLimit(int userId);
        string GetTwoFactorRequiredProvider(int userId);
        /// <summary>
        /// The restore methods identify the user by username and IP; VerifyRestoreCode,
        /// GetPasswordPolicy and RestorePasswordChange also take the code.
        /// </summary>
        List<UserRestoreType> GetRestoreTypes(string username, string ip);
        int SendPasswordReminder(string username, string ip, UserRestoreTypes type);
        int VerifyRestoreCode(string username, string code, string ip);
        string GetPasswordPolicy(string username, string code, string ip);
        string GetPasswordPolicyForPeer(string username, string ip);
        string GetPasswordPolicyForUser(string username, string ip);
        int RestorePasswordChange(string username, string code, string newPassword, string ip);
        /// <summary>
        /// The peer and user password changes take no old password, unlike
        /// ChangeUserPasswordByUsername.
        /// </summary>
        int ChangePeerPassword(string username, string newPassword, string ip);
        int ChangeUserPassword(string username, string newPassword, string ip);
        PeerInvitation GetPeerInvitationByUserId(int userId);
        UserInvitation GetUserInvitationByUserId(int userId);
        int GetUserIdByUsername(string username, string ip);
        bool PeerInvitationIsExpired(int userId);
        int ChangePeerPasswordAfterReset(string username, string newPassword, string ip);
        bool AreTablesCreated();
        bool IsExternalLoginMfaEnabled(int userId);
        bool RestoreMasterKeyWithPassword(string password);
    }
}
