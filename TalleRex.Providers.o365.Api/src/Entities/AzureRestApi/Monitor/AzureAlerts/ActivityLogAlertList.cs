/*
 * Holds one page of activity log alert resources from the "value" array, with the "nextLink"
 * string for paging.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class ActivityLogAlertList
    {
        [JsonProperty("nextLink")]
        public string NextLink { get; set; }

        [JsonProperty("value")]
        public ActivityLogAlertResource[] ActivityLogAlertResources { get; set; }
    }
}
