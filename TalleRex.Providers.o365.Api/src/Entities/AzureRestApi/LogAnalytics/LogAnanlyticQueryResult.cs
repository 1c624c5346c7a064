/*
 * Query reply whose "tables" array is read into ResultTable items.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    public class LogAnanlyticQueryResult
    {
        [JsonProperty("tables")]
        public ResultTable[] Tables { get; set; }
    }
}
