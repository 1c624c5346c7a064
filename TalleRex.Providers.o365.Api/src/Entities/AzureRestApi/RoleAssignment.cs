using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    /// <summary>
    /// A role assignment of a principal.
    /// </summary>
    public class RoleAssignment
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("properties")]
        public RoleAssignmentProperties Properties { get; set; }
    }
}
