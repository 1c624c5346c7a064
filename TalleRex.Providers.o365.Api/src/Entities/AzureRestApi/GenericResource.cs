using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    /// <summary>
    /// A resource as the resource list returns it.
    /// </summary>
    public class GenericResource
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }
    }
}
