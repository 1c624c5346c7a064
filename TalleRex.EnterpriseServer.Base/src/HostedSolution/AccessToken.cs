using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// One row of the AccessTokens table (password reset and user verification links).
    /// </summary>
    public class AccessToken
    {
        public int Id { get; set; }
        public Guid AccessTokenGuid { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int AccountId { get; set; }
        public int ItemId { get; set; }
        public AccessTokenTypes TokenType { get; set; }
        public string SmsResponse { get; set; }
        /// <summary>Where the verification code was sent (esOrganizations clears it before returning a token).</summary>
        public string SendTo { get; set; }
    }
}
