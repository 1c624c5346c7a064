/*
 * Client-side proxy for privileged-access groups, user risk tickets, security policy and paged
 * Teams users, each sent as an HTTP POST to a matching route under esMicrosoftOnlineServices.
 * Every operation comes in two forms. The Async form awaits SendPostRequestAsync directly, and the
 * plain form wraps the same call in AsyncHelpers.RunSync so callers get the result without
 * awaiting. Both forms follow one contract: when IsSuccess is false the exception from
 * GetException is thrown, and otherwise Data is returned, or nothing for calls that only change
 * state. Request bodies are either a single value or an anonymous object built from the
 * parameters.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region Methodes
        /// <summary>
        /// Sends itemId on its own as the request body rather than wrapped in an object, so the
        /// endpoint receives a bare integer; the Async twin must keep the same shape.
        /// </summary>
        public bool CheckAzurePremiumP2License(int itemId)
        {
            // The route string is repeated in the Async twin; changing only one would make the two
            // forms call different endpoints.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckAzurePremiumP2License"), itemId));
            // A failed result becomes an exception here, so callers never receive a result object
            // and must catch exceptions to handle server errors.
            if (!result.IsSuccess)
                throw result.GetException();
            // Data is read only after the success check, so false here is the server's answer and
            // not a failed call.
            return result.Data;
        }

        /// <summary>
        /// Same request as the synchronous form but awaited, so the caller is not held while the
        /// POST is in flight.
        /// </summary>
        public async Task<bool> CheckAzurePremiumP2LicenseAsync(int itemId)
        {
            var result = await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckAzurePremiumP2License"), itemId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// The array is returned as deserialized from the reply; this proxy applies no filtering or
        /// sorting.
        /// </summary>
        public PimEligibleEntraGroup[] GetPimEligibleGroupsForOrg(int itemId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<PimEligibleEntraGroup[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPimEligibleGroupsForOrg"), itemId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin of the PIM group query; it uses the same route and the same bare itemId body.
        /// </summary>
        public async Task<PimEligibleEntraGroup[]> GetPimEligibleGroupsForOrgAsync(int itemId)
        {
            var result = await SendPostRequestAsync<PimEligibleEntraGroup[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPimEligibleGroupsForOrg"), itemId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Same single-integer body as the PIM group query, but it posts to a different route and
        /// reads the reply as OrganizationSecurityGroup items.
        /// </summary>
        public OrganizationSecurityGroup[] GetAllO365SecurityGroups(int itemId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<OrganizationSecurityGroup[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllO365SecurityGroups"), itemId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin; failures surface as the exception from GetException, not as a null array.
        /// </summary>
        public async Task<OrganizationSecurityGroup[]> GetAllO365SecurityGroupsAsync(int itemId)
        {
            var result = await SendPostRequestAsync<OrganizationSecurityGroup[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllO365SecurityGroups"), itemId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// The anonymous object takes its property names, itemId and groups, from the variable
        /// names, so renaming a parameter renames that field in the payload.
        /// </summary>
        public void UpdatePimEligibleGroupsForOrg(int itemId, PimEligibleEntraGroup[] groups)
        {
            // Uses the non-generic SendPostRequestAsync because no data comes back; only IsSuccess
            // is checked.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdatePimEligibleGroupsForOrg"),
                    new { itemId, groups }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Async twin of the update; it completes without a value once the success check passes.
        /// </summary>
        public async Task UpdatePimEligibleGroupsForOrgAsync(int itemId, PimEligibleEntraGroup[] groups)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdatePimEligibleGroupsForOrg"), new { itemId, groups });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// pimAccessItemType travels next to itemId in one object, so a single route serves every
        /// PimAccessItemType value.
        /// </summary>
        public PimAuthorizationRequiredItem[] GetAuthorizationRequiredPimItems(int itemId, PimAccessItemType pimAccessItemType)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<PimAuthorizationRequiredItem[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAuthorizationRequiredPimItems"),
                    new { itemId, pimAccessItemType }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin; the enum is placed in the body the same way as in the synchronous form.
        /// </summary>
        public async Task<PimAuthorizationRequiredItem[]> GetAuthorizationRequiredPimItemsAsync(int itemId, PimAccessItemType pimAccessItemType)
        {
            var result = await SendPostRequestAsync<PimAuthorizationRequiredItem[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAuthorizationRequiredPimItems"), new { itemId, pimAccessItemType });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// The items array is sent as given, with no client-side check for null or empty input.
        /// </summary>
        public void UpdateAuthorizationRequiredPimItems(int itemId, PimAuthorizationRequiredItem[] items)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateAuthorizationRequiredPimItems"),
                    new { itemId, items }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Async twin of the update; only the success flag is examined.
        /// </summary>
        public async Task UpdateAuthorizationRequiredPimItemsAsync(int itemId, PimAuthorizationRequiredItem[] items)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateAuthorizationRequiredPimItems"), new { itemId, items });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// riskDescription is forwarded unchanged, so null or empty text reaches the server as is.
        /// </summary>
        public void CreateRiskTicketForOrganizationUser(int itemId, int accountId, string riskDescription)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateRiskTicketForOrganizationUser"), new { itemId, accountId, riskDescription }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Async twin; it sends the same three fields under the same names.
        /// </summary>
        public async Task CreateRiskTicketForOrganizationUserAsync(int itemId, int accountId, string riskDescription)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateRiskTicketForOrganizationUser"), new { itemId, accountId, riskDescription });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Throws on failure rather than returning false, so a false result always comes from a
        /// successful call.
        /// </summary>
        public bool OrganizationUserIsRisky(int itemId, int accountId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/OrganizationUserIsRisky"), new { itemId, accountId }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin; only itemId and accountId are sent.
        /// </summary>
        public async Task<bool> OrganizationUserIsRiskyAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/OrganizationUserIsRisky"), new { itemId, accountId });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
        /// <summary>
        /// Returns a single integer taken straight from the reply; the proxy gives no special
        /// meaning to zero or negative values.
        /// </summary>
        public int GetOrganizationUserRiskyTicketId(int itemId, int accountId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationUserRiskyTicketId"), new { itemId, accountId }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin of the single ticket-id lookup.
        /// </summary>
        public async Task<int> GetOrganizationUserRiskyTicketIdAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationUserRiskyTicketId"), new { itemId, accountId });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Batch form that sends many account ids in one POST instead of one call per account; the
        /// dictionary's keys and values come straight from the server reply.
        /// </summary>
        public Dictionary<int, int> GetOrganizationUserRiskyTicketIds(int itemId, int[] accountIds)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Dictionary<int, int>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationUserRiskyTicketIds"), new { itemId, accountIds }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin of the batch lookup; a failed call throws instead of returning an empty
        /// dictionary.
        /// </summary>
        public async Task<Dictionary<int, int>> GetOrganizationUserRiskyTicketIdsAsync(int itemId, int[] accountIds)
        {
            var result = await SendPostRequestAsync<Dictionary<int, int>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationUserRiskyTicketIds"), new { itemId, accountIds });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Only itemId and accountId are sent and no ticket id is passed, so the server has to
        /// locate the ticket from those two values.
        /// </summary>
        public void CloseRiskTicketForOrganizationUser(int itemId, int accountId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CloseRiskTicketForOrganizationUser"), new { itemId, accountId }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Async twin of the close call.
        /// </summary>
        public async Task CloseRiskTicketForOrganizationUserAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CloseRiskTicketForOrganizationUser"), new { itemId, accountId });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Unlike the other calls, no itemId is sent; the RiskStatusFilter object alone forms the
        /// body.
        /// </summary>
        public RiskyUser[] GetActiveRiskyUsers(RiskStatusFilter filter)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<RiskyUser[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetActiveRiskyUsers"), filter));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin; the filter is again posted as the whole body.
        /// </summary>
        public async Task<RiskyUser[]> GetActiveRiskyUsersAsync(RiskStatusFilter filter)
        {
            var result = await SendPostRequestAsync<RiskyUser[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetActiveRiskyUsers"), filter);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// userIds are strings, unlike the integer account ids used by the risk-ticket calls.
        /// </summary>
        public UserAccountEnabled[] GetUsersAccountEnabled(int itemId, string[] userIds)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<UserAccountEnabled[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUsersAccountEnabled"), new { itemId, userIds }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin; the same itemId and userIds fields are posted.
        /// </summary>
        public async Task<UserAccountEnabled[]> GetUsersAccountEnabledAsync(int itemId, string[] userIds)
        {
            var result = await SendPostRequestAsync<UserAccountEnabled[]>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUsersAccountEnabled"), new { itemId, userIds });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// subscriptionId and tenantId are passed through as strings with no validation on the
        /// client.
        /// </summary>
        public SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<SecurityPolicy>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSecurityPolicy"), new { itemId, subscriptionId, tenantId }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin of the policy read.
        /// </summary>
        public async Task<SecurityPolicy> GetSecurityPolicyAsync(int itemId, string subscriptionId, string tenantId)
        {
            var result = await SendPostRequestAsync<SecurityPolicy>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSecurityPolicy"), new { itemId, subscriptionId, tenantId });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// securityEmails sits between subscriptionId and tenantId in the parameter list, unlike
        /// GetSecurityPolicy, so callers passing arguments by position must watch the order.
        /// </summary>
        public void UpdateSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, string[] securityEmails, string tenantId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateSecurityPolicySecurityContactEmails"), new { itemId, subscriptionId, securityEmails, tenantId }));
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Async twin; the body carries the same four named fields as the synchronous form.
        /// </summary>
        public async Task UpdateSecurityPolicySecurityContactEmailsAsync(int itemId, string subscriptionId, string[] securityEmails, string tenantId)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateSecurityPolicySecurityContactEmails"), new { itemId, subscriptionId, securityEmails, tenantId });
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Filtering, sorting and paging are left to the server: all seven arguments go into one
        /// object unchanged, including startRow and count.
        /// </summary>
        public TeamsUsersPagedResult GetTeamsUsersPaged(int itemId, string filterColumn, string filter, string sortColumn, string sortDirection, int startRow, int count)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<TeamsUsersPagedResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUsersPaged"), new { itemId, filterColumn, filter, sortColumn, sortDirection, startRow, count }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Async twin of the paged query; it sends the same seven fields.
        /// </summary>
        public async Task<TeamsUsersPagedResult> GetTeamsUsersPagedAsync(int itemId, string filterColumn, string filter, string sortColumn, string sortDirection, int startRow, int count)
        {
            var result = await SendPostRequestAsync<TeamsUsersPagedResult>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTeamsUsersPaged"), new { itemId, filterColumn, filter, sortColumn, sortDirection, startRow, count });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
        #endregion
    }
}
