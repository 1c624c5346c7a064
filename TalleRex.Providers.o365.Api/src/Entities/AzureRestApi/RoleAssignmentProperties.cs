/*
 * Binds the principal id and role definition id of a role assignment.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class RoleAssignmentProperties
    {
        [JsonProperty("principalId")]
        public string PrincipalId { get; set; }

        [JsonProperty("roleDefinitionId")]
        public string RoleDefinitionId { get; set; }

        /// <summary>
        /// RoleName has no JsonProperty, so it is read and written under its own name.
        /// </summary>
        public string RoleName { get; set; }
    }
}
