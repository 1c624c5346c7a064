/*
 * Declares the server's user management surface: authentication and two-factor tokens, user lookup
 * by id, name, email or data reader, parent, child and peer queries, and paged listings. It covers
 * creating, updating and deleting users and changing passwords, status and usernames. It also
 * covers per-user settings read in several inheritance modes, peer roles and their modules,
 * password restore, peer and user invitations and approval, mail templates and letters, and
 * external login identities. Several operations come in overloads that add a task id or take a
 * user object instead of an id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalleRex.CoreEnterpriseServer.Base.Users;
using ResultObjects = TalleRex.Core.Common.ResultObjects;

namespace TalleRex.CoreEnterpriseServer
{
    public interface IUserController
    {
        bool UserExists(string username);
        /// <summary>
        /// Both parameters are object-typed, unlike the GetUserSettings overloads that take int ids
        /// and a settings name.
        /// </summary>
        object GetUserSettings(int adminId, object eXTERNAL_LOGIN_SETTINGS);
        string GetLogotypeImageData();
        /// <summary>
        /// twoFactorWasCorrect is nullable and optional; IAuthenticationController splits the same
        /// check into AuthenticateUserTwoFactor with a plain bool.
        /// </summary>
        int AuthenticateUser(string username, string password, string ip, bool? twoFactorWasCorrect = null);
        UserAuth AuthenticateUserWithInviteCode(string ip, string inviteCode, bool? twoFactorWasCorrect = null);
        UserInfo GetUserByUsernamePassword(string username, string password, string ip);
        bool IsExternalLoginMfaEnabled(int userId);
        UserInfo GetUserByUsername(string username, string ip);
        bool IsFirstInstall(string ip);
        void ChangeUserTwoFactorToken(int userId, string twoFactorToken);
        bool VerifyUserTwoFactorToken(string username, string password, string ip, string twoFactorToken);
        /// <summary>
        /// Each peer notification has two overloads: one takes the user, the other a settingUserId
        /// with a separate templateUser.
        /// </summary>
        void SendPeerTwoFactorEmail(UserInfo user, string code);
        void SendPeerTwoFactorEmail(int settingUserId, UserInfo templateUser, string code);
        void SendPeerTwoFactorCodeSms(UserInfo user, string code);
        void SendPeerTwoFactorCodeSms(int settingUserId, UserInfo templateUser, string code);
        /// <summary>
        /// passwordAge is passed in here; GetPasswordAge returns an int for a user id.
        /// </summary>
        void SendPeerPasswordExpirationEmail(UserInfo user, int passwordAge);
        void SendPeerPasswordChangedEmail(UserInfo user);
        void SendLoginFailEmailNotification(string login, string ip);
        void SendLoginSuccessEmailNotification(string login, string ip);
        void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip);
        int GetPasswordAge(int userId);
        /// <summary>
        /// mailTemplateNotificationDays defaults to -1 when omitted.
        /// </summary>
        int GetDaysAfterWhichNotify(int userId, int mailTemplateNotificationDays = -1);
        int GetDaysAfterWhichDoNotNotify(int userId);
        int GetPasswordHistoryCount(int userId);
        int GetResetCodeLifeSpan(int userId);
        bool GetOverideSMSTwoFormIfUserHasMicrosoftMFA(int userId);
        /// <summary>
        /// This group of lookups returns UserInfoInternal rather than UserInfo.
        /// </summary>
        UserInfoInternal GetUserByUsernameInternally(string username);
        UserInfoInternal GetUserInternally(int userId);
        UserInfoInternal GetUserInternally(string username);
        UserInfoInternal GetUser(int userId);
        UserInfoInternal GetCurrentLoggedPeer();
        UserInfoInternal GetUser(string username);
        /// <summary>
        /// Unlike the other lookups, needs an apiKey alongside the email.
        /// </summary>
        UserInfoInternal GetUserByEmail(string email, string apiKey);
        /// <summary>
        /// Takes a data reader instead of an id or name.
        /// </summary>
        UserInfoInternal GetUser(IDataReader reader);
        List<UserInfo> GetUserParents(int userId);
        /// <summary>
        /// includePeers defaults to false; GetRawUsers takes the same optional flag but returns a
        /// DataSet.
        /// </summary>
        List<UserInfo> GetUsers(int userId, bool recursive, bool includePeers = false);
        /// <summary>
        /// GetUsersPaged and GetUsersPagedRecursive share one signature; only the name tells them
        /// apart.
        /// </summary>
        DataSet GetUsersPaged(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows);
        DataSet GetUsersPagedRecursive(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows);
        DataSet GetUsersSummary(int userId);
        DataSet GetUserDomainsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<UserInfo> GetUserPeers(int userId);
        UserPeerLocationsInfo GetUserPeerLocations(int userId);
        DataSet GetRawUserPeers(int userId);
        DataSet GetRawUsers(int ownerId, bool recursive, bool includePeers = false);
        DataSet GetResellers();
        /// <summary>
        /// isSelfCreatedUser defaults to false and baseApproveUrl to null; AddUserPeer takes a
        /// baseUrl instead and has no optional arguments.
        /// </summary>
        int AddUser(UserInfo user, bool sendLetter, string password, bool isSelfCreatedUser = false, string baseApproveUrl = null);
        void RemoveNeedApprovingForUser(int userId);
        int AddUserPeer(UserInfo user, bool sendLetter, string password, string baseUrl);
        string GeneratePassword();
        void AddUserVLan(int userId, UserVlan vLan);
        /// <summary>
        /// vLanId is a ushort, so it ranges from 0 to 65535, while AddUserVLan takes a whole
        /// UserVlan.
        /// </summary>
        void DeleteUserVLan(int userId, ushort vLanId);
        /// <summary>
        /// UpdateUser comes plain, with a task id, and as UpdateUserAsync with a task id; all
        /// return int.
        /// </summary>
        int UpdateUser(UserInfo user);
        int UpdateUserAsync(string taskId, UserInfo user);
        int UpdateUser(string taskId, UserInfo user);
        int SetUserPeerLocations(UserPeerLocationsInfo info);
        void UpdateUserInternal(int accessUserId, UserInfo user);
        /// <summary>
        /// Both organization id arrays default to null and deleteSpaceDirectory to true;
        /// DeleteUserAsync adds a task id and makes every argument required.
        /// </summary>
        int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true, int[] organizationIdsForRemovePartnerRelationship = null);
        int DeleteUserAsync(string taskId, int userId, int[] organizationIdsForLeaveO365Users, bool deleteSpaceDirectory, int[] organizationIdsForRemovePartnerRelationship);
        /// <summary>
        /// actorId defaults to null and sendEmail to true; the username overload further down takes
        /// an IP instead.
        /// </summary>
        int ChangeUserPassword(int userId, string password, int? actorId = null, bool sendEmail = true);
        int ChangeUserCreatedAndChangedDates(int userId, DateTime? createdDate, DateTime? changedDate, int? actorId = null);
        int ChangeUserUsername(int userId, string username, int? actorId = null);
        int ChangeUserStatus(int userId, UserStatus status);
        /// <summary>
        /// Adds a task id before the same arguments as the overload above.
        /// </summary>
        int ChangeUserStatus(string taskId, int userId, UserStatus status);
        /// <summary>
        /// The settings lookups share an int id and a settings name; the last overload adds a
        /// leading securityContextUserId.
        /// </summary>
        UserSettings GetUserSettings(int userId, string settingsName);
        UserSettings GetUserSettingsBehalfOfUser(int userId, string settingsName);
        UserSettings GetUserSettingsNotInherited(int userId, string settingsName);
        UserSettings GetUserSettingsWithoutInheritance(int userId, string settingsName);
        UserSettings GetSettingsFromOtherUser(int userId, string settingsName);
        UserSettings GetUserSettings(int securityContextUserId, int userId, string settingsName);
        int UpdateUserSettings(UserSettings settings);
        List<PeerRole> GetPeerRoles(int userId);
        List<PeerRoleModule> GetPeerRoleModules(int peerRoleId);
        PeerRole GetPeerRole(int id);
        int GetPeerRoleUsers(int id);
        /// <summary>
        /// Roles and modules are added separately: AddPeerRoleModule takes one module, and
        /// ClearPeerRoleModules takes only the role id.
        /// </summary>
        int AddPeerRole(PeerRole peerRole);
        int UpdatePeerRole(PeerRole peerRole);
        int DeletePeerRole(int id);
        int AddPeerRoleModule(PeerRoleModule peerRoleModule);
        int ClearPeerRoleModules(int peerRoleId);
        /// <summary>
        /// Takes page and control names and no user id.
        /// </summary>
        int GetPeerRoleAccess(string page, string control);
        List<UserRestoreType> GetRestoreTypes(string username, string ip);
        int SendPasswordReminder(string username, string ip, UserRestoreTypes type);
        int VerifyRestoreCode(string username, string code, string ip);
        int RestorePasswordChange(string username, string code, string newPassword, string ip);
        int ChangePeerPassword(string username, string newPassword, string ip);
        int ChangeUserPassword(string username, string newPassword, string ip);
        int ChangePeerPasswordAfterReset(string username, string newPassword, string ip);
        string GetPasswordPolicy(string username, string code, string ip);
        string GetPasswordPolicyForPeer(string username, string ip);
        string GetPasswordPolicyForUser(string username, string ip);
        /// <summary>
        /// Takes the invite code with its creation and expiry times.
        /// </summary>
        int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode);
        int UpdatePeerInvitation(PeerInvitation updatedPeerInvitation);
        int DeletePeerInvitation(int userId);
        int DeleteUserInvitation(int userId);
        PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        void UpdatePeerInvitationCreatedCode(int userId, string baseUrl);
        void ReinvitePeer(int userId, string baseUrl);
        /// <summary>
        /// Unlike ReinvitePeer, takes a selfCreatedUser flag besides the base URL.
        /// </summary>
        void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser);
        void InviteUser(string inviteKey);
        void RejectUser(int userId, string reason);
        PeerInvitation GetPeerInvitationByUserId(int userId);
        UserInvitation GetUserInvitationByUserId(int userId);
        bool PeerInvitationIsExpired(int userId);
        bool UserInvitationIsExpired(int userId);
        bool CanReinvitePeer(int peerId);
        string GetUserGlobalMailCSSSettings(int userId);
        string GetDefaultMailTemplateSubject(string name);
        /// <summary>
        /// GetMailTemplate and GetDefaultMailTemplate share a signature; SetMailTemplate takes the
        /// same item type and returns an int.
        /// </summary>
        MailTemplate.MailTemplateItem GetMailTemplate(int userId, string name);
        MailTemplate.MailTemplateItem GetDefaultMailTemplate(int userId, string name);
        int SetMailTemplate(int userId, MailTemplate.MailTemplateItem template);
        int SendAccountSelfCreatedLetter(int userId);
        int SendAccountSelfCreatedApproveLetter(int userId, string baseApproveUrl);
        int SendAccountSelfCreatedInviteLetter(int userId, string inviteUrl);
        int SendAccountSelfCreatedRejectionLetter(int userId, string reason);

        /// <summary>
        /// Returns a nullable DateTime, so callers must handle a missing value.
        /// </summary>
        DateTime? GetPeerExpirationPasswordDate(int peerId);

        // Peer reset password notification
        ResultObjects.ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl);

        /// <summary>
        /// Identities are keyed by ExternalLoginType and user id; GetUserInfoByExternalIdentity
        /// looks up in the other direction, from type and identity to a user.
        /// </summary>
        string GetExternalLoginIdentity(ExternalLoginType type, int userId);
        bool AnyExternalLoginIdentity(int userId);
        void AssociateExternalLogin(ExternalLoginType type, int userId, string identity);
        void DissociateExternalLogin(ExternalLoginType type, int userId);
        UserInfo GetUserInfoByExternalIdentity(ExternalLoginType type, string identity);
        void UserLoginError(string message);
        bool AreTablesCreated();
    }
}
