/*
 * Reads the JSON "value" array into LocalizableString entries, one per event category.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class EventCategoryCollection
    {
        [JsonProperty("value")]
        public LocalizableString[] EventCategories { get; set; }
    }
}
