namespace TalleRex.EnterpriseServer.Base.OAuth
{
    public class AuthTokenResponse
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// Seconds until the access token expires.
        /// </summary>
        public int ExpiresIn { get; set; }
    }
}
