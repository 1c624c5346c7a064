/*
 * Reads the JSON "value" array of network interfaces for list responses.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class NetworkInterfaceResult
    {
        [JsonProperty("value")]
        public NetworkInterface[] NetworkInterfaces { get; set; }
    }
}
