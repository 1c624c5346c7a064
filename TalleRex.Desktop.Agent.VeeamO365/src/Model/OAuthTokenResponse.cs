using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The OAuth 2.0 token the server issues; its AccessToken goes into the "Authorization: Bearer" header.
    /// </summary>
    [DataContract]
    public class OAuthTokenResponse
    {
        [DataMember(Name = "access_token", EmitDefaultValue = false)]
        public string AccessToken { get; set; }

        [DataMember(Name = "token_type", EmitDefaultValue = false)]
        public string TokenType { get; set; }

        [DataMember(Name = "refresh_token", EmitDefaultValue = false)]
        public string RefreshToken { get; set; }

        [DataMember(Name = "expires_in", EmitDefaultValue = false)]
        public int? ExpiresIn { get; set; }
    }
}
