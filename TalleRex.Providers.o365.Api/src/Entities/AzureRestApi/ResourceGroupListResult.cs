/*
 * Reads the JSON "value" array of resource groups for list responses.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class ResourceGroupListResult
    {
        [JsonProperty("value")]
        public ResourceGroup[] ResourceGroups { get; set; }
    }
}
