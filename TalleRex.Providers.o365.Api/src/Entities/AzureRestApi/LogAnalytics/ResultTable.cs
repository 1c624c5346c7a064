using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    /// <summary>
    /// One table of a Log Analytics query reply: its columns and its rows of cell texts.
    /// </summary>
    public class ResultTable
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("columns")]
        public ResultTableColumn[] Colunns { get; set; }

        [JsonProperty("rows")]
        public string[][] Rows { get; set; }
    }
}
