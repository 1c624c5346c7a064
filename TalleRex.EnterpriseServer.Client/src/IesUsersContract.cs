namespace TalleRex.EnterpriseServer {
    using System;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System.Data;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://smbsaas/TalleRex/enterpriseserver", Name="esUsers")]
    public interface IesUsersContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UserExists(string username);

        [System.ServiceModel.OperationContractAttribute()]
        UserInfo GetUserById(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserInfo GetUserPeerById(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserInfo GetCurrentLoggedPeer();
        
        [System.ServiceModel.OperationContractAttribute()]
        UserInfo GetUserByUsername(string username);

        [System.ServiceModel.OperationContractAttribute()]
        UserInfo GetUserByEmail(string email);

        [System.ServiceModel.OperationContractAttribute()]
        UserInfo[] GetUsers(int ownerId, bool recursive);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserInfo[] GetUsersWithPeers(int ownerId, bool recursive, bool includePeers);
        
        [System.ServiceModel.OperationContractAttribute()]
        void AddUserVLan(int userId, UserVlan vLan);

        [System.ServiceModel.OperationContractAttribute()]
        void DeleteUserVLan(int userId, ushort vLanId);

        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetRawUsers(int ownerId, bool recursive);

        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetUsersPaged(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetUsersPagedRecursive(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetUsersSummary(int userId);

        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetUserDomainsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetRawUserPeers(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserInfo[] GetUserPeers(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserPeerLocationsInfo GetUserPeerLocations(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserInfo[] GetUserParents(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetResellers();

        [System.ServiceModel.OperationContractAttribute()]
        int AddUser(UserInfo user, bool sendLetter, string password);
        
        [System.ServiceModel.OperationContractAttribute()]
        void RemoveNeedApprovingForUser(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int AddPeer(UserInfo user, bool sendLetter, string password);

        [System.ServiceModel.OperationContractAttribute()]
        int AddUserPeer(UserInfo user, bool sendLetter, string password, string baseUrl);

        [System.ServiceModel.OperationContractAttribute()]
        int AddUserLiteral(int ownerId, int roleId, int statusId, bool isPeer, int peerRoleId, string username, string password,
            string firstName, string lastName, string email, string secondaryEmail, string address, string city, string country, string state,
            string zip, string primaryPhone, string secondaryPhone, string fax, string instantMessenger, bool htmlMail, string companyName,
            bool ecommerceEnabled, bool sendLetter);
        
        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserPeerTask(string taskId, UserInfo user);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetUserPeerLocations(UserPeerLocationsInfo info);
        
        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserTask(string taskId, UserInfo user);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdateLoggedUserTask(string taskId, UserInfo user);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserTaskAsynchronously(string taskId, UserInfo user);
        
        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserAsync(UserInfo user);
        
        [System.ServiceModel.OperationContractAttribute()]
        void CleanUserTwoFactorToken(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserLiteralAsync(int userId, int roleId, int statusId, bool isPeer, int peerRoleId,
            string firstName, string lastName, string email, string secondaryEmail, string address, string city, string country, string state, string zip,
            string primaryPhone, string secondaryPhone, string fax, string instantMessenger, bool htmlMail, string companyName,
            bool ecommerceEnabled);
        
        [System.ServiceModel.OperationContractAttribute()]
        int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users, int[] organizationsIdsForRemovePartnerRelationship);
        
        [System.ServiceModel.OperationContractAttribute()]
        int DeleteUserPeer(int userId, int[] organizationIdsForLeaveO365Users, int[] organizationsIdsForRemovePartnerRelationship);

        [System.ServiceModel.OperationContractAttribute()]
        int DeleteUserAsync(int userId, int[] organizationIdsForLeaveO365Users);

        [System.ServiceModel.OperationContractAttribute()]
        int DeleteUserPeerAsync(int userId, int[] organizationIdsForLeaveO365Users);

        [System.ServiceModel.OperationContractAttribute()]
        int ChangeUserPassword(int userId, string accessKey);
        
        [System.ServiceModel.OperationContractAttribute()]
        int ChangeLoggedUserPassword(int userId, string password);

        [System.ServiceModel.OperationContractAttribute()]
        int ChangeUserPeerPassword(int userId, string password);
        
        [System.ServiceModel.OperationContractAttribute()]
        int ChangeUserStatus(int userId, UserStatus status);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserSettings GetSettingsFromOtherUser(int userId, string settingsName);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendTwoFactorCodeEmail(string userName, string code, string ip);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendTwoFactorCodeSms(string userName, string code, string ip);

        [System.ServiceModel.OperationContractAttribute()]
        UserSettings GetUserSettingsNotInherited(bool isPeer, int userId, string settingsName);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserSettings GetUserSettings(int userId, string settingsName);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserSettings(UserSettings settings);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserAccountPolicySettings(UserSettings settings);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdateUserAccountMailTemplateSettings(UserSettings settings);
        
        [System.ServiceModel.OperationContractAttribute()]
        int UpdatePeerSettings(UserSettings settings);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdateLoggedUserSettings(UserSettings settings);

        [System.ServiceModel.OperationContractAttribute()]
        PeerRole[] GetPeerRoles(int userId);

        [System.ServiceModel.OperationContractAttribute()]
        PeerRoleModule[] GetPeerRoleModules(int peerRoleId);

        [System.ServiceModel.OperationContractAttribute()]
        PeerRole GetPeerRole(int id);

        [System.ServiceModel.OperationContractAttribute()]
        int GetPeerRoleUsers(int id);

        [System.ServiceModel.OperationContractAttribute()]
        int AddPeerRole(PeerRole peerRole);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdatePeerRole(PeerRole peerRole);

        [System.ServiceModel.OperationContractAttribute()]
        int DeletePeerRole(int id);

        [System.ServiceModel.OperationContractAttribute()]
        int AddPeerRoleModule(PeerRoleModule peerRoleModule);

        [System.ServiceModel.OperationContractAttribute()]
        int ClearPeerRoleModules(int peerRoleId);

        [System.ServiceModel.OperationContractAttribute()]
        int GetPeerRoleAccess(string page, string control);

        [System.ServiceModel.OperationContractAttribute()]
        int GetDaysAfterWhichNotify(int userId);

        [System.ServiceModel.OperationContractAttribute()]
        int AddPeerInvitation(int userId, string inviteCode, System.DateTime createdCode, System.DateTime expiredCode);

        [System.ServiceModel.OperationContractAttribute()]
        int UpdatePeerInvitation(Base.Users.PeerInvitation updatedPeerInvitation);

        [System.ServiceModel.OperationContractAttribute()]
        int DeletePeerInvitation(int userId);

        [System.ServiceModel.OperationContractAttribute()]
        int DeleteUserInvitation(int userId);

        [System.ServiceModel.OperationContractAttribute()]
        Base.Users.PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute()]
        Base.Users.UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute()]
        void UpdatePeerInvitationCreatedCode(int userId, string baseUrl);

        [System.ServiceModel.OperationContractAttribute()]
        bool CanReinvitePeer(int peerId);

        [System.ServiceModel.OperationContractAttribute()]
        void ReinvitePeer(int userId, string baseUrl);

        [System.ServiceModel.OperationContractAttribute()]
        void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser);

        [System.ServiceModel.OperationContractAttribute()]
        void RejectUser(int userId, string reason);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem GetMailTemplate(int userId, string name);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem GetDefaultMailTemplate(int userId, string name);

        [System.ServiceModel.OperationContractAttribute()]
        int SetMailTemplate(int userId, TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem template);

        [System.ServiceModel.OperationContractAttribute()]
        System.Nullable<System.DateTime> GetPeerExpirationPasswordDate(int peerId);

        [System.ServiceModel.OperationContractAttribute()]
        Providers.Common.ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl);

        [System.ServiceModel.OperationContractAttribute()]
        string GetExternalLoginIdentity(ExternalLoginType type, int userId);

        [System.ServiceModel.OperationContractAttribute()]
        void AssociateExternalLogin(ExternalLoginType type, int userId, string identity);

        [System.ServiceModel.OperationContractAttribute()]
        void DissociateExternalLogin(ExternalLoginType type, int userId);
    }
}
