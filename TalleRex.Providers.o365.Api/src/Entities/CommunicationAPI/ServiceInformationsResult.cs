/*
 * Reads the JSON "value" array of a response into ServiceInformation objects.
 */
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CommunicationAPI
{
    public class ServiceInformationsResult
    {
        [JsonProperty("value")]
        public ServiceInformation[] ServiceInformations { get; set; }
    }
}
