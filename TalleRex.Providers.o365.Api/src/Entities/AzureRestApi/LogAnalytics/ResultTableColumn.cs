using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    /// <summary>
    /// Name and type of a column of a query result table.
    /// </summary>
    public class ResultTableColumn
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
