/*
 * Exposes HTTP POST actions on the organizations controller for user counts, per-user sign-in and
 * OTP operations, and user role definitions, matching and assignments. Each action takes the
 * organization id, marked with OrgItemId, plus its own arguments. It hands them straight to one of
 * three collaborators (_organizationController, _authOtpService or _userRolesController) and
 * returns their result unchanged. Arguments pass through as given, with two exceptions:
 * FixUserRoleIssues turns an empty issueKeys array into null, and AssignUserRolesOnCreate adds a
 * fixed source label. Every action declares one or two Access attributes naming a PeerPerm area
 * and a RoleAccessType level. Reads mostly use AdminAccess, and changes use Write, Create or
 * Delete.
 */
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esOrganizationsController : ControllerBase
    {
        /// <summary>
        /// The three count actions (total, active, disabled) are async and await the collaborator's
        /// task, so the framework receives the int only once the count completes; all three need
        /// AdminAccess on OrgUsers.
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public async Task<int> GetOrganizationUsersCount(
            [OrgItemId] int orgItemId
        )
        {
            {
                return await _organizationController.GetOrganizationUsersCountAsync(orgItemId);
            }
        }
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
                                                        public async Task<int> GetOrganizationActiveUsersCount(
        [OrgItemId]                                        int orgItemId
                                                        )
        {
            {
                return await _organizationController.GetOrganizationActiveUsersCountAsync(orgItemId);
            }
        }
        /// <summary>
        /// Unlike the count actions, this one is synchronous and returns the collaborator's array
        /// directly; propertyName is forwarded as given, with no check here for null or unknown
        /// names.
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
                                                        public string[] GetPropertyValuesForAllUsersInOrganization(
        [OrgItemId]                                        int orgItemId, string propertyName
                                                        )
        {
            {
                return _organizationController.GetPropertyValuesForAllUsersInOrganization(orgItemId, propertyName);
            }
        }
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
                                                        public async Task<int> GetOrganizationDisabledUsersCount(
        [OrgItemId]                                        int orgItemId
                                                        )
        {
            {
                return await _organizationController.GetOrganizationDisabledUsersCountAsync(orgItemId);
            }
        }
        /// <summary>
        /// Changes a user's MFA compliance state, so it needs Write on OrgUsers; the organization
        /// parameter here is named itemId while its neighbours use orgItemId, and both are marked
        /// with OrgItemId.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public void UpdateSecurityComplianceMfaStateForUser(
            [OrgItemId] int itemId, int accountId)
        {
            _organizationController.UpdateSecurityComplianceMfaStateForUser(itemId, accountId);
        }

        /// <summary>
        /// Reading a generated OTP setup needs only AdminAccess, while storing one
        /// (SetAuthOtpSetup) or resetting one needs Write.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public AuthOtpSetup GetAuthOtpSetup(
            [OrgItemId] int orgItemId, int accountId)
        {
            return _authOtpService.GenerateAuthOtpSetup(orgItemId, accountId);
        }

        /// <summary>
        /// secret and code are forwarded unchanged; the bool result comes straight from
        /// _authOtpService.SetAuthOtpSetup and becomes the response.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public bool SetAuthOtpSetup(
            [OrgItemId] int orgItemId, int accountId, string secret, string code)
        {
            return _authOtpService.SetAuthOtpSetup(orgItemId, accountId, secret, code);
        }

        /// <summary>
        /// Returns void, so the caller gets no result here telling whether a setup existed before
        /// the reset.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public void ResetAuthOtpSetup(
            [OrgItemId] int orgItemId, int accountId)
        {
            _authOtpService.ResetAuthOtpSetup(orgItemId, accountId);
        }

        /// <summary>
        /// A read that returns a bool, yet it declares Write on OrgUsers, the same level as the OTP
        /// changes around it.
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public bool HasAuthOtp(
            [OrgItemId] int orgItemId, int accountId)
        {
            return _authOtpService.HasAuthOtp(orgItemId, accountId);
        }

        /// <summary>
        /// This and the next two actions each act on one account in one organization, need Write on
        /// OrgUsers and return void, leaving all the work to _organizationController.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public void RevokeAllUserSessions(
            [OrgItemId] int orgItemId, int accountId)
        {
            _organizationController.RevokeAllUserSessions(orgItemId, accountId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public void DisableUserDevices(
            [OrgItemId] int orgItemId, int accountId)
        {
            _organizationController.DisableUserDevices(orgItemId, accountId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public void RemoveFromAllGroups(
            [OrgItemId] int orgItemId, int accountId)
        {
            _organizationController.RemoveFromAllGroups(orgItemId, accountId);
        }

        /// <summary>
        /// These role reads carry two Access attributes, one for OrgUserRoles and one for OrgUsers,
        /// both at AdminAccess; the array is returned exactly as _userRolesController gives it.
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public UserRoleDefinition[] GetUserRoles(
            [OrgItemId] int itemId)
        {
            return _userRolesController.GetUserRoles(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public UserRoleDefinition GetUserRole(
            [OrgItemId] int itemId, int userRoleId)
        {
            return _userRolesController.GetUserRole(itemId, userRoleId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public UserRoleReference[] GetUserRoleReferences(
            [OrgItemId] int itemId)
        {
            return _userRolesController.GetUserRoleReferences(itemId);
        }

        /// <summary>
        /// One call covers both create and update; the int returned is whatever
        /// _userRolesController.AddOrUpdateUserRole yields, and sourceTemplateId is null when the
        /// caller omits it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Write)]
        public int AddOrUpdateUserRole(
            [OrgItemId] int itemId, UserRoleDefinition userRole,
            int? sourceTemplateId = null)
        {
            return _userRolesController.AddOrUpdateUserRole(itemId, userRole, sourceTemplateId);
        }

        /// <summary>
        /// The only action here declared with the Delete access level, and it checks OrgUserRoles
        /// alone.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Delete)]
        public void RemoveUserRole(
            [OrgItemId] int itemId, int userRoleId)
        {
            _userRolesController.RemoveUserRole(itemId, userRoleId);
        }

        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public string[] GetDepartmentsFromUserRoles(
            [OrgItemId] int itemId)
        {
            return _userRolesController.GetDepartmentsFromUserRoles(itemId);
        }

        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public string[] GetJobTitlesFromUserRoles(
            [OrgItemId] int itemId)
        {
            return _userRolesController.GetJobTitlesFromUserRoles(itemId);
        }

        /// <summary>
        /// Calls _userRolesController.GetUserRoles, the same method GetUserRoles uses, so for one
        /// itemId both actions return the same data with the same two Access attributes.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public UserRoleDefinition[] GetUserCreationRules(
            [OrgItemId] int itemId)
        {
            return _userRolesController.GetUserRoles(itemId);
        }

        /// <summary>
        /// Returns the collaborator's bool unchanged and carries the same two AdminAccess
        /// attributes as the other role reads above.
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public bool HasUserRoles(
            [OrgItemId] int itemId)
        {
            return _userRolesController.HasUserRoles(itemId);
        }

        /// <summary>
        /// Takes the same jobTitle, department and locationId inputs as ExplainUserRoleMatch
        /// further down but returns only role ids; it is declared against OrgUsers alone, not
        /// OrgUserRoles.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public int[] GetMatchingUserRoleIds(
            [OrgItemId] int itemId, string jobTitle, string department,
            int locationId)
        {
            return _userRolesController.GetMatchingUserRoleIds(itemId, jobTitle, department, locationId);
        }

        /// <summary>
        /// Declared against OrgUsers Write rather than OrgUserRoles; userRoleIds is forwarded as
        /// given, so a null or empty array reaches MergeUserRoles as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Write)]
        public UserRoleMergeResult MergeUserRoles(
            [OrgItemId] int itemId, int[] userRoleIds)
        {
            return _userRolesController.MergeUserRoles(itemId, userRoleIds);
        }

        /// <summary>
        /// This action and the five reads after it, through GetUserRolesDriftReport, declare only
        /// OrgUserRoles AdminAccess, without the OrgUsers attribute the earlier role reads carry.
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public UserRoleReference[] GetUserRoleAssignments(
            [OrgItemId] int itemId, int accountId)
        {
            return _userRolesController.GetUserRoleAssignments(itemId, accountId);
        }

        /// <summary>
        /// Not async: the Task from AssignUserRolesOnCreate is returned directly for the framework
        /// to await. The source text sent is always the fixed label Create User screen, while
        /// sourceDetail is optional and null by default.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.Create)]
        public Task AssignUserRolesOnCreate(
            [OrgItemId] int itemId, int accountId, int[] userRoleIds,
            string sourceDetail = null)
        {
            return _userRolesController.AssignUserRolesOnCreate(itemId, accountId, userRoleIds, "Create User screen", sourceDetail);
        }

        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public UserRoleAssignmentInfo[] GetUserRoleAssignmentDetails(
            [OrgItemId] int itemId, int accountId)
        {
            return _userRolesController.GetUserRoleAssignmentDetails(itemId, accountId);
        }

        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public UserRoleAssignedUser[] GetUserRoleAssignedUsers(
            [OrgItemId] int itemId, int userRoleId)
        {
            return _userRolesController.GetUserRoleAssignedUsers(itemId, userRoleId);
        }

        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public int[] GetUsersWithUserRoleIds(
            [OrgItemId] int itemId)
        {
            return _userRolesController.GetUsersWithUserRoleIds(itemId);
        }

        /// <summary>
        /// accountId and userRoleId default to null and top defaults to 100 when omitted; for
        /// example, a call giving only itemId 7 forwards (7, null, null, 100).
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public UserRoleAssignmentHistoryEntry[] GetUserRoleAssignmentHistory(
            [OrgItemId] int itemId, int? accountId = null, int? userRoleId = null,
            int top = 100)
        {
            return _userRolesController.GetUserRoleAssignmentHistory(itemId, accountId, userRoleId, top);
        }

        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public UserRoleDriftReportRow[] GetUserRolesDriftReport(
            [OrgItemId] int itemId)
        {
            return _userRolesController.GetUserRolesDriftReport(itemId);
        }

        /// <summary>
        /// Takes the same inputs as GetMatchingUserRoleIds but returns UserRoleMatchExplanation
        /// entries instead of bare ids; both need only OrgUsers AdminAccess.
        /// </summary>
        [AiExposedAttribute]
        [HttpPost]
        [Access(PeerPerm.OrgUsers, RoleAccessType.AdminAccess)]
        public UserRoleMatchExplanation[] ExplainUserRoleMatch(
            [OrgItemId] int itemId, string jobTitle, string department,
            int locationId)
        {
            return _userRolesController.ExplainUserRoleMatch(itemId, jobTitle, department, locationId);
        }

        /// <summary>
        /// The action name differs from the collaborator method it calls, CheckUserCompliance; the
        /// Task is passed back without awaiting it here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public Task<UserRoleComplianceResult> CheckUserRolesCompliance(
            [OrgItemId] int itemId, int accountId)
        {
            return _userRolesController.CheckUserCompliance(itemId, accountId);
        }

        /// <summary>
        /// The two preview actions need only AdminAccess on OrgUserRoles, while AssignUserRole and
        /// UnassignUserRole below need Write.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public Task<UserRoleChangePreview> PreviewAssignUserRole(
            [OrgItemId] int itemId, int accountId, int userRoleId)
        {
            return _userRolesController.PreviewAssignUserRole(itemId, accountId, userRoleId);
        }

        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public Task<UserRoleChangePreview> PreviewRemoveUserRole(
            [OrgItemId] int itemId, int accountId, int userRoleId)
        {
            return _userRolesController.PreviewRemoveUserRole(itemId, accountId, userRoleId);
        }

        /// <summary>
        /// changeKeys is forwarded unchanged, so a null or empty array reaches AssignUserRole as
        /// is, unlike issueKeys in FixUserRoleIssues.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Write)]
        public Task<UserRoleApplyResult> AssignUserRole(
            [OrgItemId] int itemId, int accountId, int userRoleId, string[] changeKeys)
        {
            return _userRolesController.AssignUserRole(itemId, accountId, userRoleId, changeKeys);
        }

        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Write)]
        public Task<UserRoleApplyResult> UnassignUserRole(
            [OrgItemId] int itemId, int accountId, int userRoleId, string[] changeKeys)
        {
            return _userRolesController.UnassignUserRole(itemId, accountId, userRoleId, changeKeys);
        }

        /// <summary>
        /// Declared with Write on OrgUserRoles, like the assign and unassign actions above it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Write)]
        public Task<UserRoleApplyResult> FixUserRoleIssues(
            [OrgItemId] int itemId, int accountId, string[] issueKeys)
        {
            // Null and empty issueKeys both go on as null, so the collaborator gets one value for
            // "no keys given": an empty array becomes null, while an array with one key "a" passes
            // through unchanged.
            return _userRolesController.FixUserRoleIssues(itemId, accountId,
                issueKeys != null && issueKeys.Length > 0 ? issueKeys : null);
        }

        /// <summary>
        /// accountIds is a List&lt;int&gt; here rather than an array, and includeLicenses defaults
        /// to false; the unassign counterpart below takes no such flag.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Write)]
        public Task<System.Collections.Generic.IList<UserRoleBulkResult>> AssignUserRoleBulk(
            [OrgItemId] int itemId, System.Collections.Generic.List<int> accountIds, int userRoleId,
            bool includeLicenses = false)
        {
            return _userRolesController.AssignUserRoleBulk(itemId, accountIds, userRoleId, includeLicenses);
        }

        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Write)]
        public Task<System.Collections.Generic.IList<UserRoleBulkResult>> UnassignUserRoleBulk(
            [OrgItemId] int itemId, System.Collections.Generic.List<int> accountIds, int userRoleId)
        {
            return _userRolesController.UnassignUserRoleBulk(itemId, accountIds, userRoleId);
        }

        /// <summary>
        /// The bulk compliance check declares Write on OrgUserRoles, while the single-account
        /// CheckUserRolesCompliance needs only AdminAccess.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.Write)]
        public Task<UserRoleBulkCheckSummary> CheckUserRolesComplianceBulk(
            [OrgItemId] int itemId, System.Collections.Generic.List<int> accountIds)
        {
            return _userRolesController.CheckUserRolesComplianceBulk(itemId, accountIds);
        }

        /// <summary>
        /// Unlike the bulk check above, this bulk preview needs only AdminAccess; accountIds is
        /// forwarded unchanged to PreviewFixUserRoleIssuesBulk.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrgUserRoles, RoleAccessType.AdminAccess)]
        public Task<UserRoleBulkFixPreview> PreviewFixUserRoleIssuesBulk(
            [OrgItemId] int itemId, System.Collections.Generic.List<int> accountIds)
        {
            return _userRolesController.PreviewFixUserRoleIssuesBulk(itemId, accountIds);
        }
    }
}
