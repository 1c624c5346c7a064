/*
 * JSON shapes for OAuth 2.0 messages, with snake_case names set through JsonProperty. They cover
 * an error body, metadata documents for a protected resource and an authorization server, and a
 * dynamic client registration request and response. Both metadata classes start with fixed arrays
 * of supported values, which callers may replace.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class OAuthErrorResponse
{
    [JsonProperty("error")]
    public string Error { get; set; }

    [JsonProperty("error_description")]
    public string ErrorDescription { get; set; }
}

public class OAuthProtectedResourceMetadata
{
    [JsonProperty("resource")]
    public string Resource { get; set; }

    [JsonProperty("authorization_servers")]
    public string[] AuthorizationServers { get; set; }

    /// <summary>
    /// The default advertises a single scope, "api".
    /// </summary>
    [JsonProperty("scopes_supported")]
    public string[] ScopesSupported { get; set; } = { "api" };

    /// <summary>
    /// "header" means bearer tokens are accepted in the Authorization request header.
    /// </summary>
    [JsonProperty("bearer_methods_supported")]
    public string[] BearerMethodsSupported { get; set; } = { "header" };
}

public class OAuthAuthorizationServerMetadata
{
    [JsonProperty("issuer")]
    public string Issuer { get; set; }

    [JsonProperty("authorization_endpoint")]
    public string AuthorizationEndpoint { get; set; }

    [JsonProperty("token_endpoint")]
    public string TokenEndpoint { get; set; }

    [JsonProperty("registration_endpoint")]
    public string RegistrationEndpoint { get; set; }

    /// <summary>
    /// "none" advertises public clients that call the token endpoint without a client secret.
    /// </summary>
    [JsonProperty("token_endpoint_auth_methods_supported")]
    public string[] TokenEndpointAuthMethodsSupported { get; set; } = { "none" };

    /// <summary>
    /// Lists the authorization code, resource owner password and refresh token grants.
    /// </summary>
    [JsonProperty("grant_types_supported")]
    public string[] GrantTypesSupported { get; set; } = { "authorization_code", "password", "refresh_token" };

    [JsonProperty("scopes_supported")]
    public string[] ScopesSupported { get; set; } = { "api" };

    /// <summary>
    /// Only the code response type is listed, which matches the authorization code grant.
    /// </summary>
    [JsonProperty("response_types_supported")]
    public string[] ResponseTypesSupported { get; set; } = { "code" };

    /// <summary>
    /// S256 means PKCE code challenges are SHA-256 hashes of the verifier. The plain method is not
    /// listed.
    /// </summary>
    [JsonProperty("code_challenge_methods_supported")]
    public string[] CodeChallengeMethodsSupported { get; set; } = { "S256" };
}

public class OAuthClientRegistrationRequest
{
    [JsonProperty("redirect_uris")]
    public string[] RedirectUris { get; set; }

    [JsonProperty("client_name")]
    public string ClientName { get; set; }

    [JsonProperty("client_uri")]
    public string ClientUri { get; set; }

    [JsonProperty("token_endpoint_auth_method")]
    public string TokenEndpointAuthMethod { get; set; }

    [JsonProperty("grant_types")]
    public string[] GrantTypes { get; set; }

    [JsonProperty("response_types")]
    public string[] ResponseTypes { get; set; }

    /// <summary>
    /// A single space-separated string here, unlike the string-array scopes_supported in the
    /// metadata classes.
    /// </summary>
    [JsonProperty("scope")]
    public string Scope { get; set; }
}

public class OAuthClientRegistrationResponse
{
    [JsonProperty("client_id")]
    public string ClientId { get; set; }

    /// <summary>
    /// Issue time as a long. In OAuth dynamic registration this counts seconds since the Unix
    /// epoch.
    /// </summary>
    [JsonProperty("client_id_issued_at")]
    public long ClientIdIssuedAt { get; set; }

    [JsonProperty("redirect_uris")]
    public string[] RedirectUris { get; set; }

    [JsonProperty("client_name")]
    public string ClientName { get; set; }

    [JsonProperty("token_endpoint_auth_method")]
    public string TokenEndpointAuthMethod { get; set; }

    [JsonProperty("grant_types")]
    public string[] GrantTypes { get; set; }

    [JsonProperty("response_types")]
    public string[] ResponseTypes { get; set; }

    [JsonProperty("scope")]
    public string Scope { get; set; }
}
