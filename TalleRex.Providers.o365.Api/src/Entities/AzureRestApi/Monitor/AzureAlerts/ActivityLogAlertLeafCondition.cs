/*
 * Pairs a field name with the value it is compared against.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class ActivityLogAlertLeafCondition
    {
        /// <summary>
        /// A property named Equals would hide object.Equals; the JSON key stays "equals".
        /// </summary>
        [JsonProperty("equals")]
        public string EqualsTo { get; set; }

        [JsonProperty("field")]
        public string Field { get; set; }
    }
}
