using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    /// <summary>
    /// An email receiver of an Azure Monitor action group, as the REST API reads and writes it.
    /// </summary>
    public class EmailReceiver
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ReceiverStatus Status { get; set; }
    }
}
