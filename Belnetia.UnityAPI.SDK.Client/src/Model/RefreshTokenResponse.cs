/*
 * Has the same properties as AuthenticateResponse, kept as a separate internal type that derives
 * from UnityAPIResponse.
 */
namespace Belnetia.UnityAPI.SDK.Client.Model
{
    class RefreshTokenResponse : UnityAPIResponse
    {
        public string access_token { get; set; }

        public int expires_in { get; set; }

        public string refresh_token { get; set; }

        public string token_type { get; set; }

    }
}
