/*
 * Declares per-item Google API work: saving and reading a client secret and refresh token keyed by
 * item and client id, exchanging an authorization code for an access token, checking the refresh
 * token used for domain shared contacts sync, and removing a shared contact by its primary email
 * address.
 */
using TalleRex.EnterpriseServer.Base.GoogleApi;

namespace TalleRex.EnterpriseServer.Code.Google
{
    public interface IGoogleController
    {
        // *** === Google Domain-managed workforce shared "Employees and Contacts" contacts policy === ***
        bool VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken(
            int itemId
        );
        // Google credentials per item
        GoogleApiAccessToken RetrieveGoogleApiAccessToken(int itemId, string clientId, string clientSecret, string[] scopes, string authCode, string redirectUri);
        bool CompleteAuthorization(int itemId, string[] scopes, string authCode, string redirectUri);

        string GetGoogleClientSecret(int itemId, string clientId);
        string GetGoogleClientRefreshToken(int itemId, string clientId);
        void SaveGoogleClientSecret(int itemId, string clientId, string clientSecret);
        void SaveGoogleClientRefreshToken(int itemId, string clientId, string refreshToken);

        void RemoveGoogleDomainSharedContactByEmailAddress(int itemId, string primaryEmailAddress);
    }
}
