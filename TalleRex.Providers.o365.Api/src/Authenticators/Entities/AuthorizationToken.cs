using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Providers.o365.Api.Authenticators.Entities
{
    public class AuthorizationToken
    {
        /// <summary>
        /// Captured once in the constructor, so the expiry counts from when this object was built,
        /// not from when the server issued the token.
        /// </summary>
        private readonly DateTimeOffset _createDateTime;

        [JsonProperty(PropertyName = "access_token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get; set; }

        public DateTimeOffset ExpirationDateTime
        {
            // Example: built at 10:00:00 with ExpiresIn 3600 gives 11:00:00; ExpiresIn 0 gives the
            // build time itself.
            get { return _createDateTime.AddSeconds(ExpiresIn); }
        }

        public AuthorizationToken()
        {
            _createDateTime = DateTimeOffset.Now;
        }

        /// <summary>
        /// Builds a token from an Azure AD token reply. Its expires_on is an absolute Unix time in
        /// seconds, so ExpiresIn gets the seconds left from now. A missing field throws.
        /// </summary>
        public static AuthorizationToken FromExpiresOn(JObject response)
        {
            return new AuthorizationToken
            {
                Token = response["access_token"].ToString(),
                ExpiresIn = (int)(long.Parse(response["expires_on"].ToString()) - DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            };
        }
    }
}
