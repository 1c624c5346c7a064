/*
 * Deserialization target for the error and error_description fields of an OAuth2 error response
 * body.
 */
using Newtonsoft.Json;

namespace TalleRex.Portal.Code.OAuth2
{
    public class OAuth2ErrorResult
    {
        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }
        [JsonProperty(PropertyName = "error_description")]
        public string ErrorDescription { get; set; }  
    }
}
