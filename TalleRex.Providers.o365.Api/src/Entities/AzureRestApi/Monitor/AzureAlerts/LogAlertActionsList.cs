/*
 * Reads the JSON "value" array of a log alert action list into LogAlertAction objects.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class LogAlertActionsList
    {
        [JsonProperty("value")]
        public LogAlertAction[] LogAlertActions { get; set; }
    }
}
