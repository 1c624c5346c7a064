/*
 * CREST client contract: an authenticator that also creates tenants, returning bool.
 */
using TalleRex.Providers.o365.Api.Interfaces.Authenticator;

namespace TalleRex.Providers.o365.Api.Interfaces
{
    public interface ICrestApiClient: IAzureAuthenticator
    {
        bool CreateTenant();
    }
}
