/*
 * Exposes user, peer, settings, peer-role, invitation, mail-template and external-login operations
 * as web endpoints, each published both as an ASMX web method and as a WCF operation with a REST
 * verb. Every endpoint ends in a call on the static UserController: arguments flow in, one
 * controller call runs, and its result or nothing flows back. Most methods forward their arguments
 * unchanged; the single-user getters also wrap the internal record in UserInfo, and the Literal
 * methods build a UserInfo from flat arguments. The class holds no fields or shared state, so
 * calls are independent and need no order. Several endpoints make the same controller call and
 * differ only in their MethodAccess tag, so a controller signature change reaches all of them at
 * once.
 */
using System;
using System.Web;
using System.Web.Services;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using Microsoft.Web.Services3;

using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;

using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.OperatingSystem;
using System.ServiceModel.Web;
using System.ServiceModel;
using MethodAccessAttribute = TalleRex.EnterpriseServer.WebServices.MethodAccessAttribute;

namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// The attributes publish the class twice: as an ASMX web service bound to WS-I Basic Profile
	/// 1.1 under the WSE 3 policy named ServerPolicy, and as a WCF service contract.
	/// AspNetCompatibilityRequirements set to Required means the WCF host must run in ASP.NET
	/// compatibility mode or the service will not activate, which keeps both hosting paths inside
	/// the ASP.NET pipeline. Both namespace strings are identical, so change them together.
	/// </summary>
	[WebService(Namespace = "http://controlpanel.example/TalleRex/enterpriseserver")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[PolicyAttribute("ServerPolicy")]
	[System.ComponentModel.ToolboxItem(false)]
	[System.ServiceModel.ServiceContract(Namespace = "http://controlpanel.example/TalleRex/enterpriseserver")]
	[System.ServiceModel.Activation.AspNetCompatibilityRequirements(
		 RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Required)]
	public class esUsers : WebService
	{
		#region User methods
        /// <summary>
        /// Returns the controller's answer unchanged; no lookup or wrapping happens in this layer.
        /// </summary>
        [WebMethod(Description = "Checks if the account with the specified username exists.")]
        [WebGet]
        [OperationContract]
        public bool UserExists(string username)
        {
            return UserController.UserExists(username);
        }

        /// <summary>
        /// Looks the account up by numeric id and converts the internal record into the UserInfo
        /// shape that is sent to callers.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserInfo GetUserById(int userId)
        {
            UserInfoInternal user = UserController.GetUser(userId);

            // A missing account yields null rather than an exception, so callers must check the
            // result, and UserInfo is never constructed from null.
            if (user == null)
            {
                return null;
            }

            return new UserInfo(user);
        }

        /// <summary>
        /// Same body as GetUserById; only the MethodAccess tag differs, marking it as a View in the
        /// UserPeers area. Keep the two in step if the lookup or conversion changes.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("UserPeers", RoleAccessType.View)]
        public UserInfo GetUserPeerById(int userId)
        {
            UserInfoInternal user = UserController.GetUser(userId);

            if (user == null)
                return null;

            return new UserInfo(user);
        }

        /// <summary>
        /// No argument is passed, so which peer comes back depends on whatever context the
        /// controller reads, not on the request parameters; null passes through as null.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserInfo GetCurrentLoggedPeer()
        {
            UserInfoInternal user = UserController.GetCurrentLoggedPeer();

            if (user == null)
                return null;

            return new UserInfo(user);
        }

        /// <summary>
        /// Username lookup with the same null-check-then-wrap pattern as the id lookup.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserInfo GetUserByUsername(string username)
        {
            UserInfoInternal user = UserController.GetUser(username);

            if (user == null)
            {
                return null;
            }

            return new UserInfo(user);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserInfo GetUserByEmail(string email)
        {
            // Passes null for the controller's second parameter; the record is only wrapped once a
            // non-null result comes back.
            UserInfoInternal user = UserController.GetUserByEmail(email, null);

            if (user == null)
            {
                return null;
            }

            return new UserInfo(user);
        }

        /// <summary>
        /// Fixes the third controller flag to false, so this is GetUsersWithPeers with includePeers
        /// false; recursive is forwarded as given.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<UserInfo> GetUsers(int ownerId, bool recursive)
        {
            return UserController.GetUsers(ownerId, recursive, false);
        }

        /// <summary>
        /// Exposes the third controller flag that GetUsers always passes as false.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<UserInfo> GetUsersWithPeers(int ownerId, bool recursive, bool includePeers)
        {
            return UserController.GetUsers(ownerId, recursive, includePeers);
        }

        /// <summary>
        /// Forwards the VLAN record unchanged; the POST verb only affects the WCF REST binding.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void AddUserVLan(int userId, UserVlan vLan)
        {
            UserController.AddUserVLan(userId, vLan);
        }

        /// <summary>
        /// The parameter type limits VLAN ids to 0 through 65535, so negative ids cannot reach the
        /// controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteUserVLan(int userId, ushort vLanId)
        {
            UserController.DeleteUserVLan(userId, vLanId);
        }

        /// <summary>
        /// DataSet counterpart of GetUsers; the third flag is likewise fixed to false.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public DataSet GetRawUsers(int ownerId, bool recursive)
        {
            return UserController.GetRawUsers(ownerId, recursive, false);
        }

        /// <summary>
        /// Filtering, sorting and paging are all delegated; startRow and maximumRows pass through
        /// unchecked, so their valid range is whatever the controller accepts. Tagged as a View in
        /// the UserCustomers area.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("UserCustomers", RoleAccessType.View)]
        public DataSet GetUsersPaged(int userId, string filterColumn, string filterValue,
                                     int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
        {
            return UserController.GetUsersPaged(userId, filterColumn, filterValue, statusId, roleId, sortColumn,
                                                startRow, maximumRows);
        }

        /// <summary>
        /// Same parameter list as GetUsersPaged but calls the recursive controller query, and
        /// carries no MethodAccess tag.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public DataSet GetUsersPagedRecursive(int userId, string filterColumn, string filterValue,
                                              int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
        {
            return UserController.GetUsersPagedRecursive(userId, filterColumn, filterValue, statusId, roleId, sortColumn,
                                                         startRow, maximumRows);
        }

        /// <summary>
        /// Single id in, controller DataSet out, with no shaping here.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public DataSet GetUsersSummary(int userId)
        {
            return UserController.GetUsersSummary(userId);
        }

        /// <summary>
        /// Uses the shared filter, sort and paging parameters but, unlike the user paging
        /// endpoints, has no status or role filter.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public DataSet GetUserDomainsPaged(int userId, string filterColumn, string filterValue, string sortColumn,
                                           int startRow, int maximumRows)
        {
            return UserController.GetUserDomainsPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// DataSet-returning sibling of GetUserPeers; each calls its own controller method.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public DataSet GetRawUserPeers(int userId)
        {
            return UserController.GetRawUserPeers(userId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<UserInfo> GetUserPeers(int userId)
        {
            return UserController.GetUserPeers(userId);
        }

        /// <summary>
        /// Returns the same UserPeerLocationsInfo type that SetUserPeerLocations accepts.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserPeerLocationsInfo GetUserPeerLocations(int userId)
        {
            return UserController.GetUserPeerLocations(userId);
        }

        /// <summary>
        /// Forwards the id and returns the controller's list as is.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<UserInfo> GetUserParents(int userId)
        {
            return UserController.GetUserParents(userId);
        }

        /// <summary>
        /// Takes no arguments; the controller alone decides which rows are returned.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public DataSet GetResellers()
        {
            return UserController.GetResellers();
        }
		/// <summary>
		/// Adds new user account to the system.
		/// </summary>
		/// <param name="user">Account information.</param>
		/// <param name="sendLetter">True to send welcome letter.</param>
		/// <param name="password">Account password.</param>
		/// <returns>Newly created user ID.</returns>
        [WebMethod]
        [MethodAccess("UserCustomers", RoleAccessType.Add)]
        [OperationContract]
        [WebInvoke(Method = "POST")]
		public int AddUser(UserInfo user, bool sendLetter, string password)
		{
            // The trailing false and null are fixed controller arguments, also used by AddPeer and
            // AddUserLiteral; besides the account itself only sendLetter and password come from
            // the caller.
            return UserController.AddUser(user, sendLetter, password, false, null);
		}

        /// <summary>
        /// Mapped to DELETE on the REST binding and forwards only the user id.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveNeedApprovingForUser(int userId)
        {
            UserController.RemoveNeedApprovingForUser(userId);
        }

        /// <summary>
        /// Makes the same controller call as AddUser and differs only in its UserPeers Add tag, so
        /// whether the new account is a peer comes from the passed UserInfo, not from anything this
        /// endpoint adds.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        [MethodAccess("UserPeers", RoleAccessType.Add)]
        public int AddPeer(UserInfo user, bool sendLetter, string password)
        {
            return UserController.AddUser(user, sendLetter, password, false, null);
        }

        /// <summary>
        /// Unlike AddPeer, calls the controller's AddUserPeer and forwards a baseUrl instead of the
        /// fixed false and null arguments.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        [MethodAccess("UserPeers", RoleAccessType.Add)]
        public int AddUserPeer(UserInfo user, bool sendLetter, string password, string baseUrl)
        {
            return UserController.AddUserPeer(user, sendLetter, password, baseUrl);
        }

        /// <summary>
        /// Builds the account from flat parameters for callers that cannot send a UserInfo object.
        /// The password is not placed on the object; it travels as its own controller argument, as
        /// in AddUser.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int AddUserLiteral(int ownerId, int roleId, int statusId, bool isPeer, int peerRoleId, string username, string password,
                                  string firstName, string lastName, string email,
                                  string secondaryEmail, string address, string city,
                                  string country, string state, string zip,
                                  string primaryPhone, string secondaryPhone,
                                  string fax, string instantMessenger, bool htmlMail,
                                  string companyName, bool ecommerceEnabled, bool sendLetter)
		{
			// Only the properties listed in the initializer are set; everything else on UserInfo
			// keeps its default value, for example UserId stays unset.
			return UserController.AddUser(new UserInfo
			{
				OwnerId = ownerId,
				RoleId = roleId,
				StatusId = statusId,
                IsPeer = isPeer,
                PeerRoleId = peerRoleId,
				Username = username,
				FirstName = firstName,
				LastName = lastName,
				Email = email,
				SecondaryEmail = secondaryEmail,
				Address = address,
				City = city,
				Country = country,
				State = state,
				Zip = zip,
				PrimaryPhone = primaryPhone,
				SecondaryPhone = secondaryPhone,
				Fax = fax,
				HtmlMail = htmlMail,
				CompanyName = companyName,
				EcommerceEnabled = ecommerceEnabled
			}, sendLetter, password, false, null);
		}

        /// <summary>
        /// This, UpdateUserTask and UpdateLoggedUserTask make the same controller call with a task
        /// id; they differ only in tag: UserPeers Edit here, UserCustomers Edit on the next one,
        /// and none on the logged-user one.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        public int UpdateUserPeerTask(string taskId, UserInfo user)
        {
            return UserController.UpdateUser(taskId, user);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        public int SetUserPeerLocations(UserPeerLocationsInfo info)
        {
            return UserController.SetUserPeerLocations(info);
        }

        /// <summary>
        /// Same controller call as the peer and logged-user task updates, under the UserCustomers
        /// Edit tag.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("UserCustomers", RoleAccessType.Edit)]
        public int UpdateUserTask(string taskId, UserInfo user)
        {
            return UserController.UpdateUser(taskId, user);
        }

        /// <summary>
        /// Carries no MethodAccess tag, unlike the other two task-based updates.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdateLoggedUserTask(string taskId, UserInfo user)
        {
            return UserController.UpdateUser(taskId, user);
        }

        /// <summary>
        /// The only endpoint that reaches the controller's UpdateUserAsync; its int result is
        /// returned as is.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdateUserTaskAsynchronously(string taskId, UserInfo user)
        {
            return UserController.UpdateUserAsync(taskId, user);
        }

        /// <summary>
        /// Calls the single-argument UpdateUser overload with no task id, the same overload
        /// UpdateUserLiteralAsync uses.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdateUserAsync(UserInfo user)
        {
            return UserController.UpdateUser(user);
        }

        /// <summary>
        /// Passes null as the token value for the given user; nothing is returned to the caller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void CleanUserTwoFactorToken(int userId)
        {
            UserController.ChangeUserTwoFactorToken(userId, null);
        }

        /// <summary>
        /// Flat-parameter form of UpdateUserAsync. Username, owner and password are not parameters,
        /// so this path never supplies them; the record is identified by userId.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdateUserLiteralAsync(int userId, int roleId, int statusId, bool isPeer, int peerRoleId, string firstName, string lastName, string email,
                                          string secondaryEmail, string address, string city,
                                          string country, string state, string zip,
                                          string primaryPhone, string secondaryPhone,
                                          string fax, string instantMessenger, bool htmlMail,
                                          string companyName, bool ecommerceEnabled)
        {
            // Any UserInfo property not listed is sent with its default, for example Username
            // stays null; how the controller treats those defaults is decided there.
            return UserController.UpdateUser(new UserInfo
            {
                UserId = userId,
                RoleId = roleId,
                StatusId = statusId,
                IsPeer = isPeer,
                PeerRoleId = peerRoleId,
                FirstName = firstName,
                LastName = lastName,
                Email = email,
                SecondaryEmail = secondaryEmail,
                Address = address,
                City = city,
                Country = country,
                State = state,
                Zip = zip,
                PrimaryPhone = primaryPhone,
                SecondaryPhone = secondaryPhone,
                Fax = fax,
                HtmlMail = htmlMail,
                CompanyName = companyName,
                EcommerceEnabled = ecommerceEnabled
            });
        }

        /// <summary>
        /// The third controller argument is fixed to true here and in both obsolete variants; the
        /// two id arrays pass through unchanged, including null.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [MethodAccess("UserCustomers", RoleAccessType.Delete)]
        public int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users, int[] organizationsIdsForRemovePartnerRelationship)
        {
            return UserController.DeleteUser(userId, organizationIdsForLeaveO365Users, true, organizationsIdsForRemovePartnerRelationship);
        }

        /// <summary>
        /// Calls this class's own DeleteUser rather than the controller, so any change to
        /// DeleteUser also changes peer deletion; the tag names UserPeers instead of UserCustomers.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [MethodAccess("UserPeers", RoleAccessType.Delete)]
        public int DeleteUserPeer(int userId, int[] organizationIdsForLeaveO365Users, int[] organizationsIdsForRemovePartnerRelationship)
        {
            return DeleteUser(userId, organizationIdsForLeaveO365Users, organizationsIdsForRemovePartnerRelationship);
        }

        /// <summary>
        /// Same as DeleteUser except that the partner-relationship array is always passed as null.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [MethodAccess("UserCustomers", RoleAccessType.Delete)]
        [Obsolete]
        public int DeleteUserAsync(int userId, int[] organizationIdsForLeaveO365Users)
        {
            return UserController.DeleteUser(userId, organizationIdsForLeaveO365Users, true, null);
        }

        /// <summary>
        /// Same controller call as DeleteUserAsync, tagged for the UserPeers area.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [MethodAccess("UserPeers", RoleAccessType.Delete)]
        [Obsolete]
        public int DeleteUserPeerAsync(int userId, int[] organizationIdsForLeaveO365Users)
        {
            return UserController.DeleteUser(userId, organizationIdsForLeaveO365Users, true, null);
        }

        /// <summary>
        /// The accessKey parameter fills the controller's password position; with the fixed null
        /// and true arguments the call matches the other two password endpoints.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("UserCustomers", RoleAccessType.Edit)]
        public int ChangeUserPassword(int userId, string accessKey)
        {
            return UserController.ChangeUserPassword(userId, accessKey, null, true);
        }

        /// <summary>
        /// No MethodAccess tag; otherwise identical to ChangeUserPeerPassword.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int ChangeLoggedUserPassword(int userId, string password)
        {
            return UserController.ChangeUserPassword(userId, password, null, true);
        }

        /// <summary>
        /// Same controller call as ChangeLoggedUserPassword, tagged as a UserPeers Edit.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        public int ChangeUserPeerPassword(int userId, string password)
        {
            return UserController.ChangeUserPassword(userId, password, null, true);
        }

        /// <summary>
        /// Forwards the enum value unchanged, tagged as a UserCustomers Edit.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        [MethodAccess("UserCustomers", RoleAccessType.Edit)]
        public int ChangeUserStatus(int userId, UserStatus status)
        {
            return UserController.ChangeUserStatus(userId, status);
        }
        #endregion

        #region User Settings
        /// <summary>
        /// Forwards the user id and settings name; the returned UserSettings comes straight from
        /// the controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserSettings GetSettingsFromOtherUser(int userId, string settingsName)
        {
            return UserController.GetSettingsFromOtherUser(userId, settingsName);
        }

        /// <summary>
        /// Two controller calls in sequence: the user is looked up by name together with the ip
        /// string, and that result goes straight to the email sender with no check in between.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void SendTwoFactorCodeEmail(string userName, string code, string ip)
        {
            UserController.SendPeerTwoFactorEmail(UserController.GetUserByUsername(userName, ip), code);
        }

        /// <summary>
        /// Same lookup as the email variant, with the result handed to the SMS sender instead.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void SendTwoFactorCodeSms(string userName, string code, string ip)
        {
            UserController.SendPeerTwoFactorCodeSms(UserController.GetUserByUsername(userName, ip), code);
        }

        /// <summary>
        /// Branches on isPeer: non-peers go to GetUserSettingsNotInherited, peers to plain
        /// GetUserSettings. For example, isPeer true with userId 5 returns exactly what
        /// GetUserSettings(5, name) returns.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserSettings GetUserSettingsNotInherited(bool isPeer, int userId, string settingsName)
        {
            if (!isPeer)
            {
                return UserController.GetUserSettingsNotInherited(userId, settingsName);
            }
            return UserController.GetUserSettings(userId, settingsName);
        }

        /// <summary>
        /// Direct forward; GetUserSettingsNotInherited also routes peers here.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserSettings GetUserSettings(int userId, string settingsName)
        {
            return UserController.GetUserSettings(userId, settingsName);
        }

        /// <summary>
        /// Five settings endpoints make this same UpdateUserSettings call and differ only in tag;
        /// this one uses the three-argument form naming Home and edit_settings.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("Home", "edit_settings", RoleAccessType.Edit)]
        public int UpdateUserSettings(UserSettings settings)
        {
            return UserController.UpdateUserSettings(settings);
        }

        /// <summary>
        /// Same call as UpdateUserSettings under the UserAccountPolicySettings tag.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("UserAccountPolicySettings", "edit_settings", RoleAccessType.Edit)]
        public int UpdateUserAccountPolicySettings(UserSettings settings)
        {
            return UserController.UpdateUserSettings(settings);
        }

        /// <summary>
        /// Same call again under the UserAccountMailTemplateSettings tag with edit_settings.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("UserAccountMailTemplateSettings", "edit_settings", RoleAccessType.Edit)]
        public int UpdateUserAccountMailTemplateSettings(UserSettings settings)
        {
            return UserController.UpdateUserSettings(settings);
        }

        /// <summary>
        /// Same call with the two-argument UserPeers Edit tag.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("UserPeers", RoleAccessType.Edit)]
        public int UpdatePeerSettings(UserSettings settings)
        {
            return UserController.UpdateUserSettings(settings);
        }

        /// <summary>
        /// Same call with no MethodAccess tag at all.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdateLoggedUserSettings(UserSettings settings)
        {
            return UserController.UpdateUserSettings(settings);
        }
		#endregion

        #region PeerRoles

        /// <summary>
        /// Returns the controller's role list for the given user id.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<PeerRole> GetPeerRoles(int userId)
        {
            return UserController.GetPeerRoles(userId);
        }


        /// <summary>
        /// Lists module rows for one role id.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public List<PeerRoleModule> GetPeerRoleModules(int peerRoleId)
        {
            return UserController.GetPeerRoleModules(peerRoleId);
        }


        /// <summary>
        /// Single role by id, returned as the controller gives it.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public PeerRole GetPeerRole(int id)
        {
            return UserController.GetPeerRole(id);
        }


        /// <summary>
        /// Returns the controller's int result for the role id.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int GetPeerRoleUsers(int id)
        {
            return UserController.GetPeerRoleUsers(id);
        }


        /// <summary>
        /// Peer-role writes carry no MethodAccess tag; the controller's int result is returned.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int AddPeerRole(PeerRole peerRole)
        {
            return UserController.AddPeerRole(peerRole);
        }


        /// <summary>
        /// Sends the whole PeerRole object; nothing here merges it with stored values.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdatePeerRole(PeerRole peerRole)
        {
            return UserController.UpdatePeerRole(peerRole);
        }


        /// <summary>
        /// Deletes by role id and returns the controller's int.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public int DeletePeerRole(int id)
        {
            return UserController.DeletePeerRole(id);
        }


        /// <summary>
        /// Adds one module row per call.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int AddPeerRoleModule(PeerRoleModule peerRoleModule)
        {
            return UserController.AddPeerRoleModule(peerRoleModule);
        }


        /// <summary>
        /// Works on a role id rather than a single module, unlike AddPeerRoleModule.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int ClearPeerRoleModules(int peerRoleId)
        {
            return UserController.ClearPeerRoleModules(peerRoleId);
        }


        /// <summary>
        /// Takes a page name and a control name, no user id, and returns the controller's int.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int GetPeerRoleAccess(string page, string control)
        {
            return UserController.GetPeerRoleAccess(page, control);
        }

        /// <summary>
        /// Supplies a fixed second argument of -1 that callers cannot change.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public int GetDaysAfterWhichNotify(int userId)
        {
            return UserController.GetDaysAfterWhichNotify(userId, -1);
        }

        /// <summary>
        /// Creation and expiry times come from the caller; this method does not compare them.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
        {
            return UserController.AddPeerInvitation(userId, inviteCode, createdCode, expiredCode);
        }

        /// <summary>
        /// Sends the whole invitation object for update.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public int UpdatePeerInvitation(PeerInvitation updatedPeerInvitation)
        {
            return UserController.UpdatePeerInvitation(updatedPeerInvitation);
        }

        /// <summary>
        /// Peer invitations are removed by user id.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public int DeletePeerInvitation(int userId)
        {
            return UserController.DeletePeerInvitation(userId);
        }

        /// <summary>
        /// Separate controller call from DeletePeerInvitation, also keyed by user id.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public int DeleteUserInvitation(int userId)
        {
            return UserController.DeleteUserInvitation(userId);
        }

        /// <summary>
        /// Filter, sort and paging values pass through; the paged wrapper type is built by the
        /// controller.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue,
                                     string sortColumn, int startRow, int maximumRows)
        {
            return UserController.GetPeersInvitationsPaged(userId, filterColumn, filterValue, sortColumn,
                                                startRow, maximumRows);
        }

        /// <summary>
        /// Same parameter pattern as the invitation paging endpoint, for users awaiting approval.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue,
                                     string sortColumn, int startRow, int maximumRows)
        {
            return UserController.GetUsersForApprovingPaged(userId, filterColumn, filterValue, sortColumn,
                                                startRow, maximumRows);
        }

        /// <summary>
        /// baseUrl is forwarded with the user id; nothing is returned.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdatePeerInvitationCreatedCode(int userId, string baseUrl)
        { 
            UserController.UpdatePeerInvitationCreatedCode(userId, baseUrl);
        }

        /// <summary>
        /// Returns the controller's answer for a peer id; ReinvitePeer does not call it first, so
        /// callers decide whether to check.
        /// </summary>
        [WebMethod]
        [OperationContract]
        [WebGet]
        public bool CanReinvitePeer(int peerId)
        {
            return UserController.CanReinvitePeer(peerId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void ReinvitePeer(int userId, string baseUrl)
        {
            // Forwards the id and base URL; no result comes back.
            UserController.ReinvitePeer(userId, baseUrl);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser)
        {
            // selfCreatedUser is forwarded unchanged alongside the id and base URL.
            UserController.ReInviteUser(userId, baseUrl, selfCreatedUser);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void RejectUser(int userId, string reason)
        {
            // The reason string is forwarded as given.
            UserController.RejectUser(userId, reason);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public MailTemplate.MailTemplateItem GetMailTemplate(int userId, string name)
        {
            // Reads the current template for a user and name; GetDefaultMailTemplate takes the
            // same pair.
            return UserController.GetMailTemplate(userId, name);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public MailTemplate.MailTemplateItem GetDefaultMailTemplate(int userId, string name)
        {
            // Same arguments as GetMailTemplate but calls the controller's default-template
            // lookup.
            return UserController.GetDefaultMailTemplate(userId, name);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [MethodAccess("UserAccountMailTemplateSettings", "edit", RoleAccessType.Edit)]
        public int SetMailTemplate(int userId, MailTemplate.MailTemplateItem template)
        {
            // Tagged with UserAccountMailTemplateSettings and edit, unlike the edit_settings
            // string on the settings endpoint.
            return UserController.SetMailTemplate(userId, template);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public DateTime? GetPeerExpirationPasswordDate(int peerId)
        {
            // The result is nullable, and a null from the controller reaches the caller unchanged.
            return UserController.GetPeerExpirationPasswordDate(peerId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl)
        {
            // Returns a ResultObject instead of an int; sendAsEmail, contactTo and baseUrl pass
            // through.
            return UserController.SendPeerResetNotification(peerId, reason, contactTo, sendAsEmail, baseUrl);
        }
        #endregion

        #region ExternalLogins
        [WebMethod]
        [OperationContract]
        [WebGet]
        public string GetExternalLoginIdentity(ExternalLoginType type, int userId)
        {
            // Identity string for one login type and user, as the controller returns it.
            return UserController.GetExternalLoginIdentity(type, userId);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void AssociateExternalLogin(ExternalLoginType type, int userId, string identity)
        {
             // Stores the identity for the login type and user; nothing is returned.
             UserController.AssociateExternalLogin(type, userId, identity);
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public void DissociateExternalLogin(ExternalLoginType type, int userId)
        {
             // Takes only the type and user id, with no identity, unlike AssociateExternalLogin.
             UserController.DissociateExternalLogin(type, userId);
        }
        #endregion

    }
}
