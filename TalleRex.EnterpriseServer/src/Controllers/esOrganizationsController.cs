using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using WindowsAgentRemoteAd = TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Base.Access;

namespace TalleRex.EnterpriseServer.Controllers
{
    // Inside the namespace: at the top of the file the namespace TalleRex.Core (TalleRex.CoreEsToServerProxy, TalleRex.Core) hides the alias.
    using Core = TalleRex.Base.MvcWebApi.Attributes;

    [Authorize]
    [Route("[controller]/[action]")]
    public partial class esOrganizationsController : ControllerBase
    {
        private readonly TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.Background.IBackgroundController> _backgroundController;
        private readonly TalleRex.EnterpriseServer.Code.HostedSolution.IOrganizationController _organizationController;
        private readonly TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles.IUserRolesController _userRolesController;
        private readonly TalleRex.EnterpriseServer.Code.Common.SecurityContext _securityContext;
        private readonly TalleRex.EnterpriseServer.Code.Google.IGoogleController _googleController;
        private readonly TalleRex.EnterpriseServer.Code.HostedSolution.Managers.ILocationsReportService _locationsReportService;
        private readonly TalleRex.EnterpriseServer.Code.HostedSolution.IOrgUsersAuthOtpService _authOtpService;
        private readonly TalleRex.EnterpriseServer.Code.System.ISystemController _systemController;
        public esOrganizationsController(TalleRex.EnterpriseServer.Code.Common.SecurityContext securityContext, TalleRex.EnterpriseServer.Code.HostedSolution.IOrganizationController organizationController, TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.Background.IBackgroundController> backgroundController, TalleRex.EnterpriseServer.Code.Google.IGoogleController googleController, TalleRex.EnterpriseServer.Code.HostedSolution.Managers.ILocationsReportService locationsReportService, TalleRex.EnterpriseServer.Code.HostedSolution.IOrgUsersAuthOtpService authOtpService, TalleRex.EnterpriseServer.Code.System.ISystemController systemController, TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles.IUserRolesController userRolesController)
            : this(backgroundController, organizationController, securityContext, googleController, locationsReportService)
        {
            _securityContext = securityContext;
            _organizationController = organizationController;
            _backgroundController = backgroundController;
            _googleController = googleController;
            _locationsReportService = locationsReportService;
            _authOtpService = authOtpService;
            _systemController = systemController;
            _userRolesController = userRolesController;
        }

        /// <summary>
        /// Host organizations (control panel) — Returns the hosted organizations the caller has access to; administrators get all organizations in the system. The response includes organization IDs, names, and status, which are needed before calling any org-scoped methods.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public Organization[] GetAllOrganizations()
        {
            if (_securityContext.IsAdministrator)
            {
                return _organizationController.GetAllOrganizations();
            }
            Func<int, bool> canAccess = _securityContext.CreateOrgAccessFilter();
            return (from o in _organizationController.GetAllOrganizationsForActor(_securityContext.User.UserId)
                    where canAccess(o.Id)
                    select o).ToArray();
        }

        /// <summary>
        /// Host organizations (control panel) — Returns a list of organizations assigned to a specific user account. Use this method to retrieve organizations owned or managed by a given user.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public Organization[] GetAllOrganizationsByUserId(
            [TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.UserId] int userId)
        {
            return _organizationController.GetAllOrganizationsByUserId(userId);
        }

        /// <summary>
        /// Host organizations (control panel) — Sets up background tasks that create a set of users in an organization based on provided account data. Use this when bulk-provisioning multiple users at once.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)22)]
        public int SetCreateNewUserTask(CreateUserTaskExecuteDataModel data)
        {
            return _organizationController.SetCreateNewUserTask(data);
        }

        /// <summary>
        /// Host user (online) — Configures or changes Remote Active Directory (RemoteAD) user mapping for an existing organization user account. Use this when a customer needs to sync an on-premises AD user account with a cloud organization account; it can switch between provisioning a new user or linking to an existing org user.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public void SetupRemoteAdMapping(int? createInRemoteAdDeviceId, [TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, int accountId, string passwordString, List<WindowsAgentRemoteAd.RemoteAdUser> newRemoteAdMappedUsers, bool isRemoteAdAllowed)
        {
            _organizationController.SetupRemoteAdMapping(createInRemoteAdDeviceId, itemId, accountId, passwordString, newRemoteAdMappedUsers, isRemoteAdAllowed);
        }

        /// <summary>
        /// Host organizations (control panel) — Sets an organization user's external email address. Use this when provisioning or updating an account with an alternative email.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public int SetUserExternalEmail([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, int accountId, string externalEmail)
        {
            return _organizationController.SetUserExternalEmail(itemId, accountId, externalEmail);
        }

        /// <summary>
        /// Host organizations (control panel) — Returns the type of Exchange account associated with a given email address within a hosted organization. Use this to distinguish Exchange mailbox, shared mailbox, or resource mailbox accounts.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public ExchangeAccountType GetExchangeAccountTypeByEmail([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string emailAddress)
        {
            return _organizationController.GetExchangeAccountTypeByEmail(itemId, emailAddress);
        }

