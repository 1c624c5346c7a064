/*
 * Binds a resource group's name and location from the JSON "name" and "location" members.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class ResourceGroup
    {
        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
