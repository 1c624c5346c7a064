/*
 * Holds the relative path of the OAuth2 token request endpoint.
 */
namespace TalleRex.Providers.o365.Api.Constants
{
    public class AzureRestUrls
    {
        public const string RestToken = "oauth2/token";
    }
}
