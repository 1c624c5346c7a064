/*
 * Holds one page of role definitions from the JSON "value" array, with the "nextLink" paging
 * string.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class RoleDefinitionListResult
    {
        [JsonProperty("nextLink")]
        public string NextLink { get; set; }
        [JsonProperty("value")]
        public RoleDefinition[] RoleDefinitions { get; set; }
    }
}
