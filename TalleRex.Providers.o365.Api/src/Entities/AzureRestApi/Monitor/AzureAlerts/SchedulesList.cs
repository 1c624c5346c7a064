/*
 * Wraps the "value" array of saved search schedules returned by a list call.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class SchedulesList
    {
        [JsonProperty("value")]
        public Schedule[] Schedules { get; set; }
    }
}
