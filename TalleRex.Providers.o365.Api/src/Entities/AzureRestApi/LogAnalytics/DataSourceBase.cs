using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    /// <summary>
    /// A data source of a Log Analytics workspace; kinds with their own properties derive from it.
    /// </summary>
    public class DataSource
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }
    }
}
