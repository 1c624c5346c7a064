/*
 * A Windows event data source: a DataSource whose "properties" object carries the name of the
 * event log it collects.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    public class DataSourceWindowsEvent : DataSource
    {
        [JsonProperty("properties")]
        public WindowsEventProperties Properties { get; set; }
    }

    public class WindowsEventProperties
    {
        [JsonProperty("eventLogName")]
        public string EventLogName { get; set; }
    }
}
