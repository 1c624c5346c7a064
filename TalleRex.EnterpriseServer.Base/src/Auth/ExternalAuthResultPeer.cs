using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Auth
{
    /// <summary>
    /// A peer account the external sign-in matched, with its token.
    /// </summary>
    public class ExternalAuthResultPeer
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
    }
}
