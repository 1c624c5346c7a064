using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    /// <summary>
    /// A role definition; Id is the full resource id that role assignments refer to.
    /// </summary>
    public class RoleDefinition
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("properties")]
        public RoleDefinitionProperties Properties { get; set; }
    }
}
