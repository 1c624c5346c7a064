/*
 * Declares Skype for Business Online operations keyed by an item id. It covers user plans (read,
 * add, update, delete, assign, organization default), users (plain and paged lists, single user,
 * general settings), policy lists and tenant federation settings and domains. Plan assignments
 * return a BoolResult, and federation domain changes return the resulting FederationDomain array.
 */
using System.Collections.Generic;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public interface ISkypeOnlineController
    {
        //Plans
        BoolResult SetSkypeOnlineUserPlan(int itemId, int? planItemId, int accountId, int planId);
        BoolResult SetSkypeOnlineUserGeneralSettings(int itemId, int accountId, SkypeOnlineUserPlan plan);

        SkypeOnlineUserPlan GetSkypeOnlineUserPlan(int itemID, int planId);
        int AddSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan);
        int UpdateSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan);
        int DeleteSkypeOnlineUserPlan(int itemID, int planId);

        SkypeOnlineUsersPagedResult GetSkypeOnlineUsers(int itemId);
        /// <summary>
        /// The sort direction is a string, and count takes the place of the maximum-rows argument
        /// used elsewhere.
        /// </summary>
        SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int count);

        /// <summary>
        /// Callers that omit withLogging pass true.
        /// </summary>
        SkypeOnlineUser GetSkypeOnlineUser(int itemId, int accountId, bool withLogging = true);
        SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(int itemId, int accountId);
        SkypeOnlineUserPlan GetSkypeOnlineUserPlanByAccountId(int accountId);
        List<SkypeOnlineUserPlan> GetSkypeOnlineUserPlans(int itemId);
        string[] GetPolicyList(int itemId, LyncPolicyType type, string name);
        int SetOrganizationDefaultSkypeOnlineUserPlan(int itemId, int planId);
        List<SkypeOnlineUser> GetSkypeOnlineUsersByPlanId(int itemId, int planId);
        bool AssignSkypeOnlineUserPlanIfNeed(string offerId, int itemId, int accountId, UserInfo selectedUser);

        //Federation
        TenantFederationSettings GetFederationSettings(int itemId);
        /// <summary>
        /// Returns a TenantFederationSettings object instead of a status code.
        /// </summary>
        TenantFederationSettings SetFederationSettings(int itemId, TenantFederationSettings federationSettings);
        /// <summary>
        /// Returns the federation domains as an array, like the domain add, remove and change calls
        /// below.
        /// </summary>
        FederationDomain[] SetFederationExternalAccessType(int itemId, FederationExternalAccessType accessType);
        void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers);
        FederationDomain[] GetFederationDomains(int itemId);
        FederationDomain[] AddFederationDomain(int itemId, string domainName);
        FederationDomain[] RemoveFederationDomain(int itemId, FederationDomain domain);
        FederationDomain[] ChangeFederationDomain(int itemId, string domainOld, string domainNew, DomainStatus status);

    }
}
