/*
 * Declares, with no implementation, the members that any implementing class must supply for
 * looking up, authenticating, changing and notifying users and their related records. Most members
 * are keyed by an int user or account id, or by a username string that is often paired with an ip
 * string. Synchronous members sit beside Task-returning ones, so only the latter can be awaited.
 * Several names are overloaded, and the compiler chooses between them by argument types alone, so
 * adding or reordering parameters can silently change which member a call binds to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Code.Users
{
	/// <summary>
	/// Members carry no access modifiers and are implicitly public, so every implementation must
	/// expose each one publicly, whether explicitly or as an explicit interface implementation.
	/// </summary>
	public interface IUserController
    {
        #region UserExists
        bool UserExists(string username);
        #endregion
        /// <summary>
        /// Overloads GetUserSettings at 104 and 118. A call such as GetUserSettings(1, "name")
        /// binds to the (int, string) overload because string is more specific than object. Only a
        /// non-string second argument reaches this one, and its result comes back as a plain object
        /// the caller must cast.
        /// </summary>
        object GetUserSettings(int adminId, object eXTERNAL_LOGIN_SETTINGS);
        string GetBrandingCompanyName();
        string GetLogotypeImageData();
        /// <summary>
        /// Both trailing parameters are optional, so AuthenticateUser(u, p, ip, false) passes
        /// twoFactorWasCorrect as null and byInviteCode as false. The nullable bool lets callers
        /// distinguish three states: true, false and not supplied.
        /// </summary>
        int AuthenticateUser(string username, string password, string ip, bool isExternalLogin, bool? twoFactorWasCorrect = null, bool byInviteCode = false);
        UserAuth AuthenticateUserWithLinkCode(string ip, string linkCode);
        UserInfo GetUserByUsernamePassword(string username, string password, string ip);
        bool IsExternalLoginMfaEnabled(int userId);
        bool IsExchangeAccountExternalLoginMfaEnabled(int accountId);
        bool IsMfaPassed(int userId);
        bool IsExchangeAccountMfaPassed(int accountId);
        /// <summary>
        /// Unlike UpdateExchangeAccountMfaPassed below, value has no default here, so callers must
        /// pass it explicitly, even when passing null.
        /// </summary>
        void UpdateUserMfaPassed(ExternalLoginType externalType, int userId, bool? value);
        /// <summary>
        /// Here value defaults to null, so a two-argument call is legal and is equivalent to
        /// passing null.
        /// </summary>
        void UpdateExchangeAccountMfaPassed(ExternalLoginType externalType, int accountId, bool? value = null);
        UserInfo GetUserByUsername(string username, string ip);
        bool IsFirstInstall(string ip);
        void ChangeUserTwoFactorToken(int userId, string twoFactorToken);
        bool VerifyUserTwoFactorToken(string username, string password, string ip, string twoFactorToken);
        List<TwoFactorProvider> GetTwoFactorProviders(int userId);
        /// <summary>
        /// Each of the two notification channels has a pair of overloads: one takes only the
        /// recipient, the other takes a separate int settingUserId plus a templateUser.
        /// </summary>
        void SendPeerTwoFactorEmail(UserInfo user, string code);
        void SendPeerTwoFactorEmail(int settingUserId, UserInfo templateUser, string code);
        void SendPeerTwoFactorCodeSms(UserInfo user, string code);
        void SendPeerTwoFactorCodeSms(int settingUserId, UserInfo templateUser, string code);
        void SendPeerPasswordExpirationEmail(UserInfo user, int passwordAge);
        void SendPeerPasswordChangedEmail(UserInfo user);
        void SendLoginFailEmailNotification(string login, string ip);
        void SendLoginSuccessEmailNotification(string login, string ip);
        void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip);
        int GetPasswordAge(int userId);
        /// <summary>
        /// When the optional argument is omitted, mailTemplateNotificationDays arrives as -1. An
        /// implementation can therefore tell an omitted value from any explicit non-negative count.
        /// </summary>
        int GetDaysAfterWhichNotify(int userId, int mailTemplateNotificationDays = -1);
        int GetDaysAfterWhichDoNotNotify(int userId);
        int GetPasswordHistoryCount(int userId);
        int GetResetCodeLifeSpanMinutes(int userId);
        bool GetOverideSMSTwoFormIfUserHasMicrosoftMFA(int userId);
        string GetUsernameById(int userId);
        /// <summary>
        /// Returns int?, so callers must handle a null result before using the value as an id.
        /// </summary>
        int? GetUserOwnerById(int userId);
        /// <summary>
        /// GetUserInternally is overloaded on int and string. A literal such as 7 or "admin" picks
        /// its overload directly, but a bare null only converts to the string form.
        /// </summary>
        UserInfoInternal GetUserByUsernameInternally(string username);
        UserInfoInternal GetUserInternally(int userId);
        UserInfoInternal GetUserInternally(string username);
        bool HasAccessToUser(int userId);
        TinyUser GetTinyUser(int userId);
        /// <summary>
        /// GetUser has int, string and IDataReader overloads. A bare null argument converts to both
        /// string and IDataReader, neither of which is more specific, so GetUser(null) does not
        /// compile without a cast.
        /// </summary>
        UserInfoInternal GetUser(int userId);
        Task<List<Providers.Base.HostedSolution.ExchangeAccount>> GetEmployeesIncludedInEmployeeReportFromPartnerOrg();
        string GetUserImage(int userId);
        string GetCurrentUserImage();
        UserInfoInternal GetCurrentLoggedPeer();
        UserInfoInternal GetUser(string username);
        /// <summary>
        /// This is the only user lookup here that also takes an apiKey string alongside the
        /// identifying value.
        /// </summary>
        UserInfoInternal GetUserByEmail(string email, string apiKey);
        UserInfoInternal GetUser(global::System.Data.IDataReader reader);
        List<UserInfo> GetUserAllParentsInternal(int userId);
        List<TinyUser> GetUserParents(int userId);
        /// <summary>
        /// Only recursive is required. GetUsers(5, true) is the same as GetUsers(5, true, false,
        /// false). GetRawUsers below shares the same defaults but returns an untyped DataSet
        /// instead of a list.
        /// </summary>
        List<UserInfo> GetUsers(int userId, bool recursive, bool includePeers = false, bool includeChildCustomers = false);
        int GetUsersCount(int userId, UserRole userRole);
        int GetPeersCount(int userId);
        /// <summary>
        /// startRow and maximumRows describe a window over the result. Every DataSet-returning
        /// paged member here uses this same pair, unlike the pageSize/pageIndex pair used by
        /// GetNotificationGroups.
        /// </summary>
        global::System.Data.DataSet GetUsersPaged(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows);
        global::System.Data.DataSet GetUsersPagedRecursive(int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows);
        global::System.Data.DataSet GetUsersSummary(int userId);
        global::System.Data.DataSet GetCurrentEffectiveUsersSummary();
        global::System.Data.DataSet GetUserDomainsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<UserInfo> GetUserPeers(int userId);
        UserPeerLocationsInfo GetUserPeerLocations(int userId);
        global::System.Data.DataSet GetRawUserPeers(int userId);
        global::System.Data.DataSet GetRawUsers(int ownerId, bool recursive, bool includePeers = false, bool includeChildCustomers = false);
        global::System.Data.DataSet GetResellers();
        /// <summary>
        /// Only user, sendLetter and password are required. Omitting the last two sends
        /// isSelfCreatedUser as false and baseApproveUrl as null.
        /// </summary>
        int AddUser(UserInfo user, bool sendLetter, string password, bool isSelfCreatedUser = false, string baseApproveUrl = null);
        void RemoveNeedApprovingForUser(int userId);
        int AddUserPeer(UserInfo user, bool sendLetter, string password, string baseUrl);
        string GeneratePassword();
        int UpdateUser(UserInfo user, bool withPamGroups);
        /// <summary>
        /// Returns a plain int, not a Task, so it cannot be awaited. Its parameter list is
        /// identical to the UpdateUser overload on the line after next. The first UpdateUser
        /// overload differs from that one only by lacking taskId.
        /// </summary>
        int UpdateUserAsync(string taskId, UserInfo user, bool withPamGroups);
        int UpdateUser(string taskId, UserInfo user, bool withPamGroups);
        int MoveUser(int userId, int newOwnerId);
        int SetUserPeerLocations(UserPeerLocationsInfo info);
        void UpdateUserInternal(UserInfo user, bool withPamGroups);
        /// <summary>
        /// peerId is nullable, so callers can pass null here as well as a concrete id.
        /// </summary>
        void BindPeerToOrgUser(int accountId, int? peerId);
        int[] GetPeerOrgUserIds(int ownerId);
        int[] GetAllPeerOrgUserIds();
        int? GetLinkedPeerIdByOrgUserAccountId(int accountId);
        /// <summary>
        /// withDecryption defaults to true, so a call with only peerId uses true.
        /// </summary>
        Providers.Base.HostedSolution.ExchangeAccount GetLinkedOrgUserByPeerId(int peerId, bool withDecryption = true);
        /// <summary>
        /// Three of the four parameters are optional: both id arrays default to null and
        /// deleteSpaceDirectory defaults to true. Callers must therefore expect null arrays, not
        /// empty ones, when arguments are omitted.
        /// </summary>
        int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true, int[] organizationIdsForRemovePartnerRelationship = null);
        /// <summary>
        /// Unlike DeleteUser, every parameter is required, and the return type is int, not a Task.
        /// </summary>
        int DeleteUserAsync(string taskId, int userId, int[] organizationIdsForLeaveO365Users,
            bool deleteSpaceDirectory, int[] organizationIdsForRemovePartnerRelationship);
        /// <summary>
        /// ChangeUserPassword is also overloaded at 151 with (string, string, string).
        /// ChangeUserPassword(3, "pw") binds here, with actorId null and sendEmail true. Three
        /// string arguments bind to the other overload instead.
        /// </summary>
        int ChangeUserPassword(int userId, string password, int? actorId = null, bool sendEmail = true);
        int ChangeUserCreatedAndChangedDates(int userId, DateTime? createdDate, DateTime? changedDate, int? actorId = null);
        int ChangeUserUsername(int userId, string username, int? actorId = null);
        /// <summary>
        /// The second overload adds a leading string taskId. RunChangeUserStatusTask and
        /// IsUserStatusChangeTaskScheduled take the same int userId, which ties these status
        /// members together by id.
        /// </summary>
        int ChangeUserStatus(int userId, UserStatus status);
        int ChangeUserStatus(string taskId, int userId, UserStatus status);
        int RunChangeUserStatusTask(int userId, UserStatus status);
        bool IsUserStatusChangeTaskScheduled(int userId);
        /// <summary>
        /// Several GetUserSettings-style variants share the (int userId, string settingsName) shape
        /// and differ only by name. Choosing the wrong one cannot be caught by the compiler.
        /// </summary>
        UserSettings GetUserSettings(int userId, string settingsName);
        Task<bool> HidePoliciesMenuForResellersAsync();
        Task<bool> IsHostingPlansHiddenForResellersAsync();
        /// <summary>
        /// IsPeerRolesHiddenForResellers is the only one of these reseller flags with both a
        /// Task&lt;bool&gt; and a plain bool form. The other flags here can only be awaited.
        /// </summary>
        Task<bool> IsPeerRolesHiddenForResellersAsync();
        bool IsPeerRolesHiddenForResellers();
        Task<bool> IsHostingAddOnsHiddenForResellersAsync();
        Task<bool> IsSpaceAddOnsQuotaOverrideHiddenForResellersAsync();
        Task<bool> IsListChildCustomersInParentCustomerListsAsync();
        Task<bool> IsMsSqlWebsiteApplicationPoolUsersEnabledAsync();
        UserSettings GetUserSettingsWithoutCache(int userId, string settingsName);
        UserSettings GetUserHostSettings(int userId, string settingsName);
        UserSettings GetUserSettingsBehalfOfUser(int userId, string settingsName);
        UserSettings GetUserSettingsNotInherited(int userId, string settingsName);
        UserSettings GetUserSettingsWithoutInheritance(int userId, string settingsName);
        /// <summary>
        /// Taking two int ids before the name, this overload cannot collide with (int, string). A
        /// call passing an int and a string always binds to the two-parameter form.
        /// </summary>
        UserSettings GetUserSettings(int securityContextUserId, int userId, string settingsName);
        UserSettings GetAdminUserAutomationIntegrationPolicy();
        UserSettings GetAdminExchangePolicy();
        PublicGlobalConnectWisePolicy GetAdminConnectWisePolicy();
        UserSettings GetAdminGlobalExchangeOnlineSecurityPolicy();
        UserSettings GetAdminSecurityCompliancePolicy();
        UserSettings GetAdminAzureBackupReportPolicy();
        UserSettings GetAuthorizerOwnerPolicy();
        bool IsPolicyEnabled(int userId, string policyName, string policyEnabledName);
        int UpdateUserSettings(UserSettings settings);
        int GetUserPasswordMinimumLength(int userId);
        UserSettings GetUserSettingsBehalfOfUserWithCache(int userId, string settingsName);
        void ClearUserSettingsCache(int userId, string settingsName);
        /// <summary>
        /// Returns Task&lt;List&lt;...&gt;&gt; and is awaitable, while the sibling peer-role list
        /// members below return their lists synchronously.
        /// </summary>
        Task<List<PeerRoleViewTiny>> GetPeerRolesForViewList(int userId);
        List<PeerRole> GetPeerRoles(int userId);
        List<PeerRoleTiny> GetPeerRolesForPeerForm(int userId);
        /// <summary>
        /// orgItemId defaults to 0 when omitted, so callers that leave it out pass 0 rather than a
        /// nullable absence.
        /// </summary>
        List<PeerRoleTiny> GetPeerRolesForActiveUserPeerForm(int userId, int orgItemId = 0);
        List<PeerRoleModule> GetPeerRoleModules(int peerRoleId);
        List<PeerRoleTiny> GetSystemPeerRoles();
        Task<PeerRoleViewTiny> GetPeerRole(int id, int userId);
        int GetPeerRoleUsers(int id);
        /// <summary>
        /// The peer-role create, update, inheritance and delete members return Tasks.
        /// AddPeerRoleModule and ClearPeerRoleModules stay synchronous and return int.
        /// </summary>
        Task<int> AddPeerRole(PeerRole peerRole);
        Task UpdatePeerRole(PeerRole peerRole);
        Task SetPeerRoleInheritance(int peerRoleId, int userId, bool inheritable);
        Task<int> DeletePeerRole(int id);
        int AddPeerRoleModule(PeerRoleModule peerRoleModule);
        int ClearPeerRoleModules(int peerRoleId);
        List<UserPasswordRestoreTypeAddress> GetRestoreTypes(string username, string ip);
        int SendPasswordReminder(string username, string ip, UserPasswordRestoreType type);
        int VerifyRestoreCode(string username, string code, string ip);
        /// <summary>
        /// Returns a type from the Base.Auth namespace, resolved relative to the enclosing
        /// TalleRex.EnterpriseServer namespaces rather than through a using directive.
        /// </summary>
        Base.Auth.ReissueRestoreCodeResult ReissuePasswordRestoreCode(string username, string code, string ip);
        int RestorePasswordChange(string username, string code, string newPassword, string ip);
        int ChangePeerPassword(string username, string newPassword, string ip);
        int ChangeUserPassword(string username, string newPassword, string ip);
        int ChangePeerPasswordAfterReset(string username, string newPassword, string ip);
        /// <summary>
        /// Overloaded by arity. The three-string form returns a string, the int form returns a
        /// UserPasswordPolicy. GetPasswordPolicyByCode takes the same three strings but returns the
        /// typed policy.
        /// </summary>
        string GetPasswordPolicy(string username, string code, string ip);
        UserPasswordPolicy GetPasswordPolicy(int userId);
        bool IsTwoFactorProviderRequired(int userId);
        bool IsCurrentUserTwoFactorProviderRequired();
        string GetPasswordPolicyForPeer(string username, string ip);
        string GetPasswordPolicyForUser(string username, string ip);
        /// <summary>
        /// Both DateTime values are passed as-is. Nothing in this signature ties them to a time
        /// zone, so that choice belongs to caller and implementation.
        /// </summary>
        int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode);
        int UpdatePeerInvitation(PeerInvitation updatedPeerInvitation);
        int DeletePeerInvitation(int userId);
        int DeleteUserInvitation(int userId);
        /// <summary>
        /// Both paged invitation queries return typed wrapper objects, not DataSets, but still take
        /// the startRow/maximumRows window.
        /// </summary>
        PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        void UpdatePeerInvitationCreatedCode(int userId, string baseUrl);
        void ReinvitePeer(int userId, string baseUrl);
        void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser);
        void InviteUser(string inviteKey);
        void RejectUser(int userId, string reason);
        PeerInvitation GetPeerInvitationByUserId(int userId);
        UserInvitation GetUserInvitationByUserId(int userId);
        bool PeerInvitationIsExpired(int userId);
        bool UserInvitationIsExpired(int userId);
        bool CanReinvitePeer(int peerId);
        /// <summary>
        /// The member that follows returns a named tuple, so callers can read MailFooter and
        /// MailFooterHtml by name instead of Item1 and Item2.
        /// </summary>
        string GetUserGlobalMailCSSSettings(int userId);
        (string MailFooter, string MailFooterHtml) GetUserGlobalMailFooterSettings(int userId);
        string GetDefaultMailTemplateSubject(string name);
        /// <summary>
        /// GetMailTemplate and GetDefaultMailTemplate share the same (int, string) shape and the
        /// same return type, so callers distinguish them only by name.
        /// </summary>
        Base.MailTemplate.MailTemplateItem GetMailTemplate(int userId, string name);
        Base.MailTemplate.MailTemplateItem GetDefaultMailTemplate(int userId, string name);
        int SetMailTemplate(int userId, Base.MailTemplate.MailTemplateItem template);
        int ResetMailTemplate(int userId, string name);
        int ResetAllMailTemplates(int userId);
        List<string> GetMailTemplateVariables(string name);
        List<Base.MailTemplate.MailTemplateCustomisationStatus> GetMailTemplatesCustomisationStatus(int userId);
        List<string> GetProtectedMailTemplates(int userId, List<string> names);
        int SendAccountSelfCreatedLetter(int userId);
        int SendAccountSelfCreatedApproveLetter(int userId, string baseApproveUrl);
        int SendAccountSelfCreatedInviteLetter(int userId, string inviteUrl);
        int SendAccountSelfCreatedRejectionLetter(int userId, string reason);
        DateTime? GetPeerExpirationPasswordDate(int peerId);
        /// <summary>
        /// Returns ResultObject from the Providers namespace rather than an int, unlike the
        /// Send...Letter members above.
        /// </summary>
        Providers.Base.ResultObjects.ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl);
        /// <summary>
        /// Returns int?, so a lookup by external identity must be null-checked before use as an id.
        /// </summary>
        int? GetUserIdByExternalLoginIdentity(ExternalLoginType type, string identity);
        int[] GetExternalLoginUserIds(int userId);
        string GetExternalLoginIdentity(ExternalLoginType type, int userId);
        string GetCurrentUserExternalLoginIdentity(ExternalLoginType type);
        bool AnyExternalLoginIdentity(int userId);
        /// <summary>
        /// Associate and Dissociate each come in a plain and a Forced variant with identical
        /// parameters. Only the name separates them at the call site.
        /// </summary>
        void AssociateExternalLogin(ExternalLoginType type, int userId, string identity);
        void AssociateExternalLoginForced(ExternalLoginType type, int userId, string identity);
        void DissociateExternalLogin(ExternalLoginType type, int userId);
        void DissociateExternalLoginForced(ExternalLoginType type, int userId);
        void UserLoginError(string message);
        bool AreTablesCreated();
        string GenerateChatBeaconIntegrationScript(UserInfo userInfo);
        string GenerateChatBeaconIntegrationScriptWebDavPortal(WebDavLoginUserInfo userInfo);
        bool PamEligibleIdentitiesExists(int userId);
        List<UserPAMShadowGroup> GetUserPAMShadowGroup(int userId);
        List<UserPAMShadowGroup> GetCurrentUserPAMShadowGroup();
        /// <summary>
        /// premiumP2LicenseExists is a nullable bool, so it can be passed as true, false or null.
        /// The groups variant adds a required bool includeEligibleGroupsFromEntraId.
        /// </summary>
        UserPimEligibleRole[] GetUserPimEligibleRoles(int userId, Providers.Base.HostedSolution.ExchangeAccount linkedAccount, bool? premiumP2LicenseExists);
        UserPimEligibleGroup[] GetUserPimEligibleGroups(int userId, Providers.Base.HostedSolution.ExchangeAccount linkedAccount, bool? premiumP2LicenseExists, bool includeEligibleGroupsFromEntraId);
        void UpdateUserPAMShadowGroups(int userId, List<int> pamShadowGroupsIds);
        UserPasswordPolicy GetPasswordPolicyByCode(string username, string code, string ip);
        bool ValidatePasswordPolicy(UserPasswordPolicy policy, string password);
        SecurityCompliancePolicySettingsModel GetSecurityCompliancePolicySettingsInternal();
        GlobalExchangeOnlineSecurityPolicySettingsModel GetGlobalExchangeOnlineSecurityPolicyInternal();
        bool GetIsCustomerAllowedUnlockFtpUser(int userId);
        /// <summary>
        /// These report and watch lookups take no arguments and return
        /// Task&lt;IList&lt;int&gt;&gt;, so the result can be any IList implementation.
        /// </summary>
        Task<IList<int>> GetUserIdsIncludedInEmployeeSlaReport();
        Task<IList<int>> GetUserIdsIncludedInEmployeeCheckInReportAsync();
        Task<IList<int>> GetUserIdsIncludedInServiceWatch();
        bool GetIsUserEnforcedAuthorizationForSendingPasswords(int userId);
        bool GetRequireAuthorizationForNewTenantAdminPasswords(int userId);
        string GetBrandingPoweredBy();
        bool CheckUserRestoreCode(string username, string code);
        /// <summary>
        /// This member pages with pageSize and pageIndex, not startRow and maximumRows. Mixing the
        /// two conventions when wiring up a caller shifts the returned window.
        /// </summary>
        Task<PagedData<NotificationGroupInfo>> GetNotificationGroups(int userId, string filterValue, string orderBy, int pageSize, int pageIndex);
        Task<int> AddNotificationGroup(NotificationGroupInfo group);
        Task UpdateNotificationGroup(NotificationGroupInfo group);
        Task DeleteNotificationGroup(int groupId);
        Task<NotificationGroupInfo> GetNotificationGroup(int groupId);
        /// <summary>
        /// Takes an array of group ids and returns a Dictionary&lt;int, int&gt; keyed by int.
        /// </summary>
        Task<Dictionary<int, int>> GetNotificationGroupOwners(int[] groupIds);
        Task<List<Providers.Base.Users.DeletedPeer>> GetDeletedPeers();
        Task<string> GetUserFirstNameByEmailAsync(string email);
        Task<string> GeneratePeerUsernameForOrgUser(int accountId, int orgItemId);
        Task<SecurityComplianceDataColumn[]> GetAllSecurityComplianceDataColumns();
        /// <summary>
        /// Paging and filtering for this member come through a single DataQueryOptions argument
        /// instead of loose parameters.
        /// </summary>
        Task<PagedData<SecurityComplianceDataColumn>> GetSecurityComplianceDataColumns(DataQueryOptions queryOptions);
        Task<SecurityComplianceDataColumn> GetSecurityComplianceDataColumn(int id);
        Task<int> AddSecurityComplianceDataColumn(SecurityComplianceDataColumn column);
        Task UpdateSecurityComplianceDataColumn(SecurityComplianceDataColumn column);
        Task<SecurityComplianceDataColumnValue> GetSecurityComplianceDataColumnValue(int itemId, int columnId);
        Task<int> AddSecurityComplianceDataColumnValue(SecurityComplianceDataColumnValue columnValue);
        Task UpdateSecurityComplianceDataColumnValue(SecurityComplianceDataColumnValue columnValue);
        Task<int> AddSecurityComplianceDataColumnValueHistory(SecurityComplianceDataColumnValueHistory history);
        Task<SecurityComplianceDataColumnValueSnapshot[]> GetSecurityComplianceDataColumnValuesSnapshot(int itemId);
        /// <summary>
        /// columnId, from and to are nullable, so each can be passed as null. startRow and
        /// maximumRows are required here.
        /// </summary>
        Task<PagedData<SecurityComplianceHistoryEntry>> GetSecurityComplianceHistory(
            int itemId,
            int? columnId,
            DateTime? from,
            DateTime? to,
            int startRow,
            int maximumRows);
        Task<SecurityComplianceFacet[]> GetSecurityComplianceFacets(int[] orgItemIds, int[] columnIds);
        Task<SecurityComplianceOrgSnapshot[]> GetSecurityComplianceSnapshotsByOrgs(int[] orgItemIds);
        /// <summary>
        /// valueEquals and valueLike are separate string parameters alongside an int columnId and
        /// an orgItemIds array. Both strings must be supplied positionally on every call.
        /// </summary>
        Task<SecurityComplianceOrgSnapshot[]> GetOrgsBySecurityCompliance(int columnId, string valueEquals,
            string valueLike, int[] orgItemIds);
    }
}
