/*
 * Adds the alert's properties block to the shared id, location, type and name fields.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class ActivityLogAlertResource : BaseProperties
    {
        [JsonProperty("properties")]
        public ActivityLogAlertProperties Properties { get; set; }
    }
}
