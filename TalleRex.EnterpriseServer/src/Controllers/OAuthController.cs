/*
 * Offers an OAuth 2.0 style token endpoint and two discovery documents on top of IAuthController.
 * Token dispatches on grant_type to the password or refresh-token handler. Each handler checks its
 * required form fields, calls IssueJwtToken or RefreshJwtToken with the caller's IP, and hands the
 * JwtTokenResponse to MapJwtResponse. MapJwtResponse turns it into either a 200 OAuthTokenResponse
 * or a 400 OAuthErrorResponse. Both metadata endpoints build every URL from PublicBaseUrl.Resolve,
 * so issuer, resource and token endpoint share one base.
 */
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// OAuth 2.0 compatible token endpoint (Resource Owner Password Credentials grant)
    /// for standard OAuth clients such as Postman, insomnia, curl scripts, and
    /// MCP servers. Wraps the existing TalleRex JWT issuance so the same
    /// token pair is available via a standard endpoint.
    /// </summary>
    [AllowAnonymous]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class OAuthController : ControllerBase
    {
        private IAuthController _authController;
        private IConfiguration _configuration;

        public OAuthController(IAuthController authController, IConfiguration configuration)
        {
            _authController = authController;
            _configuration = configuration;
        }

        /// <summary>
        /// OAuth 2.0 Token Endpoint.
        /// Supports grant_type=password (username + password) and grant_type=refresh_token.
        /// Request: application/x-www-form-urlencoded body with grant_type, username, password (or refresh_token, scope).
        /// Response: OAuthTokenResponse JSON (access_token, token_type=Bearer, expires_in, refresh_token).
        /// </summary>
        [HttpPost("/oauth/token")]
        [Consumes("application/x-www-form-urlencoded")]
        [AnonymousAccess]
        public IActionResult Token(
            [FromForm(Name = "grant_type")] string grantType,
            [FromForm(Name = "username")] string? username,
            [FromForm(Name = "password")] string? password,
            [FromForm(Name = "refresh_token")] string? refreshToken,
            [FromForm(Name = "scope")] string? scope)
        {
            // The IP goes to the auth controller with each grant. When the connection exposes no
            // remote address, the literal "unknown" is sent instead.
            var ip = HttpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown";

            // Matching is exact and case-sensitive. For example, "Password" or
            // "client_credentials" yields unsupported_grant_type without calling IAuthController.
            return grantType switch
            {
                "password" => HandlePasswordGrant(username, password, ip),
                "refresh_token" => HandleRefreshTokenGrant(refreshToken, ip),
                _ => BadRequest(new OAuthErrorResponse
                {
                    Error = "unsupported_grant_type",
                    ErrorDescription = $"Grant type '{grantType}' is not supported. Use 'password' or 'refresh_token'."
                })
            };
        }

        /// <summary>
        /// OAuth Protected Resource Metadata (RFC 9728).
        /// Discovery endpoint used by the MCP client to discover the authorization server.
        /// </summary>
        [HttpGet("/.well-known/oauth-protected-resource")]
        [AnonymousAccess]
        public IActionResult ProtectedResourceMetadata()
        {
            var baseUrl = PublicBaseUrl.Resolve(Request, _configuration);

            // Resource and AuthorizationServers are the same value, telling MCP clients that this
            // base URL both serves the API and issues its tokens.
            var metadata = new OAuthProtectedResourceMetadata
            {
                Resource = baseUrl,
                AuthorizationServers = new[] { baseUrl }
            };

            return Ok(metadata);
        }

        /// <summary>
        /// OAuth 2.0 Authorization Server Metadata (RFC 8414).
        /// </summary>
        [HttpGet("/.well-known/oauth-authorization-server")]
        [AnonymousAccess]
        public IActionResult AuthorizationServerMetadata()
        {
            var baseUrl = PublicBaseUrl.Resolve(Request, _configuration);

            // The token endpoint is the fixed /oauth/token route appended to the resolved base. If
            // that base ended with a slash, the advertised path would contain a double slash.
            var metadata = new OAuthAuthorizationServerMetadata
            {
                Issuer = baseUrl,
                TokenEndpoint = $"{baseUrl}/oauth/token"
            };

            return Ok(metadata);
        }

        private IActionResult HandlePasswordGrant(string? username, string? password, string ip)
        {
            // IsNullOrEmpty rejects missing or empty fields but not whitespace-only ones, which
            // are passed on to IssueJwtToken as sent.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return BadRequest(new OAuthErrorResponse
                {
                    Error = "invalid_request",
                    ErrorDescription = "The 'username' and 'password' parameters are required for grant_type=password."
                });
            }

            // The form collects no two-factor code, so the request carries only the two
            // credentials.
            var request = new JwtTokenRequest
            {
                Username = username,
                Password = password
            };

            // This handler only validates the form. Whether the grant succeeded is decided solely
            // from the returned result code in MapJwtResponse.
            var jwtResponse = _authController.IssueJwtToken(request, ip);

            return MapJwtResponse(jwtResponse);
        }

        private IActionResult HandleRefreshTokenGrant(string? refreshToken, string ip)
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                return BadRequest(new OAuthErrorResponse
                {
                    Error = "invalid_request",
                    ErrorDescription = "The 'refresh_token' parameter is required for grant_type=refresh_token."
                });
            }

            // This returns the same JwtTokenResponse type as the password path, so both grants
            // share one mapping.
            var jwtResponse = _authController.RefreshJwtToken(refreshToken, ip);

            return MapJwtResponse(jwtResponse);
        }

        /// <summary>
        /// Converts an internal JwtTokenResponse into an OAuth-compliant success
        /// (200 with OAuthTokenResponse) or error (400 with OAuthErrorResponse) response.
        /// </summary>
        private IActionResult MapJwtResponse(JwtTokenResponse jwtResponse)
        {
            // Success is the only code that yields tokens. Every other value, including codes not
            // listed below, goes to the error mapping.
            if (jwtResponse.Result == JwtAuthResultCode.Success)
            {
                // The lifetime is recomputed from the absolute expiry at response time. For
                // example, 3599.7 s left gives 3599, because the int cast truncates toward zero.
                // DateTime subtraction ignores DateTimeKind, so the result is only right when
                // AccessTokenExpires holds a UTC time.
                var expiresInSeconds = (int)(jwtResponse.AccessTokenExpires - System.DateTime.UtcNow).TotalSeconds;
                // An expiry already passed, e.g. -2.5 s giving -2, is clamped so clients never
                // receive a negative expires_in.
                if (expiresInSeconds < 0)
                {
                    expiresInSeconds = 0;
                }

                // Only the access token, lifetime and refresh token are copied. Any other
                // OAuthTokenResponse members keep the defaults that type defines.
                var tokenResponse = new OAuthTokenResponse
                {
                    AccessToken = jwtResponse.AccessToken,
                    ExpiresIn = expiresInSeconds,
                    RefreshToken = jwtResponse.RefreshToken
                };

                return Ok(tokenResponse);
            }

            // Map internal errors to OAuth error codes
            var (error, errorDescription) = jwtResponse.Result switch
            {
                JwtAuthResultCode.InvalidCredentials => ("invalid_grant", "Invalid username or password."),
                JwtAuthResultCode.AccountLocked => ("invalid_grant", "Account is locked."),
                JwtAuthResultCode.AccountNotActive => ("invalid_grant", "Account is not active."),
                JwtAuthResultCode.TwoFactorRequired => ("mfa_required", "Two-factor authentication is required."),
                JwtAuthResultCode.InvalidTwoFactor => ("invalid_grant", "Invalid two-factor code."),
                JwtAuthResultCode.InvalidRefreshToken => ("invalid_grant", "Invalid or expired refresh token."),
                JwtAuthResultCode.TokenExpired => ("invalid_grant", "Token has expired."),
                JwtAuthResultCode.JwtNotEnabled => ("server_error", "Token authentication is not enabled on this server."),
                JwtAuthResultCode.UserNotFound => ("invalid_grant", "User not found."),
                _ => ("server_error", jwtResponse.ErrorMessage ?? "An unexpected error occurred.")
            };

            // Every failure, server_error and mfa_required included, is sent as HTTP 400. Most
            // credential problems share the invalid_grant code while ErrorDescription keeps the
            // specific reason. Unmapped codes fall back to the internal ErrorMessage, or to a
            // generic text when that is null.
            return BadRequest(new OAuthErrorResponse
            {
                Error = error,
                ErrorDescription = errorDescription
            });
        }
    }
}
