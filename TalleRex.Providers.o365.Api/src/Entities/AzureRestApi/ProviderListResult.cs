/*
 * Holds one page of resource providers from the JSON "value" array, with its "nextLink" paging
 * string.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class ProviderListResult
    {
        [JsonProperty("nextLink")]
        public string NextLink { get; set; }
        [JsonProperty("value")]
        public ResourceProvider[] Providers { get; set; }
    }
}
