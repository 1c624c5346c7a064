/*
 * Declares one call that turns an accounts server URL, a refresh token and client credentials into
 * an access token string.
 */
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.ManageEngine;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api
{
    public interface IManageEngineSdpApiOAuthCachedService
    {
        string GetAccessToken(string accountsServerUrl, string refreshToken, string clientId, string clientSecret);
    }
}
