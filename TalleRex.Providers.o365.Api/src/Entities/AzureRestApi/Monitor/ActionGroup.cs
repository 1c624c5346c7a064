/*
 * Adds an action group's properties to the shared resource fields; Id is JsonIgnore'd, so it is
 * never read from or written to JSON.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    public class ActionGroup : BaseProperties
    {
        [JsonIgnore]
        public int Id { get; set; }

        [JsonProperty("properties")]
        public ActionGroupProperties Properties { get; set; }
    }
}
