/*
 * Inner error object read from JSON. Its code, message and target properties map by their
 * lowercase names, and any property the body omits stays null.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AzureSecurityApiErrorContentError
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }
    }
}
