/*
 * JSON reply of the OAuth token endpoint, read by both grant calls.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiAccessToken
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }
    
    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; }

    [JsonProperty("scope")]
    public string Scope { get; set; }

    [JsonProperty("api_domain")]
    public string ApiDomain { get; set; }

    [JsonProperty("token_type")]
    public string TokenType { get; set; }

    /// <summary>
    /// Lifetime in seconds; the cached token service keeps the token for this minus 120 seconds.
    /// </summary>
    [JsonProperty("expires_in")]
    public long ExpiresIn { get; set; }

    /// <summary>
    /// A non-blank value makes either grant call throw.
    /// </summary>
    [JsonProperty("error")]
    public string Error { get; set; }
}
