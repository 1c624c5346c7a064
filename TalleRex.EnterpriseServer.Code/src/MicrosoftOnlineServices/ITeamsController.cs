/*
 * Declares Teams user plan management for an organization: create, update and delete plans, assign
 * a plan to one or many accounts, and read Teams users directly or in pages. Add, update and
 * delete return int, and several readers return Task for asynchronous callers. Plan re-stamping
 * has an awaited form and a RunAssignTeamsUserPlanTask form that returns an int.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Teams management operations.
    /// </summary>
    public interface ITeamsController
    {
        /// <summary>
        /// logError defaults to true.
        /// </summary>
        BoolResult SetTeamsUserPlan(int itemId, int accountId, int planId, bool logError = true);
        /// <summary>
        /// Array form of SetTeamsUserPlan without logError, and notChangeOrgWidePolicies defaults
        /// to false.
        /// </summary>
        BoolResult SetTeamsUserPlanMultiply(int itemId, int[] accountIds, int planId, bool notChangeOrgWidePolicies = false);
        BoolResult SetTeamsUserGeneralSettings(int itemId, int accountId, TeamsUserPlan plan);
        int AddTeamsUserPlan(TeamsUserPlan plan);
        int UpdateTeamsUserPlan(TeamsUserPlan plan);
        int DeleteTeamsUserPlan(int planId);
        /// <summary>
        /// Takes a filter column and value, a sort column and direction as strings, and a startRow
        /// and count window.
        /// </summary>
        global::System.Threading.Tasks.Task<TeamsUsersPagedResult> GetTeamsUsersPaged(
            int itemId,
            string filterColumn,
            string filter,
            string sortColumn,
            string sortDirection,
            int startRow,
            int count);
        /// <summary>
        /// withLogging defaults to true.
        /// </summary>
        global::System.Threading.Tasks.Task<TeamsUser> GetTeamsUser(int itemId, int accountId, bool withLogging = true);
        global::System.Threading.Tasks.Task<TeamsUsersPagedResult> GetTeamsUsers(int itemId);
        TeamsUser GetTeamsUserGeneralSettings(int itemId, int accountId);
        TeamsUserPlan GetTeamsUserPlanWithGlobalSettings(int itemId);
        TeamsUserPlan GetTeamsUserPlanByAccountId(int accountId);
        List<TeamsUserPlan> GetTeamsUserPlans(int itemId, int customerId);
        int SetOrganizationDefaultTeamsUserPlan(int itemId, int planId);
        global::System.Threading.Tasks.Task<List<TeamsUser>> GetTeamsUsersByPlanId(int itemId, int planId);
        /// <summary>
        /// Both IfNeed methods return bool for an offer id and one account. They differ only in
        /// name between the Online and plain variants.
        /// </summary>
        bool AssignTeamsOnlineUserPlanIfNeed(string offerId, int itemId, int accountId);
        bool AssignTeamsUserPlanIfNeed(string offerId, int itemId, int accountId);
        TeamsUserPlan GetTeamsUserPlan(int planId);
        string[] GetTeamsPstnUsagesAll();
        BoolResult CreateOrUpdateTeamsPolicies(int itemId, TeamsUserPlan plan);
        /// <summary>
        /// Awaited re-stamp from a source plan to a destination plan. RunAssignTeamsUserPlanTask
        /// below takes the same values and returns an int.
        /// </summary>
        global::System.Threading.Tasks.Task ReStampTeamsUserPlan(int sourcePlanId, int destinationPlanId, int userId, bool notChangeOrgWidePolicies, int itemId);
        int RunAssignTeamsUserPlanTask(int userId, int itemId, int accountId, int sourcePlanId, int destinationPlanId, bool notChangeOrgWidePolicies);
    }
}
