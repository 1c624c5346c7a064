/*
 * Wraps role assignment properties under a "properties" member for a create request body.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class RoleAssignmentCreateParameters
    {
        [JsonProperty("properties")]
        public RoleAssignmentProperties Properties { get; set; }
    }
}
