/*
 * Target type for deserializing an OAuth2 token endpoint response with Newtonsoft.Json. Each
 * JsonProperty maps a snake_case JSON field onto a property, and fields missing from the response
 * keep their default values.
 */
using Newtonsoft.Json;

namespace TalleRex.Portal.Code.OAuth2
{
    public class AccessToken
    {
        [JsonProperty(PropertyName = "access_token")]
        public string Token { get; set; }
        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }
        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get; set; }
        [JsonProperty(PropertyName = "expires_on")]
        public int ExpiresOn { get; set; }
        [JsonProperty(PropertyName = "resource")]
        public string Resource { get; set; }
        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }
        [JsonProperty(PropertyName = "scope")]
        public string Scope { get; set; } 
        [JsonProperty(PropertyName = "id_token")]
        public string IdToken { get; set; }
    }
}
