using System.CodeDom.Compiler;
using System.ServiceModel;
namespace TalleRex.EnterpriseServer {
    [ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esAuthentication")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public interface IesAuthenticationContract {
        
        [OperationContractAttribute]
        int AuthenticateUser(string username, string password, string ip);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.UserSettings GetBrandingPolicy();
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.UserSettings GetExternalLoginSettings(TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginDest dest);
        
        [OperationContractAttribute]
        void UserLoginError(string message);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.UserInfo GetUserInfoByExternalIdentity(TalleRex.EnterpriseServer.ExternalLoginType type, string identity);
        
        [OperationContractAttribute]
        string GetLogotypeImageData();
        
        [OperationContractAttribute]
        int AuthenticateUserTwoFactor(string username, string password, string ip, bool twoFactorWasCorrect);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Users.UserAuth AuthenticateUserWithInviteCode(string ip, string inviteCode);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.UserInfo GetUserByUsernamePassword(string username, string password, string ip);
        
        [OperationContractAttribute]
        int ChangeUserPasswordByUsername(string username, string oldPassword, string newPassword, string ip);
        
        [OperationContractAttribute]
        bool IsFirstInstall(string ip);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.UserSettings GetControlPolicy(int userId);
        
        [OperationContractAttribute]
        int ChangeUserFirstUsernameAndPassword(int userId, string username, string password, string ip);
        
        [OperationContractAttribute]
        bool GetSystemSetupMode();
        
        [OperationContractAttribute]
        int SetupControlPanelAccounts(string passwordA, string passwordB, string ip);
        
        [OperationContractAttribute]
        void SendLoginFailEmailNotification(string login, string ip);
        
        [OperationContractAttribute]
        void SendLoginSuccessEmailNotification(string login, string ip);
        
        [OperationContractAttribute]
        void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.RecaptchaSettings GetRecaptchaSettings();
        
        [OperationContractAttribute]
        void SendPeerTwoFactorCodeEmail(string username, string password, string code, string ip);
        
        [OperationContractAttribute]
        void SendPeerTwoFactorCodeSms(string username, string password, string code, string ip);
        
        [OperationContractAttribute]
        void SetTwoFactorToken(string username, string password, string ip, string twoFactorToken);
        
        [OperationContractAttribute]
        bool ValidTwoFactorToken(string username, string password, string ip, string twoFactorToken);
        
        [OperationContractAttribute]
        int GetSessionLimit(int userId);
        
        [OperationContractAttribute]
        string GetTwoFactorRequiredProvider(int userId);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.UserRestoreType[] GetRestoreTypes(string username, string ip);
        
        [OperationContractAttribute]
        int SendPasswordReminder(string username, string ip, TalleRex.EnterpriseServer.UserRestoreTypes type);
        
        [OperationContractAttribute]
        int VerifyRestoreCode(string username, string code, string ip);
        
        [OperationContractAttribute]
        string GetPasswordPolicy(string username, string code, string ip);
        
        [OperationContractAttribute]
        string GetPasswordPolicyForPeer(string username, string ip);
        
        [OperationContractAttribute]
        string GetPasswordPolicyForUser(string username, string ip);
        
        [OperationContractAttribute]
        int RestorePasswordChange(string username, string code, string newPassword, string ip);
        
        [OperationContractAttribute]
        int ChangePeerPassword(string username, string newPassword, string ip);
        
        [OperationContractAttribute]
        int ChangeUserPassword(string username, string newPassword, string ip);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Users.PeerInvitation GetPeerInvitationByUserId(int userId);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Users.UserInvitation GetUserInvitationByUserId(int userId);
        
        [OperationContractAttribute]
        int GetUserIdByUsername(string username, string ip);
        
        [OperationContractAttribute]
        bool PeerInvitationIsExpired(int userId);
        
        [OperationContractAttribute]
        int ChangePeerPasswordAfterReset(string username, string newPassword, string ip);
        
        [OperationContractAttribute]
        bool AreTablesCreated();
        
        [OperationContractAttribute]
        bool IsExternalLoginMfaEnabled(int userId);
        
        [OperationContractAttribute]
        bool RestoreMasterKeyWithPassword(string password);
    }
}
