/*
 * Exposes HTTP POST actions for user role templates, self-service role lookup, deferred user
 * on/off schedules, active user requests, user verification tokens and migration destination
 * users. Nearly all actions pass their arguments unchanged to _userRolesController or
 * _organizationController and return what those controllers return. The logic that lives here is a
 * per-request organization access check for active user requests, and a lookup that accepts
 * verification tokens of two types. Approve and reject run that access check before any
 * processing. Fetching a single request uses the same check but returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Provides extended organization operations in the Enterprise Server.
    /// </summary>
    public partial class esOrganizationsController : ControllerBase
    {
        #region Template CRUD and push

        /// <summary>
        /// Forwards a bulk correction for the listed accountIds in the organization given by
        /// itemId, and returns the delegated task of per-item UserRoleBulkResult values.
        /// excludedKinds and includeLicenses pass through unchanged, and includeLicenses is false
        /// when the caller omits it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRole_OnOff, RoleAccessType.Write)]
        public Task<IList<UserRoleBulkResult>> FixUserRoleIssuesBulk(
            [OrgItemId] int itemId,
            List<int> accountIds,
            string[] excludedKinds,
            bool includeLicenses = false)
        {
            // The task is returned rather than awaited, so this action adds no async state machine
            // of its own around the delegated call.
            return _userRolesController.FixUserRoleIssuesBulk(itemId, accountIds, excludedKinds, includeLicenses);
        }

        /// <summary>
        /// Records template references for user roles that were provisioned externally.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRole_OnOff, RoleAccessType.Write)]
        public Task<IList<UserRoleBulkResult>> AssignUserRoleRecordOnly(
            [OrgItemId] int itemId,
            List<int> accountIds,
            int userRoleId)
        {
            return _userRolesController.AssignUserRoleRecordOnly(itemId, accountIds, userRoleId);
        }

        /// <summary>
        /// Returns templates for a user.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.User)]
        public UserRoleTemplate[] GetUserRoleTemplates(
            [UserId] int userId)
        {
            return _userRolesController.GetUserRoleTemplates(userId);
        }

        /// <summary>
        /// Returns a template with details.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.User)]
        public UserRoleTemplate GetUserRoleTemplate(
            [UserId] int userId,
            int templateId)
        {
            return _userRolesController.GetUserRoleTemplate(userId, templateId);
        }

        /// <summary>
        /// Creates a new template or updates an existing one.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.Write)]
        public int AddOrUpdateUserRoleTemplate(
            [UserId] int userId,
            UserRoleDefinition template)
        {
            // The int from _userRolesController is returned as it is; this action neither checks
            // nor changes the template before passing it on.
            return _userRolesController.AddOrUpdateUserRoleTemplate(userId, template);
        }

        /// <summary>
        /// Deletes a template.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.Admin)]
        public void RemoveUserRoleTemplate(
            [UserId] int userId,
            int templateId)
        {
            // Removing a template requires the Admin access level for UserRoleTemplate_Management,
            // a stricter level than the Write level used by the add, apply and push actions.
            _userRolesController.RemoveUserRoleTemplate(userId, templateId);
        }

        /// <summary>
        /// Applies a template to organizations.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.Write)]
        public UserRoleTemplateApplyResult ApplyUserRoleTemplate(
            [UserId] int userId,
            int templateId,
            int[] serviceLevelIds,
            int[] orgItemIds,
            bool allOrganizations = false,
            bool overwriteLocalChanges = false)
        {
            // allOrganizations and overwriteLocalChanges default to false, so a call that sets
            // only templateId and the two id arrays sends both flags as false.
            return _userRolesController.ApplyUserRoleTemplate(
                userId,
                templateId,
                serviceLevelIds,
                orgItemIds,
                allOrganizations,
                overwriteLocalChanges);
        }

        /// <summary>
        /// Previews the result of pushing a template to organizations.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.Write)]
        public UserRoleTemplateApplyResult PreviewUserRoleTemplatePush(
            [UserId] int userId,
            int templateId,
            int[] serviceLevelIds,
            int[] orgItemIds,
            bool allOrganizations = false)
        {
            // Takes the same target parameters as ApplyUserRoleTemplate except
            // overwriteLocalChanges. It returns the same UserRoleTemplateApplyResult type, so a
            // preview and an applied result have the same shape.
            return _userRolesController.PreviewUserRoleTemplatePush(
                userId, templateId, serviceLevelIds, orgItemIds, allOrganizations);
        }

        /// <summary>
        /// Starts a push and returns a UserRoleTemplatePushStatus. GetUserRoleTemplatePushStatus
        /// later looks a push up by a string pushId. All three booleans default to false, so a
        /// preview happens only when preview is set explicitly.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.Write)]
        public UserRoleTemplatePushStatus StartUserRoleTemplatePush(
            [UserId] int userId,
            int templateId,
            int[] serviceLevelIds,
            int[] orgItemIds,
            bool allOrganizations = false,
            bool overwriteLocalChanges = false,
            bool preview = false)
        {
            return _userRolesController.StartUserRoleTemplatePush(
                userId, templateId, serviceLevelIds, orgItemIds,
                allOrganizations, overwriteLocalChanges,
                preview);
        }

        /// <summary>
        /// Reading push status needs only the User access level, while starting a push needs Write.
        /// pushId is forwarded as given, with no null or empty check here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.User)]
        public UserRoleTemplatePushStatus GetUserRoleTemplatePushStatus(
            [UserId] int userId,
            string pushId)
        {
            return _userRolesController.GetUserRoleTemplatePushStatus(userId, pushId);
        }

        #endregion Template CRUD and push

        /// <summary>
        /// Returns template-backed role definitions available for self-service in this organization.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRole_OnOff, RoleAccessType.User)]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.User)]
        public UserRoleDefinition[] GetSelfServiceTemplatesForOrg(
            [OrgItemId] int itemId)
        {
            // The two stacked Access attributes require both UserRole_OnOff and UserObject_OnOff
            // at the User level for this listing.
            return _userRolesController.GetSelfServiceTemplatesForOrg(itemId);
        }

        /// <summary>
        /// Resolves a selected template in the organization to a role definition.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRole_OnOff, RoleAccessType.User)]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.User)]
        public UserRoleTemplateResolveResult ResolveSelfServiceTemplateForOrg(
            [OrgItemId] int itemId,
            int templateId)
        {
            // Uses the same pair of Access attributes as GetSelfServiceTemplatesForOrg. templateId
            // is sent together with itemId, so the resolution is scoped to that organization.
            return _userRolesController.ResolveSelfServiceTemplateForOrg(itemId, templateId);
        }

        /// <summary>
        /// Compares a user role with the template it is linked to.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.UserRole_OnOff, RoleAccessType.User)]
        public UserRoleTemplateComparison GetUserRoleTemplateComparison(
            [OrgItemId] int itemId,
            int userRoleId)
        {
            // A read at the User level, marked AiExposed like the other read-only template and
            // schedule actions in this class.
            return _userRolesController.GetUserRoleTemplateComparison(itemId, userRoleId);
        }

        #region Template detach/adopt + linked org listing

        /// <summary>
        /// Returns summary info for organizations that have an instance of the given template.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.User)]
        public UserRoleTemplateOrganization[] GetUserRoleTemplateOrganizations(
            [UserId] int userId,
            int templateId)
        {
            // Keyed by userId and templateId, not by an organization id. The organizations come
            // back as an array of summaries from _userRolesController.
            return _userRolesController.GetUserRoleTemplateOrganizations(userId, templateId);
        }

        /// <summary>
        /// Organizations registered as push destinations for templates.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRoleTemplate_Management, RoleAccessType.User)]
        public UserRoleTemplateTargetOrganization[] GetUserRoleTemplateTargetOrganizations(
            [UserId] int userId)
        {
            return _userRolesController.GetUserRoleTemplateTargetOrganizations(userId);
        }

        #endregion Template detach/adopt + linked org listing

        /// <summary>
        /// Detaches a user role from its template.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRole_OnOff, RoleAccessType.Write)]
        public void DetachUserRoleFromTemplate(
            [OrgItemId] int itemId,
            int userRoleId)
        {
            // Detaching acts on one organization's role, so it is gated by UserRole_OnOff at the
            // Write level rather than by the template management permission.
            _userRolesController.DetachUserRoleFromTemplate(itemId, userRoleId);
        }

        /// <summary>
        /// Adopts an existing user role by linking it to a template.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserRole_OnOff, RoleAccessType.Write)]
        public void AdoptUserRoleTemplate(
            [OrgItemId] int itemId,
            int userRoleId,
            int templateId)
        {
            // Takes both the existing userRoleId and the templateId to link. Any check that the
            // two are compatible is left to _userRolesController.
            _userRolesController.AdoptUserRoleTemplate(itemId, userRoleId, templateId);
        }

        #region Schedule UserOnOffByDate

        /// <summary>
        /// Schedules a change for one account in orgItemId at scheduleDate: activate true means
        /// turn on, false means turn off. The int returned by _organizationController is passed
        /// back unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.Write)]
        public int ScheduleOrgUserDeferredOnOff(
            [OrgItemId] int orgItemId, int accountId, DateTime scheduleDate, bool activate)
        {
            // The null is cast to CreateUserTaskExecuteDataModel so that overload resolution picks
            // the overload taking that type. This action supplies no task data model.
            return _organizationController.ScheduleOrgUserDeferredOnOff(orgItemId, accountId, scheduleDate, activate, (CreateUserTaskExecuteDataModel)null);
        }

        /// <summary>
        /// Cancels by accountId alone. Unlike scheduling, this action takes no organization id
        /// parameter.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.Write)]
        public void CancelScheduledOrgUserDeferredOnOff(int accountId)
        {
            _organizationController.CancelScheduledOrgUserDeferredOnOff(accountId);
        }

        /// <summary>
        /// Returns the single ScheduleInfo held for one account. The per-organization listing is
        /// the action that follows.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.User)]
        public ScheduleInfo GetScheduledOrgUserDeferredOnOff(int accountId)
        {
            return _organizationController.GetScheduledOrgUserDeferredOnOff(accountId);
        }

        /// <summary>
        /// Lists every deferred on/off schedule for one organization as a List, while the
        /// single-account action returns one ScheduleInfo.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.User)]
        public List<ScheduleInfo> GetAllOrgUserDeferredOnOffSchedules([OrgItemId] int orgItemId)
        {
            return _organizationController.GetAllOrgUserDeferredOnOffSchedules(orgItemId);
        }

        #endregion Schedule UserOnOffByDate

        #region Active User Requests

        /// <summary>
        /// Returns one page of pending requests for orgId, shaped by queryOptions. Although it only
        /// reads, it is declared at the Write access level.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.Write)]
        public async Task<PagedData<PendingActiveUserRequest>> GetPendingActiveUserRequests([OrgItemId] int orgId, DataQueryOptions queryOptions)
        {
            return await _organizationController.GetPendingActiveUserRequests(orgId, queryOptions);
        }

        /// <summary>
        /// Carries UnrestrictedAccess instead of an Access attribute and takes no parameters. Its
        /// answer therefore cannot depend on an organization or request chosen by the caller.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [UnrestrictedAccess("Used for rights check")]
        public bool IsPendingActiveUserRequestsEnabled()
        {
            return _organizationController.IsPendingActiveUserRequestsEnabled();
        }

        /// <summary>
        /// Approval checks access first. A caller without access gets UnauthorizedAccessException
        /// before ProcessActiveUserRequest is reached.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.Write)]
        public async Task ApproveActiveUserRequest(int requestId)
        {
            await CheckAccessToActiveUserRequest(requestId);
            // true selects approval, and string.Empty is passed as the reason because only
            // rejection carries one.
            await _organizationController.ProcessActiveUserRequest(requestId, true, string.Empty);
        }

        /// <summary>
        /// Mirrors approval: the same access check runs first, then false and the caller's
        /// rejectionReason are passed on without a null or empty check.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.Write)]
        public async Task RejectActiveUserRequest(int requestId, string rejectionReason)
        {
            await CheckAccessToActiveUserRequest(requestId);
            await _organizationController.ProcessActiveUserRequest(requestId, false, rejectionReason);
        }

        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.Write)]
        public async Task<ActiveUserRequestDetails> GetActiveUserRequestById(int requestId)
        {
            // Unlike approve and reject, a failed check does not throw. The details lookup is
            // skipped and null is returned.
            var hasAccess = await HasAccessToActiveUserRequest(requestId);
            return hasAccess ? await _organizationController.GetActiveUserRequestById(requestId) : null;
        }

        /// <summary>
        /// Returns true for administrators at once. For anyone else, it resolves the organization
        /// of the request and asks _securityContext about that organization. Example: a non-admin
        /// whose request lookup yields no organization id gets false, while an administrator gets
        /// true for the same requestId.
        /// </summary>
        private async Task<bool> HasAccessToActiveUserRequest(int requestId)
        {
            // This short-circuit skips the organization lookup, so for an administrator even a
            // requestId with no organization passes.
            if (_securityContext.IsAdministrator)
            {
                return true;
            }

            var organizationId = await _organizationController.GetActiveUserRequestOrganizationId(requestId);
            // HasValue guards Value. A null organization id yields false without calling
            // HasAccessToOrganization.
            return organizationId.HasValue && _securityContext.HasAccessToOrganization(organizationId.Value);
        }

        /// <summary>
        /// Throwing wrapper around HasAccessToActiveUserRequest, used by approve and reject.
        /// GetActiveUserRequestById calls the bool version so that it can return null instead.
        /// </summary>
        private async Task CheckAccessToActiveUserRequest(int requestId)
        {
            var hasAccess = await HasAccessToActiveUserRequest(requestId);
            if (!hasAccess)
            {
                throw new UnauthorizedAccessException("Access to the request is denied.");
            }
        }

        /// <summary>
        /// The source is fixed to ActiveUserRequestsPortal, so requests created through this action
        /// always carry that source, whatever the data holds. Access requires the UserManage level.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.UserManage)]
        public async Task<Result<int>> AddCreateUserRequest(CreateActiveUserRequestData data)
        {
            return await _organizationController.AddCreateUserRequestAsync(
                data,
                ActiveUserRequestSource.ActiveUserRequestsPortal);
        }

        /// <summary>
        /// Returns the required-field description for creating users in orgId. The return type is
        /// written with its full namespace path.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.User)]
        public Providers.Base.HostedSolution.AutomationIntegration.CreateUserAutomationIntegrationRequiredFields GetCreateUserAutomationIntegrationRequiredFields([OrgItemId] int orgId)
        {
            return _organizationController.GetCreateUserAutomationIntegrationRequiredFields(orgId);
        }

        [HttpPost]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.User)]
        public bool GetCreateUserAutoApprove([OrgItemId] int orgId)
        {
            // Asks only for the auto-approve setting of ActiveUserRequestType.CreateUser. Other
            // request types cannot be queried through this action.
            return _organizationController.GetOrganizationAutomationIntegrationAutoApproveSettings(orgId, ActiveUserRequestType.CreateUser);
        }

        #endregion Active User Requests

        #region User Verification

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public string GetPasswordResetTokenUserName(Guid token)
        {
            return _organizationController.GetPasswordResetTokenUserName(token);
        }

        /// <summary>
        /// Returns the token looked up under either verification type, but with SmsResponse and
        /// SendTo cleared. Those two fields are therefore never in this action's response.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public AccessToken GetUserVerificationAccessToken(Guid token)
        {
            var accessToken = GetUserVerificationAccessTokenInternal(token);
            if (accessToken != null)
            {
                // A token found under either type is cleared the same way. When both lookups
                // return null, this block is skipped and null is returned.
                accessToken.SmsResponse = null;
                accessToken.SendTo = null;
            }
            return accessToken;
        }

        /// <summary>
        /// Tries UserVerification first and falls back to UserVerificationWithoutHelpDesk through
        /// ??, so the second lookup runs only when the first returns null. A token found under both
        /// types resolves to the UserVerification one.
        /// </summary>
        private AccessToken GetUserVerificationAccessTokenInternal(Guid token)
        {
            return _organizationController.GetAccessToken(token, AccessTokenTypes.UserVerification)
                ?? _organizationController.GetAccessToken(token, AccessTokenTypes.UserVerificationWithoutHelpDesk);
        }

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public ResultObject SendUserVerificationPinCodeSms(Guid token)
        {
            // Sends the pin code for the token. The ResultObject from _organizationController is
            // returned unchanged.
            return _organizationController.SendUserVerificationPinCodeSms(token);
        }

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public bool CheckUserVerificationPinCode(Guid token, string code)
        {
            // code is passed as given. The bool result comes straight from
            // _organizationController.
            return _organizationController.CheckUserVerificationPinCode(token, code);
        }

        /// <summary>
        /// Resolves the token with the same two-type lookup, then records the verification against
        /// the token's AccountId, so the caller never names the account directly.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public void CreateUserVerification(Guid token, UserVerificationMethod verificationMethod, UserVerificationStatus status)
        {
            // When neither lookup finds the token, ?? throw raises ArgumentException naming the
            // token parameter, and no verification is created.
            var accessToken = GetUserVerificationAccessTokenInternal(token)
                ?? throw new ArgumentException("Invalid or expired verification token.", nameof(token));
            _organizationController.CreateUserVerification(accessToken.AccountId, verificationMethod, status);
        }

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public void SendUserVerificationNotificationEmail(Guid accessTokenId, bool isSuccess)
        {
            // Passes accessTokenId and isSuccess straight to
            // SendUSerVerificationNotificationEmail. Unlike CreateUserVerification, no token
            // lookup happens here first.
            _organizationController.SendUSerVerificationNotificationEmail(accessTokenId, isSuccess);
        }

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public void DeleteUserVerificationAccessToken(Guid accessToken)
        {
            // Deletes a token of type UserVerification or UserVerificationWithoutHelpDesk, matching
            // the lookups above, which accept both types.
            _organizationController.DeleteAccessToken(accessToken, AccessTokenTypes.UserVerification);
            // Both deletes run regardless of the first one's outcome, so two deletions are
            // requested even when the token exists under only one type.
            _organizationController.DeleteAccessToken(accessToken, AccessTokenTypes.UserVerificationWithoutHelpDesk);
        }

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public VerifiedIdPresentationInfo CreateVerifiedIdPresentationRequest(Guid token)
        {
            // The three Verified ID actions key on the same Guid token and pass it straight to
            // _organizationController, without the two-type lookup used above.
            return _organizationController.CreateVerifiedIdPresentationRequest(token);
        }

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public VerifiedIdPresentationInfo GetVerifiedIdPresentationStatus(Guid token)
        {
            // Reads presentation status by token alone. Nothing here links this call to an earlier
            // CreateVerifiedIdPresentationRequest for that token.
            return _organizationController.GetVerifiedIdPresentationStatus(token);
        }

        [HttpPost]
        [Access(PeerPerm.UserVerification, RoleAccessType.Write)]
        public bool IsVerifiedIdAllowedForToken(Guid token)
        {
            // Returns the bool from _organizationController for this token unchanged.
            return _organizationController.IsVerifiedIdAllowedForToken(token);
        }
        #endregion User Verification

        #region Sync
        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.UserObject_OnOff, RoleAccessType.User)]
        public Providers.Base.HostedSolution.OrganizationUser[] GetMigrationDestinationUsers([OrgItemId] int orgItemId)
        {
            // Returns the destination users for orgItemId as an array at the User access level,
            // marked AiExposed like the other read actions.
            return _organizationController.GetMigrationDestinationUsers(orgItemId);
        }

        #endregion Sync
    }
}
