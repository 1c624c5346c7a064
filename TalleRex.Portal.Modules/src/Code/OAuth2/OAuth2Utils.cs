/*
 * Performs two steps of an OpenID Connect sign-in against the Microsoft identity endpoint.
 * GetAccessToken trades an authorization code for tokens through OAuth2RequestManager, and
 * ValidateIdToken checks the returned ID token. Both block on network calls and report failures by
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;

namespace TalleRex.Portal.Code.OAuth2
{
    public class OAuth2Utils
    {
        public const string AuthBaseUrl = "https://login.microsoftonline.com";
        private const string Oauth2TokenApiVersion = "oauth2/token";
        /// <summary>
        /// Fixed grant type, so every token request here is an authorization code exchange.
        /// </summary>
        private const string GrantType = "authorization_code";

        /// <summary>
        /// Posts the six form fields to "&lt;tenantId&gt;/oauth2/token", relative to AuthBaseUrl,
        /// and returns the parsed token. A non-success reply surfaces as an OAuth2Exception from
        /// OAuth2RequestManager.
        /// </summary>
        public static AccessToken GetAccessToken(string appClientId, string appClientSecret, string tenantId, string authCode, string redirectUri, string resource)
        {
            var manager = new OAuth2RequestManager(new Uri(AuthBaseUrl));
            var encodedContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("resource", resource),
                new KeyValuePair<string, string>("client_id", appClientId),
                new KeyValuePair<string, string>("client_secret", appClientSecret),
                new KeyValuePair<string, string>("grant_type", GrantType),
                new KeyValuePair<string, string>("code", authCode),
                new KeyValuePair<string, string>("redirect_uri", redirectUri)
            });

            // No extra headers are sent, so InitRestClient takes its null headerParameters path.
            return manager.Post<AccessToken>($"{tenantId}/{Oauth2TokenApiVersion}", "application/x-www-form-urlencoded", null, encodedContent);
        }

        /// <summary>
        /// Returns true only when the ID token validates against the tenant's published keys,
        /// issuer and this app as audience, carries the given nonce, and carries an "amr" claim
        /// equal to "mfa". A token that fails validation throws instead of returning false.
        /// </summary>
        public static bool ValidateIdToken(string idToken, string tenantId, string appClientId, string nonce)
        {
            // The tenant's OpenID discovery document supplies the expected issuer and the current
            // signing keys.
            var authEndpoint = $"{AuthBaseUrl}/{tenantId}/.well-known/openid-configuration";
            // A new configuration manager is built on each call, so the document and keys are
            // fetched again for every validation.
            var authConfigurationManager = new ConfigurationManager<OpenIdConnectConfiguration>(authEndpoint, new OpenIdConnectConfigurationRetriever());
            var configuration = authConfigurationManager.GetConfigurationAsync().Result;

            var issuer = configuration.Issuer;
            var signingKeys = configuration.SigningKeys;

            var validationParams = new TokenValidationParameters
            {
                ValidAudiences = new[] { appClientId },
                ValidIssuers = new[] { issuer, issuer + "/v2.0" },
                IssuerSigningKeys = signingKeys
            };

            var jwtHandler = new JwtSecurityTokenHandler();
                  
            // Checks signature, issuer, audience and lifetime. Any failure throws, so the lines
            // below run only for a token that passed.
            jwtHandler.ValidateToken(idToken, validationParams, out var validatedToken);

            // Exact, case-sensitive comparison of the token's nonce with the nonce passed in.
            if (!string.Equals(((JwtSecurityToken)validatedToken).Payload.Nonce, nonce, StringComparison.Ordinal))
            {
                throw new SecurityTokenValidationException("The token nonce does not match the expected value.");
            }

            // Each value of an amr array appears as a separate claim, so one "mfa" entry among
            // several methods is enough to return true.
            return ((JwtSecurityToken)validatedToken)
                .Claims
                .Any(claim =>
                    claim.Type == "amr"
                    && claim.Value == "mfa");
        }
    }
}
