/*
 * Declares Lync administration for an organization item: creating or importing users, editing
 * their settings and plans, and managing user plans and the organization default plan. It also
 * covers federation domains, policy lists, and response group agent groups, holiday sets, queues
 * and workflows. Response group objects are addressed by name within an itemId, and their Set and
 * Remove methods report the outcome as a bool. User operations return LyncUserResult. Plan
 * management methods return an int.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public interface ILyncController
    {
        LyncServer GetLyncServer(int lyncServiceId, int organizationServiceId);

        /// <summary>
        /// The Lazy wrapper lets callers put off obtaining the task manager until they read its
        /// Value.
        /// </summary>
        Lazy<ITaskManager> GetTaskManager();

        /// <summary>
        /// Returns OrganizationUser[], the same type that ImportUsersToLync takes, so the result
        /// can be handed straight to that call.
        /// </summary>
        OrganizationUser[] GetLyncUsersForImport(int itemId);

        LyncUserResult ImportUsersToLync(int itemId, OrganizationUser[] users);

        LyncUserResult CreateLyncUser(int itemId, int accountId, int lyncUserPlanId);

        /// <summary>
        /// Hands back its ids through the out array rather than a return value, so callers declare
        /// a variable and read it after the call.
        /// </summary>
        void GetLyncServices(int lyncServiceId, out int[] lyncServiceIds);

        LyncUser GetLyncUserGeneralSettings(int itemId, int accountId);

        LyncUserResult SetLyncUserGeneralSettings(int itemId, int accountId, string sipAddress, string lineUri);

        int DeleteOrganization(int itemId);

        LyncUserResult SetUserLyncPlan(int itemId, int accountId, int lyncUserPlanId);

        LyncUsersPagedResult GetLyncUsers(int itemId);

        LyncUsersPagedResult GetLyncUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int count);

        List<LyncUser> GetLyncUsersByPlanId(int itemId, int planId);

        IntResult GetLyncUsersCount(int itemId);

        LyncUserResult DeleteLyncUser(int itemId, int accountId);

        Organization GetOrganization(int itemId);

        List<LyncUserPlan> GetLyncUserPlans(int itemId);

        LyncUserPlan GetLyncUserPlan(int itemID, int lyncUserPlanId);

        int AddLyncUserPlan(int itemID, LyncUserPlan lyncUserPlan);

        int UpdateLyncUserPlan(int itemID, LyncUserPlan lyncUserPlan);

        int DeleteLyncUserPlan(int itemID, int lyncUserPlanId);

        int SetOrganizationDefaultLyncUserPlan(int itemId, int lyncUserPlanId);

        LyncFederationDomain[] GetFederationDomains(int itemId);

        LyncUserResult AddFederationDomain(int itemId, string domainName, string proxyFqdn);

        LyncUserResult RemoveFederationDomain(int itemId, string domainName);

        string[] GetPolicyList(int itemId, LyncPolicyType type, string name);

        /// <summary>
        /// This method and ConvertLongToPhoneNumber convert in opposite directions, between a
        /// string and a ulong.
        /// </summary>
        ulong ConvertPhoneNumberToLong(string ip);

        string ConvertLongToPhoneNumber(ulong ip);

        List<RgsAgentGroup> GetRgsAgentGroups(int itemId);

        RgsAgentGroup GetRgsAgentGroup(int itemId, string name);

        bool SetRgsAgentGroup(int itemId, RgsAgentGroup group);

        bool RemoveRgsAgentGroup(int itemId, string name);

        List<RgsHolidaySet> GetRgsHolidaySets(int itemId);

        List<RgsQueue> GetRgsQueues(int itemId);

        RgsQueue GetRgsQueue(int itemId, string name);

        bool SetRgsQueue(int itemId, RgsQueue queue);

        bool RemoveRgsQueue(int itemId, string name);

        List<RgsWorkflow> GetRgsWorkflows(int itemId);

        RgsWorkflow GetRgsWorkflow(int itemId, string name);

        bool SetRgsWorkflow(int itemId, RgsWorkflow workflow);

        bool RemoveRgsWorkflow(int itemId, string name);
    }
}
