/*
 * Requests a token from the server's esAutomationAuth/Token endpoint, as a blocking and an
 * awaitable method that build the same request and handle failure the same way.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.OAuth;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client;

public class esAutomationAuth : ServiceProxy
{
    /// <summary>
    /// Blocks through AsyncHelpers.RunSync until the POST finishes; all six arguments go in one
    /// anonymous object, and a failed call is thrown as its exception.
    /// </summary>
    public Result<AuthTokenResponse> Token(string grantType, string clientId, string clientSecret, string redirectUri, string code, string refreshToken)
    {
        var result = AsyncHelpers.RunSync(() => { return SendPostRequestAsync<Result<AuthTokenResponse>, object>(EnviromentHelper.GetUri("esAutomationAuth/Token"), new { grantType, clientId, clientSecret, redirectUri, code, refreshToken }); });
        if (!result.IsSuccess)
            throw result.GetException();

        // Data is itself the service's Result, whose own success is not checked here, so callers
        // must inspect it.
        return result.Data;
    }

    public async Task<Result<AuthTokenResponse>> TokenAsync(string grantType, string clientId, string clientSecret, string redirectUri, string code, string refreshToken)
    {
        var result = await SendPostRequestAsync<Result<AuthTokenResponse>, object>(EnviromentHelper.GetUri("esAutomationAuth/Token"), new { grantType, clientId, clientSecret, redirectUri, code, refreshToken });
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
}
