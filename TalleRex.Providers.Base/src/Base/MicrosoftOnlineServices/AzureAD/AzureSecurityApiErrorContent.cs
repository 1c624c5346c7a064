/*
 * Newtonsoft.Json wrapper that reads the top-level "error" object of an error response body.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AzureSecurityApiErrorContent
    {
        [JsonProperty("error")]
        public AzureSecurityApiErrorContentError Error { get; set; }
    }
}
