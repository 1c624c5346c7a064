using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the Auth operations of the server at the configured base path.
    /// </summary>
    public class AuthApi : ApiBase, IAuthApi
    {
        public AuthApi(string basePath) : base(basePath)
        {
        }

        public AuthApi(Configuration configuration = null) : base(configuration)
        {
        }

        public RESTAuthCode AuthCode()
        {
            return AuthCodeWithHttpInfo().Data;
        }

        public ApiResponse<RESTAuthCode> AuthCodeWithHttpInfo()
        {
            return Invoke<RESTAuthCode>("AuthCode", Method.Post, "/v6/Token/AuthCode", null, null, null);
        }

        public void Logout()
        {
            LogoutWithHttpInfo();
        }

        public ApiResponse<Object> LogoutWithHttpInfo()
        {
            return Invoke<Object>("Logout", Method.Post, "/v6/Token/Logout", null, null, null);
        }

        public OAuthTokenResponse Token(string grantType, string username = null, string password = null, string refreshToken = null, string clientId = null, string assertion = null, string integrationToken = null)
        {
            return TokenWithHttpInfo(grantType, username, password, refreshToken, clientId, assertion, integrationToken).Data;
        }

        public ApiResponse<OAuthTokenResponse> TokenWithHttpInfo(string grantType, string username = null, string password = null, string refreshToken = null, string clientId = null, string assertion = null, string integrationToken = null)
        {
            return Invoke<OAuthTokenResponse>("Token", Method.Post, "/v6/Token", null, null, null, Params("grant_type", grantType, "username", username, "password", password, "refresh_token", refreshToken, "client_id", clientId, "assertion", assertion, "integration_token", integrationToken));
        }

        public async System.Threading.Tasks.Task<RESTAuthCode> AuthCodeAsync()
        {
            return (await AuthCodeAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTAuthCode>> AuthCodeAsyncWithHttpInfo()
        {
            return InvokeAsync<RESTAuthCode>("AuthCode", Method.Post, "/v6/Token/AuthCode", null, null, null);
        }

        public async System.Threading.Tasks.Task LogoutAsync()
        {
            await LogoutAsyncWithHttpInfo();
        }

        public System.Threading.Tasks.Task<ApiResponse<Object>> LogoutAsyncWithHttpInfo()
        {
            return InvokeAsync<Object>("Logout", Method.Post, "/v6/Token/Logout", null, null, null);
        }

        public async System.Threading.Tasks.Task<OAuthTokenResponse> TokenAsync(string grantType, string username = null, string password = null, string refreshToken = null, string clientId = null, string assertion = null, string integrationToken = null)
        {
            return (await TokenAsyncWithHttpInfo(grantType, username, password, refreshToken, clientId, assertion, integrationToken)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<OAuthTokenResponse>> TokenAsyncWithHttpInfo(string grantType, string username = null, string password = null, string refreshToken = null, string clientId = null, string assertion = null, string integrationToken = null)
        {
            return InvokeAsync<OAuthTokenResponse>("Token", Method.Post, "/v6/Token", null, null, null, Params("grant_type", grantType, "username", username, "password", password, "refresh_token", refreshToken, "client_id", clientId, "assertion", assertion, "integration_token", integrationToken));
        }
    }
}
