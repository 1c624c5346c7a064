/*
 * Reads the JSON "value" array of metric alerts; no next-link member is bound in this collection.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class MetricAlertResourceCollection
    {
        [JsonProperty("value")]
        public MetricAlertResource[] MetricAlertResources { get; set; }
    }
}
