/*
 * Fields for a refresh-token request; like AuthenticateRequest, but with refresh_token in place of
 * username and password.
 */
namespace Belnetia.UnityAPI.SDK.Client.Model
{
    class RefreshTokenRequest
    {
        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string grant_type { get; set; }

        public string refresh_token { get; set; }

        public string[] scope { get; set; }

    }
}
