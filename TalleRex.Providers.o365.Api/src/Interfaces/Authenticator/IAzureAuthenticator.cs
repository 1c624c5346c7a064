/*
 * Supplies an authentication token through either a blocking or a Task-based call.
 */
using System;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Interfaces.Authenticator
{
    public interface IAzureAuthenticator
    {
        String GetAuthenticationToken();
        Task<String> GetAuthenticationTokenAsync();

    }
}
