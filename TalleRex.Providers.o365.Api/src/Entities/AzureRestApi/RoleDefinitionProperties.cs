/*
 * Binds a role definition's description, its role name and the array of scopes it can be assigned
 * at.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class RoleDefinitionProperties
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("roleName")]
        public string RoleName { get; set; }

        [JsonProperty("assignableScopes")]
        public string[] AssignableScopes { get; set; }
    }
}
