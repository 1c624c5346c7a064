/*
 * Holds an ID token, an access token and a refresh token as settable strings.
 */
namespace TalleRex.EnterpriseServer.Base.GoogleApi
{
    public class GoogleApiAccessToken
    {
        public string IdToken { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
