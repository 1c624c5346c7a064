/*
 * Links an alert to one action group id; WebhookProperties is typed object, so any JSON shape is
 * accepted there.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class ActivityLogAlertActionGroup
    {
        [JsonProperty("actionGroupId")]
        public string ActionGroupId { get; set; }

        [JsonProperty("webhookProperties")]
        public object WebhookProperties { get; set; }
    }
}
