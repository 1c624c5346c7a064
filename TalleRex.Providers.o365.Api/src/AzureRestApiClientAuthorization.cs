/*
 * Manages Azure role-based access for one subscription through the Microsoft.Authorization
 * provider: listing role definitions, finding one by name or by full id, and listing, creating and
 * deleting a principal's role assignments. Each method builds headers once with
 * GetRequiredHeaders, reuses them for all of its requests, and blocks on RequestManager. List
 * calls follow NextLink until it is null, and assignment lists then make one GetRoleDefinitionById
 * request per assignment to fill RoleName. AssignRoleIfNotExists and DeleteRoleAsignment first
 * resolve the role name to a definition, then match assignments on its id, ignoring case.
 */
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;
using TalleRex.Providers.o365.Api.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api
{
    public class AzureRestApiClientAuthorization : AzureRestApiClientBase
    {
        private const string ApiVersionAuthorization = "2017-05-01";
        private const string MicrosoftAuthorizationProviderNameSpace = "Microsoft.Authorization";

        public AzureRestApiClientAuthorization(string clientId, string clientSecret, string partnerUserName, string partnerPassword, string tenantId, string subscriptionId, string cspApplicationId, string cspApplicationSecret, string refreshToken, bool useRefreshToken) : base(clientId, clientSecret, partnerUserName, partnerPassword, tenantId, subscriptionId, cspApplicationId, cspApplicationSecret, refreshToken, useRefreshToken)
        {
        }

        /// <summary>
        /// Returns all role definitions at subscription scope, with pages joined in the order the
        /// service returns them.
        /// </summary>
        public RoleDefinition[] GetRoleDefinitions()
        {
            HeaderParameters headers = GetRequiredHeaders();
            // Task.Run moves the await onto the thread pool before .Result blocks, so resuming
            // does not need the caller's synchronization context; any failure surfaces wrapped in
            // an AggregateException.
            RoleDefinitionListResult roleDefinitionsResult = Task.Run(async () => await RequestManager.Get<RoleDefinitionListResult>($"subscriptions/{SubscriptionId}/providers/{MicrosoftAuthorizationProviderNameSpace}/roleDefinitions?api-version={ApiVersionAuthorization}", "application/json", headers)).Result;
            List<RoleDefinition> roles = roleDefinitionsResult.RoleDefinitions.ToList();
            // The loop stops when NextLink is null, so a single-page result makes no extra
            // request.
            while (roleDefinitionsResult.NextLink != null)
            {
                // NextLink is an absolute URL; removing the management host leaves a path in the
                // same relative form as the first request.
                roleDefinitionsResult = Task.Run(async () => await RequestManager.Get<RoleDefinitionListResult>(roleDefinitionsResult.NextLink.Replace("https://management.azure.com/", ""), "application/json", headers)).Result;
                roles.AddRange(roleDefinitionsResult.RoleDefinitions);
            }
            return roles.ToArray();
        }

        public RoleDefinition GetRoleDefinition(string roleName)
        {
            HeaderParameters headers = GetRequiredHeaders();
            // The name is placed in an OData $filter as a quoted literal; the first match is
            // returned, or null when none match.
            return Task.Run(async () => await RequestManager.Get<RoleDefinitionListResult>($"subscriptions/{SubscriptionId}/providers/{MicrosoftAuthorizationProviderNameSpace}/roleDefinitions?$filter=roleName eq '{roleName}'&api-version={ApiVersionAuthorization}", "application/json", headers)).Result.RoleDefinitions.FirstOrDefault();
        }

        public RoleDefinition GetRoleDefinitionById(string roleDefinitionId)
        {
            HeaderParameters headers = GetRequiredHeaders();
            // roleDefinitionId is used directly as the request path, so it must be a full resource
            // id, as stored in assignment properties.
            return Task.Run(async () => await RequestManager.Get<RoleDefinition>($"{roleDefinitionId}?disambiguation_dummy&api-version={ApiVersionAuthorization}", "application/json", headers)).Result;
        }

        /// <summary>
        /// Returns the existing assignment when the principal already holds the role, so repeated
        /// calls create nothing new.
        /// </summary>
        public RoleAssignment AssignRoleIfNotExists(string principalId, string roleName)
        {
            // roleName must resolve to an existing definition, because role.Id is read without a
            // check.
            RoleDefinition role = GetRoleDefinition(roleName);
            // This goes through GetRoleAsignments, which costs one extra definition request per
            // existing assignment.
            RoleAssignment roleAssignment = GetRoleAsignments(principalId).FirstOrDefault(assignment => assignment.Properties.RoleDefinitionId.Equals(role.Id, StringComparison.OrdinalIgnoreCase));
            if (roleAssignment != null)
            {
                return roleAssignment;
            }

            RoleAssignmentCreateParameters roleAssignmentProperties = new RoleAssignmentCreateParameters()
            {
                Properties = new RoleAssignmentProperties()
                {
                    PrincipalId = principalId,
                    RoleDefinitionId = role.Id
                }
            };
            HeaderParameters headers = GetRequiredHeaders();
            // A new GUID names the assignment, and the body links the principal to the definition
            // id.
            return Task.Run(async () => await RequestManager.Put<RoleAssignment>($"subscriptions/{SubscriptionId}/providers/{MicrosoftAuthorizationProviderNameSpace}/" + $"roleAssignments/{Guid.NewGuid()}?api-version={ApiVersionAuthorization}", "application/json", headers, roleAssignmentProperties)).Result;
        }

        /// <summary>
        /// Example: three assignments on one page cost one list request plus three definition
        /// requests.
        /// </summary>
        public RoleAssignment[] GetRoleAsignments(string principalId)
        {
            HeaderParameters headers = GetRequiredHeaders();
            RoleAssignmentListResult roleAssignmentsResult = Task.Run(async () => await RequestManager.Get<RoleAssignmentListResult>($"subscriptions/{SubscriptionId}/providers/{MicrosoftAuthorizationProviderNameSpace}/roleAssignments?$filter=principalId eq '{principalId}'&api-version={ApiVersionAuthorization}", "application/json", headers)).Result;
            List<RoleAssignment> roleAssignments = roleAssignmentsResult.RoleAssignments.ToList();
            while (roleAssignmentsResult.NextLink != null)
            {
                roleAssignmentsResult = Task.Run(async () => await RequestManager.Get<RoleAssignmentListResult>(roleAssignmentsResult.NextLink.Replace("https://management.azure.com/", ""), "application/json", headers)).Result;
                roleAssignments.AddRange(roleAssignmentsResult.RoleAssignments);
            }

            foreach (RoleAssignment roleAssignment in roleAssignments)
            {
                roleAssignment.Properties.RoleName = GetRoleDefinitionById(roleAssignment.Properties.RoleDefinitionId).Properties.RoleName;
            }
            
            return roleAssignments.ToArray();
        }

        /// <summary>
        /// Without the principal filter this covers every assignment in the subscription, again
        /// with one definition request per assignment.
        /// </summary>
        public RoleAssignment[] GetRoleAsignmentsAll()
        {
            HeaderParameters headers = GetRequiredHeaders();
            RoleAssignmentListResult roleAssignmentsResult = Task.Run(async () => await RequestManager.Get<RoleAssignmentListResult>($"subscriptions/{SubscriptionId}/providers/{MicrosoftAuthorizationProviderNameSpace}/roleAssignments?api-version={ApiVersionAuthorization}", "application/json", headers)).Result;
            List<RoleAssignment> roleAssignments = roleAssignmentsResult.RoleAssignments.ToList();
            while (roleAssignmentsResult.NextLink != null)
            {
                roleAssignmentsResult = Task.Run(async () => await RequestManager.Get<RoleAssignmentListResult>(roleAssignmentsResult.NextLink.Replace("https://management.azure.com/", ""), "application/json", headers)).Result;
                roleAssignments.AddRange(roleAssignmentsResult.RoleAssignments);
            }

            foreach (RoleAssignment roleAssignment in roleAssignments)
            {
                roleAssignment.Properties.RoleName = GetRoleDefinitionById(roleAssignment.Properties.RoleDefinitionId).Properties.RoleName;
            }

            return roleAssignments.ToArray();
        }

        /// <summary>
        /// Uses only the list response's first page and leaves RoleName unresolved; every matching
        /// assignment is deleted.
        /// </summary>
        public void DeleteRoleAsignment(string principalId, string roleName)
        {
            RoleDefinition role = GetRoleDefinition(roleName);
            HeaderParameters headers = GetRequiredHeaders();
            RoleAssignment[] roleAssignments = Task.Run(async () => await RequestManager.Get<RoleAssignmentListResult>($"subscriptions/{SubscriptionId}/providers/{MicrosoftAuthorizationProviderNameSpace}/roleAssignments?$filter=principalId eq '{principalId}'&api-version={ApiVersionAuthorization}", "application/json", headers)).Result.RoleAssignments;
            for (int i = 0; i < roleAssignments.Length; i++)
            {
                RoleAssignment roleAssignment = roleAssignments[i];
                if (roleAssignment.Properties.RoleDefinitionId.Equals(role.Id, StringComparison.OrdinalIgnoreCase))
                {
                    // Wait() makes the deletes run one after another, and the assignment's Id
                    // serves as its full resource path.
                    Task.Run(async () => await RequestManager.Delete($"{roleAssignment.Id}?api-version={ApiVersionAuthorization}", headers)).Wait();
                }
            }
        }
    }
}
