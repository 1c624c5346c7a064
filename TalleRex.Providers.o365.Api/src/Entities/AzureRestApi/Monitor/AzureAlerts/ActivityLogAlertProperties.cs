/*
 * Binds an activity log alert's actions, condition, description, enabled flag and scope list; the
 * singular "condition" key maps to Conditions, whose AllOf holds the leaf conditions.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class ActivityLogAlertProperties
    {
        [JsonProperty("actions")]
        public ActivityLogAlertActionsList Actions { get; set; }

        [JsonProperty("condition")]
        public ActivityLogAlertAllOfCondition Conditions { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Stays false when the member is absent from the JSON.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("scopes")]
        public string[] Scopes { get; set; }
    }
}
