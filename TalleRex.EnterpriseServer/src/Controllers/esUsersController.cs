using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.BaseApiService;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Users.AiApiKey;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users.Security;
using TalleRex.Providers.Base.Users;

namespace TalleRex.EnterpriseServer.Controllers
{
	/// <summary>
	/// API controller <c>esUsers</c> (user management, peers, authentication, security).
	/// </summary>
	[Authorize]
	[Route("[controller]/[action]")]
	public class esUsersController : ControllerBase
	{
		private readonly IUserController _userController;
		private readonly IAuthController _authController;
		private readonly IAuthOtpService _authOtpService;
		private readonly IDbContextFactory _dbContextFactory;
		private readonly ISystemController _systemController;
		private readonly SecurityContext _securityContext;

		/// <summary>
		/// Initializes a new instance of the <see cref="esUsersController"/> class with its injected dependencies.
		/// </summary>
		public esUsersController(
			IUserController userController,
			IAuthController authController,
			IAuthOtpService authOtpService,
			IDbContextFactory dbContextFactory,
			ISystemController systemController,
			SecurityContext securityContext)
		{
			_userController = userController;
			_authController = authController;
			_authOtpService = authOtpService;
			_dbContextFactory = dbContextFactory;
			_systemController = systemController;
			_securityContext = securityContext;
		}
		#region esUsers
		/// <summary>
		/// Checks access to a user account by id
		/// </summary>
		/// <param name="userId">Target User Id</param>
		/// <returns>True if target user was found and caller has access to it.</returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccess("Does not return any data, just checks access to user by UserId")]
		public bool HasAccessToUser(int userId)
		{
			// Only a boolean is returned. The answer is false both for an unknown user and for one
			// the caller cannot reach.
			return _userController.HasAccessToUser(userId);
		}

		/// <summary>
		/// Gets the user by identifier.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		[AiExposed]
		public UserInfo GetUserById([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			var userInfo = _userController.GetUser(userId);
			if (userInfo == null)
			{
				return null;
			}

			// The result is wrapped in a new UserInfo instance, and null is returned when the user
			// is not found.
			return new UserInfo(userInfo);
		}

		/// <summary>
		/// Gets the tiny user by identifier.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserId]
		[AiExposed]
		public TinyUser GetTinyUser([ParameterAttributes.UserId] int userId)
		{
			return _userController.GetTinyUser(userId);
		}

		/// <summary>
		/// Gets the user role by identifier.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		[AiExposed]
		public UserRole? GetUserRoleById([ParameterAttributes.UserId] int userId)
		{
			var userInfo = _userController.GetUser(userId);
			// Null is returned when the user does not exist.
			return userInfo?.Role;
		}

		/// <summary>
		/// Returns user company name
		/// </summary>
		/// <param name="userId">user id</param>
		/// <returns>user company</returns>
		[HttpPost]
		[UnrestrictedAccess("Secured by UserId and only Company Name is returned")]
		[AiExposed]
		public string GetUserCompany([ParameterAttributes.UserId] int userId)
		{
			var userInfo = _userController.GetUser(userId);
			// Only the company name is exposed, or null for an unknown user.
			return userInfo?.CompanyName;
		}

		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public string GetUserImage([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// The image is read for the checked user id.
			return _userController.GetUserImage(userId);
		}
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public string GetCurrentUserImage()
		{
			// No id is accepted; the image is always the current user's.
			return _userController.GetCurrentUserImage();
		}

		/// <summary>
		/// Returns user information by user Id
		/// </summary>
		/// <param name="userId">user id</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public UserInfo GetUserPeerById([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			var userInfo = _userController.GetUser(userId);

			if (userInfo != null)
			{
				// The same null-on-missing behaviour as GetUserById.
				return new UserInfo(userInfo);
			}

			return null;
		}

		/// <summary>
		/// Gets the default actor (authenticated/logged in account)
		/// </summary>
		/// <returns>UserInfo</returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public UserInfo GetCurrentLoggedPeer()
		{
			// The logged-in account is returned even when it is a peer;
			// GetCurrentLoggedEffectiveUser maps peers to their owner.
			var userInfo = _userController.GetCurrentLoggedPeer();

			if (userInfo != null)
			{
				// Null is returned when no logged-in peer is resolved.
				return new UserInfo(userInfo);
			}

			return null;
		}

		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public UserSettings GetCurrentUserBrandingPolicy()
		{
			// The branding policy is always read for the logged-in user; no user id is accepted.
			return _userController.GetUserSettingsBehalfOfUser(_securityContext.User.UserId, UserSettings.BRANDING_POLICY);
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PEER_USERS_READONLY, RoleAccessType.Owner)]
		[Access(PeerPerm.IMPERSONATION, RoleAccessType.Owner)]
		public UserSettings GetPeerPolicy([ParameterAttributes.UserId] int userId)
		{
			// Both the caller's id and the target id are passed, so the lookup is made on behalf
			// of the caller.
			return _userController.GetUserSettings(_securityContext.User.UserId, userId, UserSettings.TALLEREX_PEER_ACCOUNT_PROFILE_POLICY);
		}

		[AiExposed]
		[HttpPost]
		[UnrestrictedAccess("Secured by UserId and returns only if enabled settings")]
		public bool IsPolicyEnabled([ParameterAttributes.UserId] int userId, string policyName, string policyEnabledName)
		{
			// The channel check runs before the policy lookup. An AI-channel caller cannot probe a
			// disallowed group even for a yes/no answer.
			EnsureSettingsGroupForChannel(policyName);
			return _userController.IsPolicyEnabled(userId, policyName, policyEnabledName);
		}

		/// <summary>
		/// Returns the logged in user (or foreign user when Impersonation mode is turned off)
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		[AiExposed]
		public UserInfo GetCurrentLoggedEffectiveUser()
		{
			var peerUserInfo = _userController.GetCurrentLoggedPeer();
			if (peerUserInfo == null)
			{
				return null;
			}

			// A peer acts for its owner, so the effective user is the owner's id. A regular
			// account resolves to its own id.
			int userId = peerUserInfo.IsPeer ? peerUserInfo.OwnerId : peerUserInfo.UserId;

			// if it's not a peer, then just return what we already have (no need to make an additional request
			if (userId == peerUserInfo.UserId)
			{
				return new UserInfo(peerUserInfo);
			}

			// otherwise, return owner's info with some small changes
			var userInfo = _userController.GetUser(userId);

			if (userInfo == null)
			{
				return null;
			}

			return new UserInfo(userInfo);
		}

		/// <summary>
		/// Returns a user by username
		/// </summary>
		/// <param name="username">username</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.PEER_USERS_READONLY, RoleAccessType.Owner)]
		[AiExposed]
		public UserInfo GetUserByUsername(string username)
		{
			// No parameter attribute checks this name. Access rests on the method-level permission
			// alone.
			var userInfo = _userController.GetUser(username);

			if (userInfo == null)
			{
				return null;
			}

			return new UserInfo(userInfo);
		}

		/// <summary>
		/// Returns user list belongs to specified user
		/// </summary>
		/// <param name="ownerId">parent user id</param>
		/// <param name="recursive">return all users recursively</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.Owner)]
		[AiExposed]
		public List<UserInfo> GetUsers(int ownerId, bool recursive, bool includeChildCustomers)
		{
			// Peers are always excluded here; only child customers are optional.
			return _userController.GetUsers(ownerId, recursive, false, includeChildCustomers);
		}

		/// <summary>
		/// Returns user list belongs to specified user
		/// </summary>
		/// <param name="ownerId">parent user id</param>
		/// <param name="recursive">return all users recursively</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.Owner)]
		[AiExposed]
		public List<UserInfo> GetUsersWithPeers([ParameterAttributes.UserId] int ownerId, bool recursive, bool includePeers)
		{
			// Child customers are always excluded here; only peers are optional.
			return _userController.GetUsers(ownerId, recursive, includePeers, false);
		}

		/// <summary>
		/// Gets the users count.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="userRole">The user role.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.Owner)]
		[AiExposed]
		public int GetUsersCount([ParameterAttributes.UserId] int userId, UserRole userRole)
		{
			// The count is taken for the given role under this user.
			return _userController.GetUsersCount(userId, userRole);
		}

