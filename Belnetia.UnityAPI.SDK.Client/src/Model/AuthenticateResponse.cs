/*
 * Adds token fields to UnityAPIResponse for an authentication reply; internal, since no access
 * modifier is given.
 */
namespace Belnetia.UnityAPI.SDK.Client.Model
{
    class AuthenticateResponse : UnityAPIResponse
    {
        public string access_token { get; set; }

        public int expires_in { get; set; }

        public string refresh_token { get; set; }

        public string token_type { get; set; }

    }
}
