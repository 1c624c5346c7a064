/*
 * Holds the leaf conditions listed under the "allOf" member of an alert condition.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class ActivityLogAlertAllOfCondition
    {
        [JsonProperty("allOf")]
        public ActivityLogAlertLeafCondition[] AllOf { get; set; }
    }
}
