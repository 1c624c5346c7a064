using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Security
{
    /// <summary>
    /// An issued access token with its refresh token and validity window. Written from its callers.
    /// </summary>
    public class JwtCynedexToken
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime Expiration { get; set; }
    }
}
