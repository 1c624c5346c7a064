using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Controllers
{
	public partial class esOrganizationsController : ControllerBase
	{
		/// <summary>
		/// Clears password resetted mailbox account state
		/// </summary>
		/// <param name="accountId">Account identifier</param>
		/// <param name="isPasswordReseted">Is password resetted flag</param>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Write)]
		public void RemoveAccountPasswordResetState([ExchangeAccountId] int accountId, bool isPasswordReseted)
			=> _organizationController.RemoveAccountPasswordResetState(accountId, isPasswordReseted);

		/// <summary>
		/// Checks whether is exists account password reset state
		/// </summary>
		/// <param name="accountId">Account identifier</param>
		/// <returns>True if the password reset state exists</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public bool IsExistsAccountPasswordResetState([ExchangeAccountId] int accountId)
			=> _organizationController.IsExistsAccountPasswordResetState(accountId);

		/// <summary>
		/// Gets organization user account by principal name
		/// </summary>
		/// <param name="userPrincipalName">User prinicipal name</param>
		/// <returns>Organization user object</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public OrganizationUser GetAccountByUserPrincipalName(string userPrincipalName)
			=> AccessibleOrNull(_organizationController.GetAccountByUserPrincipalName(userPrincipalName));

		/// <summary>
		/// Gets mailbox email addresses
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <returns>Mailbox email addresses</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public ExchangeEmailAddress[] GetMailboxEmailAddresses(
			[OrgItemId] int itemId,
			int accountId)
			=> _organizationController.GetMailboxEmailAddresses(itemId, accountId);

		/// <summary>
		/// Adds mailbox email address
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <param name="emailAddress">Email address</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Write)]
		public int AddMailboxEmailAddress(
			[OrgItemId] int itemId,
			int accountId,
			string emailAddress)
			=> _organizationController.AddMailboxEmailAddress(itemId, accountId, emailAddress);

		/// <summary>
		/// Sets mailbox primary email address
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <param name="emailAddress">Email address</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Write)]
		public int SetMailboxPrimaryEmailAddress(
			[OrgItemId] int itemId,
			int accountId,
			string emailAddress)
			=> _organizationController.SetMailboxPrimaryEmailAddress(itemId, accountId, emailAddress);

		/// <summary>
		/// Deletes mailbox email addresses
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <param name="emailAddresses">Email addresses</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Write)]
		public int DeleteMailboxEmailAddresses(
			[OrgItemId] int itemId,
			int accountId,
			string[] emailAddresses)
			=> _organizationController.DeleteMailboxEmailAddresses(itemId, accountId, emailAddresses);

		/// <summary>
		/// Creates a security group
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="displayName">Group name</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Add)]
		public int CreateSecurityGroup(
			[OrgItemId] int itemId,
			string displayName)
			=> _organizationController.CreateSecurityGroup(itemId, displayName);

		/// <summary>
		/// Gets security group general settings
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <returns>Security group object</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Read)]
		public OrganizationSecurityGroup GetSecurityGroupGeneralSettings(
			[OrgItemId] int itemId,
			int accountId)
			=> _organizationController.GetSecurityGroupGeneralSettings(itemId, accountId);

		/// <summary>
		/// Deletes a security group
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Security group identifier</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Delete)]
		public int DeleteSecurityGroup(
			[OrgItemId] int itemId,
			int accountId)
			=> _organizationController.DeleteSecurityGroup(itemId, accountId);

		/// <summary>
		/// Sets security group general settings
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <param name="displayName">Display name</param>
		/// <param name="memberAccounts">Member accounts</param>
		/// <param name="notes">Notes text</param>
		/// <param name="organizationLocationId">Organization location</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Write)]
		public int SetSecurityGroupGeneralSettings(
			[OrgItemId] int itemId,
			int accountId,
			string displayName,
			string[] memberAccounts,
			string notes,
			int organizationLocationId)
			=> _organizationController.SetSecurityGroupGeneralSettings(itemId, accountId, displayName, memberAccounts, notes, organizationLocationId);

		/// <summary>
		/// Gets paged organization security groups
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="filterColumn">Filter column name</param>
		/// <param name="filterValue">Filter value</param>
		/// <param name="sortColumn">Sort column name</param>
		/// <param name="startRow">Starting row index</param>
		/// <param name="maximumRows">Maximum count of rows to be returned</param>
		/// <param name="organizationLocationId">Organization location</param>
		/// <returns>Organization security groups</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Read)]
		public ExchangeAccountsPaged GetOrganizationSecurityGroupsPaged(
			[OrgItemId] int itemId,
			string filterColumn,
			string filterValue,
			string sortColumn,
			int startRow,
			int maximumRows,
			int organizationLocationId)
			=> _organizationController.GetOrganizationSecurityGroupsPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId);

		/// <summary>
		/// Adds an object to security group
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <param name="groupName">Group name</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Add)]
		public int AddObjectToSecurityGroup(
			[OrgItemId] int itemId,
			int accountId,
			string groupName)
			=> _organizationController.AddObjectToSecurityGroup(itemId, accountId, groupName);

		/// <summary>
		/// Deletes an object from security group
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <param name="groupName">Group name</param>
		/// <returns>0 - ok, respective error code in the other way</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Delete)]
		public int DeleteObjectFromSecurityGroup(
			[OrgItemId] int itemId,
			int accountId,
			string groupName)
			=> _organizationController.DeleteObjectFromSecurityGroup(itemId, accountId, groupName);

		/// <summary>
		/// Gets security groups by member
		/// </summary>
		/// <param name="itemId">Organizationidentifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <returns>Security groups</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Read)]
		public ExchangeAccount[] GetSecurityGroupsByMember(
			[OrgItemId] int itemId,
			int accountId)
			=> _organizationController.GetSecurityGroupsByMember(itemId, accountId, true, false);

		/// <summary>
		/// Gets security groups by member
		/// </summary>
		/// <param name="itemId">Organizationidentifier</param>
		/// <param name="accountId">Account identifier</param>
		/// <returns>Security groups</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Read)]
		public ExchangeAccount[] GetSecurityGroupsByMemberFast(
			[OrgItemId] int itemId,
			int accountId)
			=> _organizationController.GetSecurityGroupsByMemberFast(itemId, accountId, false);

		/// <summary>
		/// Validates login and password
		/// </summary>
		/// <param name="login">Login</param>
		/// <param name="password">Password</param>
		/// <returns>Validation result</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read, AccountTypes = PeerPermContext.HfAdmin)]
		public bool ValidateCredentialsUnsafe(string login, string password)
			=> _organizationController.ValidateCredentials(login, password, null, true);

		/// <summary>
		/// Determines whether two factor authentication is required for organization user
		/// </summary>
		/// <param name="login">Login</param>
		/// <returns>Determines whether two factor authentication is required for organization user</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public bool GetTwoFactorRequiredByLogin(string login)
			=> CanReachLogin(login) && _organizationController.GetTwoFactorRequiredByLogin(login);

		/// <summary>
		/// Determines whether two factor authentication is required for user
		/// </summary>
		/// <returns>Two factor authentication is required for user</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public bool GetTwoFactorRequired()
			=> _organizationController.GetTwoFactorRequired();

		/// <summary>
		/// Determines whether external login mfa is enabled for provider in configured isolated tenant by login
		/// </summary>
		/// <param name="accountId">Account identifier</param>
		/// <returns>Whether external login mfa is enabled for provider in configured isolated tenant by login</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public bool IsExternalLoginMfaEnabled([ExchangeAccountId] int accountId)
			=> _organizationController.IsExternalLoginMfaEnabled(accountId);

		/// <summary>
		/// Gets the default two factor authentication requirement
		/// </summary>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public string GetTwoFactorRequiredDefault()
			=> _organizationController.GetTwoFactorRequiredDefault();

		/// <summary>
		/// Sends verification code for delegated mfa
		/// </summary>
		/// <param name="login">User login</param>
		/// <param name="code">Code</param>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Write)]
		public void SendTwoFactorCode(
			string login,
			string code)
		{
			// The organization is resolved from the login itself, because this endpoint has no
			// organization or account parameter for the role attributes to check. Without this
			// lookup, any caller with write access to the resource could send codes for logins in
			// any organization.
			var orgItemId = _organizationController.GetOrganizationItemIdByLogin(login);
			// A login that maps to no organization is treated like a foreign one and throws.
			// Unlike CanReachLogin, this check has no administrator shortcut, so administrators
			// also need organization access here.
			if (orgItemId is null || !_securityContext.HasAccessToOrganization(orgItemId.Value))
			{
				throw new UnauthorizedAccessException("Access to the account is denied.");
			}

			// Runs only after the access check has passed. Moving it earlier would send the code
			// before the caller is refused.
			_organizationController.SendTwoFactorCode(login, code);
		}

		/// <summary>
		/// Validates login and password
		/// </summary>
		/// <param name="login">Login</param>
		/// <param name="password">Password</param>
		/// <param name="orgItemId">The item ID of the organization (null when the user is already a member of the organization)</param>
		/// <returns>Validation result</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public bool ValidateCredentials(
			string login,
			string password,
			[OrgItemId(AllowZero = true, NullRequiresAdmin = true)] int? orgItemId)
			=> _organizationController.ValidateCredentials(login, password, orgItemId);

		/// <summary>
		/// Validates login and password. Throws exception on fail.
		/// </summary>
		/// <param name="login">Login</param>
		/// <param name="password">Password</param>
		/// <param name="orgItemId">The item ID of the organization</param>
		/// <returns>Validation result</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public bool ValidateCredentialsWithExceptions(
			string login,
			string password,
			[OrgItemId(AllowZero = true, NullRequiresAdmin = true)] int? orgItemId)
			=> _organizationController.ValidateCredentials(login, password, orgItemId, true);

		/// <summary>
		/// Returns the organization item id for a login, or null when the login has none or the
		/// caller cannot access that organization.
		/// </summary>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public int? GetUserOrgItemId(string login)
		{
			// The id is returned only when the caller can access that organization, and null
			// otherwise. The same null is returned when the login has no organization, so the two
			// cases look alike to the caller.
			int? itemId = _organizationController.GetUserOrgItemId(login);
			return itemId.HasValue && _securityContext.HasAccessToOrganization(itemId.Value) ? itemId : null;
		}

		/// <summary>
		/// True when the caller is an administrator. Otherwise it is true only when the login
		/// resolves to an organization item and the caller has access to that organization. An
		/// unknown login gives false for non-administrators, so a missing account and a foreign one
		/// look the same.
		/// </summary>
		private bool CanReachLogin(string login)
		{
			if (_securityContext.IsAdministrator)
			{
				return true;
			}

			// A login with no organization item id yields null here, and null means no access
			// rather than an error. Non-administrators cannot use this to tell accounts outside
			// their reach from logins that do not exist.
			int? itemId = _organizationController.GetUserOrgItemId(login);
			return itemId.HasValue && _securityContext.HasAccessToOrganization(itemId.Value);
		}

		/// <summary>
		/// This is the throwing form of CanReachLogin, for endpoints that must refuse rather than
		/// return a neutral value. The message is the same one SendTwoFactorCode uses, so callers
		/// see one wording for every denied login.
		/// </summary>
		private void CheckAccessToLogin(string login)
		{
			if (!CanReachLogin(login))
			{
				throw new UnauthorizedAccessException("Access to the account is denied.");
			}
		}

		/// <summary>
		/// Gets organization domain
		/// </summary>
		/// <param name="login">Login</param>
		/// <returns>Organization domain name object</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource157, RoleAccessType.Read)]
		public OrganizationDomainName GetOrganizationDomainByDomain(string login)
		{
			// The lookup is by the value passed as login, and the access check uses the
			// organization item id of the domain found. A domain owned by an organization the
			// caller cannot reach comes back as null, the same as a domain that is not found.
			var domain = _organizationController.GetOrganizationDomainByDomain(login);
			return domain is not null && _securityContext.HasAccessToOrganization(domain.ItemId)
				? domain
				: null;
		}

		/// <summary>
		/// Searches accessible organization accounts
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="filterColumn">Filter column name</param>
		/// <param name="filterValue">Filter value</param>
		/// <param name="sortColumn">Sort column name</param>
		/// <param name="includeOnlySecurityGroups">Include only security groups to the result</param>
		/// <returns>List of organization accounts</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public List<ExchangeAccount> SearchOrganizationAccounts(
			[OrgItemId] int itemId,
			string filterColumn,
			string filterValue,
			string sortColumn,
			bool includeOnlySecurityGroups)
		{
			return _organizationController.SearchOrganizationAccounts(itemId, filterColumn, filterValue, sortColumn, includeOnlySecurityGroups);
		}

		/// <summary>
		/// Searches accessible organization accounts
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="filterColumn">Filter column name</param>
		/// <param name="filterValue">Filter value</param>
		/// <param name="sortColumn">Sort column name</param>
		/// <param name="includeOnlySecurityGroups">Include only security groups to the result</param>
		/// <returns>List of organization accounts</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public List<ExchangeAccount> SearchOrganizationAccountsWithFoldersPermissions(
			[OrgItemId] int itemId,
			string filterColumn,
			string filterValue,
			string sortColumn,
			bool includeOnlySecurityGroups)
		{
			return _organizationController.SearchOrganizationAccountsWithFoldersPermissions(itemId, filterColumn, filterValue, sortColumn, includeOnlySecurityGroups);
		}

		/// <summary>
		/// Generates a report about security groups
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <returns>Report file in byte array</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource154, RoleAccessType.Read)]
		public byte[] GenerateSecurityGroupReport([OrgItemId] int itemId)
			=> _organizationController.GenerateSecurityGroupReport(itemId);

		/// <summary>
		/// Gets additional groups for the user
		/// </summary>
		/// <param name="userId">User ID</param>
		/// <returns>List of additional groups</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public List<AdditionalGroup> GetAdditionalGroups([UserId] int userId)
			=> _organizationController.GetAdditionalGroups(userId);

		/// <summary>
		/// Updates an existing additioal group
		/// </summary>
		/// <param name="groupId">Additional group identifier</param>
		/// <param name="groupName">Group new name</param>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Write)]
		public void UpdateAdditionalGroup(int groupId, string groupName)
		{
			// The check must come before the update. Without it, a caller with write access to the
			// resource could rename any group by guessing its id.
			CheckAccessToAdditionalGroup(groupId);
			_organizationController.UpdateAdditionalGroup(groupId, groupName);
		}

		/// <summary>
		/// Deletes an existing additional group
		/// </summary>
		/// <param name="groupId">Additional group identifier</param>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Delete)]
		public void DeleteAdditionalGroup(int groupId)
		{
			// As in UpdateAdditionalGroup, ownership is checked before the delete, and a refused
			// call throws before anything is deleted.
			CheckAccessToAdditionalGroup(groupId);
			_organizationController.DeleteAdditionalGroup(groupId);
		}

		/// <summary>
		/// Additional groups are reached only by group id, so the access rule here is tied to the
		/// user who owns the group. A group with no owner id is refused rather than allowed. For
		/// example, a group whose owner is user 42 can be changed only by a caller for whom
		/// HasAccessToUserId(42) is true.
		/// </summary>
		private void CheckAccessToAdditionalGroup(int groupId)
		{
			var userId = _organizationController.GetAdditionalGroupOwnerId(groupId);
			if (userId is null || !_securityContext.HasAccessToUserId(userId.Value))
			{
				throw new UnauthorizedAccessException("Access to the group is denied.");
			}
		}

		/// <summary>
		/// Adds a new additioal group
		/// </summary>
		/// <param name="userId">User identifier</param>
		/// <param name="groupName">Group name</param>
		/// <returns>Added group name ID</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Add)]
		public int AddAdditionalGroup([UserId] int userId, string groupName)
			=> _organizationController.AddAdditionalGroup(userId, groupName);

		/// <summary>
		/// Get list of supported service levels
		/// </summary>
		/// <returns>Service levels array</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Read)]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public ServiceLevel[] GetSupportServiceLevels()
			=> _organizationController.GetSupportServiceLevels();

		/// <summary>
		/// Update support service level
		/// </summary>
		/// <param name="serviceLevel">Service level name</param>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Write, AccountTypes = PeerPermContext.HfAdmin)]
		public void UpdateSupportServiceLevel(ServiceLevel serviceLevel)
			=> _organizationController.UpdateSupportServiceLevel(serviceLevel);

		/// <summary>
		/// Deletes the service level
		/// </summary>
		/// <param name="levelId">Service level id</param>
		/// <returns>Result of the operation</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Delete, AccountTypes = PeerPermContext.HfAdmin)]
		public ResultObject DeleteSupportServiceLevel(int levelId)
			=> _organizationController.DeleteSupportServiceLevel(levelId);

		/// <summary>
		/// Adds a new support service level
		/// </summary>
		/// <param name="serviceLevel">Service level</param>
		/// <returns>Added service level ID</returns>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Add, AccountTypes = PeerPermContext.HfAdmin)]
		public int AddSupportServiceLevel(ServiceLevel serviceLevel)
			=> _organizationController.AddSupportServiceLevel(serviceLevel);

		/// <summary>
		/// Get support service level by id
		/// </summary>
		/// <param name="levelID">Service level name id</param>
		/// <returns>Service level</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Read)]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public ServiceLevel GetSupportServiceLevel(int levelID)
			=> _organizationController.GetSupportServiceLevel(levelID);

		/// <summary>
		/// Checks whether service level is reqired for organization
		/// </summary>
		/// <param name="itemId">Organization Item Id</param>
		/// <returns>True if service level reqired</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Read)]
		[PeerRolesSecurity.Access(PeerPerm.Resource144, RoleAccessType.Read)]
		public bool CheckIsServiceLevelRequired([OrgItemId] int itemId)
			=> _organizationController.CheckIsServiceLevelRequired(itemId);

		/// <summary>
		/// Get organization available service levels
		/// </summary>
		/// <returns>Organization service levels</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Read)]
		public async Task<List<OrganizationServiceLevel>> GetOrganizationServiceLevels()
		{
			// The result is awaited and passed on unchanged. No organization filter is applied in
			// this method, so any narrowing of the list happens inside the organization
			// controller.
			return await _organizationController.GetOrganizationServiceLevels();
		}

		/// <summary>
		/// Get organization available service levels with orgs count
		/// </summary>
		/// <returns>Organization service levels</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Read, AccountTypes = PeerPermContext.HfAdmin)]
		public async Task<List<OrganizationServiceLevel>> GetOrganizationServiceLevelsWithAssignedCount()
		{
			return await _organizationController.GetOrganizationServiceLevelsWithAssignedCount();
		}

		/// <summary>
		/// Get organization service level by id
		/// </summary>
		/// <param name="orgServiceLevelId">Service level id</param>
		/// <returns>Organization service levels</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Read)]
		public async Task<OrganizationServiceLevel> GetOrganizationServiceLevel(int orgServiceLevelId)
		{
			// The id is passed on with no organization check in this method. Access here rests
			// only on the Resource148 read permission.
			return await _organizationController.GetOrganizationServiceLevel(orgServiceLevelId);
		}

		/// <summary>
		/// Get organization service level by organization item id
		/// </summary>
		/// <param name="orgId">Organization item id</param>
		/// <returns>Organization service levels</returns>
		[AiExposed]
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.Resource148, RoleAccessType.Read)]
		public OrganizationServiceLevel GetOrganizationServiceLevelByOrgId([OrgItemId] int orgId)
		{
			return _organizationController.GetOrganizationServiceLevelByOrgId(orgId);
		}
	}
}