		/// <summary>
		/// Gets the peers count.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		[AiExposed]
		public int GetPeersCount([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// Peers are counted for the checked user.
			return _userController.GetPeersCount(userId);
		}

		/// <summary>
		/// Returns users in dataset Paged
		/// </summary>
		/// <param name="filterColumn"></param>
		/// <param name="filterValue"></param>
		/// <param name="statusId"></param>
		/// <param name="sortColumn"></param>
		/// <param name="startRow"></param>
		/// <param name="maximumRows"></param>
		/// <returns></returns>
		[HttpPost]
		[Obsolete("Used in Legacy Portal only")]
		[Access(PeerPerm.None, RoleAccessType.Owner)]
		[AiExposed]
		public DataSet GetUsersPaged([ParameterAttributes.UserId] int userId,string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
		{
			// Filtering, sorting and paging are passed through unchanged.
			return _userController.GetUsersPaged(userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows);
		}

        /// <summary>
        /// Returns users in dataset Paged
        /// </summary>
        /// <param name="filterColumn"></param>
        /// <param name="filterValue"></param>
        /// <param name="statusId"></param>
        /// <param name="sortColumn"></param>
        /// <param name="startRow"></param>
        /// <param name="maximumRows"></param>
        /// <returns></returns>
        [HttpPost]
        [Obsolete("Used in Legacy Portal only")]
        [Access(PeerPerm.None, RoleAccessType.Owner)]
		[AiExposed]
        public DataSet GetUsersPagedRecursive([ParameterAttributes.UserId] int userId, string filterColumn, string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows)
        {
            // The same as GetUsersPaged but recursive through child users.
            return _userController.GetUsersPagedRecursive(userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRow, maximumRows);
        }

		/// <summary>
		/// Gets the users summary.
		/// </summary>
		/// <param name="userId">The user id.</param>
		[HttpPost]
		[UnrestrictedAccess("Only hierarchy check is required by UserId attribute")]
		[AiExposed]
		public DataSet GetUsersSummary([ParameterAttributes.UserId] int userId)
		{
			// The summary is scoped by the checked user id.
			return _userController.GetUsersSummary(userId);
		}


		/// <summary>
		/// Returns raw user peers without ACLs and other additional calculations
		/// </summary>
		/// <param name="userId">id of a parent user</param>
		/// <returns>Peers in dataset</returns>
		[HttpPost]
		[Obsolete("Used in Legacy Portal only")]
        [Access(PeerPerm.PEER_USERS_READONLY, RoleAccessType.Owner)]
		public DataSet GetRawUserPeers([ParameterAttributes.UserId] int userId)
		{
			// Raw rows are returned without ACL processing.
			return _userController.GetRawUserPeers(userId);
		}

		/// <summary>
		/// Returns user peers
		/// </summary>
		/// <param name="userId">id of a parent user</param>
		/// <returns>Peers in dataset</returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		[AiExposed]
		public List<UserInfo> GetUserPeers([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.AutoConvertToEligible, PeerPerm.AutoConvertToEligible, PeerPerm.AutoConvertToEligible, PeerPerm.AutoConvertToEligible, true)] int userId)
		{
			// Peers are listed for the checked user.
			return _userController.GetUserPeers(userId);
		}

		/// <summary>
		/// Gets the peer locations.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public UserPeerLocationsInfo GetUserPeerLocations([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// Locations are returned for the checked peer owner.
			return _userController.GetUserPeerLocations(userId);
		}

		/// <summary>
		/// Returns parent user information
		/// </summary>
		/// <param name="userId">parent user id</param>
		/// <returns>parent user info</returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.Owner)]
		public List<TinyUser> GetUserParents([ParameterAttributes.UserId] int userId)
		{
			// The chain of parent users for the id is returned.
			return _userController.GetUserParents(userId);
		}

