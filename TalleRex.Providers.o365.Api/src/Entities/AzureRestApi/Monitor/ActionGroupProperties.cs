/*
 * Binds an action group's short name, enabled flag and email receivers; the JSON key
 * "groupShortName" maps to ShortName.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    public class ActionGroupProperties
    {
        [JsonProperty("groupShortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// Stays false when the member is absent.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("emailReceivers")]
        public EmailReceiver[] EmailReceivers { get; set; }
    }
}
