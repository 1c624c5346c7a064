/*
 * List wrappers for data sources that map the "value" array either to base DataSource items or to
 * the Windows event subtype with its properties.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    public class DataSourceListResult
    {
        [JsonProperty("value")]
        public DataSource[] DataSources { get; set; }
    }

    public class DataSourceWindowsEventListResult
    {
        [JsonProperty("value")]
        public DataSourceWindowsEvent[] DataSources { get; set; }
    }
}
