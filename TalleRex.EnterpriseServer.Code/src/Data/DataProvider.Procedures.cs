using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.StorageSpaces;
using TalleRex.Providers.DomainLookup;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.Base.RemoteDesktopServices;
using TalleRex.Providers.Web;
using TalleRex.EnterpriseServer.Base.Virtualization;
using AuthMechanisms = TalleRex.Providers.HostedSolution.AuthMechanisms;
using AssociateExchangeDynamicDistributionGroup = TalleRex.Providers.HostedSolution.AssociateExchangeDynamicDistributionGroup;
using LyncUserPlan = TalleRex.Providers.HostedSolution.LyncUserPlan;
using ExchangeMailboxRuleInstance = TalleRex.Providers.HostedSolution.ExchangeMailboxRuleInstance;
using AzureOffer = TalleRex.Providers.MicrosoftOnlineServices.Office365.AzureOffer;
using HostingPlanQuotaInfo = TalleRex.EnterpriseServer.Base.Packages.HostingPlanQuotaInfo;
using FolderType = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderType;
using System.Linq;
using System.Reflection;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

// Generated from IDataProvider and the stored procedures of TalleRex.EnterpriseServer.DataBase's migrations: each method calls the procedure of its
// name through SqlHelper, with that procedure's parameter names (matched by name, else by position).
namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider : DataProviderBase, IDataProvider
    {
        public DataProvider(IConfiguration configuration) : base(configuration)
        {
        }

        public void UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@AccountId", accountId), new SqlParameter("@IsAdmin", isAdmin) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateBotUserAdminRole", parameters.ToArray());
        }

        public IDataReader GetSystemSettings(string settingsName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSystemSettings", parameters.ToArray());
            return result;
        }

        public void SetSystemSettings(string settingsName, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetSystemSettings", parameters.ToArray());
        }

        public string GetSystemSettingValueByPropertyName(string propertyName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PropertyName", (object)propertyName ?? DBNull.Value) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSystemSettingValueByPropertyName", parameters.ToArray()));
            return result;
        }

        public long GetDatabaseVersion()
        {
            var parameters = new List<SqlParameter>();
            var result = ToValue<long>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDatabaseVersion", parameters.ToArray()));
            return result;
        }

        public bool AreTablesCreated()
        {
            var parameters = new List<SqlParameter>();
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AreTablesCreated", parameters.ToArray()));
            return result;
        }

        public string GetLastBuildDate()
        {
            var parameters = new List<SqlParameter>();
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLastBuildDate", parameters.ToArray()));
            return result;
        }

        public bool CheckUserExists(string Username)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Username", (object)Username ?? DBNull.Value) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckUserExists", parameters.ToArray()));
            return result;
        }

        public DataSet GetUsersPaged(int actorId, int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@StatusID", statusId), new SqlParameter("@RoleID", roleId), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUsersPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetSearchObject(int actorId, int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows, string colType, string fullType, bool recursive, bool onlyFind)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@StatusId", statusId), new SqlParameter("@RoleId", roleId), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@ColType", (object)colType ?? DBNull.Value), new SqlParameter("@FullType", (object)fullType ?? DBNull.Value), new SqlParameter("@Recursive", recursive), new SqlParameter("@OnlyFind", onlyFind) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSearchObject", parameters.ToArray());
            return result;
        }

        public List<Certificate> GetCertificatesToRenew(int days)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Days", days) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificatesToRenew", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<Certificate>(r)).ToList();
        }

        public DataSet GetSearchTableByColumns(string PagedStored, string FilterValue, int MaximumRows, bool Recursive, int PoolID, int ServerID, int ActorID, int StatusID, int PlanID, int OrgID, string ItemTypeName, string GroupName, int PackageID, string VPSType, int RoleID, int UserID, string FilterColumns)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PagedStored", (object)PagedStored ?? DBNull.Value), new SqlParameter("@FilterValue", (object)FilterValue ?? DBNull.Value), new SqlParameter("@MaximumRows", MaximumRows), new SqlParameter("@Recursive", Recursive), new SqlParameter("@PoolID", PoolID), new SqlParameter("@ServerID", ServerID), new SqlParameter("@ActorID", ActorID), new SqlParameter("@StatusID", StatusID), new SqlParameter("@PlanID", PlanID), new SqlParameter("@OrgID", OrgID), new SqlParameter("@ItemTypeName", (object)ItemTypeName ?? DBNull.Value), new SqlParameter("@GroupName", (object)GroupName ?? DBNull.Value), new SqlParameter("@PackageID", PackageID), new SqlParameter("@VPSType", (object)VPSType ?? DBNull.Value), new SqlParameter("@RoleID", RoleID), new SqlParameter("@UserID", UserID), new SqlParameter("@FilterColumns", (object)FilterColumns ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSearchTableByColumns", parameters.ToArray());
            return result;
        }

        public DataSet GetUsersSummary(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUsersSummary", parameters.ToArray());
            return result;
        }

        public DataSet GetUserDomainsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserDomainsPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetUsers(int actorId, int ownerId, bool recursive, bool includePeers)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@OwnerID", ownerId), new SqlParameter("@Recursive", recursive), new SqlParameter("@IncludePeers", includePeers) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUsers", parameters.ToArray());
            return result;
        }

        public DataSet GetUserParents(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserParents", parameters.ToArray());
            return result;
        }

        public DataSet GetUserPeers(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserPeers", parameters.ToArray());
            return result;
        }

        public IDataReader GetUserByExchangeOrganizationIdInternally(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserByExchangeOrganizationIdInternally", parameters.ToArray());
            return result;
        }

        public IDataReader GetUserByIdInternally(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", userId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserByIdInternally", parameters.ToArray());
            return result;
        }

        public TalleRex.EnterpriseServer.Base.Users.UserInfo GetUser(IDataReader reader)
        {
            return TalleRex.EnterpriseServer.Code.Common.ObjectUtils.FillObjectFromDataReader<TalleRex.EnterpriseServer.Base.Users.UserInfo>(reader);
        }

        public int? GetSystemPeerRoleId(int systemRole)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SystemRole", systemRole) };
            var result = ToValue<int?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSystemPeerRoleId", parameters.ToArray()));
            return result;
        }

        public int? TryGetItemIdByAccountId(int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId) };
            var result = ToValue<int?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "TryGetItemIdByAccountId", parameters.ToArray()));
            return result;
        }

        public IDataReader GetUserByUsernameInternally(string Username)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Username", (object)Username ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserByUsernameInternally", parameters.ToArray());
            return result;
        }

        public IDataReader GetUserById(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserById", parameters.ToArray());
            return result;
        }

        public IDataReader GetUserByUsername(int actorId, string Username)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@Username", (object)Username ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserByUsername", parameters.ToArray());
            return result;
        }

        public IDataReader GetUserByEmail(int actorId, string email)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@Email", (object)email ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserByEmail", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByEmail(int itemId, string email)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@Email", (object)email ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByEmail", parameters.ToArray());
            return result;
        }

        public bool CheckFirstInstall()
        {
            var outResult = new SqlParameter("@Result", SqlDbType.Bit) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { outResult };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckFirstInstall", parameters.ToArray());
            return ToValue<bool>(outResult.Value);
        }

        public DataSet GetResellers()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetResellers", parameters.ToArray());
            return result;
        }

        public int AddUser(int actorId, int ownerId, int roleId, int statusId, string subscriberNumber, int loginStatusId, bool isPeer, int peerRoleId, string comments, string Username, string password, string salt, string firstName, string lastName, string email, string secondaryEmail, string address, string city, string country, string state, string zip, string primaryPhone, string secondaryPhone, string fax, bool htmlMail, string companyName, bool ecommerceEnabled, string screenConnectUserName, string screenConnectPassword, int? photoFileId, int? thumbnailFileId, bool requireExternalLogin, bool isSelfCreatedUser = false)
        {
            // A self-created user waits for approval; a new user has no two-factor, PAM or ConnectWise values yet
            // (UserController writes a self-created user's two-factor provider by an update afterwards).
            var outUserID = new SqlParameter("@UserID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@OwnerID", ownerId), new SqlParameter("@RoleID", roleId), new SqlParameter("@StatusID", statusId), new SqlParameter("@SubscriberNumber", (object)subscriberNumber ?? DBNull.Value), new SqlParameter("@LoginStatusID", loginStatusId), new SqlParameter("@IsPeer", isPeer), new SqlParameter("@PeerRoleID", peerRoleId), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@Username", (object)Username ?? DBNull.Value), new SqlParameter("@Password", (object)password ?? DBNull.Value), new SqlParameter("@Salt", (object)salt ?? DBNull.Value), new SqlParameter("@FirstName", (object)firstName ?? DBNull.Value), new SqlParameter("@LastName", (object)lastName ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value), new SqlParameter("@SecondaryEmail", (object)secondaryEmail ?? DBNull.Value), new SqlParameter("@Address", (object)address ?? DBNull.Value), new SqlParameter("@City", (object)city ?? DBNull.Value), new SqlParameter("@Country", (object)country ?? DBNull.Value), new SqlParameter("@State", (object)state ?? DBNull.Value), new SqlParameter("@Zip", (object)zip ?? DBNull.Value), new SqlParameter("@PrimaryPhone", (object)primaryPhone ?? DBNull.Value), new SqlParameter("@SecondaryPhone", (object)secondaryPhone ?? DBNull.Value), new SqlParameter("@Fax", (object)fax ?? DBNull.Value), new SqlParameter("@HtmlMail", htmlMail), new SqlParameter("@CompanyName", (object)companyName ?? DBNull.Value), new SqlParameter("@EcommerceEnabled", ecommerceEnabled), new SqlParameter("@ScreenConnectUserName", (object)screenConnectUserName ?? DBNull.Value), new SqlParameter("@ScreenConnectPassword", (object)screenConnectPassword ?? DBNull.Value), new SqlParameter("@PhotoFileId", (object)photoFileId ?? DBNull.Value), new SqlParameter("@ThumbnailFileId", (object)thumbnailFileId ?? DBNull.Value), new SqlParameter("@RequireExternalLogin", requireExternalLogin), new SqlParameter("@NeedApproving", isSelfCreatedUser), new SqlParameter("@TwoFactorToken", DBNull.Value), new SqlParameter("@TwoFactorProvider", DBNull.Value), new SqlParameter("@PAMIdentity", DBNull.Value), new SqlParameter("@ConnectWiseCompanyId", DBNull.Value), outUserID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddUser", parameters.ToArray());
            return ToValue<int>(outUserID.Value);
        }

        public void RemoveNeedApprovingForUser(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveNeedApprovingForUser", parameters.ToArray());
        }

        public void UpdateUser(int actorId, int userId, int roleId, int statusId, string subscriberNumber, int loginStatusId, bool isPeer, int peerRoleId, string comments, string firstName, string lastName, string email, string secondaryEmail, string address, string city, string country, string state, string zip, string primaryPhone, string secondaryPhone, string fax, bool htmlMail, string companyName, bool ecommerceEnabled, string additionalParams, string twoFactorProvider, string screenConnectUserName, string screenConnectPassword, int? photoFileId, int? thumbnailFileId, int? ownerID, bool requireExternalLogin, string pamIdentity, string connectWiseCompanyId, bool requireAuthorizationForSendingPasswords, bool useDocNotesInAI)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId), new SqlParameter("@RoleID", roleId), new SqlParameter("@StatusID", statusId), new SqlParameter("@SubscriberNumber", (object)subscriberNumber ?? DBNull.Value), new SqlParameter("@LoginStatusID", loginStatusId), new SqlParameter("@IsPeer", isPeer), new SqlParameter("@PeerRoleID", peerRoleId), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@FirstName", (object)firstName ?? DBNull.Value), new SqlParameter("@LastName", (object)lastName ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value), new SqlParameter("@SecondaryEmail", (object)secondaryEmail ?? DBNull.Value), new SqlParameter("@Address", (object)address ?? DBNull.Value), new SqlParameter("@City", (object)city ?? DBNull.Value), new SqlParameter("@Country", (object)country ?? DBNull.Value), new SqlParameter("@State", (object)state ?? DBNull.Value), new SqlParameter("@Zip", (object)zip ?? DBNull.Value), new SqlParameter("@PrimaryPhone", (object)primaryPhone ?? DBNull.Value), new SqlParameter("@SecondaryPhone", (object)secondaryPhone ?? DBNull.Value), new SqlParameter("@Fax", (object)fax ?? DBNull.Value), new SqlParameter("@HtmlMail", htmlMail), new SqlParameter("@CompanyName", (object)companyName ?? DBNull.Value), new SqlParameter("@EcommerceEnabled", ecommerceEnabled), new SqlParameter("@AdditionalParams", (object)additionalParams ?? DBNull.Value), new SqlParameter("@TwoFactorProvider", (object)twoFactorProvider ?? DBNull.Value), new SqlParameter("@ScreenConnectUserName", (object)screenConnectUserName ?? DBNull.Value), new SqlParameter("@ScreenConnectPassword", (object)screenConnectPassword ?? DBNull.Value), new SqlParameter("@PhotoFileId", (object)photoFileId ?? DBNull.Value), new SqlParameter("@ThumbnailFileId", (object)thumbnailFileId ?? DBNull.Value), new SqlParameter("@OwnerID", (object)ownerID ?? DBNull.Value), new SqlParameter("@RequireExternalLogin", requireExternalLogin), new SqlParameter("@PAMIdentity", (object)pamIdentity ?? DBNull.Value), new SqlParameter("@ConnectWiseCompanyId", (object)connectWiseCompanyId ?? DBNull.Value), new SqlParameter("@RequireAuthorizationForSendingPasswords", requireAuthorizationForSendingPasswords), new SqlParameter("@UseDocNotesInAI", useDocNotesInAI) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateUser", parameters.ToArray());
        }

        public UserPeerLocationsInfo SelectUserPeerLocations(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            var ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SelectUserPeerLocations", parameters.ToArray());
            var table = FirstTable(ds);
            if (table.Rows.Count == 0)
                return default;
            // The second result holds the peer's own locations (PeerUserLocations).
            var info = GetInstanceByRow<UserPeerLocationsInfo>(table.Rows[0]);
            info.LocationIds = ds.Tables.Count > 1 ? ds.Tables[1].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["LocationId"])).ToArray() : Array.Empty<int>();
            return info;
        }

        public void UpdateUserPeerLocations(UserPeerLocationsInfo info)
        {
            // The peer's locations go as a comma-separated list of ids.
            var parameters = new List<SqlParameter> { new SqlParameter("@LocationIds", string.Join(",", info.LocationIds ?? Array.Empty<int>())) };
            AddObjectParameters(parameters, info, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateUserPeerLocations", parameters.ToArray());
        }

        public void UpdateUserFailedLoginAttempt(int userId, int lockOut, bool reset)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", userId), new SqlParameter("@LockOut", lockOut), new SqlParameter("@Reset", reset) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateUserFailedLoginAttempt", parameters.ToArray());
        }

        public void RecalcUserLockout(int userId, int lockOutMinutes, int lockOutThreshold, int attemptResetMinutes)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", userId), new SqlParameter("@LockOutMinutes", lockOutMinutes), new SqlParameter("@LockOutThreshold", lockOutThreshold), new SqlParameter("@AttemptResetMinutes", attemptResetMinutes) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RecalcUserLockout", parameters.ToArray());
        }

        public void SetUserLastLogin(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetUserLastLogin", parameters.ToArray());
        }

        public void DeleteUser(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteUser", parameters.ToArray());
        }

        public void ChangeUserPassword(int actorId, int userId, string password, string salt)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@Password", (object)password ?? DBNull.Value), new SqlParameter("@Salt", (object)salt ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ChangeUserPassword", parameters.ToArray());
        }

        public void ChangeUserCreatedAndChangedDates(int actorId, int userId, DateTime? createdDate, DateTime? changedDate)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId), new SqlParameter("@CreatedDate", (object)createdDate ?? DBNull.Value), new SqlParameter("@ChangedDate", (object)changedDate ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ChangeUserCreatedAndChangedDates", parameters.ToArray());
        }

        public void ChangeUserUsername(int actorId, int userId, string username)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId), new SqlParameter("@Username", (object)username ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ChangeUserUsername", parameters.ToArray());
        }

        public void SetUserOneTimePassword(int userId, string code)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", userId), new SqlParameter("@OneTimePasswordState", (object)code ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetUserOneTimePassword", parameters.ToArray());
        }

        public void ChangeUserTwoFactorToken(int userId, string token)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", userId), new SqlParameter("@Token", (object)token ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ChangeUserTwoFactorToken", parameters.ToArray());
        }

        public IDataReader GetUserSettings(int actorId, int userId, string settingsName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserSettings", parameters.ToArray());
            return result;
        }

        public void UpdateUserSettings(int actorId, int userId, string settingsName, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateUserSettings", parameters.ToArray());
        }

        public IDataReader GetPeerRole(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPeerRole", parameters.ToArray());
            return result;
        }

        public DataSet GetPeerRoleModules(int peerRoleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PeerRoleId", peerRoleId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPeerRoleModules", parameters.ToArray());
            return result;
        }

        public int GetPeerRoleUsers(int userId, int peerRoleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@PeerRoleId", peerRoleId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPeerRoleUsers", parameters.ToArray()));
            return result;
        }

        public int AddPeerRole(int actorId, int ownerUserId, string name)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@OwnerUserId", ownerUserId), new SqlParameter("@Name", (object)name ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPeerRole", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public DataSet UpdatePeerRole(int actorId, int userId, int id, string name, bool inheritable)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@Id", id), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Inheritable", inheritable) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePeerRole", parameters.ToArray());
            return result;
        }

        public DataSet DeletePeerRole(int actorId, int userId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeletePeerRole", parameters.ToArray());
            return result;
        }

        public DataSet AddPeerRoleModule(int actorId, int userId, int peerRoleId, string page, string control, int accessType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@PeerRoleId", peerRoleId), new SqlParameter("@Page", (object)page ?? DBNull.Value), new SqlParameter("@Control", (object)control ?? DBNull.Value), new SqlParameter("@AccessType", accessType) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPeerRoleModule", parameters.ToArray());
            return result;
        }

        public DataSet ClearPeerRoleModules(int actorId, int userId, int peerRoleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@PeerRoleId", peerRoleId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ClearPeerRoleModules", parameters.ToArray());
            return result;
        }

        public int GetPeerRoleAccess(int peerRoleId, string page, string control)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PeerRoleId", peerRoleId), new SqlParameter("@Page", (object)page ?? DBNull.Value), new SqlParameter("@Control", (object)control ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPeerRoleAccess", parameters.ToArray()));
            return result;
        }

        public DataSet GetAllServers(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllServers", parameters.ToArray());
            return result;
        }

        public DataSet GetServers(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServers", parameters.ToArray());
            return result;
        }

        public IDataReader GetServer(int actorId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ServerID", serverId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServer", parameters.ToArray());
            return result;
        }

        public IDataReader GetServerShortDetails(int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServerShortDetails", parameters.ToArray());
            return result;
        }

        public IDataReader GetServerByName(int actorId, string serverName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ServerName", (object)serverName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServerByName", parameters.ToArray());
            return result;
        }

        public IDataReader GetServerInternal(int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerID", serverId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServerInternal", parameters.ToArray());
            return result;
        }

        public int AddServer(string serverName, string serverUrl, string password, string comments, bool virtualServer, string instantDomainAlias, int primaryGroupId, bool ADEnabled, string ADRootDomain, string ADDomainControllers, string ADPrimaryDomainController, bool ADSslEnabled, string ADUsername, string ADPassword, string ADAuthenticationType)
        {
            var outServerID = new SqlParameter("@ServerID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerName", (object)serverName ?? DBNull.Value), new SqlParameter("@ServerUrl", (object)serverUrl ?? DBNull.Value), new SqlParameter("@Password", (object)password ?? DBNull.Value), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@VirtualServer", virtualServer), new SqlParameter("@InstantDomainAlias", (object)instantDomainAlias ?? DBNull.Value), new SqlParameter("@PrimaryGroupID", primaryGroupId), new SqlParameter("@ADEnabled", ADEnabled), new SqlParameter("@ADRootDomain", (object)ADRootDomain ?? DBNull.Value), new SqlParameter("@ADDomainControllers", (object)ADDomainControllers ?? DBNull.Value), new SqlParameter("@ADPrimaryDomainController", (object)ADPrimaryDomainController ?? DBNull.Value), new SqlParameter("@ADSslEnabled", ADSslEnabled), new SqlParameter("@ADUsername", (object)ADUsername ?? DBNull.Value), new SqlParameter("@ADPassword", (object)ADPassword ?? DBNull.Value), new SqlParameter("@ADAuthenticationType", (object)ADAuthenticationType ?? DBNull.Value), outServerID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddServer", parameters.ToArray());
            return ToValue<int>(outServerID.Value);
        }

        public void UpdateServer(int serverId, string serverName, string serverUrl, string password, string comments, string instantDomainAlias, int primaryGroupId, bool ADEnabled, string ADRootDomain, string ADDomainControllers, string ADPrimaryDomainController, bool ADSslEnabled, string ADUsername, string ADPassword, string ADAuthenticationType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerID", serverId), new SqlParameter("@ServerName", (object)serverName ?? DBNull.Value), new SqlParameter("@ServerUrl", (object)serverUrl ?? DBNull.Value), new SqlParameter("@Password", (object)password ?? DBNull.Value), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@InstantDomainAlias", (object)instantDomainAlias ?? DBNull.Value), new SqlParameter("@PrimaryGroupID", primaryGroupId), new SqlParameter("@ADEnabled", ADEnabled), new SqlParameter("@ADRootDomain", (object)ADRootDomain ?? DBNull.Value), new SqlParameter("@ADDomainControllers", (object)ADDomainControllers ?? DBNull.Value), new SqlParameter("@ADPrimaryDomainController", (object)ADPrimaryDomainController ?? DBNull.Value), new SqlParameter("@ADSslEnabled", ADSslEnabled), new SqlParameter("@ADUsername", (object)ADUsername ?? DBNull.Value), new SqlParameter("@ADPassword", (object)ADPassword ?? DBNull.Value), new SqlParameter("@ADAuthenticationType", (object)ADAuthenticationType ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateServer", parameters.ToArray());
        }

        public int DeleteServer(int serverId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteServer", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public DataSet GetVirtualServers(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetVirtualServers", parameters.ToArray());
            return result;
        }

        public DataSet GetAvailableVirtualServices(int actorId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServerId", serverId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAvailableVirtualServices", parameters.ToArray());
            return result;
        }

        public DataSet GetVirtualServices(int actorId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ServerID", serverId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetVirtualServices", parameters.ToArray());
            return result;
        }

        public void AddVirtualServices(int serverId, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddVirtualServices", parameters.ToArray());
        }

        public void DeleteVirtualServices(int serverId, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteVirtualServices", parameters.ToArray());
        }

        public void UpdateVirtualGroups(int serverId, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerID", serverId), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateVirtualGroups", parameters.ToArray());
        }

        public DataSet GetProviders()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetProviders", parameters.ToArray());
            return result;
        }

        public DataSet GetGroupProviders(int groupId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupID", groupId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetGroupProviders", parameters.ToArray());
            return result;
        }

        public IDataReader GetProvider(int providerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ProviderID", providerId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetProvider", parameters.ToArray());
            return result;
        }

        public IDataReader GetProviderByServiceID(int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceID", serviceId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetProviderByServiceID", parameters.ToArray());
            return result;
        }

        public List<int> GetPackageServices(int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageServices", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => ToValue<int>(r[0])).ToList();
        }

        public List<int> GetCloudFolderServiceIds(string domain)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Domain", (object)domain ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCloudFolderServiceIds", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => ToValue<int>(r[0])).ToList();
        }

        public IDataReader GetIPAddress(int ipAddressId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AddressID", ipAddressId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetIPAddress", parameters.ToArray());
            return result;
        }

        public IDataReader GetIPAddresses(int actorId, int poolId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PoolId", poolId), new SqlParameter("@ServerId", serverId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetIPAddresses", parameters.ToArray());
            return result;
        }

        public IDataReader GetIPAddressesPaged(int actorId, int poolId, int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PoolID", poolId), new SqlParameter("@ServerID", serverId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetIPAddressesPaged", parameters.ToArray());
            return result;
        }

        public int AddIPAddress(int poolId, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            var outAddressID = new SqlParameter("@AddressID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@PoolID", poolId), new SqlParameter("@ServerID", serverId), new SqlParameter("@ExternalIP", (object)externalIP ?? DBNull.Value), new SqlParameter("@InternalIP", (object)internalIP ?? DBNull.Value), new SqlParameter("@SubnetMask", (object)subnetMask ?? DBNull.Value), new SqlParameter("@DefaultGateway", (object)defaultGateway ?? DBNull.Value), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), outAddressID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddIPAddress", parameters.ToArray());
            return ToValue<int>(outAddressID.Value);
        }

        public void UpdateIPAddress(int addressId, int poolId, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AddressID", addressId), new SqlParameter("@PoolID", poolId), new SqlParameter("@ServerID", serverId), new SqlParameter("@ExternalIP", (object)externalIP ?? DBNull.Value), new SqlParameter("@InternalIP", (object)internalIP ?? DBNull.Value), new SqlParameter("@SubnetMask", (object)subnetMask ?? DBNull.Value), new SqlParameter("@DefaultGateway", (object)defaultGateway ?? DBNull.Value), new SqlParameter("@Comments", (object)comments ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateIPAddress", parameters.ToArray());
        }

        public void UpdateIPAddresses(string xmlIds, int poolId, int serverId, string subnetMask, string defaultGateway, string comments)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@XmlIds", (object)xmlIds ?? DBNull.Value), new SqlParameter("@PoolId", poolId), new SqlParameter("@ServerId", serverId), new SqlParameter("@SubnetMask", (object)subnetMask ?? DBNull.Value), new SqlParameter("@DefaultGateway", (object)defaultGateway ?? DBNull.Value), new SqlParameter("@Comments", (object)comments ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateIPAddresses", parameters.ToArray());
        }

        public int DeleteIPAddress(int ipAddressId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@IpAddressId", ipAddressId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteIPAddress", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetClusters(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetClusters", parameters.ToArray());
            return result;
        }

        public int AddCluster(string clusterName)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ClusterName", (object)clusterName ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddCluster", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void DeleteCluster(int clusterId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ClusterId", clusterId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteCluster", parameters.ToArray());
        }

        public DataSet GetDnsRecordsByService(int actorId, int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ServiceID", serviceId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDnsRecordsByService", parameters.ToArray());
            return result;
        }

        public DataSet GetDnsRecordsByServer(int actorId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ServerID", serverId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDnsRecordsByServer", parameters.ToArray());
            return result;
        }

        public DataSet GetDnsRecordsByPackage(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDnsRecordsByPackage", parameters.ToArray());
            return result;
        }

        public DataSet GetDnsRecordsByGroup(int groupId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupId", groupId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDnsRecordsByGroup", parameters.ToArray());
            return result;
        }

        public DataSet GetDnsRecordsTotal(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDnsRecordsTotal", parameters.ToArray());
            return result;
        }

        public IDataReader GetDnsRecord(int actorId, int recordId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@RecordId", recordId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDnsRecord", parameters.ToArray());
            return result;
        }

        public void AddDnsRecord(int actorId, int serviceId, int serverId, int packageId, string recordType, string recordName, string recordData, int mxPriority, int SrvPriority, int SrvWeight, int SrvPort, int ipAddressId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServiceId", serviceId), new SqlParameter("@ServerId", serverId), new SqlParameter("@PackageId", packageId), new SqlParameter("@RecordType", (object)recordType ?? DBNull.Value), new SqlParameter("@RecordName", (object)recordName ?? DBNull.Value), new SqlParameter("@RecordData", (object)recordData ?? DBNull.Value), new SqlParameter("@MxPriority", mxPriority), new SqlParameter("@SrvPriority", SrvPriority), new SqlParameter("@SrvWeight", SrvWeight), new SqlParameter("@SrvPort", SrvPort), new SqlParameter("@IpAddressId", ipAddressId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDnsRecord", parameters.ToArray());
        }

        public void UpdateDnsRecord(int actorId, int recordId, string recordType, string recordName, string recordData, int mxPriority, int SrvPriority, int SrvWeight, int SrvPort, int ipAddressId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@RecordId", recordId), new SqlParameter("@RecordType", (object)recordType ?? DBNull.Value), new SqlParameter("@RecordName", (object)recordName ?? DBNull.Value), new SqlParameter("@RecordData", (object)recordData ?? DBNull.Value), new SqlParameter("@MxPriority", mxPriority), new SqlParameter("@SrvPriority", SrvPriority), new SqlParameter("@SrvWeight", SrvWeight), new SqlParameter("@SrvPort", SrvPort), new SqlParameter("@IpAddressId", ipAddressId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDnsRecord", parameters.ToArray());
        }

        public void DeleteDnsRecord(int actorId, int recordId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@RecordId", recordId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDnsRecord", parameters.ToArray());
        }

        public DataSet GetDomains(int actorId, int packageId, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomains", parameters.ToArray());
            return result;
        }

        public DataSet GetDomainPointers(int actorId, int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@DomainID", domainId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainPointers", parameters.ToArray());
            return result;
        }

        public DataSet GetResellerDomains(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetResellerDomains", parameters.ToArray());
            return result;
        }

        public DataSet GetDomainsPaged(int actorId, int packageId, int serverId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@ServerId", serverId), new SqlParameter("@Recursive", recursive), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainsPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetDomain(int actorId, int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@DomainID", domainId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomain", parameters.ToArray());
            return result;
        }

        public IDataReader GetDomainByName(int actorId, string domainName, bool searchOnDomainPointer, bool isDomainPointer)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@DomainName", (object)domainName ?? DBNull.Value), new SqlParameter("@SearchOnDomainPointer", searchOnDomainPointer), new SqlParameter("@IsDomainPointer", isDomainPointer) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainByName", parameters.ToArray());
            return result;
        }

        public DataSet GetDomainsByZoneId(int actorId, int zoneId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ZoneID", zoneId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainsByZoneId", parameters.ToArray());
            return result;
        }

        public DataSet GetDomainsByDomainItemId(int actorId, int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@DomainID", domainId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainsByDomainItemId", parameters.ToArray());
            return result;
        }

        public int CheckDomain(int packageId, string domainName, bool isDomainPointer)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@DomainName", (object)domainName ?? DBNull.Value), new SqlParameter("@IsDomainPointer", isDomainPointer) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckDomain", parameters.ToArray()));
            return result;
        }

        public int CheckDomainUsedByHostedOrganization(string domainName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainName", (object)domainName ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckDomainUsedByHostedOrganization", parameters.ToArray()));
            return result;
        }

        public int AddDomain(int actorId, int packageId, int zoneItemId, string domainName, bool hostingAllowed, int webSiteId, int mailDomainId, bool isSubDomain, bool isInstantAlias, bool isDomainPointer, bool isAutoRenew)
        {
            // AddDomain's latest form (Migration4608) takes the domain's flags too: a new domain has none set.
            return AddDomain(actorId, new DomainInfo { PackageId = packageId, ZoneItemId = zoneItemId, DomainName = domainName, HostingAllowed = hostingAllowed, WebSiteId = webSiteId, MailDomainId = mailDomainId, IsSubDomain = isSubDomain, IsInstantAlias = isInstantAlias, IsDomainPointer = isDomainPointer });
        }

        public void UpdateDomain(int actorId, int domainId, int zoneItemId, bool hostingAllowed, int webSiteId, int mailDomainId, int domainItemId, bool isAutoRenew, bool isExpirationDisabled)
        {
            // UpdateDomain's latest form (Migration4608) takes every flag of the domain; this form holds only the
            // expiration one (auto-renewal has UpdateDomainIsAutoRenew), so the others go as not set.
            UpdateDomain(actorId, new DomainInfo { DomainId = domainId, ZoneItemId = zoneItemId, HostingAllowed = hostingAllowed, WebSiteId = webSiteId, MailDomainId = mailDomainId, DomainItemId = domainItemId, IsDisableExpirationNotifications = isExpirationDisabled });
        }

        public void DeleteDomain(int actorId, int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@DomainId", domainId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDomain", parameters.ToArray());
        }

        public IDataReader GetServicesByServerId(int actorId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServerId", serverId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServicesByServerId", parameters.ToArray());
            return result;
        }

        public IDataReader GetServicesByServerIdGroupName(int actorId, int serverId, string groupName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ServerID", serverId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServicesByServerIdGroupName", parameters.ToArray());
            return result;
        }

        public DataSet GetRawServicesByServerId(int actorId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServerId", serverId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRawServicesByServerId", parameters.ToArray());
            return result;
        }

        public DataSet GetServicesByGroupId(int actorId, int groupId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@GroupId", groupId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServicesByGroupId", parameters.ToArray());
            return result;
        }

        public DataSet GetServicesByGroupName(int actorId, string groupName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServicesByGroupName", parameters.ToArray());
            return result;
        }

        public IDataReader GetService(int actorId, int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServiceId", serviceId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetService", parameters.ToArray());
            return result;
        }

        public int AddService(int serverId, int providerId, string serviceName, int serviceQuotaValue, int clusterId, string comments)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@ProviderId", providerId), new SqlParameter("@ServiceName", (object)serviceName ?? DBNull.Value), new SqlParameter("@ServiceQuotaValue", serviceQuotaValue), new SqlParameter("@ClusterId", clusterId), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddService", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateService(int serviceId, string serviceName, int serviceQuotaValue, int clusterId, string comments)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId), new SqlParameter("@ServiceName", (object)serviceName ?? DBNull.Value), new SqlParameter("@ServiceQuotaValue", serviceQuotaValue), new SqlParameter("@ClusterId", clusterId), new SqlParameter("@Comments", (object)comments ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateService", parameters.ToArray());
        }

        public int DeleteService(int serviceId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteService", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetServiceProperties(int actorId, int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServiceId", serviceId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceProperties", parameters.ToArray());
            return result;
        }

        public void UpdateServiceProperties(int serviceId, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateServiceProperties", parameters.ToArray());
        }

        public IDataReader GetResourceGroup(int groupId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupId", groupId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetResourceGroup", parameters.ToArray());
            return result;
        }

        public DataSet GetResourceGroups()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetResourceGroups", parameters.ToArray());
            return result;
        }

        public IDataReader GetResourceGroupByName(string groupName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetResourceGroupByName", parameters.ToArray());
            return result;
        }

        public DataSet GetServiceItems(int actorId, int packageId, string groupName, string itemTypeName, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItems", parameters.ToArray());
            return result;
        }

        public DataSet GetServiceItemsPaged(int actorId, int packageId, string groupName, string itemTypeName, int serverId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value), new SqlParameter("@ServerID", serverId), new SqlParameter("@Recursive", recursive), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetSearchableServiceItemTypes()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSearchableServiceItemTypes", parameters.ToArray());
            return result;
        }

        public DataSet GetServiceItemsByService(int actorId, int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServiceId", serviceId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsByService", parameters.ToArray());
            return result;
        }

        public int GetServiceItemsCount(string typeName, string groupName, int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TypeName", (object)typeName ?? DBNull.Value), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), new SqlParameter("@ServiceId", serviceId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsCount", parameters.ToArray()));
            return result;
        }

        public DataSet GetServiceItemsForStatistics(int actorId, int serviceId, int packageId, bool calculateDiskspace, bool calculateBandwidth, bool suspendable, bool disposable)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServiceId", serviceId), new SqlParameter("@PackageId", packageId), new SqlParameter("@CalculateDiskspace", calculateDiskspace), new SqlParameter("@CalculateBandwidth", calculateBandwidth), new SqlParameter("@Suspendable", suspendable), new SqlParameter("@Disposable", disposable) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsForStatistics", parameters.ToArray());
            return result;
        }

        public DataSet GetServiceItemsByPackage(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsByPackage", parameters.ToArray());
            return result;
        }

        public void SetCertificatePasswordName(int certificateId, string passwordName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CertificateId", certificateId), new SqlParameter("@PasswordName", (object)passwordName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetCertificatePasswordName", parameters.ToArray());
        }

        public DataSet GetServiceItem(int actorId, int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItem", parameters.ToArray());
            return result;
        }

        public DataSet GetServicesItems(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServicesItems", parameters.ToArray());
            return result;
        }

        public bool CheckServiceItemExists(int serviceId, string itemName, string itemTypeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckServiceItemExists", parameters.ToArray()));
            return result;
        }

        public bool CheckServiceItemExists(string itemName, string groupName, string itemTypeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckServiceItemExists", parameters.ToArray()));
            return result;
        }

        public DataSet GetServiceItemByName(int actorId, int packageId, string groupName, string itemName, string itemTypeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemByName", parameters.ToArray());
            return result;
        }

        public DataSet GetServiceItemsByName(int actorId, int packageId, string itemName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsByName", parameters.ToArray());
            return result;
        }

        public int GetServiceItemsCountByNameAndServiceId(int actorId, int serviceId, string groupName, string itemName, string itemTypeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServiceId", serviceId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemsCountByNameAndServiceId", parameters.ToArray()));
            return result;
        }

        public int AddServiceItem(int actorId, int serviceId, int packageId, string itemName, string itemTypeName, string xmlProperties)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ServiceId", serviceId), new SqlParameter("@PackageId", packageId), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@ItemTypeName", (object)itemTypeName ?? DBNull.Value), new SqlParameter("@XmlProperties", (object)xmlProperties ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddServiceItem", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateServiceItem(int actorId, int ItemID, string itemName, string xmlProperties)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@XmlProperties", (object)xmlProperties ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateServiceItem", parameters.ToArray());
        }

        public void UpdateServiceItemServiceId(int itemId, int packageId, int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@PackageId", packageId), new SqlParameter("@ServiceId", serviceId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateServiceItemServiceId", parameters.ToArray());
        }

        public void DeleteServiceItem(int actorId, int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ItemID", ItemID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteServiceItem", parameters.ToArray());
        }

        public void MoveServiceItem(int actorId, int ItemID, int destinationServiceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@DestinationServiceId", destinationServiceId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "MoveServiceItem", parameters.ToArray());
        }

        public int GetPackageServiceId(int actorId, int packageId, string groupName)
        {
            var outServiceID = new SqlParameter("@ServiceID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), outServiceID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageServiceId", parameters.ToArray());
            return ToValue<int>(outServiceID.Value);
        }

        public int GetPackageServiceIDByParentPackageIdAndGroupName(int actorId, int parentPackageId, string groupName)
        {
            var outServiceID = new SqlParameter("@ServiceID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ParentPackageID", parentPackageId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), outServiceID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageServiceIDByParentPackageIdAndGroupName", parameters.ToArray());
            return ToValue<int>(outServiceID.Value);
        }

        public DataSet GetPackageResourceGroupByServiceItemId(int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageResourceGroupByServiceItemId", parameters.ToArray());
            return result;
        }

        public void UpdatePackageDiskSpace(int packageId, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageDiskSpace", parameters.ToArray());
        }

        public void InsertPackageDiskSpace(int packageId, int groupId, long diskSpace)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@GroupID", groupId), new SqlParameter("@DiskSpace", diskSpace) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "InsertPackageDiskSpace", parameters.ToArray());
        }

        public void UpdatePackageBandwidth(int packageId, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageBandwidth", parameters.ToArray());
        }

        public DateTime GetPackageBandwidthUpdate(int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId) };
            var result = ToValue<DateTime>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageBandwidthUpdate", parameters.ToArray()));
            return result;
        }

        public void UpdatePackageBandwidthUpdate(int packageId, DateTime updateDate)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@UpdateDate", updateDate) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageBandwidthUpdate", parameters.ToArray());
        }

        public IDataReader GetServiceItemType(int itemTypeId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemTypeId", itemTypeId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemType", parameters.ToArray());
            return result;
        }

        public IDataReader GetServiceItemTypes()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceItemTypes", parameters.ToArray());
            return result;
        }

        public DataSet GetHostingPlans(int actorId, int userId, bool? inheritableByReseller, bool importAll)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@InheritableByReseller", (object)inheritableByReseller ?? DBNull.Value), new SqlParameter("@ImportAll", importAll) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetHostingPlans", parameters.ToArray());
            return result;
        }

        public DataSet GetHostingAddons(int actorId, int userId, bool? inheritableByReseller, bool importAll)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@InheritableByReseller", (object)inheritableByReseller ?? DBNull.Value), new SqlParameter("@ImportAll", importAll) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetHostingAddons", parameters.ToArray());
            return result;
        }

        public DataSet GetUserAvailableHostingPlans(int actorId, int userId, int ownerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@OwnerId", ownerId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserAvailableHostingPlans", parameters.ToArray());
            return result;
        }

        public DataSet GetUserAvailableHostingAddons(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserAvailableHostingAddons", parameters.ToArray());
            return result;
        }

        public IDataReader GetHostingPlan(int actorId, int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PlanId", planId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetHostingPlan", parameters.ToArray());
            return result;
        }

        public DataSet GetHostingPlanQuotas(int actorId, int packageId, int planId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@PlanID", planId), new SqlParameter("@ServerID", serverId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetHostingPlanQuotas", parameters.ToArray());
            return result;
        }

        public List<HostingPlanQuotaInfo> GetHostingPlanQuotasInfo(int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PlanId", planId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetHostingPlanQuotasInfo", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<HostingPlanQuotaInfo>(r)).ToList();
        }

        public int AddHostingPlan(int actorId, int userId, int packageId, string planName, string planDescription, bool available, int serverId, decimal setupPrice, decimal recurringPrice, int recurrenceUnit, int recurrenceLength, bool isAddon, bool inheritableByReseller, int parentPlanID, string quotasXml)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@PackageId", packageId), new SqlParameter("@PlanName", (object)planName ?? DBNull.Value), new SqlParameter("@PlanDescription", (object)planDescription ?? DBNull.Value), new SqlParameter("@Available", available), new SqlParameter("@ServerId", serverId), new SqlParameter("@SetupPrice", setupPrice), new SqlParameter("@RecurringPrice", recurringPrice), new SqlParameter("@RecurrenceUnit", recurrenceUnit), new SqlParameter("@RecurrenceLength", recurrenceLength), new SqlParameter("@IsAddon", isAddon), new SqlParameter("@InheritableByReseller", inheritableByReseller), new SqlParameter("@ParentPlanID", parentPlanID), new SqlParameter("@QuotasXml", (object)quotasXml ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddHostingPlan", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public DataSet UpdateHostingPlan(int actorId, int planId, int packageId, int serverId, string planName, string planDescription, bool available, decimal setupPrice, decimal recurringPrice, int recurrenceUnit, int recurrenceLength, bool inheritableByReseller, string quotasXml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PlanId", planId), new SqlParameter("@PackageId", packageId), new SqlParameter("@ServerId", serverId), new SqlParameter("@PlanName", (object)planName ?? DBNull.Value), new SqlParameter("@PlanDescription", (object)planDescription ?? DBNull.Value), new SqlParameter("@Available", available), new SqlParameter("@SetupPrice", setupPrice), new SqlParameter("@RecurringPrice", recurringPrice), new SqlParameter("@RecurrenceUnit", recurrenceUnit), new SqlParameter("@RecurrenceLength", recurrenceLength), new SqlParameter("@InheritableByReseller", inheritableByReseller), new SqlParameter("@QuotasXml", (object)quotasXml ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateHostingPlan", parameters.ToArray());
            return result;
        }

        public int CopyHostingPlan(int planId, int userId, int packageId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@PlanId", planId), new SqlParameter("@UserId", userId), new SqlParameter("@PackageId", packageId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CopyHostingPlan", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int DeleteHostingPlan(int actorId, int planId)
        {
            var outResult = new SqlParameter("@Result", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PlanID", planId), outResult };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteHostingPlan", parameters.ToArray());
            return ToValue<int>(outResult.Value);
        }

        public DataSet GetMyPackages(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetMyPackages", parameters.ToArray());
            return result;
        }

        public DataSet GetPackages(int actorId, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackages", parameters.ToArray());
            return result;
        }

        public DataSet GetNestedPackagesSummary(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetNestedPackagesSummary", parameters.ToArray());
            return result;
        }

        public DataSet SearchServiceItemsPaged(int actorId, int userId, int itemTypeId, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@ItemTypeId", itemTypeId), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SearchServiceItemsPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetPackagesPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackagesPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetNestedPackagesPaged(int actorId, int packageId, string filterColumn, string filterValue, int statusId, int planId, int serverId, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@StatusId", statusId), new SqlParameter("@PlanId", planId), new SqlParameter("@ServerId", serverId), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetNestedPackagesPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetPackagePackages(int actorId, int packageId, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackagePackages", parameters.ToArray());
            return result;
        }

        public IDataReader GetPackage(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackage", parameters.ToArray());
            return result;
        }

        public DataSet GetPackageQuotas(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageQuotas", parameters.ToArray());
            return result;
        }

        public DataSet GetQuotas()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetQuotas", parameters.ToArray());
            return result;
        }

        public DataSet GetPackageQuotasForEdit(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageQuotasForEdit", parameters.ToArray());
            return result;
        }

        public int GetPackageQuotaUsage(int packageId, int quotaId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@QuotaId", quotaId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageQuotaUsage", parameters.ToArray()));
            return result;
        }

        public DataSet AddPackage(int actorId, out int packageId, int userId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate)
        {
            var pPackageId = new SqlParameter("@PackageID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), pPackageId, new SqlParameter("@UserID", userId), new SqlParameter("@PlanID", planId), new SqlParameter("@PackageName", (object)packageName ?? DBNull.Value), new SqlParameter("@PackageComments", (object)packageComments ?? DBNull.Value), new SqlParameter("@StatusID", statusId), new SqlParameter("@PurchaseDate", purchaseDate) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPackage", parameters.ToArray());
            packageId = ToValue<int>(pPackageId.Value);
            return result;
        }

        public DataSet UpdatePackage(int actorId, int packageId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate, bool overrideQuotas, string quotasXml, bool defaultTopPackage)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@PlanId", planId), new SqlParameter("@PackageName", (object)packageName ?? DBNull.Value), new SqlParameter("@PackageComments", (object)packageComments ?? DBNull.Value), new SqlParameter("@StatusId", statusId), new SqlParameter("@PurchaseDate", purchaseDate), new SqlParameter("@OverrideQuotas", overrideQuotas), new SqlParameter("@QuotasXml", (object)quotasXml ?? DBNull.Value), new SqlParameter("@DefaultTopPackage", defaultTopPackage) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackage", parameters.ToArray());
            return result;
        }

        public void UpdatePackageName(int actorId, int packageId, string packageName, string packageComments)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@PackageName", (object)packageName ?? DBNull.Value), new SqlParameter("@PackageComments", (object)packageComments ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageName", parameters.ToArray());
        }

        public void UpdatePackageResellerData(int actorId, int packageId, int parentPackageId, int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@ParentPackageID", parentPackageId), new SqlParameter("@PlanID", planId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageResellerData", parameters.ToArray());
        }

        public void DeletePackage(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeletePackage", parameters.ToArray());
        }

        public DataSet GetPackageAddons(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageAddons", parameters.ToArray());
            return result;
        }

        public IDataReader GetPackageAddon(int actorId, int packageAddonId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageAddonID", packageAddonId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageAddon", parameters.ToArray());
            return result;
        }

        public DataSet AddPackageAddon(int actorId, out int addonId, int packageId, int planId, int quantity, int statusId, DateTime purchaseDate, string comments)
        {
            var pAddonId = new SqlParameter("@PackageAddonID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), pAddonId, new SqlParameter("@PackageID", packageId), new SqlParameter("@PlanID", planId), new SqlParameter("@Quantity", quantity), new SqlParameter("@StatusID", statusId), new SqlParameter("@PurchaseDate", purchaseDate), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@Ticket", DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPackageAddon", parameters.ToArray());
            addonId = ToValue<int>(pAddonId.Value);
            return result;
        }

        public DataSet UpdatePackageAddon(int actorId, int packageAddonId, int planId, int quantity, int statusId, DateTime purchaseDate, string comments)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageAddonID", packageAddonId), new SqlParameter("@PlanID", planId), new SqlParameter("@Quantity", quantity), new SqlParameter("@StatusID", statusId), new SqlParameter("@PurchaseDate", purchaseDate), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@Ticket", DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageAddon", parameters.ToArray());
            return result;
        }

        public void DeletePackageAddon(int actorId, int packageAddonId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageAddonID", packageAddonId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeletePackageAddon", parameters.ToArray());
        }

        public void SetCertificateAttrs(int id, DateTime? expires, string subject, string subjectAlternativeNames)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@Expires", (object)expires ?? DBNull.Value), new SqlParameter("@Subject", (object)subject ?? DBNull.Value), new SqlParameter("@SubjectAlternativeNames", (object)subjectAlternativeNames ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetCertificateAttrs", parameters.ToArray());
        }

        public void UpdateServerPackageServices(int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateServerPackageServices", parameters.ToArray());
        }

        public void DistributePackageServices(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DistributePackageServices", parameters.ToArray());
        }

        public bool GetUserPackageAccess(int userId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@PackageId", packageId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserPackageAccess", parameters.ToArray()));
            return result;
        }

        public IDataReader GetPackageSettings(int actorId, int packageId, string settingsName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageSettings", parameters.ToArray());
            return result;
        }

        public void UpdatePackageSettings(int actorId, int packageId, string settingsName, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePackageSettings", parameters.ToArray());
        }

        public IDataReader GetProviderServiceQuota(int providerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ProviderId", providerId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetProviderServiceQuota", parameters.ToArray());
            return result;
        }

        public IDataReader GetPackageQuota(int actorId, int packageId, string quotaName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@QuotaName", (object)quotaName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageQuota", parameters.ToArray());
            return result;
        }

        public IDataReader GetLicenseQuota(string quotaName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@QuotaName", (object)quotaName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLicenseQuota", parameters.ToArray());
            return result;
        }

        public DataSet GetAuditLogSources()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAuditLogSources", parameters.ToArray());
            return result;
        }

        public DataSet GetAuditLogTasks(string sourceName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAuditLogTasks", parameters.ToArray());
            return result;
        }

        public DataSet GetAuditLogItems(string sourceName, string taskName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value), new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAuditLogItems", parameters.ToArray());
            return result;
        }

        public DataSet GetAuditLogCustomers(int userID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", userID) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAuditLogCustomers", parameters.ToArray());
            return result;
        }

        public DataSet GetAuditLogCustomerOrganizations(int userID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", userID) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAuditLogCustomerOrganizations", parameters.ToArray());
            return result;
        }

        public int DeleteAuditLogRecords(int actorId, int userId, int ItemID, string itemName, DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName, int timeout = 0)
        {
            var outRecordsCount = new SqlParameter("@RecordsCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@ItemId", ItemID), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@StartDate", startDate), new SqlParameter("@EndDate", endDate), new SqlParameter("@SeverityId", severityId), new SqlParameter("@SourceName", (object)sourceName ?? DBNull.Value), new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value), outRecordsCount };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteAuditLogRecords", parameters.ToArray());
            return ToValue<int>(outRecordsCount.Value);
        }

        public void DeleteAuditLogRecordsComplete()
        {
            var parameters = new List<SqlParameter>();
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteAuditLogRecordsComplete", parameters.ToArray());
        }

        public DataSet GetPackagesBandwidthPaged(int actorId, int userId, int packageId, DateTime startDate, DateTime endDate, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@PackageId", packageId), new SqlParameter("@StartDate", startDate), new SqlParameter("@EndDate", endDate), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackagesBandwidthPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetPackagesDiskspacePaged(int actorId, int userId, int packageId, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@UserID", userId), new SqlParameter("@PackageID", packageId), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackagesDiskspacePaged", parameters.ToArray());
            return result;
        }

        public DataSet GetPackageBandwidth(int actorId, int packageId, DateTime startDate, DateTime endDate)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@StartDate", startDate), new SqlParameter("@EndDate", endDate) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageBandwidth", parameters.ToArray());
            return result;
        }

        public DataSet GetPackageDiskspace(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageDiskspace", parameters.ToArray());
            return result;
        }

        public IDataReader GetBackgroundTask(string taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskID", (object)taskId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBackgroundTask", parameters.ToArray());
            return result;
        }

        public IDataReader GetScheduleBackgroundTasks(int scheduleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ScheduleID", scheduleId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleBackgroundTasks", parameters.ToArray());
            return result;
        }

        public IDataReader GetBackgroundTasks(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBackgroundTasks", parameters.ToArray());
            return result;
        }

        public IDataReader GetBackgroundTasks(Guid guid)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Guid", guid) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetThreadBackgroundTasks", parameters.ToArray());
            return result;
        }

        public IDataReader GetProcessBackgroundTasks(BackgroundTaskStatus status)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Status", status) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetProcessBackgroundTasks", parameters.ToArray());
            return result;
        }

        public IDataReader GetBackgroundTopTask(Guid guid)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Guid", guid) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBackgroundTopTask", parameters.ToArray());
            return result;
        }

        public int AddBackgroundTask(Guid guid, string taskId, int scheduleId, int packageId, int userId, int effectiveUserId, string taskName, int ItemID, string itemName, DateTime startDate, int indicatorCurrent, int indicatorMaximum, int maximumExecutionTime, string source, int severity, bool completed, bool notifyOnComplete, BackgroundTaskStatus status, int minimumRecordSeverityForSave)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@Guid", guid), new SqlParameter("@TaskId", (object)taskId ?? DBNull.Value), new SqlParameter("@ScheduleId", scheduleId), new SqlParameter("@PackageId", packageId), new SqlParameter("@UserId", userId), new SqlParameter("@EffectiveUserId", effectiveUserId), new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value), new SqlParameter("@ItemID", ItemID), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@StartDate", startDate), new SqlParameter("@IndicatorCurrent", indicatorCurrent), new SqlParameter("@IndicatorMaximum", indicatorMaximum), new SqlParameter("@MaximumExecutionTime", maximumExecutionTime), new SqlParameter("@Source", (object)source ?? DBNull.Value), new SqlParameter("@Severity", severity), new SqlParameter("@Completed", completed), new SqlParameter("@NotifyOnComplete", notifyOnComplete), new SqlParameter("@Status", status), new SqlParameter("@MinimumRecordSeverityForSave", minimumRecordSeverityForSave), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddBackgroundTask", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void AddBackgroundTaskLog(int taskId, DateTime date, string exceptionStackTrace, bool innerTaskStart, int severity, string text, int textIdent, string xmlParameters)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", taskId), new SqlParameter("@Date", date), new SqlParameter("@ExceptionStackTrace", (object)exceptionStackTrace ?? DBNull.Value), new SqlParameter("@InnerTaskStart", innerTaskStart), new SqlParameter("@Severity", severity), new SqlParameter("@Text", (object)text ?? DBNull.Value), new SqlParameter("@TextIdent", textIdent), new SqlParameter("@XmlParameters", (object)xmlParameters ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddBackgroundTaskLog", parameters.ToArray());
        }

        public IDataReader GetBackgroundTaskLogs(int taskId, DateTime startLogTime)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", taskId), new SqlParameter("@StartLogTime", startLogTime) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBackgroundTaskLogs", parameters.ToArray());
            return result;
        }

        public IDataReader GetBackgroundTaskLogsNext(int taskId, int LogId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskID", taskId), new SqlParameter("@LogID", LogId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBackgroundTaskLogsNext", parameters.ToArray());
            return result;
        }

        public IDataReader GetBackgroundTaskLogsOldPage(int taskId, int LogId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskID", taskId), new SqlParameter("@LogID", LogId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBackgroundTaskLogsOldPage", parameters.ToArray());
            return result;
        }

        public void UpdateBackgroundTask(Guid guid, int taskId, int scheduleId, int packageId, string taskName, int ItemID, string itemName, DateTime finishDate, int indicatorCurrent, int indicatorMaximum, int maximumExecutionTime, string source, int severity, bool completed, bool notifyOnComplete, BackgroundTaskStatus status, int minimumRecordSeverityForSave)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Guid", guid), new SqlParameter("@TaskId", taskId), new SqlParameter("@ScheduleId", scheduleId), new SqlParameter("@PackageId", packageId), new SqlParameter("@TaskName", (object)taskName ?? DBNull.Value), new SqlParameter("@ItemID", ItemID), new SqlParameter("@ItemName", (object)itemName ?? DBNull.Value), new SqlParameter("@FinishDate", finishDate), new SqlParameter("@IndicatorCurrent", indicatorCurrent), new SqlParameter("@IndicatorMaximum", indicatorMaximum), new SqlParameter("@MaximumExecutionTime", maximumExecutionTime), new SqlParameter("@Source", (object)source ?? DBNull.Value), new SqlParameter("@Severity", severity), new SqlParameter("@Completed", completed), new SqlParameter("@NotifyOnComplete", notifyOnComplete), new SqlParameter("@Status", status), new SqlParameter("@MinimumRecordSeverityForSave", minimumRecordSeverityForSave) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateBackgroundTask", parameters.ToArray());
        }

        public IDataReader GetBackgroundTaskParams(int taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", taskId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBackgroundTaskParams", parameters.ToArray());
            return result;
        }

        public void AddBackgroundTaskParam(int taskId, string name, string value, string typeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", taskId), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Value", (object)value ?? DBNull.Value), new SqlParameter("@TypeName", (object)typeName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddBackgroundTaskParam", parameters.ToArray());
        }

        public void DeleteBackgroundTaskParams(int taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", taskId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteBackgroundTaskParams", parameters.ToArray());
        }

        public void AddBackgroundTaskStack(int taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", taskId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddBackgroundTaskStack", parameters.ToArray());
        }

        public void DeleteBackgroundTasks(Guid guid)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Guid", guid) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteBackgroundTasks", parameters.ToArray());
        }

        public void DeleteBackgroundTask(int taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", taskId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteBackgroundTask", parameters.ToArray());
        }

        public IDataReader GetScheduleTasks(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleTasks", parameters.ToArray());
            return result;
        }

        public IDataReader GetScheduleTask(int actorId, string taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@TaskId", (object)taskId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleTask", parameters.ToArray());
            return result;
        }

        public DataSet GetSchedules(int actorId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSchedules", parameters.ToArray());
            return result;
        }

        public bool AnySchedule(int packageId, string taskId, ScheduleType typeId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@TaskId", (object)taskId ?? DBNull.Value), new SqlParameter("@TypeId", typeId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AnySchedule", parameters.ToArray()));
            return result;
        }

        public DataSet GetSchedulesPaged(int actorId, int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@Recursive", recursive), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSchedulesPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetSchedule(int actorId, int scheduleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ScheduleID", scheduleId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSchedule", parameters.ToArray());
            return result;
        }

        public IDataReader GetScheduleInternal(int scheduleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ScheduleID", scheduleId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleInternal", parameters.ToArray());
            return result;
        }

        public DataSet GetNextSchedule(int instanceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@instanceId", instanceId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetNextSchedule", parameters.ToArray());
            return result;
        }

        public IDataReader GetScheduleParameters(int actorId, string taskId, int scheduleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@TaskId", (object)taskId ?? DBNull.Value), new SqlParameter("@ScheduleId", scheduleId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleParameters", parameters.ToArray());
            return result;
        }

        public IDataReader GetScheduleTaskViewConfigurations(string taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", (object)taskId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleTaskViewConfigurations", parameters.ToArray());
            return result;
        }

        public int AddSchedule(int actorId, string taskId, int packageId, string scheduleName, string scheduleTypeId, int interval, DateTime fromTime, DateTime toTime, DateTime startTime, DateTime nextRun, bool enabled, string priorityId, int historiesNumber, int maxExecutionTime, int weekMonthDay, string xmlParameters, int minimumRecordSeverityForSave, int weekDays)
        {
            var outScheduleID = new SqlParameter("@ScheduleID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@TaskID", (object)taskId ?? DBNull.Value), new SqlParameter("@PackageID", packageId), new SqlParameter("@ScheduleName", (object)scheduleName ?? DBNull.Value), new SqlParameter("@ScheduleTypeID", (object)scheduleTypeId ?? DBNull.Value), new SqlParameter("@Interval", interval), new SqlParameter("@FromTime", fromTime), new SqlParameter("@ToTime", toTime), new SqlParameter("@StartTime", startTime), new SqlParameter("@NextRun", nextRun), new SqlParameter("@Enabled", enabled), new SqlParameter("@PriorityID", (object)priorityId ?? DBNull.Value), new SqlParameter("@HistoriesNumber", historiesNumber), new SqlParameter("@MaxExecutionTime", maxExecutionTime), new SqlParameter("@MonthDay", weekMonthDay), new SqlParameter("@XmlParameters", (object)xmlParameters ?? DBNull.Value), new SqlParameter("@MinimumRecordSeverityForSave", minimumRecordSeverityForSave), new SqlParameter("@WeekDays", weekDays), outScheduleID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddSchedule", parameters.ToArray());
            return ToValue<int>(outScheduleID.Value);
        }

        public void UpdateSchedule(int actorId, int scheduleId, string taskId, string scheduleName, string scheduleTypeId, int interval, DateTime fromTime, DateTime toTime, DateTime startTime, DateTime lastRun, DateTime nextRun, bool enabled, string priorityId, int historiesNumber, int maxExecutionTime, int weekMonthDay, string xmlParameters, int minimumRecordSeverityForSave, int weekDays)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ScheduleID", scheduleId), new SqlParameter("@TaskID", (object)taskId ?? DBNull.Value), new SqlParameter("@ScheduleName", (object)scheduleName ?? DBNull.Value), new SqlParameter("@ScheduleTypeID", (object)scheduleTypeId ?? DBNull.Value), new SqlParameter("@Interval", interval), new SqlParameter("@FromTime", fromTime), new SqlParameter("@ToTime", toTime), new SqlParameter("@StartTime", startTime), new SqlParameter("@LastRun", lastRun), new SqlParameter("@NextRun", nextRun), new SqlParameter("@Enabled", enabled), new SqlParameter("@PriorityID", (object)priorityId ?? DBNull.Value), new SqlParameter("@HistoriesNumber", historiesNumber), new SqlParameter("@MaxExecutionTime", maxExecutionTime), new SqlParameter("@MonthDay", weekMonthDay), new SqlParameter("@XmlParameters", (object)xmlParameters ?? DBNull.Value), new SqlParameter("@MinimumRecordSeverityForSave", minimumRecordSeverityForSave), new SqlParameter("@WeekDays", weekDays) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateSchedule", parameters.ToArray());
        }

        public void DeleteSchedule(int actorId, int scheduleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ScheduleId", scheduleId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteSchedule", parameters.ToArray());
        }

        public void DeleteSchedules(int actorId, string taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@TaskId", (object)taskId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteSchedules", parameters.ToArray());
        }

        public DataSet GetScheduleHistories(int actorId, int scheduleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ScheduleId", scheduleId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleHistories", parameters.ToArray());
            return result;
        }

        public IDataReader GetScheduleHistory(int actorId, int scheduleHistoryId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ScheduleHistoryId", scheduleHistoryId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleHistory", parameters.ToArray());
            return result;
        }

        public int AddScheduleHistory(int actorId, int scheduleId, DateTime startTime, DateTime finishTime, string statusId, string executionLog)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ScheduleId", scheduleId), new SqlParameter("@StartTime", startTime), new SqlParameter("@FinishTime", finishTime), new SqlParameter("@StatusId", (object)statusId ?? DBNull.Value), new SqlParameter("@ExecutionLog", (object)executionLog ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddScheduleHistory", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateScheduleHistory(int actorId, int scheduleHistoryId, DateTime startTime, DateTime finishTime, string statusId, string executionLog)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ScheduleHistoryId", scheduleHistoryId), new SqlParameter("@StartTime", startTime), new SqlParameter("@FinishTime", finishTime), new SqlParameter("@StatusId", (object)statusId ?? DBNull.Value), new SqlParameter("@ExecutionLog", (object)executionLog ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateScheduleHistory", parameters.ToArray());
        }

        public void DeleteScheduleHistories(int actorId, int scheduleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ScheduleId", scheduleId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteScheduleHistories", parameters.ToArray());
        }

        public DataSet GetComments(int actorId, int userId, string itemTypeId, int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@ItemTypeId", (object)itemTypeId ?? DBNull.Value), new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetComments", parameters.ToArray());
            return result;
        }

        public void AddComment(int actorId, string itemTypeId, int ItemID, string commentText, int severityId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemTypeId", (object)itemTypeId ?? DBNull.Value), new SqlParameter("@ItemID", ItemID), new SqlParameter("@CommentText", (object)commentText ?? DBNull.Value), new SqlParameter("@SeverityId", severityId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddComment", parameters.ToArray());
        }

        public void DeleteComment(int actorId, int commentId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@CommentId", commentId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteComment", parameters.ToArray());
        }

        public int GetSqlTimeout()
        {
            var parameters = new List<SqlParameter>();
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSqlTimeout", parameters.ToArray()));
            return result;
        }

        public int AddExchangeAccount(int ItemID, int accountType, string accountName, string displayName, string primaryEmailAddress, string alternateEmailAddress, bool mailEnabledPublicFolder, string mailboxManagerActions, string samAccountName, int mailboxPlanId, string subscriberNumber, string twoFactorProvider, bool? screenConnectAllowed, int? deviceProfileOverride)
        {
            var outAccountID = new SqlParameter("@AccountID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountType", accountType), new SqlParameter("@AccountName", (object)accountName ?? DBNull.Value), new SqlParameter("@DisplayName", (object)displayName ?? DBNull.Value), new SqlParameter("@PrimaryEmailAddress", (object)primaryEmailAddress ?? DBNull.Value), new SqlParameter("@AlternateEmailAddress", (object)alternateEmailAddress ?? DBNull.Value), new SqlParameter("@MailEnabledPublicFolder", mailEnabledPublicFolder), new SqlParameter("@MailboxManagerActions", (object)mailboxManagerActions ?? DBNull.Value), new SqlParameter("@SamAccountName", (object)samAccountName ?? DBNull.Value), new SqlParameter("@MailboxPlanID", mailboxPlanId), new SqlParameter("@SubscriberNumber", (object)subscriberNumber ?? DBNull.Value), new SqlParameter("@TwoFactorProvider", (object)twoFactorProvider ?? DBNull.Value), new SqlParameter("@DeviceProfileOverride", (object)deviceProfileOverride ?? DBNull.Value), outAccountID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeAccount", parameters.ToArray());
            return ToValue<int>(outAccountID.Value);
        }

        public void AddExchangeAccountEmailAddress(int AccountID, string emailAddress)
        {
            // Written over the ExchangeAccountEmailAddresses set (Migration4781 drops the procedure): an address that
            // another account holds is refused, unless that account is a deleted user or a contact.
            using (var db = new Entity.EnterpriseServerContext(null, () => ConnectionString))
            {
                if (db.ExchangeAccountEmailAddresses.Any(a => a.EmailAddress == emailAddress && a.Account.AccountType != (int)ExchangeAccountType.DeletedUser && a.Account.AccountType != (int)ExchangeAccountType.Contact))
                    throw new InvalidOperationException("EmailAddress already exists");
                db.ExchangeAccountEmailAddresses.Add(new Entity.Entities.ExchangeAccountEmailAddressesEntity { AccountID = AccountID, EmailAddress = emailAddress });
                db.SaveChanges();
            }
        }

        public void AddExchangeOrganization(int ItemID, string organizationId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@OrganizationId", (object)organizationId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeOrganization", parameters.ToArray());
        }

        public void AddExchangeOrganizationDomain(int ItemID, int domainId, bool isHost)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@DomainId", domainId), new SqlParameter("@IsHost", isHost) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeOrganizationDomain", parameters.ToArray());
        }

        public void ChangeExchangeAcceptedDomainType(int ItemID, int domainId, int domainTypeId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@DomainId", domainId), new SqlParameter("@DomainTypeId", domainTypeId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ChangeExchangeAcceptedDomainType", parameters.ToArray());
        }

        public IDataReader GetExchangeOrganizationStatistics(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOrganizationStatistics", parameters.ToArray());
            return result;
        }

        public void DeleteUserEmailAddresses(int AccountID, string primaryAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@PrimaryAddress", (object)primaryAddress ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteUserEmailAddresses", parameters.ToArray());
        }

        public void DeleteExchangeAccount(int ItemID, int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeAccount", parameters.ToArray());
        }

        public void DeleteExchangeAccountEmailAddress(int AccountID, string emailAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@EmailAddress", (object)emailAddress ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeAccountEmailAddress", parameters.ToArray());
        }

        public void MoveExchangeAccountAnotherOrganization(int ItemID, int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "MoveExchangeAccountAnotherOrganization", parameters.ToArray());
        }

        public void UpdateExchangeAccountMailAddress(int AccountID, string emailAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@EmailAddress", (object)emailAddress ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountMailAddress", parameters.ToArray());
        }

        public void DeleteExchangeOrganization(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeOrganization", parameters.ToArray());
        }

        public void DeleteExchangeOrganizationDomain(int ItemID, int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@DomainId", domainId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeOrganizationDomain", parameters.ToArray());
        }

        public bool ExchangeAccountEmailAddressExists(string emailAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@EmailAddress", (object)emailAddress ?? DBNull.Value) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ExchangeAccountEmailAddressExists", parameters.ToArray()));
            return result;
        }

        public bool ExchangeOrganizationDomainExists(int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ExchangeOrganizationDomainExists", parameters.ToArray()));
            return result;
        }

        public bool ExchangeOrganizationExists(string organizationId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OrganizationId", (object)organizationId ?? DBNull.Value) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ExchangeOrganizationExists", parameters.ToArray()));
            return result;
        }

        public bool ExchangeAccountExists(string accountName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountName", (object)accountName ?? DBNull.Value) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ExchangeAccountExists", parameters.ToArray()));
            return result;
        }

        public void UpdateExchangeAccount(int AccountID, string accountName, ExchangeAccountType accountType, string displayName, string primaryEmailAddress, string alternateEmailAddress, bool mailEnabledPublicFolder, string mailboxManagerActions, string samAccountName, int mailboxPlanId, int archivePlanId, string subscriberNumber, bool EnableArchiving, ExchangeAccountStatus status, bool excludedFromIUReport, string twoFactorProvider, bool? excludeFromMailchimpSync, bool? screenConnectAllowed, int? deviceProfileOverride, bool? autoRenewPassword, bool? savePasswordToVault, bool excludeFromUsersWithoutManagerReport)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@AccountName", (object)accountName ?? DBNull.Value), new SqlParameter("@AccountType", accountType), new SqlParameter("@DisplayName", (object)displayName ?? DBNull.Value), new SqlParameter("@PrimaryEmailAddress", (object)primaryEmailAddress ?? DBNull.Value), new SqlParameter("@AlternateEmailAddress", (object)alternateEmailAddress ?? DBNull.Value), new SqlParameter("@MailEnabledPublicFolder", mailEnabledPublicFolder), new SqlParameter("@MailboxManagerActions", (object)mailboxManagerActions ?? DBNull.Value), new SqlParameter("@SamAccountName", (object)samAccountName ?? DBNull.Value), new SqlParameter("@MailboxPlanId", mailboxPlanId), new SqlParameter("@ArchivingMailboxPlanId", archivePlanId), new SqlParameter("@SubscriberNumber", (object)subscriberNumber ?? DBNull.Value), new SqlParameter("@EnableArchiving", EnableArchiving), new SqlParameter("@AccountStatus", status), new SqlParameter("@ExcludedFromIUReport", excludedFromIUReport), new SqlParameter("@TwoFactorProvider", (object)twoFactorProvider ?? DBNull.Value), new SqlParameter("@ExcludeFromMailchimpSync", (object)excludeFromMailchimpSync ?? DBNull.Value), new SqlParameter("@DeviceProfileOverride", (object)deviceProfileOverride ?? DBNull.Value), new SqlParameter("@AutoRenewPassword", (object)autoRenewPassword ?? DBNull.Value), new SqlParameter("@SavePasswordToVault", (object)savePasswordToVault ?? DBNull.Value), new SqlParameter("@ExcludeFromUsersWithoutManagerReport", excludeFromUsersWithoutManagerReport) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccount", parameters.ToArray());
        }

        public void UpdateExchangeAccountDeleted(int AccountID, string accountName, string primaryEmailAddress, string samAccountName, string userPrincipalName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@AccountName", (object)accountName ?? DBNull.Value), new SqlParameter("@PrimaryEmailAddress", (object)primaryEmailAddress ?? DBNull.Value), new SqlParameter("@SamAccountName", (object)samAccountName ?? DBNull.Value), new SqlParameter("@UserPrincipalName", (object)userPrincipalName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountDeleted", parameters.ToArray());
        }

        public void UpdateExchangeAccountO365Status(int AccountID, bool o365WrongAccount)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@O365WrongAccount", o365WrongAccount) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountO365Status", parameters.ToArray());
        }

        public void UpdateExchangeAccountServiceLevelSettings(int AccountID, int levelId, bool isVIP)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@LevelId", levelId), new SqlParameter("@IsVIP", isVIP) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountServiceLevelSettings", parameters.ToArray());
        }

        public void UpdateExchangeAccountServiceLevelSettings(int AccountID, int levelId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@LevelId", levelId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountServiceLevelSettings", parameters.ToArray());
        }

        public void UpdateExchangeAccountUserPrincipalName(int AccountID, string userPrincipalName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@UserPrincipalName", (object)userPrincipalName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountUserPrincipalName", parameters.ToArray());
        }

        public void UpdateExchangeAccountPrimaryEmailAddress(int AccountID, string userPrincipalName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@PrimaryEmailAddress", (object)userPrincipalName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountPrimaryEmailAddress", parameters.ToArray());
        }

        public void AddOrUpdateAccountPasswordResetState(PasswordResetState passwordResetState)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, passwordResetState, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddOrUpdateAccountPasswordResetState", parameters.ToArray());
        }

        public PasswordResetState GetAccountPasswordResetState(int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccountPasswordResetState", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<PasswordResetState>(table.Rows[0]);
        }

        public List<PasswordResetStateExtended> GetAccountsPasswordResetStates()
        {
            var parameters = new List<SqlParameter>();
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccountsPasswordResetStates", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<PasswordResetStateExtended>(r)).ToList();
        }

        public void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId), new SqlParameter("@IsPasswordReseted", isPasswordReseted) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveAccountPasswordResetState", parameters.ToArray());
        }

        public bool IsExistsAccountPasswordResetState(int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "IsExistsAccountPasswordResetState", parameters.ToArray()));
            return result;
        }

        public DateTime? StartPasswordResetNotifyAfter(int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId) };
            var result = ToValue<DateTime?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "StartPasswordResetNotifyAfter", parameters.ToArray()));
            return result;
        }

        public void UpdateExchangeAccountAzureObjectId(int AccountID, string azureObjectIdDecrypted)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@AzureObjectId", (object)azureObjectIdDecrypted ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountAzureObjectId", parameters.ToArray());
        }

        public void SetDeletedExchangeMailbox(int AccountID, bool state)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@State", state) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeletedExchangeMailbox", parameters.ToArray());
        }

        public int AddExchangeAccountArchive(int AccountID, string name, string archivePath, DateTime date, ExchangeAccountArchiveTypes type, long? size)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@ArchivePath", (object)archivePath ?? DBNull.Value), new SqlParameter("@Date", date), new SqlParameter("@Type", type), new SqlParameter("@Size", (object)size ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeAccountArchive", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetExchangeAccountArchives(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountArchives", parameters.ToArray());
            return result;
        }

        public void RemoveExchangeAccountArchive(int AccountID, int archiveId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@ArchiveId", archiveId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveExchangeAccountArchive", parameters.ToArray());
        }

        public IDataReader GetExchangeAccount(int ItemID, int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccount", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountById(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountById", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByAccountName(int ItemID, string accountName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountName", (object)accountName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByAccountName", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountDeleted(int itemID, string accountName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", itemID), new SqlParameter("@AccountName", (object)accountName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountDeleted", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByUserPrincipalName(string userPrincipalName, int itemId = 0)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserPrincipalName", (object)userPrincipalName ?? DBNull.Value), new SqlParameter("@ItemId", itemId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByUserPrincipalName", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByAzureObjectId(string azureObjectId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AzureObjectId", (object)azureObjectId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByAzureObjectId", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByMailboxPlanId(int ItemID, int MailboxPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@MailboxPlanID", MailboxPlanId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByMailboxPlanId", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountEmailAddresses(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountEmailAddresses", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeOrganizationDomains(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOrganizationDomains", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeOrganizationDomainByDomain(string domainName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainName", (object)domainName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOrganizationDomainByDomain", parameters.ToArray());
            return result;
        }

        public DataSet GetAccountsNotLoggedMoreThen90Days()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccountsNotLoggedMoreThen90Days", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccounts(int actorId, int itemId, int accountType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ItemID", itemId), new SqlParameter("@AccountType", accountType) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccounts", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByAccountNameWithoutItemId(string userPrincipalName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserPrincipalName", (object)userPrincipalName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByAccountNameWithoutItemId", parameters.ToArray());
            return result;
        }

        public DataSet GetFullExchangeAccountsByAccountName(string userPrincipalName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserPrincipalName", (object)userPrincipalName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetFullExchangeAccountsByAccountName", parameters.ToArray());
            return result;
        }

        public DataSet GetFullExchangeAccountsById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetFullExchangeAccountsById", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByAccountNameWoId(string accountName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountName", (object)accountName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByAccountNameWoId", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeMailboxes(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxes", parameters.ToArray());
            return result;
        }

        public IDataReader SearchExchangeAccountsByTypes(int actorId, int ItemID, string accountTypes, string filterColumn, string filterValue, string sortColumn)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountTypes", (object)accountTypes ?? DBNull.Value), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SearchExchangeAccountsByTypes", parameters.ToArray());
            return result;
        }

        public DataSet GetExchangeAccountsPaged(int actorId, int ItemID, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId, int userStatus = 0)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountTypes", (object)accountTypes ?? DBNull.Value), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Archiving", archiving), new SqlParameter("@OrganizationLocationId", organizationLocationId), new SqlParameter("@UserStatus", userStatus) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountsPaged", parameters.ToArray());
            return result;
        }

        public IDataReader SearchExchangeAccounts(int actorId, int ItemID, int userId, bool includeMailboxes, bool includeSharedMailboxes, bool includeContacts, bool includeDistributionLists, bool includeRooms, bool includeEquipment, bool includeSecurityGroups, string filterColumn, string filterValue, string sortColumn)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@UserId", userId), new SqlParameter("@IncludeMailboxes", includeMailboxes), new SqlParameter("@IncludeSharedMailboxes", includeSharedMailboxes), new SqlParameter("@IncludeContacts", includeContacts), new SqlParameter("@IncludeDistributionLists", includeDistributionLists), new SqlParameter("@IncludeRooms", includeRooms), new SqlParameter("@IncludeEquipment", includeEquipment), new SqlParameter("@IncludeSecurityGroups", includeSecurityGroups), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SearchExchangeAccounts", parameters.ToArray());
            return result;
        }

        public IDataReader SearchExchangeAccount(int actorId, int accountType, string primaryEmailAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@AccountType", accountType), new SqlParameter("@PrimaryEmailAddress", (object)primaryEmailAddress ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SearchExchangeAccount", parameters.ToArray());
            return result;
        }

        public int AddExchangeMailboxPlan(int ItemID, string mailboxPlan, bool enableActiveSync, bool enableIMAP, bool enableMAPI, bool enableOWA, bool enablePOP, bool isDefault, int issueWarningPct, int keepDeletedItemsDays, int mailboxSizeMB, int maxReceiveMessageSizeKB, int maxRecipients, int maxSendMessageSizeKB, int prohibitSendPct, int prohibitSendReceivePct, bool hideFromAddressBook, int mailboxPlanType, bool enabledLitigationHold, long recoverabelItemsSpace, long recoverabelItemsWarning, string litigationHoldUrl, string litigationHoldMsg, bool archiving, bool EnableArchiving, int ArchiveSizeMB, int ArchiveWarningPct, int litigationHoldDuration)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@MailboxPlan", (object)mailboxPlan ?? DBNull.Value), new SqlParameter("@EnableActiveSync", enableActiveSync), new SqlParameter("@EnableIMAP", enableIMAP), new SqlParameter("@EnableMAPI", enableMAPI), new SqlParameter("@EnableOWA", enableOWA), new SqlParameter("@EnablePOP", enablePOP), new SqlParameter("@IsDefault", isDefault), new SqlParameter("@IssueWarningPct", issueWarningPct), new SqlParameter("@KeepDeletedItemsDays", keepDeletedItemsDays), new SqlParameter("@MailboxSizeMB", mailboxSizeMB), new SqlParameter("@MaxReceiveMessageSizeKB", maxReceiveMessageSizeKB), new SqlParameter("@MaxRecipients", maxRecipients), new SqlParameter("@MaxSendMessageSizeKB", maxSendMessageSizeKB), new SqlParameter("@ProhibitSendPct", prohibitSendPct), new SqlParameter("@ProhibitSendReceivePct", prohibitSendReceivePct), new SqlParameter("@HideFromAddressBook", hideFromAddressBook), new SqlParameter("@MailboxPlanType", mailboxPlanType), new SqlParameter("@EnabledLitigationHold", enabledLitigationHold), new SqlParameter("@RecoverabelItemsSpace", recoverabelItemsSpace), new SqlParameter("@RecoverabelItemsWarning", recoverabelItemsWarning), new SqlParameter("@LitigationHoldUrl", (object)litigationHoldUrl ?? DBNull.Value), new SqlParameter("@LitigationHoldMsg", (object)litigationHoldMsg ?? DBNull.Value), new SqlParameter("@Archiving", archiving), new SqlParameter("@EnableArchiving", EnableArchiving), new SqlParameter("@ArchiveSizeMB", ArchiveSizeMB), new SqlParameter("@ArchiveWarningPct", ArchiveWarningPct), new SqlParameter("@LitigationHoldDuration", litigationHoldDuration), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeMailboxPlan", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateExchangeMailboxPlan(int mailboxPlanID, string mailboxPlan, bool enableActiveSync, bool enableIMAP, bool enableMAPI, bool enableOWA, bool enablePOP, bool isDefault, int issueWarningPct, int keepDeletedItemsDays, int mailboxSizeMB, int maxReceiveMessageSizeKB, int maxRecipients, int maxSendMessageSizeKB, int prohibitSendPct, int prohibitSendReceivePct, bool hideFromAddressBook, int mailboxPlanType, bool enabledLitigationHold, long recoverabelItemsSpace, long recoverabelItemsWarning, string litigationHoldUrl, string litigationHoldMsg, bool Archiving, bool EnableArchiving, int ArchiveSizeMB, int ArchiveWarningPct, int litigationHoldDuration)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxPlanID", mailboxPlanID), new SqlParameter("@MailboxPlan", (object)mailboxPlan ?? DBNull.Value), new SqlParameter("@EnableActiveSync", enableActiveSync), new SqlParameter("@EnableIMAP", enableIMAP), new SqlParameter("@EnableMAPI", enableMAPI), new SqlParameter("@EnableOWA", enableOWA), new SqlParameter("@EnablePOP", enablePOP), new SqlParameter("@IsDefault", isDefault), new SqlParameter("@IssueWarningPct", issueWarningPct), new SqlParameter("@KeepDeletedItemsDays", keepDeletedItemsDays), new SqlParameter("@MailboxSizeMB", mailboxSizeMB), new SqlParameter("@MaxReceiveMessageSizeKB", maxReceiveMessageSizeKB), new SqlParameter("@MaxRecipients", maxRecipients), new SqlParameter("@MaxSendMessageSizeKB", maxSendMessageSizeKB), new SqlParameter("@ProhibitSendPct", prohibitSendPct), new SqlParameter("@ProhibitSendReceivePct", prohibitSendReceivePct), new SqlParameter("@HideFromAddressBook", hideFromAddressBook), new SqlParameter("@MailboxPlanType", mailboxPlanType), new SqlParameter("@EnabledLitigationHold", enabledLitigationHold), new SqlParameter("@RecoverabelItemsSpace", recoverabelItemsSpace), new SqlParameter("@RecoverabelItemsWarning", recoverabelItemsWarning), new SqlParameter("@LitigationHoldUrl", (object)litigationHoldUrl ?? DBNull.Value), new SqlParameter("@LitigationHoldMsg", (object)litigationHoldMsg ?? DBNull.Value), new SqlParameter("@Archiving", Archiving), new SqlParameter("@EnableArchiving", EnableArchiving), new SqlParameter("@ArchiveSizeMB", ArchiveSizeMB), new SqlParameter("@ArchiveWarningPct", ArchiveWarningPct), new SqlParameter("@LitigationHoldDuration", litigationHoldDuration) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeMailboxPlan", parameters.ToArray());
        }

        public void DeleteExchangeMailboxPlan(int mailboxPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxPlanId", mailboxPlanId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeMailboxPlan", parameters.ToArray());
        }

        public IDataReader GetExchangeMailboxPlan(int mailboxPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxPlanId", mailboxPlanId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxPlan", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeMailboxPlans(int ItemID, bool archiving)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@Archiving", archiving) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxPlans", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeOrganization(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOrganization", parameters.ToArray());
            return result;
        }

        public IDataReader GetAllExchangeOrganizations()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllExchangeOrganizations", parameters.ToArray());
            return result;
        }

        public void SetOrganizationDefaultExchangeMailboxPlan(int ItemID, int mailboxPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@MailboxPlanId", mailboxPlanId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetOrganizationDefaultExchangeMailboxPlan", parameters.ToArray());
        }

        public void SetExchangeAccountMailboxPlan(int AccountID, int mailboxPlanId, int archivePlanId, bool EnableArchiving)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@MailboxPlanId", mailboxPlanId), new SqlParameter("@ArchivePlanId", archivePlanId), new SqlParameter("@EnableArchiving", EnableArchiving) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetExchangeAccountMailboxPlan", parameters.ToArray());
        }

        public void SetExchangeAccountType(int AccountID, int accountTypeId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@AccountTypeId", accountTypeId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetExchangeAccountType", parameters.ToArray());
        }

        public int AddExchangeRetentionPolicyTag(int ItemID, string TagName, int TagType, int AgeLimitForRetention, int RetentionAction)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@TagName", (object)TagName ?? DBNull.Value), new SqlParameter("@TagType", TagType), new SqlParameter("@AgeLimitForRetention", AgeLimitForRetention), new SqlParameter("@RetentionAction", RetentionAction), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeRetentionPolicyTag", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateExchangeRetentionPolicyTag(int TagID, int ItemID, string TagName, int TagType, int AgeLimitForRetention, int RetentionAction)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TagID", TagID), new SqlParameter("@ItemID", ItemID), new SqlParameter("@TagName", (object)TagName ?? DBNull.Value), new SqlParameter("@TagType", TagType), new SqlParameter("@AgeLimitForRetention", AgeLimitForRetention), new SqlParameter("@RetentionAction", RetentionAction) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeRetentionPolicyTag", parameters.ToArray());
        }

        public void DeleteExchangeRetentionPolicyTag(int TagID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TagID", TagID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeRetentionPolicyTag", parameters.ToArray());
        }

        public IDataReader GetExchangeRetentionPolicyTag(int TagID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TagID", TagID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeRetentionPolicyTag", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeRetentionPolicyTags(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeRetentionPolicyTags", parameters.ToArray());
            return result;
        }

        public int AddExchangeMailboxPlanRetentionPolicyTag(int TagID, int MailboxPlanId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@TagID", TagID), new SqlParameter("@MailboxPlanId", MailboxPlanId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeMailboxPlanRetentionPolicyTag", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void DeleteExchangeMailboxPlanRetentionPolicyTag(int PlanTagID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PlanTagID", PlanTagID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeMailboxPlanRetentionPolicyTag", parameters.ToArray());
        }

        public IDataReader GetExchangeMailboxPlanRetentionPolicyTags(int MailboxPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxPlanId", MailboxPlanId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxPlanRetentionPolicyTags", parameters.ToArray());
            return result;
        }

        public int AddExchangeDisclaimer(int ItemID, ExchangeDisclaimer disclaimer)
        {
            var outExchangeDisclaimerID = new SqlParameter("@ExchangeDisclaimerID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), outExchangeDisclaimerID };
            AddObjectParameters(parameters, disclaimer, new[] { "ItemID", "DisclaimerName", "DisclaimerText" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeDisclaimer", parameters.ToArray());
            return ToValue<int>(outExchangeDisclaimerID.Value);
        }

        public void UpdateExchangeDisclaimer(int ItemID, ExchangeDisclaimer disclaimer)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ExchangeDisclaimerID", ItemID) };
            AddObjectParameters(parameters, disclaimer, new[] { "ExchangeDisclaimerID", "DisclaimerName", "DisclaimerText" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeDisclaimer", parameters.ToArray());
        }

        public void DeleteExchangeDisclaimer(int exchangeDisclaimerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ExchangeDisclaimerId", exchangeDisclaimerId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeDisclaimer", parameters.ToArray());
        }

        public IDataReader GetExchangeDisclaimer(int exchangeDisclaimerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ExchangeDisclaimerId", exchangeDisclaimerId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeDisclaimer", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeDisclaimers(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeDisclaimers", parameters.ToArray());
            return result;
        }

        public void SetExchangeAccountDisclaimerId(int AccountID, int ExchangeDisclaimerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@ExchangeDisclaimerId", ExchangeDisclaimerId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetExchangeAccountDisclaimerId", parameters.ToArray());
        }

        public int GetExchangeAccountDisclaimerId(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountDisclaimerId", parameters.ToArray()));
            return result;
        }

        public void SetExchangeAccountJournalingRuleId(int AccountID, int journalingRuleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@JournalingRuleId", journalingRuleId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetExchangeAccountJournalingRuleId", parameters.ToArray());
        }

        public int GetExchangeAccountJournalingRuleId(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountJournalingRuleId", parameters.ToArray()));
            return result;
        }

        public IDataReader GetExchangeAccountsWithJournalingRule(int ItemID, int journalAccountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@JournalAccountId", journalAccountId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountsWithJournalingRule", parameters.ToArray());
            return result;
        }

        public int AddAccessToken(AccessToken token)
        {
            // The token's value is its AccessTokenGuid.
            return AddAccessToken(token.AccessTokenGuid, token.AccountId, token.ItemId, token.ExpirationDate, token.TokenType, token.SendTo);
        }

        public int AddAccessToken(Guid accessToken, int AccountID, int ItemID, DateTime expirationDate, AccessTokenTypes type, string sendTo)
        {
            var outTokenID = new SqlParameter("@TokenID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessToken", accessToken), new SqlParameter("@AccountID", AccountID), new SqlParameter("@ItemID", ItemID), new SqlParameter("@ExpirationDate", expirationDate), new SqlParameter("@TokenType", type), new SqlParameter("@SendTo", (object)sendTo ?? DBNull.Value), outTokenID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddAccessToken", parameters.ToArray());
            return ToValue<int>(outTokenID.Value);
        }

        public void SetAccessTokenResponseMessage(Guid accessToken, string response)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessToken", accessToken), new SqlParameter("@Response", (object)response ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetAccessTokenResponseMessage", parameters.ToArray());
        }

        public void DeleteExpiredAccessTokens()
        {
            var parameters = new List<SqlParameter>();
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExpiredAccessTokens", parameters.ToArray());
        }

        public IDataReader GetAccessTokenByAccessToken(Guid accessToken, AccessTokenTypes type)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessToken", accessToken), new SqlParameter("@TokenType", type) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccessTokenByAccessToken", parameters.ToArray());
            return result;
        }

        public void DeleteAccessToken(Guid accessToken, AccessTokenTypes type)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessToken", accessToken), new SqlParameter("@Type", type) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteAccessToken", parameters.ToArray());
        }

        public void UpdateOrganizationSettings(int ItemID, string settingsName, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateOrganizationSettings", parameters.ToArray());
        }

        public IDataReader GetOrganizationSettings(int ItemID, string settingsName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationSettings", parameters.ToArray());
            return result;
        }

        public IDataReader GetAllOrganizationSettings(string settingsName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllOrganizationSettings", parameters.ToArray());
            return result;
        }

        public int AddOrganizationDeletedUser(TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser deletedUser, int deletedBy)
        {
            var outID = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            object Value(object value) => value ?? DBNull.Value;
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", deletedUser.AccountId), new SqlParameter("@OriginAT", (int)deletedUser.OriginAT), new SqlParameter("@DeletedOn", deletedUser.DeletedOn), new SqlParameter("@DeletedBy", deletedBy),
                new SqlParameter("@IsAzureADUser", Value(deletedUser.IsAzureADUser)), new SqlParameter("@KindOfLicenses", Value(deletedUser.KindOfLicenses)), new SqlParameter("@LicenseId", Value(deletedUser.LicenseId)), new SqlParameter("@ServiceLevelId", Value(deletedUser.ServiceLevelId)),
                new SqlParameter("@EmailAliases", Value(deletedUser.EmailAliases)), new SqlParameter("@EnableEmailSecurity", Value(deletedUser.EnableEmailSecurity)), new SqlParameter("@EnableEmailProtectionReport", Value(deletedUser.EnableEmailProtectionReport)),
                new SqlParameter("@EmailSignatureId", Value(deletedUser.EmailSignatureId)), new SqlParameter("@GroupsAndDistributionLists", Value(deletedUser.GroupsAndDistributionLists)), new SqlParameter("@AccessToRDS", Value(deletedUser.AccessToRDS)),
                new SqlParameter("@AccessToCloudFolder", Value(deletedUser.AccessToCloudFolder)), new SqlParameter("@HavePersonalFolderWithInformation", Value(deletedUser.HavePersonalFolderWithInformation)), new SqlParameter("@IsOneDriveExists", deletedUser.IsOneDriveExists ?? false),
                new SqlParameter("@OneDriveRetentionDays", Value(deletedUser.OneDriveRetentionDays)), new SqlParameter("@OneDriveNewOwner", Value(deletedUser.OneDriveNewOwner)), new SqlParameter("@RDSCollectionIds", Value(deletedUser.RDSCollectionIds)), new SqlParameter("@BoundPeerUserId", Value(deletedUser.BoundPeerUserId)), outID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddOrganizationDeletedUser", parameters.ToArray());
            return ToValue<int>(outID.Value);
        }

        public void UpdateOrganizationDeletedUser(int AccountID, int originAT, string storagePath, string folderName, string fileName, DateTime expirationDate, bool archivingRequired)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@OriginAT", originAT), new SqlParameter("@StoragePath", (object)storagePath ?? DBNull.Value), new SqlParameter("@FolderName", (object)folderName ?? DBNull.Value), new SqlParameter("@FileName", (object)fileName ?? DBNull.Value), new SqlParameter("@ExpirationDate", expirationDate), new SqlParameter("@ArchivingRequired", archivingRequired) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateOrganizationDeletedUser", parameters.ToArray());
        }

        public void DeleteRDSCollectonUsersByAccount(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteRDSCollectonUsersByAccount", parameters.ToArray());
        }

        public void DeleteOrganizationDeletedUser(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteOrganizationDeletedUser", parameters.ToArray());
        }

        public IDataReader GetOrganizationDeletedUser(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationDeletedUser", parameters.ToArray());
            return result;
        }

        public IDataReader GetAdditionalGroups(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAdditionalGroups", parameters.ToArray());
            return result;
        }

        public int AddAdditionalGroup(int userId, string groupName)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddAdditionalGroup", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void DeleteAdditionalGroup(int groupId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupId", groupId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteAdditionalGroup", parameters.ToArray());
        }

        public void UpdateAdditionalGroup(int groupId, string groupName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupId", groupId), new SqlParameter("@GroupName", (object)groupName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateAdditionalGroup", parameters.ToArray());
        }

        public void DeleteOrganizationUser(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteOrganizationUser", parameters.ToArray());
        }

        public int GetItemIdByOrganizationId(string id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", (object)id ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetItemIdByOrganizationId", parameters.ToArray()));
            return result;
        }

        public IDataReader GetOrganizationStatistics(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationStatistics", parameters.ToArray());
            return result;
        }

        public IDataReader GetOrganizationGroupsByDisplayName(int ItemID, string displayName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@DisplayName", (object)displayName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationGroupsByDisplayName", parameters.ToArray());
            return result;
        }

        public IDataReader SearchOrganizationAccounts(int actorId, int ItemID, string filterColumn, string filterValue, string sortColumn, bool includeMailboxes)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@IncludeMailboxes", includeMailboxes) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SearchOrganizationAccounts", parameters.ToArray());
            return result;
        }

        public DataSet GetOrganizationObjectsByDomain(int ItemID, string domainName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@DomainName", (object)domainName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationObjectsByDomain", parameters.ToArray());
            return result;
        }

        public DataSet GetAllOrganizations()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllOrganizations", parameters.ToArray());
            return result;
        }

        public DataSet GetAllOrganizationsByUserId(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllOrganizationsByUserId", parameters.ToArray());
            return result;
        }

        public List<ArchiveWizardOrg> GetArchiveWizardOrgs(int storageSpaceId, string filter, string sort)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@StorageSpaceId", storageSpaceId), new SqlParameter("@FilterValue", (object)filter ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sort ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetArchiveWizardOrgs", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<ArchiveWizardOrg>(r)).ToList();
        }

        public void RewriteArchiveFolderPaths(int itemId, string spacePath)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@SpacePath", (object)spacePath ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RewriteArchiveFolderPaths", parameters.ToArray());
        }

        public int AddOrganizationLocation(int ItemID, OrganizationLocation location)
        {
            // Written over the OrganizationLocations set, with the location code (Migration4253 drops the procedure).
            using (var db = new Entity.EnterpriseServerContext(null, () => ConnectionString))
            {
                var row = new Entity.Entities.OrganizationLocationsEntity { ItemId = ItemID, LocationName = location.LocationName, LocationId = location.LocationId, ManagerAccountId = location.ManagerAccountId, ExcludeFromManagerRequirement = location.ExcludeFromManagerRequirement, UpdateAddressOfAllAssociatedLocationUsers = location.UpdateAddressOfAllAssociatedLocationUsers, LocationCode = location.LocationCode };
                db.OrganizationLocations.Add(row);
                db.SaveChanges();
                return row.Id;
            }
        }

        public void UpdateOrganizationLocation(int ItemID, OrganizationLocation location)
        {
            // Written over the OrganizationLocations set, with the location code (Migration4253 drops the procedure).
            using (var db = new Entity.EnterpriseServerContext(null, () => ConnectionString))
            {
                var row = db.OrganizationLocations.Single(l => l.Id == location.Id && l.ItemId == ItemID);
                row.LocationName = location.LocationName;
                row.ManagerAccountId = location.ManagerAccountId;
                row.ExcludeFromManagerRequirement = location.ExcludeFromManagerRequirement;
                row.UpdateAddressOfAllAssociatedLocationUsers = location.UpdateAddressOfAllAssociatedLocationUsers;
                row.LocationCode = location.LocationCode;
                db.SaveChanges();
            }
        }

        public void DeleteOrganizationLocation(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteOrganizationLocation", parameters.ToArray());
        }

        public OrganizationLocation GetDefaultLocation(int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDefaultLocation", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<OrganizationLocation>(table.Rows[0]);
        }

        public OrganizationLocation GetDefaultLocationByUserId(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDefaultLocationByUserId", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<OrganizationLocation>(table.Rows[0]);
        }

        public IDataReader GetOrganizationLocation(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationLocation", parameters.ToArray());
            return result;
        }

        public IDataReader GetOrganizationLocations(int actorId, int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationLocations", parameters.ToArray());
            return result;
        }

        public List<OrganizationLocation> GetPeerAvailableOrganizationLocations(int peerUserId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PeerUserId", peerUserId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPeerAvailableOrganizationLocations", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<OrganizationLocation>(r)).ToList();
        }

        public void SetExchangeAccountLocationId(int AccountID, int organizationLocationId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@OrganizationLocationId", organizationLocationId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetExchangeAccountLocationId", parameters.ToArray());
        }

        public int GetExchangeAccountLocationId(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountLocationId", parameters.ToArray()));
            return result;
        }

        public IDataReader GetOrganizationEmailSignatures(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationEmailSignatures", parameters.ToArray());
            return result;
        }

        public IDataReader GetEmailSignatureById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetEmailSignatureById", parameters.ToArray());
            return result;
        }

        // Migration4441's QrCodeSize and UsersEnabled are held by no model of a signature: they go as NULL.
        public void AddEmailSignature(EmailSignature signature)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", signature.ItemID), new SqlParameter("@QrCodeSize", DBNull.Value), new SqlParameter("@UsersEnabled", DBNull.Value) };
            AddObjectParameters(parameters, signature, new[] { "Name", "Html", "Text", "QrCodeFields", "QrCodeColor", "QrCodeSecondaryColor", "QrCodeTransparent", "AccountId" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddEmailSignature", parameters.ToArray());
        }

        public void UpdateEmailSignature(EmailSignature signature)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", signature.ID), new SqlParameter("@QrCodeSize", DBNull.Value), new SqlParameter("@UsersEnabled", DBNull.Value) };
            AddObjectParameters(parameters, signature, new[] { "Name", "Html", "Text", "QrCodeFields", "QrCodeColor", "QrCodeSecondaryColor", "QrCodeTransparent", "AccountId" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateEmailSignature", parameters.ToArray());
        }

        public void DeleteEmailSignature(int signatureId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SignatureId", signatureId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteEmailSignature", parameters.ToArray());
        }

        public int GetExchangeAccountEmailSignatureId(int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountEmailSignatureId", parameters.ToArray()));
            return result;
        }

        public void SetExchangeAccountEmailSignatureId(int accountId, int emailSignatureId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", accountId), new SqlParameter("@EmailSignatureId", emailSignatureId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetExchangeAccountEmailSignatureId", parameters.ToArray());
        }

        public int GetCRMUsersCount(int ItemID, string name, string email, int CALType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value), new SqlParameter("@CALType", CALType) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCRMUsersCount", parameters.ToArray()));
            return result;
        }

        public IDataReader GetCrmUsers(int ItemID, string sortColumn, string sortDirection, string name, string email, int startRow, int count)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@SortDirection", (object)sortDirection ?? DBNull.Value), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@Count", count) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCrmUsers", parameters.ToArray());
            return result;
        }

        public IDataReader GetCRMOrganizationUsers(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCRMOrganizationUsers", parameters.ToArray());
            return result;
        }

        public void CreateCRMUser(int ItemID, Guid crmId, Guid businessUnitId, int CALType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@CrmId", crmId), new SqlParameter("@BusinessUnitId", businessUnitId), new SqlParameter("@CALType", CALType) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CreateCRMUser", parameters.ToArray());
        }

        public void UpdateCRMUser(int ItemID, int CALType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@CALType", CALType) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateCRMUser", parameters.ToArray());
        }

        public IDataReader GetCrmUser(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCrmUser", parameters.ToArray());
            return result;
        }

        public int GetCrmUserCount(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCrmUserCount", parameters.ToArray()));
            return result;
        }

        public void DeleteCrmOrganization(int organizationId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OrganizationId", organizationId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteCrmOrganization", parameters.ToArray());
        }

        public IDataReader GetVirtualMachinesPaged(int actorId, int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetVirtualMachinesPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetVirtualMachinesPaged2012(int actorId, int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetVirtualMachinesPaged2012", parameters.ToArray());
            return result;
        }

        public IDataReader GetVirtualMachinesPaged2016(int actorId, int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetVirtualMachinesPaged2016", parameters.ToArray());
            return result;
        }

        public IDataReader GetUnallottedIPAddresses(int packageId, int serviceId, int poolId, int orgId = 0)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@ServiceID", serviceId), new SqlParameter("@PoolID", poolId), new SqlParameter("@OrgID", orgId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUnallottedIPAddresses", parameters.ToArray());
            return result;
        }

        public void AllocatePackageIPAddresses(int packageId, int orgId, string xml, int? locationId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@OrgID", orgId), new SqlParameter("@Xml", (object)xml ?? DBNull.Value), new SqlParameter("@LocationID", (object)locationId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AllocatePackageIPAddresses", parameters.ToArray());
        }

        public IDataReader GetPackageIPAddresses(int packageId, int orgId, int poolId, int locationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@OrgID", orgId), new SqlParameter("@PoolID", poolId), new SqlParameter("@LocationID", locationId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageIPAddresses", parameters.ToArray());
            return result;
        }

        public int GetPackageIPAddressesCount(int packageId, int orgId, int poolId, int locationId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@OrgID", orgId), new SqlParameter("@PoolID", poolId), new SqlParameter("@LocationID", locationId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageIPAddressesCount", parameters.ToArray()));
            return result;
        }

        public void DeallocateLocationPackageIPAddresses(int id, bool remove = false)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@Remove", remove) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeallocateLocationPackageIPAddresses", parameters.ToArray());
        }

        public IDataReader GetPackagePrivateIPAddressesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackagePrivateIPAddressesPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetPackagePrivateIPAddresses(int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackagePrivateIPAddresses", parameters.ToArray());
            return result;
        }

        public IDataReader GetPackageUnassignedIPAddresses(int actorId, int packageId, int orgId, int poolId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@OrgId", orgId), new SqlParameter("@PoolId", poolId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageUnassignedIPAddresses", parameters.ToArray());
            return result;
        }

        public IDataReader GetPackageIPAddress(int actorId, int packageAddressId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageAddressID", packageAddressId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageIPAddress", parameters.ToArray());
            return result;
        }

        public IDataReader GetItemIPAddresses(int actorId, int ItemID, int poolId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@PoolId", poolId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetItemIPAddresses", parameters.ToArray());
            return result;
        }

        public int AddItemIPAddress(int actorId, int ItemID, int packageAddressId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@PackageAddressId", packageAddressId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddItemIPAddress", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int SetItemPrimaryIPAddress(int actorId, int ItemID, int packageAddressId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@PackageAddressId", packageAddressId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetItemPrimaryIPAddress", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int DeleteItemIPAddress(int actorId, int ItemID, int packageAddressId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@PackageAddressId", packageAddressId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteItemIPAddress", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int DeleteItemIPAddresses(int actorId, int ItemID)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteItemIPAddresses", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetItemPrivateIPAddresses(int actorId, int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetItemPrivateIPAddresses", parameters.ToArray());
            return result;
        }

        public int AddItemPrivateIPAddress(int actorId, int ItemID, string ipAddress)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@IpAddress", (object)ipAddress ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddItemPrivateIPAddress", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int SetItemPrivatePrimaryIPAddress(int actorId, int ItemID, int privateAddressId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@PrivateAddressId", privateAddressId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetItemPrivatePrimaryIPAddress", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int DeleteItemPrivateIPAddress(int actorId, int ItemID, int privateAddressId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), new SqlParameter("@PrivateAddressId", privateAddressId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteItemPrivateIPAddress", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int DeleteItemPrivateIPAddresses(int actorId, int ItemID)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@ItemID", ItemID), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteItemPrivateIPAddresses", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetLocationsIPAddresses(int packageId, int orgId, int poolId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@OrgID", orgId), new SqlParameter("@PoolID", poolId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Recursive", recursive), new SqlParameter("@LocationID", locationId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLocationsIPAddresses", parameters.ToArray());
            return result;
        }

        public PackageIPAddress GetLocationIPAddressByExternalIP(int packageId, int orgId, string externalIP)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageID", packageId), new SqlParameter("@OrgID", orgId), new SqlParameter("@ExternalIP", (object)externalIP ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLocationIPAddressByExternalIP", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<PackageIPAddress>(table.Rows[0]);
        }

        public void DeallocatePackageIPAddress(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeallocatePackageIPAddress", parameters.ToArray());
        }

        public void AddBlackBerryUser(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddBlackBerryUser", parameters.ToArray());
        }

        public bool CheckBlackBerryUserExists(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckBlackBerryUserExists", parameters.ToArray()));
            return result;
        }

        public IDataReader GetBlackBerryUsers(int ItemID, string sortColumn, string sortDirection, string name, string email, int startRow, int count)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@SortDirection", (object)sortDirection ?? DBNull.Value), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@Count", count) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBlackBerryUsers", parameters.ToArray());
            return result;
        }

        public int GetBlackBerryUsersCount(int ItemID, string name, string email)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetBlackBerryUsersCount", parameters.ToArray()));
            return result;
        }

        public void DeleteBlackBerryUser(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteBlackBerryUser", parameters.ToArray());
        }

        public void AddOCSUser(int AccountID, string instanceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@InstanceId", (object)instanceId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddOCSUser", parameters.ToArray());
        }

        public bool CheckOCSUserExists(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckOCSUserExists", parameters.ToArray()));
            return result;
        }

        public IDataReader GetOCSUsers(int ItemID, string sortColumn, string sortDirection, string name, string email, int startRow, int count)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@SortDirection", (object)sortDirection ?? DBNull.Value), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@Count", count) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOCSUsers", parameters.ToArray());
            return result;
        }

        public int GetOCSUsersCount(int ItemID, string name, string email)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Email", (object)email ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOCSUsersCount", parameters.ToArray()));
            return result;
        }

        public void DeleteOCSUser(string instanceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@InstanceId", (object)instanceId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteOCSUser", parameters.ToArray());
        }

        public string GetOCSUserInstanceID(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOCSUserInstanceID", parameters.ToArray()));
            return result;
        }

        public int AddSSLRequest(int actorId, int packageId, int siteID, int userID, string friendlyname, string hostname, string csr, int csrLength, string distinguishedName, bool isRenewal, int previousID)
        {
            var outSSLID = new SqlParameter("@SSLID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@WebSiteID", siteID), new SqlParameter("@UserID", userID), new SqlParameter("@FriendlyName", (object)friendlyname ?? DBNull.Value), new SqlParameter("@HostName", (object)hostname ?? DBNull.Value), new SqlParameter("@CSR", (object)csr ?? DBNull.Value), new SqlParameter("@CSRLength", csrLength), new SqlParameter("@DistinguishedName", (object)distinguishedName ?? DBNull.Value), new SqlParameter("@IsRenewal", isRenewal), new SqlParameter("@PreviousId", previousID), outSSLID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddSSLRequest", parameters.ToArray());
            return ToValue<int>(outSSLID.Value);
        }

        public void CompleteSSLRequest(int actorId, int packageId, int id, string certificate, string distinguishedName, string serialNumber, byte[] hash, DateTime validFrom, DateTime expiryDate)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@ID", id), new SqlParameter("@Certificate", (object)certificate ?? DBNull.Value), new SqlParameter("@DistinguishedName", (object)distinguishedName ?? DBNull.Value), new SqlParameter("@SerialNumber", (object)serialNumber ?? DBNull.Value), new SqlParameter("@Hash", (object)hash ?? DBNull.Value), new SqlParameter("@ValidFrom", validFrom), new SqlParameter("@ExpiryDate", expiryDate) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CompleteSSLRequest", parameters.ToArray());
        }

        public void AddPFX(int actorId, int packageId, int siteID, int userID, string hostname, string friendlyName, string distinguishedName, int csrLength, string serialNumber, DateTime validFrom, DateTime expiryDate, bool isLetsEncryptCertificate, string SAN, byte[] hash)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@SiteID", siteID), new SqlParameter("@UserID", userID), new SqlParameter("@Hostname", (object)hostname ?? DBNull.Value), new SqlParameter("@FriendlyName", (object)friendlyName ?? DBNull.Value), new SqlParameter("@DistinguishedName", (object)distinguishedName ?? DBNull.Value), new SqlParameter("@CsrLength", csrLength), new SqlParameter("@SerialNumber", (object)serialNumber ?? DBNull.Value), new SqlParameter("@ValidFrom", validFrom), new SqlParameter("@ExpiryDate", expiryDate), new SqlParameter("@IsLetsEncryptCertificate", isLetsEncryptCertificate), new SqlParameter("@SAN", (object)SAN ?? DBNull.Value), new SqlParameter("@Hash", (object)hash ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPFX", parameters.ToArray());
        }

        public void UpdateSslHash(int id, byte[] hash)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@Hash", (object)hash ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateSslHash", parameters.ToArray());
        }

        public DataSet GetSSL(int actorId, int packageId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSSL", parameters.ToArray());
            return result;
        }

        public DataSet GetCertificatesForSite(int actorId, int packageId, int siteId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@WebSiteID", siteId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificatesForSite", parameters.ToArray());
            return result;
        }

        public DataSet GetPendingCertificates(int actorId, int packageId, int id, bool recursive)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", packageId), new SqlParameter("@Id", id), new SqlParameter("@Recursive", recursive) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPendingCertificates", parameters.ToArray());
            return result;
        }

        public IDataReader GetSSLCertificateByID(int actorId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSSLCertificateByID", parameters.ToArray());
            return result;
        }

        public int CheckSSL(int siteID, bool renewal)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SiteID", siteID), new SqlParameter("@Renewal", renewal) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckSSL", parameters.ToArray()));
            return result;
        }

        public IDataReader GetSiteCert(int actorId, int siteID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@SiteID", siteID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSiteCert", parameters.ToArray());
            return result;
        }

        public void DeleteCertificate(int actorId, int packageId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", packageId), new SqlParameter("@id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteCertificate", parameters.ToArray());
        }

        public bool CheckSSLExistsForWebsite(int siteId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SiteId", siteId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckSSLExistsForWebsite", parameters.ToArray()));
            return result;
        }

        public void AddLyncUser(int AccountID, int lyncUserPlanId, string sipAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@LyncUserPlanId", lyncUserPlanId), new SqlParameter("@SipAddress", (object)sipAddress ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddLyncUser", parameters.ToArray());
        }

        public void UpdateLyncUser(int AccountID, string sipAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@SipAddress", (object)sipAddress ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateLyncUser", parameters.ToArray());
        }

        public bool CheckLyncUserExists(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckLyncUserExists", parameters.ToArray()));
            return result;
        }

        public bool LyncUserExists(int AccountID, string sipAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@SipAddress", (object)sipAddress ?? DBNull.Value) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "LyncUserExists", parameters.ToArray()));
            return result;
        }

        public IDataReader GetLyncUsers(int actorid, int itemId, string sortColumn, string sortDirection, int startRow, int count)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Actorid", actorid), new SqlParameter("@ItemId", itemId), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@SortDirection", (object)sortDirection ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@Count", count) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLyncUsers", parameters.ToArray());
            return result;
        }

        public IDataReader GetLyncUsersByPlanId(int ItemID, int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@PlanId", planId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLyncUsersByPlanId", parameters.ToArray());
            return result;
        }

        public int GetLyncUsersCount(int actorid, int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Actorid", actorid), new SqlParameter("@ItemId", itemId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLyncUsersCount", parameters.ToArray()));
            return result;
        }

        public void DeleteLyncUser(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteLyncUser", parameters.ToArray());
        }

        public int AddLyncUserPlan(int ItemID, LyncUserPlan lyncUserPlan)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), returnValue };
            AddObjectParameters(parameters, lyncUserPlan, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddLyncUserPlan", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateLyncUserPlan(int ItemID, LyncUserPlan lyncUserPlan)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            AddObjectParameters(parameters, lyncUserPlan, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateLyncUserPlan", parameters.ToArray());
        }

        public void DeleteLyncUserPlan(int lyncUserPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LyncUserPlanId", lyncUserPlanId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteLyncUserPlan", parameters.ToArray());
        }

        public IDataReader GetLyncUserPlan(int lyncUserPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LyncUserPlanId", lyncUserPlanId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLyncUserPlan", parameters.ToArray());
            return result;
        }

        public IDataReader GetLyncUserPlans(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLyncUserPlans", parameters.ToArray());
            return result;
        }

        public void SetOrganizationDefaultLyncUserPlan(int ItemID, int lyncUserPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@LyncUserPlanId", lyncUserPlanId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetOrganizationDefaultLyncUserPlan", parameters.ToArray());
        }

        public IDataReader GetLyncUserPlanByAccountId(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetLyncUserPlanByAccountId", parameters.ToArray());
            return result;
        }

        public void SetLyncUserLyncUserplan(int AccountID, int lyncUserPlanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@LyncUserPlanId", lyncUserPlanId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetLyncUserLyncUserplan", parameters.ToArray());
        }

        public IDataReader GetSkypeOnlineUserPlan(int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PlanId", planId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSkypeOnlineUserPlan", parameters.ToArray());
            return result;
        }

        public IDataReader GetSkypeOnlineUserPlans(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSkypeOnlineUserPlans", parameters.ToArray());
            return result;
        }

        public int AddSkypeOnlineUserPlan(int ItemID, SkypeOnlineUserPlan plan)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), returnValue };
            AddObjectParameters(parameters, plan, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddSkypeOnlineUserPlan", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetSkypeOnlineUsersByPlanId(int ItemID, int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@PlanId", planId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSkypeOnlineUsersByPlanId", parameters.ToArray());
            return result;
        }

        public void UpdateSkypeOnlineUserPlan(int ItemID, SkypeOnlineUserPlan plan)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            AddObjectParameters(parameters, plan, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateSkypeOnlineUserPlan", parameters.ToArray());
        }

        public void DeleteSkypeOnlineUserPlan(int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PlanId", planId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteSkypeOnlineUserPlan", parameters.ToArray());
        }

        public void SetSkypeOnlineUserSkypeOnlineUserPlan(int AccountID, int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@PlanId", planId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetSkypeOnlineUserSkypeOnlineUserPlan", parameters.ToArray());
        }

        public IDataReader GetSkypeOnlineUserPlanByAccountId(int accountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", accountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSkypeOnlineUserPlanByAccountId", parameters.ToArray());
            return result;
        }

        public void SetOrganizationDefaultSkypeOnlineUserPlan(int ItemID, int planId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@PlanId", planId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetOrganizationDefaultSkypeOnlineUserPlan", parameters.ToArray());
        }

        public int GetPackageIdByName(string Name)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Name", (object)Name ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageIdByName", parameters.ToArray()));
            return result;
        }

        public IDataReader GetAllSslCertificatesToRenew(int daysBeforeExpiry, bool onlyLetsEncrypt)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DaysBeforeExpiry", daysBeforeExpiry), new SqlParameter("@OnlyLetsEncrypt", onlyLetsEncrypt) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllSslCertificatesToRenew", parameters.ToArray());
            return result;
        }

        public void GetHeliconZooProviderAndGroup(string providerName, out int providerId, out int groupId)
        {
            var pProviderId = new SqlParameter("@ProviderId", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var pGroupId = new SqlParameter("@GroupId", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ProviderName", (object)providerName ?? DBNull.Value), pProviderId, pGroupId };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetHeliconZooProviderAndGroup", parameters.ToArray());
            providerId = ToValue<int>(pProviderId.Value);
            groupId = ToValue<int>(pGroupId.Value);
        }

        public IDataReader GetHeliconZooQuotas(int providerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ProviderId", providerId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetHeliconZooQuotas", parameters.ToArray());
            return result;
        }

        public void RemoveHeliconZooQuota(int groupId, string engineName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupId", groupId), new SqlParameter("@EngineName", (object)engineName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveHeliconZooQuota", parameters.ToArray());
        }

        public void AddHeliconZooQuota(int groupId, int quotaId, string engineName, string engineDescription, int quotaOrder)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@GroupId", groupId), new SqlParameter("@QuotaId", quotaId), new SqlParameter("@EngineName", (object)engineName ?? DBNull.Value), new SqlParameter("@EngineDescription", (object)engineDescription ?? DBNull.Value), new SqlParameter("@QuotaOrder", quotaOrder) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddHeliconZooQuota", parameters.ToArray());
        }

        public IDataReader GetEnabledHeliconZooQuotasForPackage(int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetEnabledHeliconZooQuotasForPackage", parameters.ToArray());
            return result;
        }

        public int GetServiceIdForProviderIdAndPackageId(int providerId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ProviderId", providerId), new SqlParameter("@PackageId", packageId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServiceIdForProviderIdAndPackageId", parameters.ToArray()));
            return result;
        }

        public int GetServerIdForPackage(int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServerIdForPackage", parameters.ToArray()));
            return result;
        }

        public int AddWebDavAccessToken(WebDavAccessToken accessToken)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, accessToken, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddWebDavAccessToken", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void DeleteExpiredWebDavAccessTokens()
        {
            var parameters = new List<SqlParameter>();
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExpiredWebDavAccessTokens", parameters.ToArray());
        }

        public IDataReader GetWebDavAccessTokenById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetWebDavAccessTokenById", parameters.ToArray());
            return result;
        }

        public IDataReader GetWebDavAccessTokenByAccessToken(Guid accessToken)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessToken", accessToken) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetWebDavAccessTokenByAccessToken", parameters.ToArray());
            return result;
        }

        public void SetAccountToStorageSpaceFolder(int folderId, int? accountId, FolderType folderType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", folderId), new SqlParameter("@AccountId", (object)accountId ?? DBNull.Value), new SqlParameter("@FolderType", folderType) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetAccountToStorageSpaceFolder", parameters.ToArray());
        }

        public IDataReader GetStorageSpaceFoldersByAccountId(int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceFoldersByAccountId", parameters.ToArray());
            return result;
        }

        public DataSet GetEnterpriseFoldersPaged(int ItemID, FolderType? folderType, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@FolderType", (object)folderType ?? DBNull.Value), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetEnterpriseFoldersPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetEnterpriseFoldersFast(int ItemID, FolderType? folderType)
        {
            // Migration4509 drops the procedure GetEnterpriseFoldersFast: its query (Migration2273) runs here, an item id of 0
            // reading every item's folders, the rows in the second table as the procedure gave them.
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@FolderType", (object)folderType ?? DBNull.Value) };
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, @"EXEC OpenCYNEDEXKey
SELECT 0
SELECT ssf.ID, ssf.StorageSpaceId, ssf.ItemID, ssf.Name, [Path] = dbo.NewFieldDecrypt(ssf.Path), UncPath = dbo.NewFieldDecrypt(ssf.UncPath),
    ssf.FsrmQuotaType, ssf.FsrmQuotaSizeBytes, ssf.Domain, ssf.AccountID, ssf.FolderType, ssf.AdministratorEmail, ssf.LimitPercent
FROM StorageSpaceFolders AS ssf
WHERE (@ItemID = 0 OR ssf.ItemID = @ItemID) AND (@FolderType IS NULL OR ssf.FolderType = @FolderType)
EXEC CloseCYNEDEXKey", parameters.ToArray());
        }

        public StorageSpaceFolder GetEnterpriseFolder(int ItemID, string folderName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@FolderName", (object)folderName ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetEnterpriseFolder", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<StorageSpaceFolder>(table.Rows[0]);
        }

        public IDataReader GetWebDavPortalUserSettingsByAccountId(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetWebDavPortalUserSettingsByAccountId", parameters.ToArray());
            return result;
        }

        public int AddWebDavPortalUsersSettings(int AccountID, string settings)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@Settings", (object)settings ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddWebDavPortalUsersSettings", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateWebDavPortalUsersSettings(int AccountID, string settings)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@Settings", (object)settings ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateWebDavPortalUsersSettings", parameters.ToArray());
        }

        public void DeleteAllEnterpriseFolderOwaUsers(int folderId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", folderId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteAllEnterpriseFolderOwaUsers", parameters.ToArray());
        }

        public int AddEnterpriseFolderOwaUser(int folderId, int AccountID)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", folderId), new SqlParameter("@AccountID", AccountID), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddEnterpriseFolderOwaUser", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetEnterpriseFolderOwaUsers(int folderId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", folderId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetEnterpriseFolderOwaUsers", parameters.ToArray());
            return result;
        }

        public IDataReader GetUserEnterpriseFolderWithOwaEditPermission(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserEnterpriseFolderWithOwaEditPermission", parameters.ToArray());
            return result;
        }

        public IDataReader GetSupportServiceLevels()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSupportServiceLevels", parameters.ToArray());
            return result;
        }

        public int AddSupportServiceLevel(string levelName, string levelDescription, string color = "FFFFFF")
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelName", (object)levelName ?? DBNull.Value), new SqlParameter("@LevelDescription", (object)levelDescription ?? DBNull.Value), new SqlParameter("@Color", (object)color ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddSupportServiceLevel", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateSupportServiceLevel(int levelID, string levelName, string levelDescription, string color = "FFFFFF", string connectWiseContactTypeName = null, bool connectWiseContactsSyncDisabled = false, bool enforceLicenseAssignment = false)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelID", levelID), new SqlParameter("@LevelName", (object)levelName ?? DBNull.Value), new SqlParameter("@LevelDescription", (object)levelDescription ?? DBNull.Value), new SqlParameter("@Color", (object)color ?? DBNull.Value), new SqlParameter("@ConnectWiseContactTypeName", (object)connectWiseContactTypeName ?? DBNull.Value), new SqlParameter("@ConnectWiseContactsSyncDisabled", connectWiseContactsSyncDisabled), new SqlParameter("@EnforceLicenseAssignment", enforceLicenseAssignment) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateSupportServiceLevel", parameters.ToArray());
        }

        public void DeleteSupportServiceLevel(int levelID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelID", levelID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteSupportServiceLevel", parameters.ToArray());
        }

        public IDataReader GetSupportServiceLevel(int levelID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelID", levelID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSupportServiceLevel", parameters.ToArray());
            return result;
        }

        public bool CheckServiceLevelUsage(int levelID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelID", levelID) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckServiceLevelUsage", parameters.ToArray()));
            return result;
        }

        public bool AnyStorageSpaceFolderBySpaceId(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AnyStorageSpaceFolderBySpaceId", parameters.ToArray()));
            return result;
        }

        public List<StorageSpaceFolder> GetStorageSpaceFolderBySpaceId(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceFolderBySpaceId", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<StorageSpaceFolder>(r)).ToList();
        }

        public void DeleteStorageSpaceFolderBySpaceId(int storageSpaceId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@StorageSpaceId", storageSpaceId), new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteStorageSpaceFolderBySpaceId", parameters.ToArray());
        }

        public DataSet GetStorageSpaceLevelsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceLevelsPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetStorageSpaceLevelById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceLevelById", parameters.ToArray());
            return result;
        }

        public int UpdateStorageSpaceLevel(StorageSpaceLevel level)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, level, new[] { "ID", "name", "Description" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateStorageSpaceLevel", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int InsertStorageSpaceLevel(StorageSpaceLevel level)
        {
            var outID = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { outID };
            AddObjectParameters(parameters, level, new[] { "name", "Description" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "InsertStorageSpaceLevel", parameters.ToArray());
            return ToValue<int>(outID.Value);
        }

        public void RemoveStorageSpaceLevel(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveStorageSpaceLevel", parameters.ToArray());
        }

        public IDataReader GetStorageSpaceLevelResourceGroups(int levelId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelId", levelId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceLevelResourceGroups", parameters.ToArray());
            return result;
        }

        public void RemoveStorageSpaceLevelResourceGroups(int levelId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelId", levelId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveStorageSpaceLevelResourceGroups", parameters.ToArray());
        }

        public void AddStorageSpaceLevelResourceGroup(int levelId, int groupId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelId", levelId), new SqlParameter("@GroupId", groupId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddStorageSpaceLevelResourceGroup", parameters.ToArray());
        }

        public DataSet GetStorageSpacesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpacesPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetStorageSpaceById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceById", parameters.ToArray());
            return result;
        }

        public IDataReader GetStorageSpaceByServiceAndPath(int serverId, string path)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@Path", (object)path ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceByServiceAndPath", parameters.ToArray());
            return result;
        }

        public int UpdateStorageSpace(StorageSpace space)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, space, new[] { "ID", "name", "ServiceId", "LevelID", "Path", "FsrmQuotaType", "FsrmQuotaSizeBytes", "IsDisabled", "UncPath" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateStorageSpace", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int InsertStorageSpace(StorageSpace space)
        {
            var outID = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { outID };
            AddObjectParameters(parameters, space, new[] { "name", "ServiceId", "LevelID", "Path", "FsrmQuotaType", "FsrmQuotaSizeBytes", "IsDisabled", "UncPath", "VolumeId" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "InsertStorageSpace", parameters.ToArray());
            return ToValue<int>(outID.Value);
        }

        public void RemoveStorageSpace(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveStorageSpace", parameters.ToArray());
        }

        public DataSet GetStorageSpacesByLevelId(int levelId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelID", levelId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpacesByLevelId", parameters.ToArray());
            return result;
        }

        public IDataReader GetStorageSpacesByResourceGroupName(string groupName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ResourceGroupName", (object)groupName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpacesByResourceGroupName", parameters.ToArray());
            return result;
        }

        public int CreateStorageSpaceFolder(string name, int storageSpaceId, string path, string uncPath, QuotaType quotaType, long fsrmQuotaSizeBytes, string domain, int itemId, int? accountId, FolderType folderType)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@StorageSpaceId", storageSpaceId), new SqlParameter("@Path", (object)path ?? DBNull.Value), new SqlParameter("@UncPath", (object)uncPath ?? DBNull.Value), new SqlParameter("@QuotaType", quotaType), new SqlParameter("@FsrmQuotaSizeBytes", fsrmQuotaSizeBytes), new SqlParameter("@Domain", (object)domain ?? DBNull.Value), new SqlParameter("@ItemId", itemId), new SqlParameter("@AccountId", (object)accountId ?? DBNull.Value), new SqlParameter("@FolderType", folderType), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CreateStorageSpaceFolder", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int UpdateStorageSpaceFolder(int id, string folderName, int storageSpaceId, string path, string uncPath, QuotaType type, long fsrmQuotaSizeBytes, string administratorEmail, int? limitPercent, string domain, int itemId, int? accountId, FolderType folderType)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@FolderName", (object)folderName ?? DBNull.Value), new SqlParameter("@StorageSpaceId", storageSpaceId), new SqlParameter("@Path", (object)path ?? DBNull.Value), new SqlParameter("@UncPath", (object)uncPath ?? DBNull.Value), new SqlParameter("@Type", type), new SqlParameter("@FsrmQuotaSizeBytes", fsrmQuotaSizeBytes), new SqlParameter("@AdministratorEmail", (object)administratorEmail ?? DBNull.Value), new SqlParameter("@LimitPercent", (object)limitPercent ?? DBNull.Value), new SqlParameter("@Domain", (object)domain ?? DBNull.Value), new SqlParameter("@ItemId", itemId), new SqlParameter("@AccountId", (object)accountId ?? DBNull.Value), new SqlParameter("@FolderType", folderType), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateStorageSpaceFolder", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetStorageSpaceFoldersByStorageSpaceId(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceFoldersByStorageSpaceId", parameters.ToArray());
            return result;
        }

        public IDataReader GetStorageSpaceFolderById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageSpaceFolderById", parameters.ToArray());
            return result;
        }

        public void RemoveStorageSpaceFolder(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveStorageSpaceFolder", parameters.ToArray());
        }

        public MigrationFolderStage GetStorageMigrationFolder(int folderId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", folderId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageMigrationFolder", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<MigrationFolderStage>(table.Rows[0]);
        }

        public List<MigrationFolderStage> GetStorageMigrationFolders()
        {
            // Folder id 0 asks the procedure for every folder.
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", 0) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStorageMigrationFolders", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<MigrationFolderStage>(r)).ToList();
        }

        public void AddStorageMigrationFolder(int folderId, int storageSpaceId, string domain)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", folderId), new SqlParameter("@StorageSpaceId", storageSpaceId), new SqlParameter("@Domain", (object)domain ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddStorageMigrationFolder", parameters.ToArray());
        }

        public void DeleteStorageMigrationFolder(int folderId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@FolderId", folderId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteStorageMigrationFolder", parameters.ToArray());
        }

        public List<PackageServiceInfo> GetUserWebServices(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserWebServices", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<PackageServiceInfo>(r)).ToList();
        }

        public IDataReader GetRdsServerSettings(int serverId, string settingsName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRdsServerSettings", parameters.ToArray());
            return result;
        }

        public void UpdateRdsServerSettings(int serverId, string settingsName, string xml)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@SettingsName", (object)settingsName ?? DBNull.Value), new SqlParameter("@Xml", (object)xml ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRdsServerSettings", parameters.ToArray());
        }

        public int AddRdsCertificate(int serviceId, string content, byte[] hash, string fileName, DateTime? validFrom, DateTime? expiryDate)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId), new SqlParameter("@Content", (object)content ?? DBNull.Value), new SqlParameter("@Hash", (object)hash ?? DBNull.Value), new SqlParameter("@FileName", (object)fileName ?? DBNull.Value), new SqlParameter("@ValidFrom", (object)validFrom ?? DBNull.Value), new SqlParameter("@ExpiryDate", (object)expiryDate ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRdsCertificate", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetRdsCertificateByServiceId(int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRdsCertificateByServiceId", parameters.ToArray());
            return result;
        }

        public IDataReader GetProfileDiskByCollectionId(int collectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CollectionId", collectionId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetProfileDiskByCollectionId", parameters.ToArray());
            return result;
        }

        public void DeleteProfileDiskByCollectionId(int collectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CollectionId", collectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteProfileDiskByCollectionId", parameters.ToArray());
        }

        public int AddRdsProfileDisk(RdsCollectionProfileDisk profileDisk)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, profileDisk, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRdsProfileDisk", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateRdsProfileDisk(RdsCollectionProfileDisk profileDisk)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, profileDisk, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRdsProfileDisk", parameters.ToArray());
        }

        public IDataReader GetRdsCollectionSettingsByCollectionId(int collectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RDSCollectionID", collectionId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRdsCollectionSettingsByCollectionId", parameters.ToArray());
            return result;
        }

        public int AddRdsCollectionSettings(RdsCollectionSettings settings)
        {
            var outRDSCollectionSettingsID = new SqlParameter("@RDSCollectionSettingsID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { outRDSCollectionSettingsID };
            AddObjectParameters(parameters, settings, new[] { "RDSCollectionID", "DisconnectedSessionLimitMin", "ActiveSessionLimitMin", "IdleSessionLimitMin", "BrokenConnectionAction", "AutomaticReconnectionEnabled", "TemporaryFoldersDeletedOnExit", "TemporaryFoldersPerSession", "ClientDeviceRedirectionOptions", "ClientPrinterRedirected", "ClientPrinterAsDefault", "RDEasyPrintDriverEnabled", "MaxRedirectedMonitors", "SecurityLayer", "EncryptionLevel", "AuthenticateUsingNLA", "DuoSecurity" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRdsCollectionSettings", parameters.ToArray());
            return ToValue<int>(outRDSCollectionSettingsID.Value);
        }

        public void UpdateRDSCollectionSettings(RdsCollectionSettings settings)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, settings, new[] { "ID", "RDSCollectionID", "DisconnectedSessionLimitMin", "ActiveSessionLimitMin", "IdleSessionLimitMin", "BrokenConnectionAction", "AutomaticReconnectionEnabled", "TemporaryFoldersDeletedOnExit", "TemporaryFoldersPerSession", "ClientDeviceRedirectionOptions", "ClientPrinterRedirected", "ClientPrinterAsDefault", "RDEasyPrintDriverEnabled", "MaxRedirectedMonitors", "SecurityLayer", "EncryptionLevel", "AuthenticateUsingNLA", "DuoSecurity" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRDSCollectionSettings", parameters.ToArray());
        }

        public void UpdateRDSCollectionSettings(int id, int rdsCollectionId, int disconnectedSessionLimitMin, int activeSessionLimitMin, int idleSessionLimitMin, string brokenConnectionAction, bool automaticReconnectionEnabled, bool temporaryFoldersDeletedOnExit, bool temporaryFoldersPerSession, string clientDeviceRedirectionOptions, bool ClientPrinterRedirected, bool clientPrinterAsDefault, bool rdEasyPrintDriverEnabled, int maxRedirectedMonitors, string securityLayer, string encryptionLevel, bool authenticateUsingNLA, bool duoSecurity)
        {
            UpdateRDSCollectionSettings(new RdsCollectionSettings { Id = id, RdsCollectionId = rdsCollectionId, DisconnectedSessionLimitMin = disconnectedSessionLimitMin, ActiveSessionLimitMin = activeSessionLimitMin, IdleSessionLimitMin = idleSessionLimitMin, BrokenConnectionAction = brokenConnectionAction, AutomaticReconnectionEnabled = automaticReconnectionEnabled, TemporaryFoldersDeletedOnExit = temporaryFoldersDeletedOnExit, TemporaryFoldersPerSession = temporaryFoldersPerSession, ClientDeviceRedirectionOptions = clientDeviceRedirectionOptions, ClientPrinterRedirected = ClientPrinterRedirected, ClientPrinterAsDefault = clientPrinterAsDefault, RDEasyPrintDriverEnabled = rdEasyPrintDriverEnabled, MaxRedirectedMonitors = maxRedirectedMonitors, SecurityLayer = securityLayer, EncryptionLevel = encryptionLevel, AuthenticateUsingNLA = authenticateUsingNLA, DuoSecurity = duoSecurity });
        }

        public void DeleteRDSCollectionSettings(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteRDSCollectionSettings", parameters.ToArray());
        }

        public IDataReader GetRDSCollectionsByItemId(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionsByItemId", parameters.ToArray());
            return result;
        }

        public IDataReader GetRDSCollectionByName(string name)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Name", (object)name ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionByName", parameters.ToArray());
            return result;
        }

        public IDataReader GetRDSCollectionById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionById", parameters.ToArray());
            return result;
        }

        public DataSet GetAllRdsCollections()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllRdsCollections", parameters.ToArray());
            return result;
        }

        public DataSet GetRDSCollectionsPaged(int ItemID, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionsPaged", parameters.ToArray());
            return result;
        }

        public int AddRDSCollection(int ItemID, string name, string description, string displayName)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@DisplayName", (object)displayName ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRDSCollection", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int GetOrganizationRdsUsersCount(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationRdsUsersCount", parameters.ToArray()));
            return result;
        }

        public int GetOrganizationRdsCollectionsCount(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationRdsCollectionsCount", parameters.ToArray()));
            return result;
        }

        public int GetOrganizationRdsServersCount(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrganizationRdsServersCount", parameters.ToArray()));
            return result;
        }

        public void UpdateRDSCollection(RdsCollection collection)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, collection, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRDSCollection", parameters.ToArray());
        }

        public void UpdateRDSCollection(int id, int ItemID, string name, string description, string displayName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@ItemID", ItemID), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@DisplayName", (object)displayName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRDSCollection", parameters.ToArray());
        }

        public void DeleteRDSServerSettings(int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteRDSServerSettings", parameters.ToArray());
        }

        public void DeleteRDSCollection(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteRDSCollection", parameters.ToArray());
        }

        public int AddRDSServer(string name, string fqdName, string description, string netBiosName, int? serverId, int? azureServiceId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@FqdName", (object)fqdName ?? DBNull.Value), new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@NetBiosName", (object)netBiosName ?? DBNull.Value), new SqlParameter("@ServerId", (object)serverId ?? DBNull.Value), new SqlParameter("@AzureServiceId", (object)azureServiceId ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRDSServer", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetRDSServersByItemId(int ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSServersByItemId", parameters.ToArray());
            return result;
        }

        public IDataReader GetRDSServersByServerId(int ItemID, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@ServerId", serverId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSServersByServerId", parameters.ToArray());
            return result;
        }

        public DataSet GetRDSServersPaged(int? ItemID, int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool ignoreItemId = false, bool ignoreRdsCollectionId = false)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", (object)ItemID ?? DBNull.Value), new SqlParameter("@CollectionId", (object)collectionId ?? DBNull.Value), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@IgnoreItemId", ignoreItemId), new SqlParameter("@IgnoreRdsCollectionId", ignoreRdsCollectionId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSServersPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetRDSCollectionUsersPaged(int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RDSCollectionId", (object)collectionId ?? DBNull.Value), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionUsersPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetRDSLocalAdminsPaged(int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RDSCollectionId", (object)collectionId ?? DBNull.Value), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSLocalAdminsPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetRDSServerById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSServerById", parameters.ToArray());
            return result;
        }

        public IDataReader GetRDSServersByCollectionId(int collectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CollectionId", collectionId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSServersByCollectionId", parameters.ToArray());
            return result;
        }

        public void DeleteRDSServer(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteRDSServer", parameters.ToArray());
        }

        public void RDSCollectionUsersMarkForDeletion(int accountId, int rdsCollectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId), new SqlParameter("@RdsCollectionId", rdsCollectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RDSCollectionUsersMarkForDeletion", parameters.ToArray());
        }

        public void RDSLocalAdminsMarkForDeletion(int accountId, int rdsCollectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId), new SqlParameter("@RdsCollectionId", rdsCollectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RDSLocalAdminsMarkForDeletion", parameters.ToArray());
        }

        public void RemoveMarkedRDSCollectionUsers(int rdsCollectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveMarkedRDSCollectionUsers", parameters.ToArray());
        }

        public void RemoveMarkedRDSLocalAdmins(int rdsCollectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveMarkedRDSLocalAdmins", parameters.ToArray());
        }

        public void RDSCollectionUsersResetParams(int collectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CollectionId", collectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RDSCollectionUsersResetParams", parameters.ToArray());
        }

        public void RDSCollectionUsersResetLocalAdmins(int collectionId, bool onSave)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RDSCollectionId", collectionId), new SqlParameter("@OnSave", onSave) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RDSCollectionUsersResetLocalAdmins", parameters.ToArray());
        }

        public void UpdateRDSServer(RdsServer server)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, server, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRDSServer", parameters.ToArray());
        }

        public void UpdateRDSServer(int id, int? ItemID, string name, string fqdName, string description, int? rdsCollectionId, bool connectionEnabled, int? serverId, int? azureServiceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@ItemID", (object)ItemID ?? DBNull.Value), new SqlParameter("@Name", (object)name ?? DBNull.Value), new SqlParameter("@FqdName", (object)fqdName ?? DBNull.Value), new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@RdsCollectionId", (object)rdsCollectionId ?? DBNull.Value), new SqlParameter("@ConnectionEnabled", connectionEnabled), new SqlParameter("@ServerId", (object)serverId ?? DBNull.Value), new SqlParameter("@AzureServiceId", (object)azureServiceId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRDSServer", parameters.ToArray());
        }

        public DataSet GetRDSServerChocoApplicationsPaged(int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, ChocoOperationType? operationType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@OperationType", (object)operationType ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSServerChocoApplicationsPaged", parameters.ToArray());
            return result;
        }

        public DataSet GetRDSCollectionChocoApplicationsPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, ChocoOperationType? operationType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CollectionId", collectionId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@OperationType", (object)operationType ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionChocoApplicationsPaged", parameters.ToArray());
            return result;
        }

        public void AddChocoPackageToRDSServer(int serverId, ChocoPackage package)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId) };
            AddObjectParameters(parameters, package, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddChocoPackageToRDSServer", parameters.ToArray());
        }

        public void RemoveChocoPackageFromRDSServer(int serverId, int packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@PackageId", packageId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveChocoPackageFromRDSServer", parameters.ToArray());
        }

        public void UpdateChocoPackageForRdsServer(int serverId, ChocoPackage package)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId) };
            AddObjectParameters(parameters, package, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateChocoPackageForRdsServer", parameters.ToArray());
        }

        public bool CheckChocoPackageOnServer(int packageId, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PackageId", packageId), new SqlParameter("@ServerId", serverId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckChocoPackageOnServer", parameters.ToArray()));
            return result;
        }

        public void AddRDSServerToCollection(int serverId, int rdsCollectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId), new SqlParameter("@RdsCollectionId", rdsCollectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRDSServerToCollection", parameters.ToArray());
        }

        public void AddRDSServerToOrganization(int ItemID, int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@ServerId", serverId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRDSServerToOrganization", parameters.ToArray());
        }

        public void RemoveRDSServerFromOrganization(int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveRDSServerFromOrganization", parameters.ToArray());
        }

        public void RemoveRDSServerFromCollection(int serverId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServerId", serverId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveRDSServerFromCollection", parameters.ToArray());
        }

        public IDataReader GetRDSCollectionUsersByRDSCollectionId(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionUsersByRDSCollectionId", parameters.ToArray());
            return result;
        }

        public void AddRDSUserToRDSCollection(int rdsCollectionId, int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId), new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRDSUserToRDSCollection", parameters.ToArray());
        }

        public void AddLocalAdminToRDSCollection(int rdsCollectionId, int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId), new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddLocalAdminToRDSCollection", parameters.ToArray());
        }

        public void UpdateRdsLocalAdmins(int rdsCollectionId, string accountIds)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId), new SqlParameter("@AccountIds", (object)accountIds ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRdsLocalAdmins", parameters.ToArray());
        }

        public void RemoveRDSUserFromRDSCollection(int rdsCollectionId, int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId), new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveRDSUserFromRDSCollection", parameters.ToArray());
        }

        public bool CheckRDSUserExists(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CheckRDSUserExists", parameters.ToArray()));
            return result;
        }

        public IDataReader GetRDPSettings()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDPSettings", parameters.ToArray());
            return result;
        }

        public IDataReader GetRdsCollectionCustomSettingsByCollectionId(int collectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CollectionId", collectionId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRdsCollectionCustomSettingsByCollectionId", parameters.ToArray());
            return result;
        }

        public void RemoveRDSCollectionCustomSettings(int rdsCollectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveRDSCollectionCustomSettings", parameters.ToArray());
        }

        public void AddRDSCollectionCustomSetting(int rdsCollectionId, int rdpSettingId, string value)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId), new SqlParameter("@RdpSettingId", rdpSettingId), new SqlParameter("@Value", (object)value ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRDSCollectionCustomSetting", parameters.ToArray());
        }

        public void UpdateRDPSetting(int id, string value, bool hideSetting)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@Value", (object)value ?? DBNull.Value), new SqlParameter("@HideSetting", hideSetting) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateRDPSetting", parameters.ToArray());
        }

        public IDataReader GetRDSCollectionIdsByAccountId(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSCollectionIdsByAccountId", parameters.ToArray());
            return result;
        }

        public IDataReader GetChocoSources()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetChocoSources", parameters.ToArray());
            return result;
        }

        public DataSet GetChocoSourcesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, ChocoPackageStatus? status)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@Status", (object)status ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetChocoSourcesPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetChocoSource(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetChocoSource", parameters.ToArray());
            return result;
        }

        public int AddChocoSource(ChocoSource source)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, source, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddChocoSource", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateChocoSource(ChocoSource source)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, source, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateChocoSource", parameters.ToArray());
        }

        public void RemoveChocoSource(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveChocoSource", parameters.ToArray());
        }

        public IDataReader GetChocoPackage(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetChocoPackage", parameters.ToArray());
            return result;
        }

        public IDataReader GetChocoPackages(int sourceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SourceId", sourceId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetChocoPackages", parameters.ToArray());
            return result;
        }

        public int AddChocoPackage(ChocoPackage package)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, package, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddChocoPackage", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void UpdateChocoPackage(ChocoPackage package)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, package, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateChocoPackage", parameters.ToArray());
        }

        public IDataReader GetAllPackages()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllPackages", parameters.ToArray());
            return result;
        }

        public IDataReader GetDomainDnsRecords(int actorId, int domainId, DnsRecordType recordType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@DomainID", domainId), new SqlParameter("@RecordType", recordType) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainDnsRecords", parameters.ToArray());
            return result;
        }

        public IDataReader GetDomainAllDnsRecords(int actorId, int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@DomainID", domainId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainAllDnsRecords", parameters.ToArray());
            return result;
        }

        public void AddDomainDnsRecord(DnsRecordInfo domainDnsRecord)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, domainDnsRecord, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDomainDnsRecord", parameters.ToArray());
        }

        public IDataReader GetScheduleTaskEmailTemplate(string taskId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TaskId", (object)taskId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetScheduleTaskEmailTemplate", parameters.ToArray());
            return result;
        }

        public void DeleteDomainDnsRecord(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDomainDnsRecord", parameters.ToArray());
        }

        public void UpdateDomainCreationDate(int domainId, DateTime date)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId), new SqlParameter("@Date", date) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomainCreationDate", parameters.ToArray());
        }

        public void UpdateDomainExpirationDate(int domainId, DateTime date)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId), new SqlParameter("@Date", date) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomainExpirationDate", parameters.ToArray());
        }

        public void UpdateDomainLastUpdateDate(int domainId, DateTime date)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId), new SqlParameter("@Date", date) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomainLastUpdateDate", parameters.ToArray());
        }

        public void UpdateDomainDates(int domainId, DateTime? domainCreationDate, DateTime? domainExpirationDate, DateTime? domainLastUpdateDate)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId), new SqlParameter("@DomainCreationDate", (object)domainCreationDate ?? DBNull.Value), new SqlParameter("@DomainExpirationDate", (object)domainExpirationDate ?? DBNull.Value), new SqlParameter("@DomainLastUpdateDate", (object)domainLastUpdateDate ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomainDates", parameters.ToArray());
        }

        public void UpdateWhoisDomainInfo(int domainId, string domainName, DateTime? domainCreationDate, DateTime? domainExpirationDate, DateTime? domainLastUpdateDate, string registrarName, DateTime? whoisLastRefreshedDate)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainID", domainId), new SqlParameter("@DomainName", (object)domainName ?? DBNull.Value), new SqlParameter("@DomainCreationDate", (object)domainCreationDate ?? DBNull.Value), new SqlParameter("@DomainExpirationDate", (object)domainExpirationDate ?? DBNull.Value), new SqlParameter("@DomainLastUpdateDate", (object)domainLastUpdateDate ?? DBNull.Value), new SqlParameter("@DomainRegistrarName", (object)registrarName ?? DBNull.Value), new SqlParameter("@WhoisLastRefreshedDate", (object)whoisLastRefreshedDate ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateWhoisDomainInfo", parameters.ToArray());
        }

        public void UpdateDomainIsAutoRenew(int domainId, bool isAutoRenew)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId), new SqlParameter("@IsAutoRenew", isAutoRenew) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomainIsAutoRenew", parameters.ToArray());
        }

        public void UpdateDomainIsExpirationDisabled(int domainId, bool isExpirationDisabled)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId), new SqlParameter("@IsExpirationDisabled", isExpirationDisabled) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomainIsExpirationDisabled", parameters.ToArray());
        }

        public DataSet GetRDSMessagesByCollectionId(int rdsCollectionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSMessagesByCollectionId", parameters.ToArray());
            return result;
        }

        public DataSet GetRDSMessages()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRDSMessages", parameters.ToArray());
            return result;
        }

        public int AddRDSMessage(int rdsCollectionId, string messageText, string Username)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@RdsCollectionId", rdsCollectionId), new SqlParameter("@MessageText", (object)messageText ?? DBNull.Value), new SqlParameter("@Username", (object)Username ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddRDSMessage", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader UpdateDomainMosSettings(int ItemID, int domainId, MosDomainTypes type, bool isVerified)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@DomainId", domainId), new SqlParameter("@Type", type), new SqlParameter("@IsVerified", isVerified) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomainMosSettings", parameters.ToArray());
            return result;
        }

        public void UpdateMosExchangeAccountSettings(int ItemID, int AccountID, bool isO365Account)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountID", AccountID), new SqlParameter("@IsO365Account", isO365Account) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateMosExchangeAccountSettings", parameters.ToArray());
        }

        public void UpdateMosExchangeAccountPasswordSyncedStatus(int ItemID, int AccountID, bool isPasswordSynced)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountID", AccountID), new SqlParameter("@IsPasswordSynced", isPasswordSynced) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateMosExchangeAccountPasswordSyncedStatus", parameters.ToArray());
        }

        public void AddO365OfferReference(Office365OfferReference reference)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, reference, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddO365OfferReference", parameters.ToArray());
        }

        public void DeleteO365OfferReferences(string parentOfferId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ParentOfferId", (object)parentOfferId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteO365OfferReferences", parameters.ToArray());
        }

        public DataSet GetO365OfferReferences(string parentOfferId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ParentOfferId", (object)parentOfferId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365OfferReferences", parameters.ToArray());
            return result;
        }

        public IDataReader GetAzureOffers()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAzureOffers", parameters.ToArray());
            return result;
        }

        public IDataReader GetAzureOffer(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAzureOffer", parameters.ToArray());
            return result;
        }

        public void UpdateAzureOffer(AzureOffer offer, string offerIdBefore)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferIdBefore", (object)offerIdBefore ?? DBNull.Value) };
            AddObjectParameters(parameters, offer, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateAzureOffer", parameters.ToArray());
        }

        public IDataReader GetO365Offers()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365Offers", parameters.ToArray());
            return result;
        }

        public IDataReader GetO365Offer(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365Offer", parameters.ToArray());
            return result;
        }

        public O365Offer GetO365OfferById(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferID", (object)offerId ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365OfferById", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<O365Offer>(table.Rows[0]);
        }

        public O365Offer[] GetO365OfferAddons(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365OfferAddons", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<O365Offer>(r)).ToArray();
        }

        public void AddToO365OfferPrerequisiteOffers(O365Offer offer)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, offer, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddToO365OfferPrerequisiteOffers", parameters.ToArray());
        }

        public void AddO365Offer(O365Offer offer)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, offer, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddO365Offer", parameters.ToArray());
        }

        public void UpdateO365Offer(O365Offer offer)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, offer, new[] { "OfferID", "DisplayName", "OfferUrl", "LicenseAgreementType", "IsAddon", "UnitType", "IsNotAvailableForPurchase" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateO365Offer", parameters.ToArray());
        }

        public void DeleteO365Offer(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteO365Offer", parameters.ToArray());
        }

        public void AddO365OfferPrice(O365OfferPrice price)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, price, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddO365OfferPrice", parameters.ToArray());
        }

        public IDataReader GetO365OfferPrices(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365OfferPrices", parameters.ToArray());
            return result;
        }

        public void DeleteO365OfferPrices(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteO365OfferPrices", parameters.ToArray());
        }

        public DataSet GetAllO365ResourceGroups()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllO365ResourceGroups", parameters.ToArray());
            return result;
        }

        public DataSet GetO365OfferResourceGroups(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365OfferResourceGroups", parameters.ToArray());
            return result;
        }

        public void RemoveAllO365OfferResourceGroups(string offerId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveAllO365OfferResourceGroups", parameters.ToArray());
        }

        public void AddO365OfferResourceGroup(string offerId, int resourceGroupId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OfferId", (object)offerId ?? DBNull.Value), new SqlParameter("@ResourceGroupId", resourceGroupId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddO365OfferResourceGroup", parameters.ToArray());
        }

        public IDataReader GetO365UserLicenses(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365UserLicenses", parameters.ToArray());
            return result;
        }

        public IDataReader GetO365UserLicenseById(int licenseId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LicenseId", licenseId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365UserLicenseById", parameters.ToArray());
            return result;
        }

        public IDataReader GetO365OrganizationLicenses(int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365OrganizationLicenses", parameters.ToArray());
            return result;
        }

        public void AddO365UserLicense(O365UserLicense license)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, license, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddO365UserLicense", parameters.ToArray());
        }

        public void RemoveAllO365UserLicenses(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveAllO365UserLicenses", parameters.ToArray());
        }

        public void RemovO365UserLicensesForOrphanedUsers(int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemovO365UserLicensesForOrphanedUsers", parameters.ToArray());
        }

        public void RemoveOwnO365UserLicenses(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveOwnO365UserLicenses", parameters.ToArray());
        }

        public void DeleteO365UserLicense(int licenseId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LicenseId", licenseId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteO365UserLicense", parameters.ToArray());
        }

        public void UpdateO365UserLicense(int accountId, Guid skuId, bool isExternal)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId), new SqlParameter("@SkuId", skuId), new SqlParameter("@IsExternal", isExternal) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateO365UserLicense", parameters.ToArray());
        }

        public IDataReader GetO365UserRoles(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetO365UserRoles", parameters.ToArray());
            return result;
        }

        public void SetO365UserRoles(int AccountID, int ItemID, O365UserRoles roles)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@ItemID", ItemID), new SqlParameter("@Roles", roles) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetO365UserRoles", parameters.ToArray());
        }

        public void DeleteO365UserRoles(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteO365UserRoles", parameters.ToArray());
        }

        public void AddExchangeAccountsPasswordChangeRequest(int ItemID, int AccountID, string password)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountID", AccountID), new SqlParameter("@Password", (object)password ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeAccountsPasswordChangeRequest", parameters.ToArray());
        }

        public DataSet GetExchangeAccountsPasswordChangeRequests()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountsPasswordChangeRequests", parameters.ToArray());
            return result;
        }

        public void DeleteExchangeAccountsPasswordChangeRequest(int ItemID, int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@AccountID", AccountID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeAccountsPasswordChangeRequest", parameters.ToArray());
        }

        public IDataReader GetAllCountries()
        {
            var parameters = new List<SqlParameter>();
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllCountries", parameters.ToArray());
            return result;
        }

        public IDataReader GetStatesByCountryId(int countryId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CountryId", countryId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStatesByCountryId", parameters.ToArray());
            return result;
        }

        public IDataReader GetStatesByCountryCode(string countryCode)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CountryCode", (object)countryCode ?? DBNull.Value) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetStatesByCountryCode", parameters.ToArray());
            return result;
        }

        public int GetItemIdByAccountId(int AccountID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetItemIdByAccountId", parameters.ToArray()));
            return result;
        }

        public List<ExchangeMailboxRule> GetExchangeMailboxRules(int? ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", (object)ItemID ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxRules", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<ExchangeMailboxRule>(r)).ToList();
        }

        public int GetExchangeMailboxGlobalRulesCount()
        {
            var parameters = new List<SqlParameter>();
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxGlobalRulesCount", parameters.ToArray()));
            return result;
        }

        public int GetExchangeMailboxOrgRulesCount(int? ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", (object)ItemID ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxOrgRulesCount", parameters.ToArray()));
            return result;
        }

        public ExchangeMailboxRule GetExchangeMailboxRule(int MailboxRuleID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxRuleID", MailboxRuleID) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxRule", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<ExchangeMailboxRule>(table.Rows[0]);
        }

        public void AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule, Action act = null)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, mailboxRule, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public void UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule, Action act = null)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, mailboxRule, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public void DeleteExchangeMailboxRule(int MailboxRuleID, Action act = null)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxRuleID", MailboxRuleID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public void UpdateMailboxRuleKeysByIdentity(int AccountID, IEnumerable<ExchangeMailboxRuleInstance> rules)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            foreach (var item in rules ?? Enumerable.Empty<ExchangeMailboxRuleInstance>())
            {
                var itemParameters = new List<SqlParameter>(parameters.Select(p => (SqlParameter)((ICloneable)p).Clone()));
                AddObjectParameters(itemParameters, item, null);
                SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateMailboxRuleKeysByIdentity", itemParameters.ToArray());
            }
        }

        public int? GetExchangeMailboxRuleIdByIdentity(int AccountID, string identity)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@Identity", (object)identity ?? DBNull.Value) };
            var result = ToValue<int?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxRuleIdByIdentity", parameters.ToArray()));
            return result;
        }

        public string GetExchangeMailboxIdentityByRuleId(int AccountID, int ruleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@RuleId", ruleId) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxIdentityByRuleId", parameters.ToArray()));
            return result;
        }

        public Dictionary<int, string> GetExchangeMailboxAccountIdByRuleId(int ruleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RuleId", ruleId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxAccountIdByRuleId", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().ToDictionary(r => ToValue<int>(r[0]), r => ToValue<string>(r[1]));
        }

        public void AssociateExchangeMailboxRule(int AccountID, int ruleId, Func<string> act = null)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@RuleId", ruleId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AssociateExchangeMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public void DissociateExchangeMailboxRule(int AccountID, int ruleId, Action act = null)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@RuleId", ruleId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DissociateExchangeMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public bool GetIsMailboxRuleAutomatic(int ItemID, int MailboxRuleID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@MailboxRuleID", MailboxRuleID) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetIsMailboxRuleAutomatic", parameters.ToArray()));
            return result;
        }

        public void SetIsMailboxRuleAutomatic(int ItemID, int MailboxRuleID, bool value)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@MailboxRuleID", MailboxRuleID), new SqlParameter("@Value", value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetIsMailboxRuleAutomatic", parameters.ToArray());
        }

        public string GetAccountNameByAccountId(int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountId", accountId) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccountNameByAccountId", parameters.ToArray()));
            return result;
        }

        public List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", (object)ItemID ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOnlineMailboxRules", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<ExchangeOnlineMailboxRule>(r)).ToList();
        }

        public int GetExchangeOnlineMailboxOrgRulesCount(int? ItemID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", (object)ItemID ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOnlineMailboxOrgRulesCount", parameters.ToArray()));
            return result;
        }

        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int MailboxRuleID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxRuleID", MailboxRuleID) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOnlineMailboxRule", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<ExchangeOnlineMailboxRule>(table.Rows[0]);
        }

        public void AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule, Action act = null)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, mailboxRule, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeOnlineMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public void UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule, Action act = null)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, mailboxRule, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeOnlineMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public void DeleteExchangeOnlineMailboxRule(int MailboxRuleID, Action act = null)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@MailboxRuleID", MailboxRuleID) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteExchangeOnlineMailboxRule", parameters.ToArray());
            act?.Invoke();
        }

        public void UpdateExchangeOnlineMailboxRuleKeysByIdentity(int AccountID, IEnumerable<ExchangeOnlineMailboxRuleInstance> rules)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID) };
            foreach (var item in rules ?? Enumerable.Empty<ExchangeOnlineMailboxRuleInstance>())
            {
                var itemParameters = new List<SqlParameter>(parameters.Select(p => (SqlParameter)((ICloneable)p).Clone()));
                AddObjectParameters(itemParameters, item, null);
                SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeOnlineMailboxRuleKeysByIdentity", itemParameters.ToArray());
            }
        }

        public int? GetExchangeOnlineMailboxRuleIdByIdentity(int AccountID, string identity)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@Identity", (object)identity ?? DBNull.Value) };
            var result = ToValue<int?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOnlineMailboxRuleIdByIdentity", parameters.ToArray()));
            return result;
        }

        public string GetExchangeOnlineMailboxIdentityByRuleId(int AccountID, int ruleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@RuleId", ruleId) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOnlineMailboxIdentityByRuleId", parameters.ToArray()));
            return result;
        }

        public Dictionary<int, string> GetExchangeOnlineMailboxAccountIdByRuleId(int ruleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@RuleId", ruleId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeOnlineMailboxAccountIdByRuleId", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().ToDictionary(r => ToValue<int>(r[0]), r => ToValue<string>(r[1]));
        }

        public void AssociateExchangeOnlineMailboxRule(int AccountID, int ruleId, string identity)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@RuleId", ruleId), new SqlParameter("@Identity", (object)identity ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AssociateExchangeOnlineMailboxRule", parameters.ToArray());
        }

        public void DissociateExchangeOnlineMailboxRule(int AccountID, int ruleId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", AccountID), new SqlParameter("@RuleId", ruleId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DissociateExchangeOnlineMailboxRule", parameters.ToArray());
        }

        public bool GetIsExchangeOnlineMailboxRuleAutomatic(int ItemID, int MailboxRuleID)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@MailboxRuleID", MailboxRuleID) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetIsExchangeOnlineMailboxRuleAutomatic", parameters.ToArray()));
            return result;
        }

        public void SetIsExchangeOnlineMailboxRuleAutomatic(int ItemID, int MailboxRuleID, bool value)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", ItemID), new SqlParameter("@MailboxRuleID", MailboxRuleID), new SqlParameter("@Value", value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetIsExchangeOnlineMailboxRuleAutomatic", parameters.ToArray());
        }

        public void AddUserPasswordToHistory(int actorId, int userId, int passwordCount, string password, string salt)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@PasswordCount", passwordCount), new SqlParameter("@Password", (object)password ?? DBNull.Value), new SqlParameter("@Salt", (object)salt ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddUserPasswordToHistory", parameters.ToArray());
        }

        public List<PasswordHistoryInfo> GetUserPasswordsHistory(int actorId, int userId, int passwordCount)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@PasswordCount", passwordCount) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserPasswordsHistory", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<PasswordHistoryInfo>(r)).ToList();
        }

        public int AddAntivirusScanToHistory(int SiteID, ClamScanResult result)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@SiteID", SiteID), returnValue };
            AddObjectParameters(parameters, result, new[] { "siteName", "Result", "RawResult", "Start", "End" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddAntivirusScanToHistory", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void AddInfectedFilesToHistory(int SiteId, int ScanId, ClamScanInfectedFile[] InfectedFiles)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SiteId", SiteId), new SqlParameter("@ScanId", ScanId) };
            foreach (var item in InfectedFiles ?? Enumerable.Empty<ClamScanInfectedFile>())
            {
                var itemParameters = new List<SqlParameter>(parameters.Select(p => (SqlParameter)((ICloneable)p).Clone()));
                AddObjectParameters(itemParameters, item, null);
                SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddInfectedFilesToHistory", itemParameters.ToArray());
            }
        }

        public List<ClamScanInfectedFile> GetInfectedFilesFromHistory(int siteID, int ScanId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SiteID", siteID), new SqlParameter("@ScanId", ScanId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetInfectedFilesFromHistory", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<ClamScanInfectedFile>(r)).ToList();
        }

        public bool IsSiteInfected(int siteId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SiteId", siteId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "IsSiteInfected", parameters.ToArray()));
            return result;
        }

        public List<ClamScanResult> GetAntiVirusScanHistory(int siteId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@SiteId", siteId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAntiVirusScanHistory", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<ClamScanResult>(r)).ToList();
        }

        public void DeleteOldRec(int iScanHistoryLimit)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@IScanHistoryLimit", iScanHistoryLimit) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteOldRec", parameters.ToArray());
        }

        public int AddEmailSecurityRoute(EmailSecurityRoute route)
        {
            var outID = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { outID };
            parameters.AddRange(EmailSecurityRouteParameters(route));
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddEmailSecurityRoute", parameters.ToArray());
            return ToValue<int>(outID.Value);
        }

        // The route's fields as AddEmailSecurityRoute and UpdateEmailSecurityRoute (Migration 4629) take them.
        static SqlParameter[] EmailSecurityRouteParameters(EmailSecurityRoute route)
        {
            return new[] { new SqlParameter("@UserID", route.UserId), new SqlParameter("@Name", (object)route.Name ?? DBNull.Value), new SqlParameter("@Type", (object)route.Type ?? DBNull.Value), new SqlParameter("@Route", (object)route.Route ?? DBNull.Value), new SqlParameter("@RouteType", route.RouteType), new SqlParameter("@SmartHostAuthMechanism", route.SmartHostAuthMechanism), new SqlParameter("@RequireTls", route.RequireTls), new SqlParameter("@AuthUsername", (object)route.AuthUsername ?? DBNull.Value), new SqlParameter("@AuthPassword", (object)route.AuthPassword ?? DBNull.Value), new SqlParameter("@Port", route.Port), new SqlParameter("@MaxMessageSize", route.MaxMessageSize), new SqlParameter("@MxHosts", (object)route.MxHosts ?? DBNull.Value), new SqlParameter("@EnableSpamExperts", route.EnableSpamExperts) };
        }

        public int DeleteEmailSecurityRoute(int id)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteEmailSecurityRoute", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int UpdateEmailSecurityRoute(EmailSecurityRoute route)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", route.ID), returnValue };
            parameters.AddRange(EmailSecurityRouteParameters(route));
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateEmailSecurityRoute", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetEmailSecurityRoute(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetEmailSecurityRoute", parameters.ToArray());
            return result;
        }

        public IDataReader GetEmailSecurityRoutes(int UserID, bool includeSystemLevel)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserID", UserID), new SqlParameter("@IncludeSystemLevel", includeSystemLevel) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetEmailSecurityRoutes", parameters.ToArray());
            return result;
        }

        public IDataReader GetSenderBasedRoutingForDomain(int domainId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSenderBasedRoutingForDomain", parameters.ToArray());
            return result;
        }

        public IDataReader SetSenderBasedRoutingForDomain(int domainId, int routeId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainId", domainId), new SqlParameter("@RouteId", routeId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetSenderBasedRoutingForDomain", parameters.ToArray());
            return result;
        }

        public int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@InviteCode", (object)inviteCode ?? DBNull.Value), new SqlParameter("@CreatedCode", createdCode), new SqlParameter("@ExpiredCode", expiredCode), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPeerInvitation", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int UpdatePeerInvitation(PeerInvitation updatedPeerInvitation)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, updatedPeerInvitation, null);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePeerInvitation", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int DeletePeerInvitation(int userId)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeletePeerInvitation", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public IDataReader GetPeersInvitationsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@UserId", userId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPeersInvitationsPaged", parameters.ToArray());
            return result;
        }

        public IDataReader GetPeerInvitationByUserId(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPeerInvitationByUserId", parameters.ToArray());
            return result;
        }

        public IDataReader AddNote(string note, bool isPrivate, int userId, string linkedTypesXmlIds, int linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Note", (object)note ?? DBNull.Value), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@LinkedTypesXml", (object)linkedTypesXmlIds ?? DBNull.Value), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@CreatedBy", createdBy), new SqlParameter("@UpdatedBy", updatedBy) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddNote", parameters.ToArray());
            return result;
        }

        public void DeleteNote(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteNote", parameters.ToArray());
        }

        public void UpdateNote(int noteId, string note, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", noteId), new SqlParameter("@NoteText", (object)note ?? DBNull.Value), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@UpdatedBy", updatedBy) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateNote", parameters.ToArray());
        }

        public IDataReader GetPasswordsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@UserId", userId), DocumentationTagsParameter(tags), new SqlParameter("@ShowDeleted", showDeleted) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPasswordsPaged", parameters.ToArray());
            return result;
        }

        public IDataReader AddPassword(string description, bool isPrivate, int userId, string linkedTypesXmlIds, int linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, bool notifyOnAccess)
        {
            // A new password holds no fields yet, so no MFA secret key either (its fields are added afterwards).
            var parameters = new List<SqlParameter> { new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@LinkedTypesXml", (object)linkedTypesXmlIds ?? DBNull.Value), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@CreatedBy", createdBy), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@NotifyOnAccess", notifyOnAccess), new SqlParameter("@ContainsMfaSecretKey", false) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPassword", parameters.ToArray());
            return result;
        }

        public void SetPasswordObjectNameAndVersion(int id, string objectName, string version)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@ObjectName", (object)objectName ?? DBNull.Value), new SqlParameter("@Version", (object)version ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetPasswordObjectNameAndVersion", parameters.ToArray());
        }

        public void SetPasswordVersion(int id, string version)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@Version", (object)version ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetPasswordVersion", parameters.ToArray());
        }

        public void UndeletePassword(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UndeletePassword", parameters.ToArray());
        }

        public void DeletePassword(int id, bool physical)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeletePassword", parameters.ToArray());
        }

        public IDataReader GetPasswordById(int actorId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPasswordById", parameters.ToArray());
            return result;
        }

        public void SetPasswordsRequiresAuthorization(List<int> ids, bool required)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Ids", ids == null ? DBNull.Value : (object)string.Join(",", ids)), new SqlParameter("@Required", required) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetPasswordsRequiresAuthorization", parameters.ToArray());
        }

        public string GetPasswordVersion(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPasswordVersion", parameters.ToArray()));
            return result;
        }

        public PasswordHistory[] GetPasswordsHistory(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPasswordsHistory", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<PasswordHistory>(r)).ToArray();
        }

        public void UpdatePassword(int passwordId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, string version, bool notifyOnAccess, bool containsMfaSecretKey)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", passwordId), new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@Version", (object)version ?? DBNull.Value), new SqlParameter("@NotifyOnAccess", notifyOnAccess), new SqlParameter("@ContainsMfaSecretKey", containsMfaSecretKey) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePassword", parameters.ToArray());
        }

        public int AddAccessItem(int accessStatusInt, string accessUserIdsXml, int linkedItemTypeInt, int linkedItemId, DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, string ipAddress = null, DateTime? expirationDate = null)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessStatus", accessStatusInt), new SqlParameter("@AccessUserIdsXml", (object)accessUserIdsXml ?? DBNull.Value), new SqlParameter("@LinkedItemType", linkedItemTypeInt), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@Comment", (object)comment ?? DBNull.Value), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@SettedAccessAvailable", (object)settedAccessAvailable ?? DBNull.Value), new SqlParameter("@ViewAvaialbleHours", (object)viewAvaialbleHours ?? DBNull.Value), new SqlParameter("@IPAddress", (object)ipAddress ?? DBNull.Value), new SqlParameter("@ExpirationDate", (object)expirationDate ?? DBNull.Value) };
            return ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddAccessItem", parameters.ToArray()));
        }

        public void AddAccessItemIfNotExists(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog =true)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessStatus", accessStatus), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@Comment", (object)comment ?? DBNull.Value), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@SettedAccessAvailable", (object)settedAccessAvailable ?? DBNull.Value), new SqlParameter("@ViewAvaialbleHours", (object)viewAvaialbleHours ?? DBNull.Value), new SqlParameter("@AddToLog", addToLog) };
            foreach (var item in accessUsers ?? Enumerable.Empty<AccessItemModel>())
            {
                var itemParameters = new List<SqlParameter>(parameters.Select(p => (SqlParameter)((ICloneable)p).Clone()));
                AddObjectParameters(itemParameters, item, null);
                SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddAccessItemIfNotExists", itemParameters.ToArray());
            }
        }

        // No procedure in TalleRex.EnterpriseServer.DataBase deletes one user's access rows: a parameterized statement on AccessItems. Returns the users
        // that had a row.
        public AccessItemModel[] DeleteAccessItemByUserId(AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId)
        {
            var deleted = new List<AccessItemModel>();
            foreach (var item in accessUsers ?? Enumerable.Empty<AccessItemModel>())
            {
                var rows = SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                    "DELETE FROM dbo.AccessItems WHERE LinkedItemType = @LinkedItemType AND LinkedItemId = @LinkedItemId AND AccessUserId = @AccessUserId",
                    new SqlParameter("@LinkedItemType", (int)linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@AccessUserId", item.AccessUserId));
                if (rows > 0)
                    deleted.Add(item);
            }
            return deleted.ToArray();
        }

        public void DeleteAccessItem(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteAccessItem", parameters.ToArray());
        }

        public IDataReader GetAccessItemById(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccessItemById", parameters.ToArray());
            return result;
        }

        public IDataReader GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LinkedItemType", linkedItemTypeInt), new SqlParameter("@LinkedItemId", linkedItemId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccessItemsByLinkedItemIdAndLinkedItemType", parameters.ToArray());
            return result;
        }

        public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@LinkedItemTypeInt", linkedItemTypeInt) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteAccessItemsByLinkedItemIdAndLinkedItemType", parameters.ToArray());
        }

        public void UpdateAccessItem(int id, int linkedItemType, int linkedItemId, DateTime createdDate, int accessStatus, int accessUserId, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@AccessStatus", accessStatus), new SqlParameter("@AccessUserId", accessUserId), new SqlParameter("@Comment", (object)comment ?? DBNull.Value), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@SettedAccessAvailable", (object)settedAccessAvailable ?? DBNull.Value), new SqlParameter("@ViewAvaialbleHours", (object)viewAvaialbleHours ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateAccessItem", parameters.ToArray());
        }

        public bool AddTaggedItemIfNotExists(int userId, TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@TagType", tagType), new SqlParameter("@TagTypeId", tagTypeId), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@TagTypeName", (object)tagTypeName ?? DBNull.Value) };
            // rows affected: 0 when the tag was already there
            return SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddTaggedItemIfNotExists", parameters.ToArray()) > 0;
        }

        public string DeleteTaggedItems(TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TagType", tagType), new SqlParameter("@TagTypeId", tagTypeId), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId) };
            // the deleted row's tag name; null when nothing was deleted
            return SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteTaggedItems", parameters.ToArray()) as string;
        }

        public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@LinkedItemType", linkedItemType) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteTaggedItemsByLinkedItemIdAndLinkedItemType", parameters.ToArray());
        }

        public void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@TagType", tagType), new SqlParameter("@TagTypeId", tagTypeId), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@TagTypeName", (object)tagTypeName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddTaggedItem", parameters.ToArray());
        }

        public IDataReader GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@LinkedItemType", linkedItemType) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetTaggedItemsByLinkedItemIdAndLinkedItemType", parameters.ToArray());
            return result;
        }

        public IDataReader GetGalleryTaggedItems(int userId, long galleryId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@GalleryId", galleryId) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetGalleryTaggedItems", parameters.ToArray());
            return result;
        }

        public void AddNoteLog(int userId, int noteId, DateTime createdDate, string comment)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@NoteId", noteId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@Comment", (object)comment ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddNoteLog", parameters.ToArray());
        }

        public IDataReader GetNotesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@NoteId", noteId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetNotesLogPaged", parameters.ToArray());
            return result;
        }

        public void AddPasswordLog(int userId, int passwordId, DateTime createdDate, string comment)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@PasswordId", passwordId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@Comment", (object)comment ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddPasswordLog", parameters.ToArray());
        }

        public IDataReader GetPasswordsLogPaged(int passwordId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@PasswordId", passwordId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPasswordsLogPaged", parameters.ToArray());
            return result;
        }

        public string GetUserExternalLoginIdentity(ExternalLoginType type, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@UserId", userId) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserExternalLoginIdentity", parameters.ToArray()));
            return result;
        }

        public bool AnyExternalLoginIdentity(int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId) };
            var result = ToValue<bool>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AnyExternalLoginIdentity", parameters.ToArray()));
            return result;
        }

        public void AssociateUserExternalLogin(ExternalLoginType type, int userId, string identity)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@UserId", userId), new SqlParameter("@Identity", (object)identity ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AssociateUserExternalLogin", parameters.ToArray());
        }

        public void DissociateUserExternalLogin(ExternalLoginType type, int userId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@UserId", userId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DissociateUserExternalLogin", parameters.ToArray());
        }

        public int? GetUserIdByByExternalIdentity(ExternalLoginType type, string identity)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@Identity", (object)identity ?? DBNull.Value) };
            var result = ToValue<int?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUserIdByByExternalIdentity", parameters.ToArray()));
            return result;
        }

        public string GetExchangeAccountExternalLoginIdentity(ExternalLoginType type, int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@AccountId", accountId) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountExternalLoginIdentity", parameters.ToArray()));
            return result;
        }

        public void AssociateExchangeAccountExternalLogin(ExternalLoginType type, int accountId, string identity)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@AccountId", accountId), new SqlParameter("@Identity", (object)identity ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AssociateExchangeAccountExternalLogin", parameters.ToArray());
        }

        public void DissociateExchangeAccountExternalLogin(ExternalLoginType type, int accountId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@AccountId", accountId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DissociateExchangeAccountExternalLogin", parameters.ToArray());
        }

        public int? GetExchangeAccountIdByByExternalIdentity(ExternalLoginType type, string identity)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Type", type), new SqlParameter("@Identity", (object)identity ?? DBNull.Value) };
            var result = ToValue<int?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountIdByByExternalIdentity", parameters.ToArray()));
            return result;
        }

        public void UpdateExchangeMailboxStatistics(int exchangeAccountId, ExchangeOnlineMailboxStorageUsageDetailed statistics)
        {
            // The mailbox's creation time comes as text; one that does not read as a date is stored as NULL.
            var parameters = new List<SqlParameter> { new SqlParameter("@ExchangeAccountId", exchangeAccountId), new SqlParameter("@WhenCreated", DateTime.TryParse(statistics?.WhenCreated, CultureInfo.InvariantCulture, DateTimeStyles.None, out var whenCreated) ? (object)whenCreated : DBNull.Value) };
            AddObjectParameters(parameters, statistics, new[] { "ItemsCount", "TotalSizeInBytes", "LastLogoffTime", "LastLogonTime", "LitigationHoldEnabled", "LitigationSizeInBytes", "ArchiveDatabase", "ArchiveSizeInBytes", "LimitSizeInBytes", "IsO365Account", "RetentionPolicy", "TypeDetails" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeMailboxesStatistics", parameters.ToArray());
        }

        public List<ExchangeOnlineMailboxStorageUsageDetailedExtended> GetExchangeMailboxesStatistics(int itemId, bool? isO365Accounts = null)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxesStatistics", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<ExchangeOnlineMailboxStorageUsageDetailedExtended>(r)).ToList();
        }

        public int? GetFirstServiceId(string name)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Name", (object)name ?? DBNull.Value) };
            var result = ToValue<int?>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetFirstServiceId", parameters.ToArray()));
            return result;
        }

        public List<AssociateExchangeDynamicDistributionGroup> GetExchangeDynamicDistributionGroup(int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeDynamicDistributionGroup", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<AssociateExchangeDynamicDistributionGroup>(r)).ToList();
        }

        public int GetExchangeDynamicDistributionGroupCount(int? itemId = null)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", (object)itemId ?? DBNull.Value) };
            var result = ToValue<int>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeDynamicDistributionGroupCount", parameters.ToArray()));
            return result;
        }

        public int AddExchangeDynamicDistributionGroup(int itemId, Guid identityGuid)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@IdentityGuid", identityGuid), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeDynamicDistributionGroup", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void RemoveExchangeDynamicDistributionGroup(Guid identityGuid)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@IdentityGuid", identityGuid) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveExchangeDynamicDistributionGroup", parameters.ToArray());
        }

        public List<MailboxesSpaceReportItemModel> GetExchangeMailboxesSpaceReport(int organizationId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@OrganizationId", organizationId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeMailboxesSpaceReport", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<MailboxesSpaceReportItemModel>(r)).ToList();
        }

        public List<ExchangeTransportRuleDbModel> GetExchangeTransportRule(int itemId, bool isO365)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@IsO365", isO365) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeTransportRule", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<ExchangeTransportRuleDbModel>(r)).ToList();
        }

        public int AddExchangeTransportRule(ExchangeTransportRuleDbModel rule)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, rule, new[] { "ItemId", "IdentityGuid", "Name", "Priority", "Enabled", "IsO365" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddExchangeTransportRule", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int UpdateExchangeTransportRule(ExchangeTransportRuleDbModel rule)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { returnValue };
            AddObjectParameters(parameters, rule, new[] { "ItemId", "IdentityGuid", "Name", "Priority", "Enabled", "IsO365" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeTransportRule", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public int UpdateExchangeTransportRuleEnabledFieldOnly(Guid identityGuid, bool enabled)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@IdentityGuid", identityGuid), new SqlParameter("@Enabled", enabled), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeTransportRuleEnabledFieldOnly", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public void RemoveExchangeTransportRule(Guid identityGuid)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@IdentityGuid", identityGuid) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RemoveExchangeTransportRule", parameters.ToArray());
        }

        public IDataReader AddCertificate(string description, bool isPrivate, int userId, string linkedTypesXmlIds, int linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@LinkedTypesXml", (object)linkedTypesXmlIds ?? DBNull.Value), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@CreatedBy", createdBy), new SqlParameter("@UpdatedBy", updatedBy) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddCertificate", parameters.ToArray());
            return result;
        }

        public void SetCertificateObjectNameAndVersion(int id, string objectName, string passwordName, string version)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@ObjectName", (object)objectName ?? DBNull.Value), new SqlParameter("@PasswordName", (object)passwordName ?? DBNull.Value), new SqlParameter("@Version", (object)version ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetCertificateObjectNameAndVersion", parameters.ToArray());
        }

        public void SetCertificateVersion(int id, string version)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@Version", (object)version ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetCertificateVersion", parameters.ToArray());
        }

        public void UndeleteCertificate(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UndeleteCertificate", parameters.ToArray());
        }

        public void DeleteDocCertificate(int id, bool physical)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDocCertificate", parameters.ToArray());
        }

        public string GetCertificateVersion(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var result = ToValue<string>(SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificateVersion", parameters.ToArray()));
            return result;
        }

        public CertificateHistory[] GetCertificatesHistory(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificatesHistory", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<CertificateHistory>(r)).ToArray();
        }

        public void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, string version)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", certificateId), new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@Version", (object)version ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateCertificate", parameters.ToArray());
        }

        public void AddCertificateLog(int userId, int certificateId, DateTime createdDate, string comment)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@UserId", userId), new SqlParameter("@CertificateId", certificateId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@Comment", (object)comment ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddCertificateLog", parameters.ToArray());
        }

        public IDataReader GetCertificatesLogPaged(int certificateId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@CertificateId", certificateId), new SqlParameter("@FilterColumn", (object)filterColumn ?? DBNull.Value), new SqlParameter("@FilterValue", (object)filterValue ?? DBNull.Value), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificatesLogPaged", parameters.ToArray());
            return result;
        }

        public List<DailyJournalEmailEnabledDBModel> GetExchangeAccountDailyJournalEmailEnabled(int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", itemId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountDailyJournalEmailEnabled", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<DailyJournalEmailEnabledDBModel>(r)).ToList();
        }

        public int UpdateExchangeAccountDailyJournalEmailEnabled(int itemId, string primaryEmailAddress, bool enabled)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", itemId), new SqlParameter("@PrimaryEmailAddress", (object)primaryEmailAddress ?? DBNull.Value), new SqlParameter("@Enabled", enabled), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountDailyJournalEmailEnabled", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public List<int> GetClusterServicesBySiblingServiceId(int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetClusterServicesBySiblingServiceId", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => ToValue<int>(r[0])).ToList();
        }

        public void SetCertificatesRequiresAuthorization(List<int> ids, bool required)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Ids", ids == null ? DBNull.Value : (object)string.Join(",", ids)), new SqlParameter("@Required", required) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetCertificatesRequiresAuthorization", parameters.ToArray());
        }

        public void SetNotesRequiresAuthorization(List<int> ids, bool required)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Ids", ids == null ? DBNull.Value : (object)string.Join(",", ids)), new SqlParameter("@Required", required) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetNotesRequiresAuthorization", parameters.ToArray());
        }

        public DomainAccessToken GetDomainAccessTokenByGuid(Guid accessTokenGuid)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessTokenGuid", accessTokenGuid) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDomainAccessTokenByGuid", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<DomainAccessToken>(table.Rows[0]);
        }

        public void AddDomainAccessToken(DomainAccessToken data)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, data, new[] { "OwnerUserID", "CustomerID", "DomainID", "AccessTokenGuid", "ExpirationDate", "TokenType" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDomainAccessToken", parameters.ToArray());
        }

        public void DeleteDomainAccessToken(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDomainAccessToken", parameters.ToArray());
        }

        public void DeleteDomainAccessTokenExpiredByDomain(int domainId)
        {
            // Migration3006 replaced the per-domain procedure with DeleteDomainAccessTokenExpired, which removes every
            // expired link (the domain's among them).
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDomainAccessTokenExpired");
        }

        public List<UnallocatedIPAddressComment> GetUnallocatedIPAddressesComments(int itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUnallocatedIPAddressComment", parameters.ToArray()));
            return table.Rows.Cast<DataRow>().Select(r => GetInstanceByRow<UnallocatedIPAddressComment>(r)).ToList();
        }

        public UnallocatedIPAddressComment GetUnallocatedIPAddressesCommentById(int itemId, int id, string externalIP)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@Id", id), new SqlParameter("@ExternalIP", (object)externalIP ?? DBNull.Value) };
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetUnallocatedIPAddressCommentById", parameters.ToArray()));
            return table.Rows.Count == 0 ? default : GetInstanceByRow<UnallocatedIPAddressComment>(table.Rows[0]);
        }

        public void AddUnallocatedIPAddressComment(UnallocatedIPAddressComment data)
        {
            var parameters = new List<SqlParameter>();
            AddObjectParameters(parameters, data, new[] { "ItemID", "ExternalIP", "Comments", "LastSeen" });
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddUnallocatedIPAddressComment", parameters.ToArray());
        }

        public void UpdateUnallocatedIPAddressComment(int id, string comments, DateTime? lastSeen)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id), new SqlParameter("@Comments", (object)comments ?? DBNull.Value), new SqlParameter("@LastSeen", (object)lastSeen ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateUnallocatedIPAddressComment", parameters.ToArray());
        }

        public void UpdateUnallocatedIPAddressCommentLastSeen(int id, DateTime? lastSeen)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ID", id), new SqlParameter("@LastSeen", (object)lastSeen ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateUnallocatedIPAddressCommentLastSeen", parameters.ToArray());
        }

        static DataTable FirstTable(DataSet ds)
        {
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        // The documentation paged procedures take their tag filter as a DocumentationTagsFilter table (TagType, TagTypeId).
        static SqlParameter DocumentationTagsParameter(TaggedItem[] tags)
        {
            var table = new DataTable();
            table.Columns.Add("TagType", typeof(int));
            table.Columns.Add("TagTypeId", typeof(int));
            foreach (var tag in tags ?? Array.Empty<TaggedItem>())
            {
                table.Rows.Add((int)tag.TagType, tag.TagTypeId);
            }
            return new SqlParameter("@Tags", SqlDbType.Structured) { TypeName = "dbo.DocumentationTagsFilter", Value = table };
        }

        static T ToValue<T>(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return default;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsInstanceOfType(value))
            {
                return (T)value;
            }
            if (type.IsEnum)
            {
                return (T)Enum.ToObject(type, value);
            }
            if (type == typeof(Guid))
            {
                return (T)(object)Guid.Parse(value.ToString());
            }
            return (T)Convert.ChangeType(value, type);
        }

        /// <summary>Adds the procedure's parameters that the object holds as properties (all its plain ones when the procedure's are not known).</summary>
        static void AddObjectParameters(List<SqlParameter> parameters, object obj, string[] procedureParameters)
        {
            if (obj == null)
            {
                return;
            }
            foreach (var prop in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                if (!(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(decimal) || type == typeof(byte[])))
                {
                    continue;
                }
                var name = procedureParameters == null ? prop.Name : procedureParameters.FirstOrDefault(p => string.Equals(p, prop.Name, StringComparison.OrdinalIgnoreCase));
                if (name == null || parameters.Any(p => string.Equals(p.ParameterName, "@" + name, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                parameters.Add(new SqlParameter("@" + name, prop.GetValue(obj) ?? DBNull.Value));
            }
        }
            // ConnectWise tickets opened for Defender security recommendations (ConnectWiseController).
        public int AddConnectWiseSecurityRecommendation(global::TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSecurityRecommendation recommendation)
        {
            var returnValue = new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", recommendation.ItemId), new SqlParameter("@TicketId", recommendation.TicketId), new SqlParameter("@WindowsDefenderRecommendationId", (object)recommendation.WindowsDefenderRecommendationId ?? DBNull.Value), returnValue };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddConnectWiseSecurityRecommendation", parameters.ToArray());
            return ToValue<int>(returnValue.Value);
        }

        public List<global::TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSecurityRecommendation> GetConnectWiseSecurityRecommendations(int itemId, List<string> windowsDefenderRecommendationIds)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemId", itemId), new SqlParameter("@WindowsDefenderRecommendationIds", windowsDefenderRecommendationIds == null ? DBNull.Value : string.Join(",", windowsDefenderRecommendationIds)) };
            var ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetConnectWiseSecurityRecommendations", parameters.ToArray());
            var result = new List<global::TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSecurityRecommendation>();
            if (ds.Tables.Count == 0) return result;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                result.Add(new global::TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSecurityRecommendation
                {
                    Id = ToValue<int>(row["Id"]),
                    ItemId = ToValue<int>(row["ItemId"]),
                    TicketId = ToValue<int>(row["TicketId"]),
                    WindowsDefenderRecommendationId = row["WindowsDefenderRecommendationId"] as string,
                    CreatedDate = ToValue<DateTime>(row["CreatedDate"]),
                });
            }
            return result;
        }
    }
}