        /// <summary>
        /// Host user (online) — Retrieves an organization user (account record) by email address. Returns the account details for the specified user, or null if not found or not accessible to the caller.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public OrganizationUser GetAccountByEmail(string email)
        {
            return AccessibleOrNull(_organizationController.GetAccountByEmail(email));
        }

        private OrganizationUser AccessibleOrNull(OrganizationUser user)
        {
            if (user == null || !_securityContext.HasAccessToOrganization(user.ItemId))
            {
                return null;
            }
            return user;
        }

        /// <summary>
        /// Hosted organization user (control panel) — Returns the organization user (account) record for the specified account ID. Use this to retrieve full account details when the numeric account ID is known.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed("Hosted organization user (control panel) — Returns the organization user (account) record for the specified account ID. Use this to retrieve full account details when the numeric account ID is known.")]
        public OrganizationUser GetAccountById(int id)
        {
            return AccessibleOrNull(_organizationController.GetAccountByIdForActor(_securityContext.User.UserId, id));
        }

        /// <summary>
        /// Hosted organization user (control panel) — Determines whether a specified user is permitted to approve privileged access management (PAM) requests.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public bool CheckIfUserIsPAMAuthorizer(int customerId, [TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.UserId] int userId)
        {
            return _organizationController.CheckIfUserIsPAMAuthorizer(customerId, userId);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Creates a new Privileged Access Management (PAM) request in a hosted organization.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)112u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)22)]
        public CreatePamRequestResult CreatePrivilegedAccessManagementRequest(CreatePAMRequestData requestData)
        {
            return _organizationController.CreatePrivilegedAccessManagementRequest(requestData);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Retrieves privileged access management (PAM) request data by its unique access token.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public PrivilegedAccessManagementRequestData GetPrivilegedAccessManagementRequestData(Guid accessToken)
        {
            return _organizationController.GetPrivilegedAccessManagementRequestData(accessToken);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Retrieves privileged access management (PAM) data for a specified user. Returns the PAM user data object.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)112u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public PrivilegedAccessManagementUserData GetPrivilegedAccessManagementUserData(
            [TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.UserId] int accessUserId)
        {
            return _organizationController.GetPrivilegedAccessManagementUserData(accessUserId);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Retrieves privileged access management (PAM) response data.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)112u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public PamResponseData GetPamResponseData()
        {
            return _organizationController.GetPamResponseData();
        }

        /// <summary>
        /// Hosted organization user (control panel) — Evaluates and records a decision to approve or disapprove a privileged access management (PAM) request, with a comment, time limit and IP address.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public int EvaluateUserPermissionsToPAM(Guid accessToken, bool isApproved, string comment, int updatedBy, int timeToLeave, string ipAddress)
        {
            return _organizationController.EvaluateUserPermissionsToPAM(accessToken, isApproved, comment, updatedBy, timeToLeave, ipAddress);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Removes account permissions from a user for a privileged access management (PAM) request to a group. Use this to revoke a user's temporary elevated access.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)50)]
        public int RemoveUserPermissionsToPAM([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.UserId] int accessUserId, int groupId, int updatedBy)
        {
            return _organizationController.RemoveUserPermissionsToPAM(accessUserId, groupId, updatedBy);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Revokes privileged access management (PAM) access for a request using its access token.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)50)]
        public int RevokePamAccess(Guid accessToken, int revokedBy)
        {
            return _organizationController.RevokePamAccess(accessToken, revokedBy);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Marks a privileged access management (PAM) access request as revoked.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)50)]
        public void SetPamCurrentAccessStatusRevoked(int requestId, int updatedBy)
        {
            _organizationController.SetPamCurrentAccessStatusRevoked(requestId, updatedBy);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Removes a user's Entra or administrative role assignment for a Privileged Access Management (PAM) request. Returns the access assignment removing type completed by the operation.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)50)]
        public EntraAccessAssignmentRemovingType RemoveUserEntraAccessAssignment([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.UserId] int accessUserId, string accessItemId, int pamRequestId, int updatedBy, PimAccessItemType accessItemType)
        {
            return _organizationController.RemoveUserEntraAccessAssignment(accessUserId, accessItemId, pamRequestId, updatedBy, accessItemType);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Sends a confirmation email for a privileged access management (PAM) request identified by its access token.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public int SendPrivilegedAccessCreationConfirmEmail(Guid accessTokenGuid, [TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.UserId] int userId)
        {
            return _organizationController.SendPrivilegedAccessCreationConfirmEmail(accessTokenGuid, userId);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Sends a privileged access management (PAM) request confirmation SMS for a request identified by its access token.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public int SendPrivilegedAccessCreationConfirmSms(Guid accessTokenGuid, [TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.UserId] int userId)
        {
            return _organizationController.SendPrivilegedAccessCreationConfirmSms(accessTokenGuid, userId);
        }

        /// <summary>
        /// Host user (online) — Checks whether a phone number is already in use by a user in an organization.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public bool CheckPhoneNumberIsInUse([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string phoneNumber, string userSamAccountName = null)
        {
            return _organizationController.CheckPhoneNumberIsInUse(itemId, phoneNumber, userSamAccountName);
        }

        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public void DeletePasswordresetAccessToken([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, Guid accessToken)
        {
            RequirePasswordResetTokenOfOrganization(itemId, accessToken);
            _organizationController.DeleteAccessToken(accessToken, (TalleRex.EnterpriseServer.Base.HostedSolution.AccessTokenTypes)1);
        }

        private AccessToken RequirePasswordResetTokenOfOrganization(int itemId, Guid accessToken)
        {
            AccessToken token = _organizationController.GetAccessToken(accessToken, (TalleRex.EnterpriseServer.Base.HostedSolution.AccessTokenTypes)1);
            if (token == null || token.ItemId != itemId)
            {
                throw new System.UnauthorizedAccessException("Access to the access token is denied.");
            }
            return token;
        }

        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public void SetAccessTokenResponse([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, Guid accessToken, string response)
        {
            RequirePasswordResetTokenOfOrganization(itemId, accessToken);
            _organizationController.SetAccessTokenResponse(accessToken, response);
        }

        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1)]
        public AccessToken GetPasswordresetAccessToken([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, Guid token)
        {
            return RequirePasswordResetTokenOfOrganization(itemId, token);
        }

        /// <summary>
        /// Hosted organization (control panel) — Updates an organization's general settings. Migration settings are only applied when the caller may change them.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public int UpdateOrganizationGeneralSettings([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, OrganizationGeneralSettings settings)
        {
            bool mayChange = TalleRex.EnterpriseServer.Code.HostedSolution.OrganizationMigrationSettingsPolicy.MayChange(_securityContext.AccountType, _securityContext.HasPeerPerm((TalleRex.Base.Access.PeerPerm)251u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1));
            int result = TalleRex.EnterpriseServer.Code.HostedSolution.OrganizationMigrationSettingsPolicy.Apply(settings, _organizationController.GetOrganizationGeneralSettings(itemId), mayChange, OrganizationExists);
            if (result < 0)
            {
                return result;
            }
            return _organizationController.UpdateOrganizationGeneralSettings(itemId, settings);
        }

        private bool OrganizationExists(int itemId)
        {
            try
            {
                return _organizationController.GetOrganization(itemId) != null;
            }
            catch (System.InvalidCastException)
            {
                return false;
            } 
        }

        /// <summary>
        /// Host user (online) — Returns the general settings for an organization by its item ID. Use this when you need to read an organization's configuration before updating it or displaying its settings.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public OrganizationGeneralSettings GetOrganizationGeneralSettings([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        {
            return _organizationController.GetOrganizationGeneralSettings(itemId);
        }

        /// <summary>
        /// Host user (online) — Returns the display name of the organization that a destination organization migrated from.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public string GetMigrationSourceOrganizationName([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int destinationOrgItemId)
        {
            return _organizationController.GetMigrationSourceOrganizationName(destinationOrgItemId);
        }

        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)162u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public void UpdateOrganizationO365Settings([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, OrganizationO365Settings settings)
        {
            _organizationController.UpdateOrganizationO365Settings(itemId, settings);
        }

        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)162u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)28u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)13u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)74u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)157u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)154u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)7u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)20u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)170u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)211u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)171u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)168u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)163u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)169u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)178u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public OrganizationO365Settings GetOrganizationO365Settings([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        {
            return _organizationController.GetOrganizationO365Settings(itemId);
        }

        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)148u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)144u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)176u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)1), Core.AiExposed]
        public OrganizationO365Settings GetOrganizationO365SettingsWithoutCache([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        {
            return _organizationController.GetOrganizationO365SettingsWithoutCache(itemId);
        }

        /// <summary>
        /// Hosted organization user (control panel) — Unauth Pages (Organization Sign up, Lookup Tenant List. This method has already bean used for that reason)
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.UnrestrictedAccess("Used in Unauth Pages"), Core.AiExposed]
        public Guid? GetOrganizationO365TenantId([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        {
            return _organizationController.GetOrganizationO365TenantId(itemId);
        }

        /// <summary>
        /// Host organization user (control panel) — Gets Office 365 tenant information for an organization. Used by the menu builder.
        /// </summary>
        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.UnrestrictedAccess("Used in menu builder"), Core.AiExposed]
        public OrganizationO365TenantInfo GetOrganizationO365TenantInfo([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        {
            return _organizationController.GetOrganizationO365TenantInfo(itemId);
        }

        [HttpPost, TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.Access((TalleRex.Base.Access.PeerPerm)159u, (TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType)2)]
        public void UpdateOrganizationPasswordSettings([TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, OrganizationPasswordSettings settings)
        {
            _organizationController.UpdateOrganizationPasswordSettings(itemId, settings);
        }
    }
}
