/*
 * Wraps the JSON "value" array as action groups when deserializing list responses.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    public class ActionGroupListResult
    {
        [JsonProperty("value")]
        public ActionGroup[] ActionGroups { get; set; }
    }
}
