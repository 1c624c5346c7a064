using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.Auth;

/// <summary>
/// The token endpoint's success answer (RFC 6749 section 5.1), as TalleRex.EnterpriseServer's OAuthController sends it:
/// access_token, token_type=Bearer, expires_in, refresh_token. JSON names as in OAuthModels.cs.
/// </summary>
public class OAuthTokenResponse
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }

    [JsonProperty("token_type")]
    public string TokenType { get; set; } = "Bearer";

    [JsonProperty("expires_in")]
    public int ExpiresIn { get; set; }

    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; }
}
