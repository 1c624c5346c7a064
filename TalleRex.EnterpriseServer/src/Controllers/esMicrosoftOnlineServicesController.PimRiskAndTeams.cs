/*
 * Exposes HTTP POST endpoints for PIM-eligible groups, risky-user tickets, Azure security
 * policies, Teams user plans and tenant API clients, each guarded by PeerRolesSecurity.Access
 * attributes. Most endpoints only forward their arguments to _microsoftOnlineServicesController or
 * _teamsController and return the result as-is. Some endpoints run extra checks through the
 * private helpers before forwarding: security-policy calls confirm that the Azure subscription is
 * listed for the organization, and Teams plan calls test the plan against _securityContext. These
 * helpers either return a bool or throw UnauthorizedAccessException, and each is called before the
 * forwarded call, so a failed check stops the request before anything is read or changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using RoleAccessType = TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        /// <summary>
        /// Carries two Access attributes, one for showing and one for editing PIM groups; the
        /// forwarded call receives only the organization item ID.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups)]
        [PeerRolesSecurity.Access(PeerPerm.EditPimEligibleGroups)]
        [AiExposed]
        public PimEligibleEntraGroup[] GetPimEligibleGroupsForOrg([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetPimEligibleGroupsForOrg(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups)]
        [AiExposed]
        public OrganizationSecurityGroup[] GetAllO365SecurityGroups([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetAllO365SecurityGroups(itemId);
        }

        /// <summary>
        /// Writing the PIM group list needs the Show permission at Admin access, not the Edit
        /// permission used on the read endpoint above.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups, RoleAccessType.Admin)]
        public void UpdatePimEligibleGroupsForOrg([OrgItemId] int itemId, PimEligibleEntraGroup[] groups)
        {
            _microsoftOnlineServicesController.UpdatePimEligibleGroupsForOrg(itemId, groups);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups)]
        [AiExposed]
        public PimAuthorizationRequiredItem[] GetAuthorizationRequiredPimItems([OrgItemId] int itemId, PimAccessItemType pimAccessItemType)
        {
            // pimAccessItemType is passed through unchanged, so one endpoint serves every kind of
            // PIM item the enum defines.
            return _microsoftOnlineServicesController.GetAuthorizationRequiredPimItems(itemId, pimAccessItemType);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups, RoleAccessType.Admin)]
        public void UpdateAuthorizationRequiredPimItems([OrgItemId] int itemId, PimAuthorizationRequiredItem[] items)
        {
            _microsoftOnlineServicesController.UpdateAuthorizationRequiredPimItems(itemId, items);
        }

        /// <summary>
        /// Opening a risk ticket needs DisableAccountInMicrosoft365 at Admin access, while the read
        /// endpoints below use the same permission with no access type.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.DisableAccountInMicrosoft365, RoleAccessType.Admin)]
        public void CreateRiskTicketForOrganizationUser([OrgItemId] int itemId, int accountId, string riskDescription)
        {
            _microsoftOnlineServicesController.CreateRiskTicketForOrganizationUser(itemId, accountId, riskDescription);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.DisableAccountInMicrosoft365)]
        [AiExposed]
        public bool OrganizationUserIsRisky([OrgItemId] int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.OrganizationUserIsRisky(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.DisableAccountInMicrosoft365)]
        [AiExposed]
        public int GetOrganizationUserRiskyTicketId([OrgItemId] int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.GetOrganizationUserRiskyTicketId(itemId, accountId);
        }

        /// <summary>
        /// Returns the risk ticket ID for a batch of organization users, keyed by account ID.
        /// </summary>
        [AiExposed("Microsoft 365 — Returns the risk ticket ID for a batch of organization users (accountIds), keyed by account ID. Use this to see which users currently have an open risky-user ticket.")]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.DisableAccountInMicrosoft365)]
        public Dictionary<int, int> GetOrganizationUserRiskyTicketIds([OrgItemId] int itemId, int[] accountIds)
        {
            return _microsoftOnlineServicesController.GetOrganizationUserRiskyTicketIds(itemId, accountIds);
        }

        /// <summary>
        /// Closing a ticket uses the same Admin level as creating one.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.DisableAccountInMicrosoft365, RoleAccessType.Admin)]
        public void CloseRiskTicketForOrganizationUser([OrgItemId] int itemId, int accountId)
        {
            _microsoftOnlineServicesController.CloseRiskTicketForOrganizationUser(itemId, accountId);
        }

        /// <summary>
        /// No organization item ID is taken here, so no OrgItemId attribute scopes the call; the
        /// filter alone is forwarded.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ResetUsersPassword)]
        [AiExposed]
        public RiskyUser[] GetActiveRiskyUsers(RiskStatusFilter filter)
        {
            return _microsoftOnlineServicesController.GetActiveRiskyUsers(filter);
        }

        /// <summary>
        /// userIds are strings and are forwarded unchanged with the organization item ID.
        /// </summary>
        [AiExposed("Microsoft 365 — Returns the account-enabled state for the given users (userIds) in the organization (itemId). Use this to confirm whether flagged or suspended accounts are still active.")]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ResetUsersPassword)]
        public UserAccountEnabled[] GetUsersAccountEnabled([OrgItemId] int itemId, string[] userIds)
        {
            return _microsoftOnlineServicesController.GetUsersAccountEnabled(itemId, userIds);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SetSecurityPolicy)]
        [AiExposed]
        public SecurityPolicy GetSecurityPolicy([OrgItemId] int itemId, string subscriptionId, string tenantId)
        {
            // The subscription check runs before the read, so a subscription ID that is not listed
            // for this organization throws before any policy is fetched.
            DemandOrganizationAzureSubscription(itemId, subscriptionId);
            return _microsoftOnlineServicesController.GetSecurityPolicy(itemId, subscriptionId, tenantId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SetSecurityPolicy, RoleAccessType.Admin)]
        public void UpdateSecurityPolicySecurityContactEmails([OrgItemId] int itemId, string subscriptionId, List<string> securityEmails, string tenantId)
        {
            // Same subscription check as the read endpoint, run before the contact emails are
            // written.
            DemandOrganizationAzureSubscription(itemId, subscriptionId);
            _microsoftOnlineServicesController.UpdateSubscriptionSecurityPolicySecurityContactEmails(itemId, subscriptionId, securityEmails, tenantId);
        }

        /// <summary>
        /// Loads the organization's Azure subscriptions and throws unless subscriptionId is one of
        /// them. A null list from GetAzureSubscriptions is treated as empty, so every ID then
        /// fails. Blank or whitespace IDs always fail. The match ignores case, so "ABC-1" matches a
        /// stored "abc-1".
        /// </summary>
        private void DemandOrganizationAzureSubscription(int itemId, string subscriptionId)
        {
            var subscriptions = _microsoftOnlineServicesController.GetAzureSubscriptions(itemId) ?? new List<AzureSubscriptionModel>();
            if (string.IsNullOrWhiteSpace(subscriptionId) || !subscriptions.Any(s => string.Equals(s.SubscriptionId, subscriptionId, StringComparison.OrdinalIgnoreCase)))
            {
                throw new UnauthorizedAccessException("The Azure subscription is not one of the organization's.");
            }
        }

        /// <summary>
        /// Decides whether the caller may create or change a plan. A null plan is refused and an
        /// administrator may change any plan. A plan with ItemId 0 has no organization and is
        /// judged by its CustomerId: with ItemId 0 and CustomerId 0, only administrators pass. Any
        /// other plan needs access to its organization.
        /// </summary>
        private bool CanChangeTeamsPlan(TeamsUserPlan plan)
        {
            if (plan == null)
            {
                return false;
            }

            if (_securityContext.IsAdministrator)
            {
                return true;
            }

            if (plan.ItemId == 0)
            {
                return plan.CustomerId != 0 && _securityContext.HasAccessToUserId(plan.CustomerId);
            }

            return _securityContext.HasAccessToOrganization(plan.ItemId);
        }

        /// <summary>
        /// The read rule is looser than the change rule for customer-level plans. A plan with
        /// ItemId 0 and CustomerId 0 is readable by every caller, and the caller or owner of the
        /// caller may read a customer's plan. A plan tied to an organization is judged only by
        /// HasAccessToOrganization, with no administrator shortcut on that path.
        /// </summary>
        private bool CanReadTeamsPlan(TeamsUserPlan plan)
        {
            if (plan == null)
            {
                return false;
            }

            if (plan.ItemId != 0)
            {
                return _securityContext.HasAccessToOrganization(plan.ItemId);
            }

            return _securityContext.IsAdministrator
                || plan.CustomerId == 0
                || _securityContext.HasAccessToUserId(plan.CustomerId)
                || _securityContext.IsCallerOrOwnerOfCaller(plan.CustomerId);
        }

        /// <summary>
        /// Loads the stored plan by ID and applies the change rule to it. A missing plan comes back
        /// null and is refused.
        /// </summary>
        private void DemandChangeableTeamsPlan(int planId)
        {
            if (!CanChangeTeamsPlan(_teamsController.GetTeamsUserPlan(planId)))
            {
                throw new UnauthorizedAccessException(TeamsPlanAccessDeniedMessage);
            }
        }

        /// <summary>
        /// Checks that a plan may be used for an organization. A planId of 0 returns at once and
        /// passes.
        /// </summary>
        private void DemandTeamsPlanForOrganization(int itemId, int planId)
        {
            if (planId == 0)
            {
                return;
            }

            var plan = _teamsController.GetTeamsUserPlan(planId);
            // With itemId above 0 the plan must exist and either carry that ItemId or appear in
            // GetTeamsUserPlans(itemId, 0). The list lookup runs only when the ItemId differs.
            // Example: itemId 5 with a customer-level plan that the organization's list returns
            // passes. With itemId 0 or below, the change rule decides instead.
            var planBelongsToOrg = itemId > 0
                ? plan != null && (plan.ItemId == itemId || _teamsController.GetTeamsUserPlans(itemId, 0).Any(p => p.Id == planId))
                : CanChangeTeamsPlan(plan);

            if (!planBelongsToOrg)
            {
                throw new UnauthorizedAccessException(TeamsPlanAccessDeniedMessage);
            }
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsers)]
        [AiExposed]
        public async Task<TeamsUsersPagedResult> GetTeamsUsersPaged([OrgItemId] int itemId, string filterColumn,
            string filter, string sortColumn, string sortDirection, int startRow, int count)
        {
            // Filtering, sorting and paging values are forwarded without checks; the task from
            // _teamsController is awaited and its result returned.
            return await _teamsController.GetTeamsUsersPaged(itemId, filterColumn, filter, sortColumn, sortDirection, startRow, count);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsers)]
        [AiExposed]
        public TeamsUser GetTeamsUserGeneralSettings([OrgItemId] int itemId, int accountId)
        {
            return _teamsController.GetTeamsUserGeneralSettings(itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsers, RoleAccessType.Admin)]
        public BoolResult SetTeamsUserGeneralSettings([OrgItemId] int itemId, int accountId, TeamsUserPlan plan)
        {
            return _teamsController.SetTeamsUserGeneralSettings(itemId, accountId, plan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans)]
        [AiExposed]
        public TeamsUserPlan GetTeamsUserPlan(int planId)
        {
            // An unreadable or missing plan gives null rather than an exception, so callers cannot
            // tell the two cases apart.
            var plan = _teamsController.GetTeamsUserPlan(planId);
            return CanReadTeamsPlan(plan) ? plan : null;
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans)]
        [AiExposed]
        public TeamsUserPlan GetTeamsUserPlanWithGlobalSettings([OrgItemId] int itemId)
        {
            return _teamsController.GetTeamsUserPlanWithGlobalSettings(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans)]
        [AiExposed]
        public List<TeamsUserPlan> GetTeamsUserPlans([OrgItemId(AllowZero = true)] int itemId, int customerId)
        {
            // AllowZero lets itemId be 0 for a customer-level listing, and that path needs access
            // to the customer. The access check runs first. With both IDs 0 it passes and the
            // argument check below rejects the call.
            if (itemId == 0 && customerId != 0 && !_securityContext.HasAccessToUserId(customerId))
            {
                throw new UnauthorizedAccessException(TeamsPlanAccessDeniedMessage);
            }
            if (itemId == 0 && customerId == 0)
            {
                throw new ArgumentException("A customer is required when no organization is given.", nameof(customerId));
            }

            return _teamsController.GetTeamsUserPlans(itemId, customerId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans, RoleAccessType.UserOwn)]
        public int AddTeamsUserPlan(TeamsUserPlan plan)
        {
            // Because && binds tighter than ||, the last clause reads as one group: a plan with
            // both ItemId and CustomerId set also needs access to the customer. Example: a
            // non-admin adding a plan with ItemId 7 and CustomerId 3 needs access to organization
            // 7 (from CanChangeTeamsPlan) and to user 3.
            if (plan == null || !CanChangeTeamsPlan(plan) || plan.ItemId != 0 && plan.CustomerId != 0 && !_securityContext.HasAccessToUserId(plan.CustomerId))
            {
                throw new UnauthorizedAccessException(TeamsPlanAccessDeniedMessage);
            }

            return _teamsController.AddTeamsUserPlan(plan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans, RoleAccessType.Admin)]
        public int UpdateTeamsUserPlan(TeamsUserPlan plan)
        {
            // This check applies to the values the caller submitted.
            if (plan == null || !CanChangeTeamsPlan(plan))
            {
                throw new UnauthorizedAccessException(TeamsPlanAccessDeniedMessage);
            }

            // The stored plan is then loaded by its Id and checked too. Without this step only the
            // submitted ItemId and CustomerId would be judged, not the ones already saved.
            DemandChangeableTeamsPlan(plan.Id);
            return _teamsController.UpdateTeamsUserPlan(plan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans, RoleAccessType.CallerOwn)]
        public int DeleteTeamsUserPlan(int planId)
        {
            // Only the stored plan is checked, since the request carries just the ID.
            DemandChangeableTeamsPlan(planId);
            return _teamsController.DeleteTeamsUserPlan(planId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans, RoleAccessType.Admin)]
        public int SetOrganizationDefaultTeamsUserPlan([OrgItemId] int itemId, int planId)
        {
            // A planId of 0 passes the helper unchecked and goes straight to _teamsController.
            DemandTeamsPlanForOrganization(itemId, planId);
            return _teamsController.SetOrganizationDefaultTeamsUserPlan(itemId, planId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsers, RoleAccessType.Admin)]
        [AiExposed]
        public async Task<List<TeamsUser>> GetTeamsUsersByPlanId([OrgItemId] int itemId, int planId)
        {
            // The plan is checked against the organization before any users are fetched.
            DemandTeamsPlanForOrganization(itemId, planId);
            return await _teamsController.GetTeamsUsersByPlanId(itemId, planId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans, RoleAccessType.Admin)]
        public bool AssignTeamsUserPlanIfNeed(string offerId, [OrgItemId] int itemId, int accountId)
        {
            return _teamsController.AssignTeamsUserPlanIfNeed(offerId, itemId, accountId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans, RoleAccessType.Admin)]
        public BoolResult SetTeamsUserPlan([OrgItemId] int itemId, int accountId, int planId)
        {
            DemandTeamsPlanForOrganization(itemId, planId);
            // Single-account assignment passes true as the final argument; the batch call below
            // passes false.
            return _teamsController.SetTeamsUserPlan(itemId, accountId, planId, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsersPlans, RoleAccessType.Admin)]
        public BoolResult SetTeamsUserPlanMultiply([OrgItemId] int itemId, int[] accountIds, int planId)
        {
            DemandTeamsPlanForOrganization(itemId, planId);
            return _teamsController.SetTeamsUserPlanMultiply(itemId, accountIds, planId, false);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsers)]
        [AiExposed]
        public string[] GetTeamsPstnUsagesAll()
        {
            // Takes no organization ID, so the list is not scoped by an OrgItemId attribute.
            return _teamsController.GetTeamsPstnUsagesAll();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsers, RoleAccessType.Admin)]
        public BoolResult CreateOrUpdateTeamsPolicies([OrgItemId] int itemId, TeamsUserPlan plan)
        {
            return _teamsController.CreateOrUpdateTeamsPolicies(itemId, plan);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ZccUsers, RoleAccessType.Admin)]
        public int RunAssignTeamsUserPlanTask([UserId] int userId, [OrgItemId(AllowZero = true)] int itemId, int accountId, int sourcePlanId, int destinationPlanId, bool notChangeOrgWidePolicies)
        {
            // Source and destination plans are each checked, and either may be 0 to skip its
            // check. Because itemId may be 0 here, the helper then falls back to the change rule
            // for each plan.
            DemandTeamsPlanForOrganization(itemId, sourcePlanId);
            DemandTeamsPlanForOrganization(itemId, destinationPlanId);
            return _teamsController.RunAssignTeamsUserPlanTask(userId, itemId, accountId, sourcePlanId, destinationPlanId, notChangeOrgWidePolicies);
        }

        /// <summary>
        /// The credential and tenant application endpoints from here to the end reuse
        /// ShowPimEligibleGroups at Admin access and add no checks beyond the attributes.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups, RoleAccessType.Admin)]
        public ResultObject RegenerateO365ApiClientCredential([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.RegenerateO365ApiClientCredential(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups, RoleAccessType.Admin)]
        public O365RegisterNewApiClientResult O365RegisterNewApiClient([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.O365RegisterNewApiClient(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups, RoleAccessType.Admin)]
        public ResultObject AdjustTenantApplication([OrgItemId] int itemId, string refreshToken)
        {
            return _microsoftOnlineServicesController.AdjustTenantApplication(itemId, refreshToken);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ShowPimEligibleGroups, RoleAccessType.Admin)]
        public async Task<string> GetTenantAdminRefreshToken([OrgItemId] int itemId, string tenantId, string authorizationCode, string redirectUri)
        {
            // The string from _microsoftOnlineServicesController is awaited and returned
            // unchanged.
            return await _microsoftOnlineServicesController.GetTenantAdminRefreshToken(itemId, tenantId, authorizationCode, redirectUri);
        }
    }
}
