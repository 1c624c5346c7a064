/*
 * Holds one page of generic resources from the JSON "value" array, with the "nextLink" string for
 * paging.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class ResourceListResult
    {
        [JsonProperty("nextLink")]
        public string NextLink { get; set; }

        [JsonProperty("value")]
        public GenericResource[] Resources { get; set; }
    }
}
