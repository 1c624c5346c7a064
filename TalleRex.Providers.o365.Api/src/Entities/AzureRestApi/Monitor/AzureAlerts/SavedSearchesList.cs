/*
 * Reads the JSON "value" array of a saved searches response into SavedSearch objects.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class SavedSearchesList
    {
        [JsonProperty("value")]
        public SavedSearch[] SavedSearches { get; set; }
    }
}
