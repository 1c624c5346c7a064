using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Security
{
    /// <summary>
    /// An issued access token with its refresh token and validity window.
    /// </summary>
    public class JwtCynedexToken
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// The issuing server's time; null when the answer carries none (the agents then keep
        /// Expiration as sent, else they shift it to their own clock).
        /// </summary>
        public DateTime? ValidFrom { get; set; }
        public DateTime Expiration { get; set; }
        /// <summary>The device the token is bound to (the user agent stores its guid here).</summary>
        public string Key { get; set; }
    }
}
