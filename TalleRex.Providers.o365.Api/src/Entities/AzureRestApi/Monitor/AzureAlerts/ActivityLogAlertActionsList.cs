/*
 * Holds the array of action group references under the JSON "actionGroups" member.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class ActivityLogAlertActionsList
    {
        [JsonProperty("actionGroups")]
        public ActivityLogAlertActionGroup[] ActionGroups { get; set; }
    }
}
