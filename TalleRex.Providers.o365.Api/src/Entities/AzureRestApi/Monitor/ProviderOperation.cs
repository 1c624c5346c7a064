using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    /// <summary>
    /// An operation of a resource provider, with its display texts.
    /// </summary>
    public class ProviderOperation
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("display")]
        public DisplayProperties DisplayProperties { get; set; }
    }
}