		/// <summary>
		/// Gets the resellers.
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.Owner, AccountTypes = PeerPermContext.Regular)]
		[AiExposed]
		public DataSet GetResellers()
		{
			// Resellers are listed; only regular accounts may call this.
			return _userController.GetResellers();
		}

		/// <summary>
		/// Adds the user.
		/// </summary>
		/// <param name="ownerId">The owner id.</param>
		/// <param name="user">The user.</param>
		/// <param name="sendLetter">if set to <c>true</c> [send letter].</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.IndirectOwner)]
		public int AddUser([ParameterAttributes.UserId] int ownerId, UserInfo user, bool sendLetter, string password)
		{
			// OwnerId and IsPeer are overwritten from the checked route parameter. Values in the
			// request body cannot place the new account under another owner or turn it into a
			// peer.
			user.OwnerId = ownerId;
			user.IsPeer = false;
			return _userController.AddUser(user, sendLetter, password, false, null);
		}


		/// <summary>
		/// Adds the user peer.
		/// </summary>
		/// <param name="ownerId">The owner id.</param>
		/// <param name="user">The user.</param>
		/// <param name="sendLetter">if set to <c>true</c> [send letter].</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int AddPeer([ParameterAttributes.UserIdWithPerm(RoleAccessType.IndirectOwner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int ownerId, UserInfo user, bool sendLetter, string password)
		{
			// The owner comes from the permission-checked parameter and the account is forced to
			// be a peer, whatever the body says.
			user.OwnerId = ownerId;
			user.IsPeer = true;
			return _userController.AddUser(user, sendLetter, password, false, null);
		}

		/// <summary>
		/// Adds the user peer.
		/// </summary>
		/// <param name="ownerId">The owner id.</param>
		/// <param name="user">The user.</param>
		/// <param name="sendLetter">if set to <c>true</c> [send letter].</param>
		/// <returns></returns>
		[HttpPost]
		[Obsolete("Used in Legacy Portal only")]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int AddUserPeer([ParameterAttributes.UserIdWithPerm(RoleAccessType.IndirectOwner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int ownerId, UserInfo user, bool sendLetter, string password, string baseUrl)
		{
			// The same overwrite as in AddPeer applies, so the legacy path cannot choose a
			// different owner or a non-peer account.
			user.OwnerId = ownerId;
			user.IsPeer = true;
			return _userController.AddUserPeer(user, sendLetter, password, baseUrl);
		}

		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.AdministratorRole)]
		public void RemoveNeedApprovingForUser([ParameterAttributes.UserId] int userId)
		{
			// This is restricted to the administrator role.
			_userController.RemoveNeedApprovingForUser(userId);
		}

		/// <summary>
		/// Binds peer account to user
		/// </summary>
		/// <param name="userId">user id</param>
		/// <param name="peerId">peer id</param>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public void BindPeerToUser([ParameterAttributes.ExchangeAccountId] int userId, [ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int? peerId)
		{
			// userId is checked as an exchange account id and is bound to the checked peer. A null
			// peerId is accepted by the signature.
			_userController.BindPeerToOrgUser(userId, peerId);
		}

		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public int[] GetPeerOrgUserIds([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.AutoConvertToEligible, PeerPerm.AutoConvertToEligible, PeerPerm.AutoConvertToEligible, PeerPerm.AutoConvertToEligible, true)] int userId)
		{
			// Org user ids are listed for the peer.
			return _userController.GetPeerOrgUserIds(userId);
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PeerBinding, RoleAccessType.Owner)]
		public int? GetLinkedPeerIdByOrgUserAccountId([ParameterAttributes.ExchangeAccountId] int accountId)
		{
			// This returns null when no peer is linked.
			return _userController.GetLinkedPeerIdByOrgUserAccountId(accountId);
		}

		/// <summary>
		/// Gets the linked org user by peer identifier.
		/// </summary>
		/// <param name="peerId">The peer identifier.</param>
		/// <returns>ExchangeAccount</returns>
		[AiExposed]
        [HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public ExchangeAccount GetLinkedOrgUserByPeerId([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int peerId)
        {
            // The true argument is passed as a fixed value, the same as in
            // GetUserPimEligibleRoles.
            return _userController.GetLinkedOrgUserByPeerId(peerId, true);
        }

		/// <summary>
		/// Updates the user in task.
		/// </summary>
		/// <param name="taskId">Task identifier</param>
		/// <param name="user">Updated user</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int UpdateUserTask(string taskId, [ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false, AllowEditingOwnerOfPeer = true)] UserInfo user, bool withPamGroups)
		{
			// The task id lets the update run under a tracked task. The user object itself carries
			// the id that the parameter attribute checks.
			return _userController.UpdateUser(taskId, user, withPamGroups);
		}

		/// <summary>
		/// Updates the user in task for peer.
		/// </summary>
		/// <param name="taskId"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int UpdateUserPeerTask(string taskId, [ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] UserInfo user, bool withPamGroups)
		{
			// The same call as UpdateUserTask, but the attribute requires peer permissions on the
			// target.
			return _userController.UpdateUser(taskId, user, withPamGroups);
		}

		/// <summary>
		/// Moves the user.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="newOwnerId">The new owner id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.DirectOwner, AccountTypes = PeerPermContext.Regular)]
		public int MoveUser([ParameterAttributes.UserId] int userId, [ParameterAttributes.UserId] int newOwnerId)
		{
			// Both ids are checked against the hierarchy before the move.
			return _userController.MoveUser(userId, newOwnerId);
		}

		/// <summary>
		/// Sets the peer locations.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="info">The information.</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public int SetUserPeerLocations([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, UserPeerLocationsInfo info)
		{
			// UserId is taken from the checked parameter, not from the body. The locations
			// therefore always land on the user the caller was authorised for.
			info.UserId = userId;
			return _userController.SetUserPeerLocations(info);
		}

		/// <summary>
		/// Updates the user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns></returns>
		[HttpPost("/esUsers/UpdateUserAsync")]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int UpdateUserAsync([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false, AllowEditingOwnerOfPeer = true)] UserInfo user, bool withPamGroups)
		{
			// The update is synchronous despite the route name; the route is pinned explicitly.
			return _userController.UpdateUser(user, withPamGroups);
		}

		/// <summary>
		/// Clean the user's Two Factor Token <see cref="UserInfo.TwoFactorToken"/>.
		/// </summary>
		/// <param name="userId"></param>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public void CleanUserTwoFactorToken([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// Passing null clears the stored two-factor token for the user.
			_userController.ChangeUserTwoFactorToken(userId, null);
		}

		/// <summary>
		/// Deletes the user.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int DeleteUser([ParameterAttributes.UserIdWithPerm(RoleAccessType.AdministratorRole, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, int[] organizationIdsForLeaveO365Users, int[] organizationsIdsForRemovePartnerRelationship)
		{
			// The true argument is passed as a fixed value together with the organisation lists.
			return _userController.DeleteUser(userId, organizationIdsForLeaveO365Users, true, organizationsIdsForRemovePartnerRelationship);
		}

		/// <summary>
		/// Changes the user password.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="password">The password.</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public int ChangeUserPassword([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string password)
		{
			// A null value and true are passed along with the new password.
			return _userController.ChangeUserPassword(userId, password, null, true);
		}

		/// <summary>
		/// Returns metadata for the user's current AI API key (null if none exists).
		/// </summary>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public AiApiKeyMetadata GetAiApiKeyMetadata([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			using (var context = _dbContextFactory.Create())
			{
				// Users without a stored prefix are filtered out. The result is null when no key
				// exists, and also when the user id is unknown.
				return context.Users
					.Where(u => u.UserID == userId && u.AiKeyPrefix != null)
					.Select(u => new AiApiKeyMetadata { Prefix = u.AiKeyPrefix, CreatedAt = u.AiKeyCreatedAt, ValidTo = u.AiKeyValidTo, LastUsedAt = u.AiKeyLastUsedAt })
					.FirstOrDefault();
			}
		}

		/// <summary>
		/// Generates (or regenerates) the user's own AI API key. Returns the raw key once.
		/// </summary>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public string GenerateAiApiKey([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, DateTime? validTo)
		{
			// The first check is on the caller's own peer role. A caller whose role lacks
			// AI_API_KEY cannot create keys for anyone, even when they have hierarchy access to
			// the target.
			if (!_securityContext.HasPeerPerm(PeerPerm.AI_API_KEY, RoleAccessType.Owner))
			{
				throw BusinessErrorCodes.Exception(-52, "Your peer role does not allow AI API keys.");
			}

			// The target user is loaded so the same permission can be checked against the target's
			// own peer role. A key is only issued to an account that may hold one.
			var targetUser = _userController.GetUserInternally(userId) ?? throw new InvalidOperationException($"User {userId} not found");
			if (!_securityContext.HasPeerPerm(targetUser, PeerPerm.AI_API_KEY, RoleAccessType.Owner))
			{
				throw BusinessErrorCodes.Exception(-52, $"The peer role of user {userId} does not allow AI API keys.");
			}

			// Only the prefix, salt and hash are stored, never the raw key. The raw key is
			// returned once by this call and cannot be read back later.
			AiApiKeyHelper.CreateRawKey(out string prefix, out string rawKey);
			// The hash length follows the system-wide password setting, so keys are hashed the
			// same way as passwords.
			UserPassword hash = CryptoUtils.CreatePasswordHash(rawKey, _systemController.GetPasswordHashLength());

			using (var context = _dbContextFactory.Create())
			{
				// The user row is re-read inside its own context. This throws if the row vanished
				// after the checks above.
				var user = context.Users.FirstOrDefault(u => u.UserID == userId) ?? throw new InvalidOperationException($"User {userId} not found");
				// Generating a key overwrites every key field. Any previously issued key stops
				// matching at once, so this call also acts as a rotation.
				user.AiKeyPrefix = prefix;
				user.AiKeySalt = hash.Salt;
				user.AiKeyHash = hash.PasswordHash;
				user.AiKeyCreatedAt = DateTime.UtcNow;
				// A null validTo stores a key with no expiry date.
				user.AiKeyValidTo = validTo;
				// LastUsedAt is reset so the new key does not inherit usage from the one it
				// replaced.
				user.AiKeyLastUsedAt = null;
				context.SaveChanges();
			}

			return rawKey;
		}

		/// <summary>
		/// Revokes the user's AI API key immediately.
		/// </summary>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public void RevokeAiApiKey([ParameterAttributes.UserIdWithPerm(RoleAccessType.AdministratorRole, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			using (var context = _dbContextFactory.Create())
			{
				// An unknown user id is a silent no-op rather than an error. Revoking twice is
				// harmless.
				var user = context.Users.FirstOrDefault(u => u.UserID == userId);
				if (user == null)
				{
					return;
				}

				// Every key field is cleared, not only the hash. GetAiApiKeyMetadata then reports
				// no key, because it filters on a non-null prefix.
				user.AiKeyPrefix = null;
				user.AiKeySalt = null;
				user.AiKeyHash = null;
				user.AiKeyCreatedAt = null;
				user.AiKeyValidTo = null;
				user.AiKeyLastUsedAt = null;
				context.SaveChanges();
			}
		}

		/// <summary>
		/// Changes the user status.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="status">The status.</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int ChangeUserStatus([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, UserStatus status)
		{
			// The status is changed directly; RunChangeUserStatusTask is the task-based variant.
			return _userController.ChangeUserStatus(userId, status);
		}

		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int RunChangeUserStatusTask([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, UserStatus status)
		{
			// The status change is scheduled as a task instead of being applied inline.
			return _userController.RunChangeUserStatusTask(userId, status);
		}

		[HttpPost]
        [AiExposed]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public bool IsUserStatusChangeTaskScheduled([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// This reports whether a status task is pending.
			return _userController.IsUserStatusChangeTaskScheduled(userId);
		}

		/// <summary>
		/// Returns the user days before expiring after which the user should be notified.
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		[HttpPost]
        [AiExposed]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public int GetDaysAfterWhichNotify([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
            // The second argument is passed as the fixed value -1.
            return _userController.GetDaysAfterWhichNotify(userId, -1);
		}

		/// <summary>
		/// Gets the user settings.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="settingsName">Name of the settings.</param>
		/// <returns></returns>
		[HttpPost]
        [AiExposed]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public UserSettings GetUserSettingsNotInherited(bool isPeer, [ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string settingsName)
		{
			// The group is checked before reading. For a peer, the effective settings from
			// GetUserSettings are used; otherwise only the user's own, non-inherited values are
			// returned.
			EnsureSettingsGroupForChannel(settingsName);
			return ForResponse(isPeer ? _userController.GetUserSettings(userId, settingsName) : _userController.GetUserSettingsNotInherited(userId, settingsName));
		}

		[HttpPost]
        [AiExposed]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public UserSettings GetUserSettings([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string settingsName)
		{
			// The channel gate comes first and the response is masked, as in
			// GetUserSettingsNotInherited.
			EnsureSettingsGroupForChannel(settingsName);
			return ForResponse(_userController.GetUserSettings(userId, settingsName));
		}

		/// <summary>
		/// Rejects settings groups that are not allowed for requests coming through the AI channel.
		/// </summary>
		private void EnsureSettingsGroupForChannel(string settingsName)
		{
			// Requests that arrive through the AI channel may only read the settings groups on the
			// allow-list. Other callers pass through unchecked, and a denied group throws before
			// any settings are loaded.
			if (SecretMaskingContractResolver.IsAiChannel(HttpContext)
				&& !AiSettingsGroups.IsAllowed(settingsName))
			{
				throw new UnauthorizedAccessException("This settings group is not available to the AI channel.");
			}
		}

		/// <summary>
		/// Hides secret-carrying fields of the settings when the request has an HTTP context.
		/// </summary>
		private UserSettings ForResponse(UserSettings settings)
		{
			// A null result is passed through as is. Secrets are hidden only when an HTTP context
			// exists, so calls made without one receive the settings unmasked.
			return settings == null || HttpContext == null ? settings : settings.WithSecretsHidden();
		}

		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public async Task<string> TestStoredAiReportingBlobConnection([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string containerName)
		{
			// Only the connection string stored on this user is tested; inherited values are
			// ignored. When the policy or the key is missing, the null-conditional lookup yields
			// null and the call ends with the "not stored" message.
			string rawConnString = _userController.GetUserSettingsNotInherited(userId, UserSettings.AI_REPORTING_POLICY)?[UserSettings.AI_REPORTING_BLOB_CONNECTION_STRING];
			if (string.IsNullOrWhiteSpace(rawConnString))
			{
				return "No connection string is stored.";
			}

			try
			{
				// The whole attempt is capped at 15 seconds. When the token fires, the
				// cancellation surfaces as OperationCanceledException and is reported as a
				// timeout.
				using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(15));
				// An unparsable connection string raises FormatException here, which is mapped to
				// the format message below.
				Azure.Storage.Blobs.BlobContainerClient containerClient = new Azure.Storage.Blobs.BlobContainerClient(rawConnString, containerName);
				// The test has a side effect. If the named container does not exist, it is
				// created.
				await containerClient.CreateIfNotExistsAsync(cancellationToken: cts.Token);
				// A null return means success; any non-null string is an error message for the
				// caller.
				return null;
			}
			catch (OperationCanceledException)
			{
				return "Connection to Azure Blob Storage timed out. Please verify the connection string.";
			}
			catch (FormatException)
			{
				return "Invalid connection string format.";
			}
			catch (Exception ex)
			{
				// Any other failure is returned as text that includes the exception message,
				// rather than being thrown.
				return "Unable to connect to Azure Blob Storage: " + ex.Message;
			}
		}

		/// <summary>
		/// Gets the user settings.
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[AiExposed]
		[Access(PeerPerm.INTEGRATION_TOOLS, RoleAccessType.Owner)]
		public UserSettings GetAdminUserAutomationIntegrationPolicy()
		{
			// Global admin policies take no user id.
			return _userController.GetAdminUserAutomationIntegrationPolicy();
		}

		[HttpPost]
		[AiExposed]
		[Access(PeerPerm.INTEGRATION_TOOLS, RoleAccessType.Owner)]
		public UserSettings GetAdminExchangePolicy()
		{
			return _userController.GetAdminExchangePolicy();
		}

		[HttpPost]
		[Access(PeerPerm.INTEGRATION_TOOLS, RoleAccessType.Owner)]
		public PublicGlobalConnectWisePolicy GetAdminConnectWisePolicy()
		{
			return _userController.GetAdminConnectWisePolicy();
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.ExchangeOnlineThreatProtectionSettings, RoleAccessType.Owner)]
		public UserSettings GetAdminGlobalExchangeOnlineSecurityPolicy()
		{
			return _userController.GetAdminGlobalExchangeOnlineSecurityPolicy();
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.SecurityComplianceSettings, RoleAccessType.Owner)]
		public UserSettings GetAdminSecurityCompliancePolicy()
		{
			return _userController.GetAdminSecurityCompliancePolicy();
		}

		[HttpPost]
		[Access(PeerPerm.AzureBackupReportSettings, RoleAccessType.Owner)]
		public UserSettings GetAdminAzureBackupReportPolicy()
		{
			return _userController.GetAdminAzureBackupReportPolicy();
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PortalAssets, RoleAccessType.Owner)]
		public UserSettings GetAuthorizerOwnerPolicy()
		{
			return _userController.GetAuthorizerOwnerPolicy();
		}

		[HttpPost]
		[UnrestrictedAccess("No sensitive data")]
		public Task<bool> HidePoliciesMenuForResellers()
		{
			return _userController.HidePoliciesMenuForResellersAsync();
		}

		[AiExposed]
		[HttpPost]
		[UnrestrictedAccess("No sensitive data")]
		public Task<bool> IsHostingPlansHiddenForResellers()
		{
			return _userController.IsHostingPlansHiddenForResellersAsync();
		}

		[AiExposed]
		[HttpPost]
        [UnrestrictedAccess("No sensitive data")]
        public Task<bool> IsPeerRolesHiddenForResellers()
        {
            return _userController.IsPeerRolesHiddenForResellersAsync();
        }

        [AiExposed]
        [HttpPost]
        [UnrestrictedAccess("No sensitive data")]
		public Task<bool> IsHostingAddOnsHiddenForResellers()
		{
			return _userController.IsHostingAddOnsHiddenForResellersAsync();
		}

		[AiExposed]
		[HttpPost]
        [UnrestrictedAccess("No sensitive data")]
        public Task<bool> IsSpaceAddOnsQuotaOverrideHiddenForResellers()
		{
			return _userController.IsSpaceAddOnsQuotaOverrideHiddenForResellersAsync();
		}

		[AiExposed]
		[HttpPost]
        [UnrestrictedAccess("No sensitive data")]
        public Task<bool> IsListChildCustomersInParentCustomerLists()
        {
            return _userController.IsListChildCustomersInParentCustomerListsAsync();
        }

        [AiExposed]
        [HttpPost]
        [UnrestrictedAccess("No sensitive data")]
        public Task<bool> IsMsSqlWebsiteApplicationPoolUsersEnabled()
		{
			return _userController.IsMsSqlWebsiteApplicationPoolUsersEnabledAsync();
		}

		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public UserSettings GetUserHostSettings([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string settingsName)
		{
			// A null, empty or whitespace name is rejected here, before the channel check and the
			// lookup run.
			if (string.IsNullOrWhiteSpace(settingsName))
			{
				throw new ArgumentNullException(nameof(settingsName), "Parameter settingsName is expected");
			}

			// Host settings pass the same AI-channel gate and masking as ordinary user settings.
			EnsureSettingsGroupForChannel(settingsName);
			return ForResponse(_userController.GetUserHostSettings(userId, settingsName));
		}

		/// <summary>
		/// Updates the user settings.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="settings">The settings.</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int UpdateUserSettings([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_EDIT_BRANDING, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.USERS_EDIT_BRANDING, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false, AllowEditingOwnerOfPeer = true)] int userId, UserSettings settings)
		{
			// The write check runs on the submitted settings name and target user before the id is
			// pinned. The third argument differs from the account-policy and asset-type endpoints,
			// which pass false.
			_securityContext.CheckUserSettingsWrite(settings?.SettingsName, userId, true);
			// The user id in the body is replaced with the checked parameter, so the update cannot
			// be redirected to another account.
			settings.UserId = userId;
			return _userController.UpdateUserSettings(settings);
		}

		[HttpPost]
		[Access(PeerPerm.SecurityCompliance, RoleAccessType.DirectOwner)]
		public int UpdateUserAccountPolicySettings([ParameterAttributes.UserId] int userId, UserSettings settings)
		{
			// The same write check as UpdateUserSettings, called with false, then the id is pinned
			// from the parameter.
			_securityContext.CheckUserSettingsWrite(settings?.SettingsName, userId, false);
			settings.UserId = userId;
			return _userController.UpdateUserSettings(settings);
		}

		[HttpPost]
		[Access(PeerPerm.ACCOUNTS_EDIT, RoleAccessType.DirectOwner)]
		public int UpdateAssetTypesSettings([ParameterAttributes.UserId] int userId, UserSettings settings)
		{
			// The write check is repeated with false. Access to this endpoint is gated by
			// ACCOUNTS_EDIT instead of the settings-specific checks.
			_securityContext.CheckUserSettingsWrite(settings?.SettingsName, userId, false);
			settings.UserId = userId;
			return _userController.UpdateUserSettings(settings);
		}

		[HttpPost]
		[Access(PeerPerm.CustomerCloudBackup, RoleAccessType.DirectOwner)]
		public int UpdateEcommerceCreditSettings([ParameterAttributes.UserId] int userId, UserSettings settings)
		{
			// Only the credit-limit policy group may be written through this endpoint. Any other
			// name, including a null name or a null settings object, is refused.
			if (settings?.SettingsName != UserSettings.EC_CREDIT_LIMIT_POLICY)
			{
				throw new UnauthorizedAccessException("Access to the settings is denied.");
			}

			settings.UserId = userId;
			return _userController.UpdateUserSettings(settings);
		}

		/// <summary>
		/// Clears the user settings cache.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="settingsName">Name of the settings.</param>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public void ClearUserSettingsCache([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string settingsName)
		{
			// The cache is cleared for one user and group.
			_userController.ClearUserSettingsCache(userId, settingsName);
		}

		/// <summary>
		/// Control-panel user password policy — Retrieves the password policy applicable to the specified user.
		/// </summary>
		/// <param name="userId">The identifier of the user whose password policy to retrieve.</param>
		/// <returns>A <see cref="UserPasswordPolicy"/> value for the specified user.</returns>
		[AiExposed("Control-panel user password policy — Retrieves the password policy applicable to the specified user.")]
		[HttpPost]
		[UnrestrictedAccess("Hierarchy check by UserId attribute is enough for getting Password Policy")]
		public UserPasswordPolicy GetPasswordPolicy([ParameterAttributes.UserId] int userId)
		{
			// The hierarchy attribute alone guards this read.
			return  _userController.GetPasswordPolicy(userId);
		}
		/// <summary>
		/// Returns a value indicating whether two-factor authentication is required for the specified user.
		/// </summary>
		[HttpPost]
		[AiExposed]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public bool IsTwoFactorProviderRequired([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// This returns whether two-factor is mandatory.
			return  _userController.IsTwoFactorProviderRequired(userId);
		}
		/// <summary>
		/// Updates the user IP restrictions.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="settings">The settings.</param>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int UpdateUserSettingsIPRestrictions([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, UserSettings settings)
		{
			// The group name is forced. This endpoint can only write IP restrictions, whatever
			// name the caller submitted.
			settings.SettingsName = "TalleRexIPRestrictions";
			// The user id comes from the permission-checked parameter.
			settings.UserId = userId;
			return _userController.UpdateUserSettings(settings);
		}

		[HttpPost]
		[UnrestrictedAccess("Is used for current user only and has delay against Brute Force attacks ")]
		public bool ConfirmAuthOtp(string code, string ipAddress)
		{
			// The user always comes from the security context, never from a parameter. A caller
			// can only confirm codes for their own account.
			return _authOtpService.ConfirmAuthOtp(_securityContext.User.UserId, code, ipAddress);
		}

		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public AuthOtpSetup GetAuthOtpSetup([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// A fresh setup is generated on every call.
			return _authOtpService.GenerateAuthOtpSetup(userId);
		}

		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public bool SetAuthOtpSetup([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string secret, string code)
		{
			// The secret is only saved together with a code, which the service receives for
			// confirmation.
			return _authOtpService.SetAuthOtpSetup(userId, secret, code);
		}
		
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public void ResetAuthOtpSetup([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// The user's OTP configuration is cleared.
			_authOtpService.ResetAuthOtpSetup(userId);
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.Owner)]
		public async Task<List<PeerRoleViewTiny>> GetPeerRolesForViewList([ParameterAttributes.UserId] int userId)
        {
            // The result of the async call is returned unchanged.
            var result = await _userController.GetPeerRolesForViewList(userId);

            return result;
        }

		/// <summary>
		/// Gets the peer roles.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.Owner)]
		public List<PeerRole> GetPeerRoles([ParameterAttributes.UserId] int userId)
		{
			// Roles are listed for the checked user.
			return _userController.GetPeerRoles(userId);
		}

		/// <summary>
		/// Returns peer roles for user peer form.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PEER_USERS_READONLY, RoleAccessType.Owner)]
		public List<PeerRoleTiny> GetPeerRolesForPeerForm([ParameterAttributes.UserId] int userId)
		{
			// The roles offered in the peer form are returned.
			return _userController.GetPeerRolesForPeerForm(userId);
		}

		/// <summary>
		/// Returns system peer roles for user peer form scope.
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public List<PeerRoleTiny> GetSystemPeerRoles()
		{
			// System roles are not tied to a user.
			return _userController.GetSystemPeerRoles();
		}

		/// <summary>
		/// Returns peer roles for peer form scope in case of editing/viewing a user.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="orgItemId">The org item id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PEER_USERS_READONLY, RoleAccessType.Owner)]
		public List<PeerRoleTiny> GetPeerRolesForActiveUserPeerForm([ParameterAttributes.UserId] int userId, [ParameterAttributes.OrgItemId(AllowZero = true)] int orgItemId = 0)
		{
			// orgItemId may be zero, as the attribute allows.
			return _userController.GetPeerRolesForActiveUserPeerForm(userId, orgItemId);
		}

		/// <summary>
		/// Gets the peer modules.
		/// </summary>
		/// <param name="peerRoleId">The id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[AnyRoleAccess(typeof(ParameterAttributes.PeerRoleModulesViewAccessCheck))]
		public List<PeerRoleModule> GetPeerRoleModules([ParameterAttributes.PeerRoleIdHelper] int peerRoleId)
		{
            // Access is decided by the module view check on the peer role id.
            return _userController.GetPeerRoleModules(peerRoleId);
		}

		/// <summary>
		/// Gets the peer role.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.Owner, typeof(ParameterAttributes.PeerRoleAccessCheck))]
		public Task<PeerRoleViewTiny> GetPeerRole([ParameterAttributes.PeerRoleIdHelper] int id, [ParameterAttributes.UserId] int userId)
		{
			// Role access is checked by the role check.
			return _userController.GetPeerRole(id, userId);
		}

		/// <summary>
		/// Used in legacy panel only
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		[Obsolete("It is deprecated. Legacy Portal uses it.")]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.Owner)]
        [AiExposed]
		public int GetPeerRoleUsers(int id)
		{
			// The role id has no parameter attribute.
			return _userController.GetPeerRoleUsers(id);
		}

		/// <summary>
		/// Adds the peer role.
		/// </summary>
		/// <param name="peerRole">The peer role.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.IndirectOwner, typeof(ParameterAttributes.PeerRoleAccessCheck))]
		public Task<int> AddPeerRole([ParameterAttributes.PeerRoleHelper]PeerRole peerRole)
		{
			// The role's own access check runs through the attribute before it is added.
			return _userController.AddPeerRole(peerRole);
		}

		/// <summary>
		/// Updates the role.
		/// </summary>
		/// <param name="peerRole">The peer role.</param>
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.DirectOwner, typeof(ParameterAttributes.PeerRoleAccessCheck))]
		public Task UpdatePeerRole([ParameterAttributes.PeerRoleHelper] PeerRole peerRole)
		{
			// Updates are allowed only for direct owners.
			return _userController.UpdatePeerRole(peerRole);
		}

		/// <summary>
		/// Updates the inheritability.
		/// </summary>
		/// <param name="peerRoleId">The peer role id.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="inheritable">if set to <c>true</c> [inheritable].</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.DirectOwner, typeof(ParameterAttributes.PeerRoleInheritanceAccessCheck))]
		public Task SetPeerRoleInheritance([ParameterAttributes.PeerRoleIdHelper] int peerRoleId, int userId, bool inheritable)
		{
			// userId has no parameter attribute here; the inheritance check guards it.
			return _userController.SetPeerRoleInheritance(peerRoleId, userId, inheritable);
		}

		/// <summary>
		/// Deletes the peer role.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.AdministratorRole, typeof(ParameterAttributes.PeerRoleAccessCheck))]
		public Task<int> DeletePeerRole([ParameterAttributes.PeerRoleIdHelper]int id)
		{
			// Deletion requires the administrator role.
			return _userController.DeletePeerRole(id);
		}

		/// <summary>
		/// Gives the peer role the right to one page or control.
		/// </summary>
		/// <param name="peerRoleModule">The role's id, the page, the control and the access type.</param>
		/// <returns>0, or a negative error code.</returns>
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.DirectOwner)]
		public int AddPeerRoleModule(PeerRoleModule peerRoleModule)
		{
			// The module carries its role's id; the controller lets only administrators change modules.
			return _userController.AddPeerRoleModule(peerRoleModule);
		}

		/// <summary>
		/// Takes every page and control right from the peer role.
		/// </summary>
		/// <param name="peerRoleId">The peer role id.</param>
		/// <returns>0, or a negative error code.</returns>
		[HttpPost]
		[Access(PeerPerm.PEER_VIEWS_EDIT, RoleAccessType.DirectOwner, typeof(ParameterAttributes.PeerRoleAccessCheck))]
		public int ClearPeerRoleModules([ParameterAttributes.PeerRoleIdHelper] int peerRoleId)
		{
			return _userController.ClearPeerRoleModules(peerRoleId);
		}

		/// <summary>
		/// Adds the peer invitation.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="inviteCode">The invite code.</param>
		/// <param name="createdCode">The created code.</param>
		/// <param name="expiredCode">The expired code.</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public int AddPeerInvitation([ParameterAttributes.UserIdWithPerm(RoleAccessType.IndirectOwner, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_IMPERSONATION, PeerPerm.USER_INVITATIONS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
		{
			// Stored timestamps come from the caller.
			return _userController.AddPeerInvitation(userId, inviteCode, createdCode, expiredCode);
		}

		/// <summary>
		/// Deletes the peer invitation.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public int DeletePeerInvitation([ParameterAttributes.UserIdWithPerm(RoleAccessType.AdministratorRole, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_IMPERSONATION, PeerPerm.USER_INVITATIONS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int userId)
        {
            // Deletion requires the administrator role.
            return _userController.DeletePeerInvitation(userId);
        }

        /// <summary>
        /// Deletes the user invitation.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        [HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public int DeleteUserInvitation([ParameterAttributes.UserIdWithPerm(RoleAccessType.AdministratorRole, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int userId)
        {
            // Deletion requires the administrator role.
            return _userController.DeleteUserInvitation(userId);
        }

		/// <summary>
		/// Gets the peers invitations paged.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="filterColumn">The filter column.</param>
		/// <param name="filterValue">The filter value.</param>
		/// <param name="sortColumn">The sort column.</param>
		/// <param name="startRow">The start row.</param>
		/// <param name="maximumRows">The maximum rows.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public PeerInvitationsPaged GetPeersInvitationsPaged([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_IMPERSONATION, PeerPerm.USER_INVITATIONS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			// Paging is done by the controller.
			return _userController.GetPeersInvitationsPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Get users in invitations, which status is "pending"
		/// </summary>
		/// <param name="userId">Caller user's id</param>
		/// <param name="filterColumn">Filter column</param>
		/// <param name="filterValue">Filter value</param>
		/// <param name="sortColumn">Sort column</param>
		/// <param name="startRow">Start row</param>
		/// <param name="maximumRows">Maximum rows</param>
		/// <returns>Paginated list of user invitations</returns>
		[AiExposed]
		[HttpPost]
		[Obsolete("It is deprecated. Legacy Portal only uses it.")]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public UserForApprovingPaged GetUsersForApprovingPaged([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_IMPERSONATION, PeerPerm.USER_INVITATIONS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Pending users are returned paged.
            return _userController.GetUsersForApprovingPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

		/// <summary>
		/// Updates the peer invitation created code.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="baseUrl"></param>
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public void UpdatePeerInvitationCreatedCode([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_IMPERSONATION, PeerPerm.USER_INVITATIONS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int userId, string baseUrl)
		{
			// The invitation code is refreshed.
			_userController.UpdatePeerInvitationCreatedCode(userId, baseUrl);
		}

		/// <summary>
		/// Checks whether is it possible to re-invite the peer.
		/// It will be possible if the last invitation is expired
		/// </summary>
		/// <param name="peerId">Peer ID</param>
		/// <returns>True if it is possible to re-invite the peer. False in other cases.</returns>
		[HttpPost]
		[AiExposed]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public bool CanReinvitePeer([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_IMPERSONATION, PeerPerm.USER_INVITATIONS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int peerId)
		{
			// This is true only when the last invitation has expired.
			return _userController.CanReinvitePeer(peerId);
		}

		/// <summary>
		/// Re-invites the peer.
		/// </summary>
		/// <param name="userId">The peer id.</param>
		/// <param name="baseUrl"></param>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public void ReinvitePeer([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_READONLY, PeerPerm.USER_INVITATIONS_IMPERSONATION, PeerPerm.USER_INVITATIONS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int userId, string baseUrl)			
        {
			// The base URL is used for the invite link.
			_userController.ReinvitePeer(userId, baseUrl);
		}

        /// <summary>
        /// Re-invites the user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="baseUrl"></param>
        [HttpPost]
        [Access(PeerPerm.None, RoleAccessType.DirectOwner)]
        public void ReInviteUser([ParameterAttributes.UserId] int userId, string baseUrl, bool selfCreatedUser)
		{
			// The flag is passed through unchanged.
			_userController.ReInviteUser(userId, baseUrl, selfCreatedUser);
		}

		/// <summary>
		/// Reject the user.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="reason">Reason for rejection.</param>
		[HttpPost]
		[Access(PeerPerm.None, RoleAccessType.DirectOwner)]
		public void RejectUser([ParameterAttributes.UserId] int userId, string reason)
		{
			// The reason is stored with the rejection.
			_userController.RejectUser(userId, reason);
		}

        #endregion

        /// <summary>
        /// Gets the mail template.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="name">The template name.</param>
        /// <returns></returns>
        [AiExposed]
		[HttpPost]
        [Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.Owner)]
		public MailTemplateItem GetMailTemplate([ParameterAttributes.UserId] int userId, string name)
		{
			// Templates are read per user.
			return _userController.GetMailTemplate(userId, name);
		}


        /// <summary>
        /// Gets the default mail template (from template resources in controller).
        /// </summary>
        /// <param name="userId">The user id.</param>
		/// <param name="name">The template name.</param>
        /// <returns></returns>
		[AiExposed]
		[HttpPost]
        [Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.Owner)]
        public MailTemplateItem GetDefaultMailTemplate([ParameterAttributes.UserId] int userId, string name)
        {
            // Built-in defaults are returned.
            return _userController.GetDefaultMailTemplate(userId, name);
        }

        /// <summary>
        /// Gets the default templates variables.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="name">The template name.</param>
        /// <returns></returns>
        [AiExposed]
		[HttpPost]
        [Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.Owner)]
		public List<string> GetMailTemplateVariables([ParameterAttributes.UserId] int userId, string name)
		{
            // userId is used only by the access attribute. The variable list depends on the
            // template name alone.
            return _userController.GetMailTemplateVariables(name);
		}

        /// <summary>
        /// Sets the mail template.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="template">The template.</param>
        /// <returns></returns>
        [AiExposed]
		[HttpPost]
		[Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.DirectOwner)]
		public int SetMailTemplate([ParameterAttributes.UserId] int userId, MailTemplateItem template)
		{
			// The template is saved for the checked user.
			return _userController.SetMailTemplate(userId, template);
		}

		/// <summary>
		/// Reset mail template
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="name">The template name.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.DirectOwner)]
		public int ResetMailTemplate([ParameterAttributes.UserId] int userId, string name)
        {
            // One template is reset.
            return _userController.ResetMailTemplate(userId, name);
        }

		/// <summary>
		/// Reset all mail templates
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.DirectOwner)]
		public int ResetAllMailTemplates([ParameterAttributes.UserId] int userId)
		{
			// All templates are reset.
			return _userController.ResetAllMailTemplates(userId);
		}

		/// <summary>
		/// Get mail templates customisation status.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.Owner)]
		public List<MailTemplateCustomisationStatus> GetMailTemplatesCustomisationStatus([ParameterAttributes.UserId] int userId)
        {
            // The customisation state is listed.
            return _userController.GetMailTemplatesCustomisationStatus(userId);
        }

		/// <summary>
		/// Get mail templates which users can't edit
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="names">Templates' names</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MAIL_TEMPLATES, RoleAccessType.Owner)]
		public List<string> GetProtectedMailTemplates([ParameterAttributes.UserId] int userId, List<string> names)
        {
            // The subset of names that cannot be edited is returned.
            return _userController.GetProtectedMailTemplates(userId, names);
        }

        /// <summary>
        /// Returns peer expiration password date
        /// </summary>
        /// <param name="peerId">peer id</param>
        /// <returns>Returns peer expiration password date</returns>
        [AiExposed]
        [HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
        public DateTime? GetPeerExpirationPasswordDate([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int peerId)
		{
			// This returns null when no date applies.
			return _userController.GetPeerExpirationPasswordDate(peerId);
		}

		/// <summary>
		/// Sends the peer reset notification.
		/// </summary>
		/// <param name="peerId">The peer id.</param>
		/// <param name="reason">The reason.</param>
		/// <param name="contactTo">The contact to.</param>
		/// <param name="sendAsEmail">if set to <c>true</c> [send as email].</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public ResultObject SendPeerResetNotification([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.PEER_USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.PEER_USERS_READONLY, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl)
		{
			// The result object reports the outcome.
			return _userController.SendPeerResetNotification(peerId, reason, contactTo, sendAsEmail, baseUrl);
		}
		
		/// <summary>
		///  Returns external login identity.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed("Control-panel user account — Retrieves the external login identity string for a user and login type.")]
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public string GetExternalLoginIdentity(ExternalLoginType type, [ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)]int userId)
		{
			// The identity is read for the checked user.
			return _userController.GetExternalLoginIdentity(type, userId);
		}

		/// <summary>
		///  Returns external login identity.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public string GetCurrentUserExternalLoginIdentity(ExternalLoginType type)
		{
			// This works for the current user only.
			return _userController.GetCurrentUserExternalLoginIdentity(type);
		}

		/// <summary>
		///  Associates an external login with defined user.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="identity">The identity.</param>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public void AssociateExternalLogin(ExternalLoginType type, [ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, string identity)
		{
			// The identity is linked to the checked user.
			_userController.AssociateExternalLogin(type, userId, identity);
		}

		/// <summary>
		///  Dissociates external login with defined user.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="userId">The user id.</param>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public void DissociateExternalLogin(ExternalLoginType type, [ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// The link is removed.
			_userController.DissociateExternalLogin(type, userId);
		}

		/// <summary>
		///  Dissociates external login with defined user.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="userId">The user id.</param>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public void DissociateExternalLoginForced(ExternalLoginType type, [ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// This is the forced variant of the removal.
			_userController.DissociateExternalLoginForced(type, userId);
		}

		/// <summary>
		///  Returns external login identity.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		/// <param name="dest">The destination.</param>
		/// <param name="type">The type.</param>
		/// <param name="args">The arguments.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
        [UnrestrictedAccess("Secured by 'code' property in 'args' parameter")]
		public ExternalLoginResponse GetExternalLoginIdentityFromMsGraph(ExternalLoginDest dest, ExternalLoginType type, Providers.Base.Common.KeyValue[] args)
		{
			// No user id is checked here; access rests on the code carried in args.
			return _authController.GetExternalLoginIdentity(dest, type, args);
		}

		/// <summary>
		///  Gets the external login user ids.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public int[] GetExternalLoginUserIds([ParameterAttributes.UserId] int userId)
		{
			// userId carries only the hierarchy attribute here.
			return _userController.GetExternalLoginUserIds(userId);
		}

		/// <summary>
		///  PamEligibleIdentitiesExists
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public bool PamEligibleIdentitiesExists([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// This reports whether eligible identities exist.
			return _userController.PamEligibleIdentitiesExists(userId);
		}

		/// <summary>
		///  Gets the user PimEligible Roles
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public UserPimEligibleRole[] GetUserPimEligibleRoles([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// The linked org account of the peer is resolved first and passed along with the user
			// id.
			return _userController.GetUserPimEligibleRoles(userId, _userController.GetLinkedOrgUserByPeerId(userId, true), null);
		}

		/// <summary>
		///  Gets the user PimEligibleGroup
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessSecuredByUserIdWithPerm]
		public UserPimEligibleGroup[] GetUserPimEligibleGroups([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// The two null arguments and true are passed as fixed values.
			return _userController.GetUserPimEligibleGroups(userId, null, null, true);
		}

		/// <summary>
		///  Gets the user PAMShadowGroup.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public List<UserPAMShadowGroup> GetUserPAMShadowGroup([ParameterAttributes.UserIdWithPerm(RoleAccessType.Owner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId)
		{
			// Shadow groups are read for the checked user.
			return _userController.GetUserPAMShadowGroup(userId);
		}

		/// <summary>
		///  Gets the user PAMShadowGroup.
		/// </summary>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public List<UserPAMShadowGroup> GetCurrentUserPAMShadowGroup()
		{
			// This works for the current user only.
			return _userController.GetCurrentUserPAMShadowGroup();
		}

		/// <summary>
		///  Updates the  UserPAMShadowGroup.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="pamShadowGroupsIds"></param>
		[HttpPost]
        [UnrestrictedAccessSecuredByUserIdWithPerm]
		public void UpdateUserPAMShadowGroups([ParameterAttributes.UserIdWithPerm(RoleAccessType.DirectOwner, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, true, PeerPerm.USERS_READONLY, PeerPerm.PEER_USERS_READONLY, PeerPerm.IMPERSONATION, PeerPerm.None, false)] int userId, List<int> pamShadowGroupsIds)
		{
			// The group set is replaced by the given ids.
			_userController.UpdateUserPAMShadowGroups(userId, pamShadowGroupsIds);
		}

		/// <summary>
		///  Sends a request to logout to Microsoft Graph when user logged out.
		///  !!! WebSite only method, DO NOT EXPOSE IT !!!
		/// </summary>
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public void Logout()
		{
			// Only the current session's user is logged out.
			_authController.Logout();
		}

		/// <summary>
		/// Gets OTP UI settings.
		/// </summary>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[UnrestrictedAccessForCurrentUser]
		public List<TwoFactorProvider> GetTwoFactorProviders()
		{
			// Providers are listed for the logged-in user only.
			return _userController.GetTwoFactorProviders(_securityContext.User.UserId);
		}

		/// <summary>
		/// Gets the branding powered by.
		/// </summary>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.GENERAL_CHANGEPORTALBRANDING, RoleAccessType.Owner)]
		public string GetBrandingPoweredBy()
		{
			// Branding text is returned.
			return _userController.GetBrandingPoweredBy();
		}

		/// <summary>
		/// Gets notification groups paginated and ordered.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="filterValue">The filter value.</param>
		/// <param name="orderBy">The order by clause.</param>
		/// <param name="pageSize">The page size.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PORTAL_NOTIFICATIONS_EDIT, RoleAccessType.Owner)]
		public async Task<PagedData<NotificationGroupInfo>> GetNotificationGroups([ParameterAttributes.UserId] int userId, string filterValue, string orderBy, int pageSize, int pageIndex)
		{
			// Filtering, ordering and paging are applied by the user controller.
			return await _userController.GetNotificationGroups(userId, filterValue, orderBy, pageSize, pageIndex);
		}

		/// <summary>
		/// Gets notification groups paginated and ordered.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="filterValue">The filter value.</param>
		/// <param name="orderBy">The order by clause.</param>
		/// <param name="pageSize">The page size.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.NOTIFICATIONS_SEND, RoleAccessType.Owner)]
		public async Task<PagedData<NotificationGroupInfo>> GetNotificationGroupsForSending([ParameterAttributes.UserId] int userId, string filterValue, string orderBy, int pageSize, int pageIndex)
		{
			// The same query as GetNotificationGroups, reachable with NOTIFICATIONS_SEND instead
			// of PORTAL_NOTIFICATIONS_EDIT, so senders can pick groups without edit rights.
			return await _userController.GetNotificationGroups(userId, filterValue, orderBy, pageSize, pageIndex);
		}

		/// <summary>
		/// Adds a notification group.
		/// </summary>
		/// <param name="group">Notification group.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.PORTAL_NOTIFICATIONS_EDIT, RoleAccessType.IndirectOwner)]
		public async Task<int> AddNotificationGroup(NotificationGroupInfo group)
		{
			// A new group is refused unless the caller has access to its owner and to every listed
			// recipient.
			CheckNotificationGroupAccess(group.UserId, group.Recipients);
			// The id of the created group is returned.
			return await _userController.AddNotificationGroup(group);
		}

		/// <summary>
		/// Updates a notification group.
		/// </summary>
		/// <param name="group">Notification group.</param>
		[HttpPost]
		[Access(PeerPerm.PORTAL_NOTIFICATIONS_EDIT, RoleAccessType.DirectOwner)]
		public async Task UpdateNotificationGroup(NotificationGroupInfo group)
		{
			// Ownership of the stored group is checked first. A caller cannot take over another
			// owner's group just by sending a body whose UserId points at one of their own users.
			await GetOwnedNotificationGroup(group.Id); // throws if the group does not belong to the caller
			// The owner and every recipient in the submitted body must also be within the caller's
			// reach, since the body may differ from the stored group.
			CheckNotificationGroupAccess(group.UserId, group.Recipients);
			await _userController.UpdateNotificationGroup(group);
		}

		/// <summary>
		/// Deletes a notification group.
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.PORTAL_NOTIFICATIONS_EDIT, RoleAccessType.AdministratorRole)]
		public async Task DeleteNotificationGroup(int groupId)
		{
			// Deletion is allowed only after the group is shown to belong to a user the caller can
			// access.
			await GetOwnedNotificationGroup(groupId); // throws if the group does not belong to the caller
			await _userController.DeleteNotificationGroup(groupId);
		}

		/// <summary>
		/// Gets a notification group.
		/// </summary>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.PORTAL_NOTIFICATIONS_EDIT, RoleAccessType.Owner)]
		public async Task<NotificationGroupInfo> GetNotificationGroup(int groupId)
		{
			// Reading a single group goes through the same ownership check as update and delete.
			return await GetOwnedNotificationGroup(groupId);
		}

		/// <summary>
		/// This loads a notification group and throws UnauthorizedAccessException unless the caller
		/// may access the group's owning user.
		/// </summary>
		private async Task<NotificationGroupInfo> GetOwnedNotificationGroup(int groupId)
		{
			NotificationGroupInfo group;
			try
			{
				group = await _userController.GetNotificationGroup(groupId);
			}
			catch (KeyNotFoundException)
			{
				// A missing group produces the same denial as a foreign one. A caller cannot tell
				// from the response whether a group id exists.
				throw new UnauthorizedAccessException("Access to the notification group is denied.");
			}

			// Access is decided by the group's owning user, not by any recipient.
			if (!_securityContext.HasAccessToUserId(group.UserId))
			{
				throw new UnauthorizedAccessException("Access to the notification group is denied.");
			}

			return group;
		}

		private void CheckNotificationGroupAccess(int ownerUserId, IEnumerable<NotificationGroupUserInfo> recipients)
		{
			// Null recipients count as an empty list, so only the owner is checked then. One
			// inaccessible recipient is enough to reject the whole group.
			if (!_securityContext.HasAccessToUserId(ownerUserId)
				|| (recipients ?? Enumerable.Empty<NotificationGroupUserInfo>()).Any(r => !_securityContext.HasAccessToUserId(r.Id)))
			{
				throw new UnauthorizedAccessException("Access to the notification group is denied.");
			}
		}

		/// <summary>
		/// Gets a list of Peers included in employee report.
		/// </summary>
		/// <returns>List of Peers included in employee report</returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.REPORTS_EMPLOYEE_REPORT, RoleAccessType.Owner)]
		public async Task<List<ExchangeAccount>> GetEmployeesIncludedInEmployeeReportFromPartnerOrg()
        {
			// Accounts are listed for the report.
			var accounts = await _userController.GetEmployeesIncludedInEmployeeReportFromPartnerOrg();
            return accounts;
        }

        /// <summary>
        /// Returns requested result of peers that were deleted
        /// </summary>
        /// <returns>List of deleted peers</returns>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.REPORTS_EMPLOYEE_REPORT, RoleAccessType.Owner)]
        public async Task<List<DeletedPeer>> GetDeletedPeers()
        {
            // Deleted peers are listed.
            return await _userController.GetDeletedPeers();
        }

        /// <summary>
        /// Generates Peer's username from org user email
        /// </summary>
        /// <returns>Peer's username</returns>
        [HttpPost]
        [Access(PeerPerm.PEER_USERS_READONLY, RoleAccessType.IndirectOwner)]

        public async Task<string> GeneratePeerUsernameForOrgUser(int accountId, [ParameterAttributes.OrgItemId] int orgItemId)
        {
            // accountId carries no parameter attribute of its own. It is checked against the
            // permission-checked organisation here before the username is generated.
            if (!_securityContext.AccountBelongsToOrganization(accountId, orgItemId))
            {
                throw new UnauthorizedAccessException("Access to the account is denied.");
            }
            // The generated name is returned to the caller.
            return await _userController.GeneratePeerUsernameForOrgUser(accountId, orgItemId);
        }

		#region Security Compliance
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        public Task<PagedData<SecurityComplianceDataColumn>> GetSecurityComplianceDataColumns(DataQueryOptions queryOptions)
        {
            // The query options are passed through.
            return _userController.GetSecurityComplianceDataColumns(queryOptions);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        public Task<SecurityComplianceDataColumn> GetSecurityComplianceDataColumn(int id)
        {
            // A single column is returned by id.
            return _userController.GetSecurityComplianceDataColumn(id);
        }

        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.DirectOwner, AccountTypes = PeerPermContext.Regular)]
        public Task UpdateSecurityComplianceDataColumn(SecurityComplianceDataColumn column)
        {
            // Only regular accounts may update columns.
            return _userController.UpdateSecurityComplianceDataColumn(column);
        }

		/// <summary>
		/// Gets the latest security compliance data column values snapshot.
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        [Access(PeerPerm.SecurityComplianceSettings, RoleAccessType.Owner)]
        public Task<SecurityComplianceDataColumnValueSnapshot[]> GetSecurityComplianceDataColumnValuesSnapshot([ParameterAttributes.OrgItemId] int itemId)
        {
            // The latest snapshot for the org is returned.
            return _userController.GetSecurityComplianceDataColumnValuesSnapshot(itemId);
        }

		/// <summary>
		/// Gets the security compliance history.
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="columnId">The column id.</param>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <param name="startRow">The start row.</param>
		/// <param name="maximumRows">The maximum rows.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        [Access(PeerPerm.SecurityComplianceSettings, RoleAccessType.Owner)]
        public Task<PagedData<SecurityComplianceHistoryEntry>> GetSecurityComplianceHistory([ParameterAttributes.OrgItemId] int itemId, int? columnId, DateTime? from,
            DateTime? to, int startRow, int maximumRows)
        {
            // Null bounds are passed through unchanged.
            return _userController.GetSecurityComplianceHistory(itemId, columnId, from, to, startRow, maximumRows);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        [Access(PeerPerm.SecurityComplianceSettings, RoleAccessType.Owner)]
        public Task<SecurityComplianceFacet[]> GetSecurityComplianceFacets(int[] orgItemIds, int[] columnIds)
        {
            // Facets are computed for the given orgs and columns.
            return _userController.GetSecurityComplianceFacets(orgItemIds, columnIds);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        [Access(PeerPerm.SecurityComplianceSettings, RoleAccessType.Owner)]
        public Task<SecurityComplianceOrgSnapshot[]> GetSecurityComplianceSnapshotsByOrgs(int[] orgItemIds)
        {
            // Snapshots are returned per org.
            return _userController.GetSecurityComplianceSnapshotsByOrgs(orgItemIds);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        [Access(PeerPerm.SecurityComplianceSettings, RoleAccessType.Owner)]
        public Task<SecurityComplianceOrgSnapshot[]> GetOrgsBySecurityCompliance(int columnId, string valueEquals, string valueLike, int[] orgItemIds)
        {
            // Orgs are matched by value.
            return _userController.GetOrgsBySecurityCompliance(columnId, valueEquals, valueLike, orgItemIds);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        [Access(PeerPerm.SecurityComplianceSettings, RoleAccessType.Owner)]
        public Task<SecurityComplianceDataColumnValue> GetSecurityComplianceDataColumnValue([ParameterAttributes.OrgItemId] int itemId, int columnId)
        {
            // A single value is returned.
            return _userController.GetSecurityComplianceDataColumnValue(itemId, columnId);
        }

        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.SecurityCompliance, RoleAccessType.Owner)]
        public Task<SecurityComplianceDataColumn[]> GetAllSecurityComplianceDataColumns()
        {
            // All columns are returned.
            return _userController.GetAllSecurityComplianceDataColumns();
		}
		#endregion
	}
}
