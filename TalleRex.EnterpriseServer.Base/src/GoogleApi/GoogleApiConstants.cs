/*
 * Fixed user id string the Google API client authenticates under.
 */
namespace TalleRex.EnterpriseServer.Base.GoogleApi
{
    public static class GoogleApiConstants
    {
        public const string AuthenticationUserId = "CYNEDEXGoogleAPIClient";
    }
}
