using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IAuthApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get authorization code
        /// </summary>
        /// <returns>RESTAuthCode</returns>
        RESTAuthCode AuthCode();

        /// <summary>
        /// Get authorization code
        /// </summary>
        /// <returns>ApiResponse of RESTAuthCode</returns>
        ApiResponse<RESTAuthCode> AuthCodeWithHttpInfo();
        /// <summary>
        /// Logout
        /// </summary>
        void Logout();

        /// <summary>
        /// Logout
        /// </summary>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> LogoutWithHttpInfo();
        /// <summary>
        /// Get Veeam Backup for Microsoft Office 365 OAuth 2.0 token
        /// </summary>
        /// <param name="grantType">Grant type (username, authorization_code, autodeployment)</param>
        /// <param name="username">User account (required for username)</param>
        /// <param name="password">User password (required for username)</param>
        /// <param name="refreshToken">Token for refresh grant (default: null)</param>
        /// <param name="clientId">The ID of the client to be used to generate the authentication code</param>
        /// <param name="assertion">The generated auth token</param>
        /// <param name="integrationToken">Integration Token</param>
        /// <returns>OAuthTokenResponse</returns>
        OAuthTokenResponse Token(string grantType, string username, string password, string refreshToken, string clientId, string assertion, string integrationToken);

        /// <summary>
        /// Get Veeam Backup for Microsoft Office 365 OAuth 2.0 token
        /// </summary>
        /// <param name="grantType">Grant type (username, authorization_code, autodeployment)</param>
        /// <param name="username">User account (required for username)</param>
        /// <param name="password">User password (required for username)</param>
        /// <param name="refreshToken">Token for refresh grant (default: null)</param>
        /// <param name="clientId">The ID of the client to be used to generate the authentication code</param>
        /// <param name="assertion">The generated auth token</param>
        /// <param name="integrationToken">Integration Token</param>
        /// <returns>ApiResponse of OAuthTokenResponse</returns>
        ApiResponse<OAuthTokenResponse> TokenWithHttpInfo(string grantType, string username, string password, string refreshToken, string clientId, string assertion, string integrationToken);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get authorization code
        /// </summary>
        /// <returns>Task of RESTAuthCode</returns>
        System.Threading.Tasks.Task<RESTAuthCode> AuthCodeAsync();

        /// <summary>
        /// Get authorization code
        /// </summary>
        /// <returns>Task of ApiResponse (RESTAuthCode)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAuthCode>> AuthCodeAsyncWithHttpInfo();
        /// <summary>
        /// Logout
        /// </summary>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task LogoutAsync();

        /// <summary>
        /// Logout
        /// </summary>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> LogoutAsyncWithHttpInfo();
        /// <summary>
        /// Get Veeam Backup for Microsoft Office 365 OAuth 2.0 token
        /// </summary>
        /// <param name="grantType">Grant type (username, authorization_code, autodeployment)</param>
        /// <param name="username">User account (required for username)</param>
        /// <param name="password">User password (required for username)</param>
        /// <param name="refreshToken">Token for refresh grant (default: null)</param>
        /// <param name="clientId">The ID of the client to be used to generate the authentication code</param>
        /// <param name="assertion">The generated auth token</param>
        /// <param name="integrationToken">Integration Token</param>
        /// <returns>Task of OAuthTokenResponse</returns>
        System.Threading.Tasks.Task<OAuthTokenResponse> TokenAsync(string grantType, string username, string password, string refreshToken, string clientId, string assertion, string integrationToken);

        /// <summary>
        /// Get Veeam Backup for Microsoft Office 365 OAuth 2.0 token
        /// </summary>
        /// <param name="grantType">Grant type (username, authorization_code, autodeployment)</param>
        /// <param name="username">User account (required for username)</param>
        /// <param name="password">User password (required for username)</param>
        /// <param name="refreshToken">Token for refresh grant (default: null)</param>
        /// <param name="clientId">The ID of the client to be used to generate the authentication code</param>
        /// <param name="assertion">The generated auth token</param>
        /// <param name="integrationToken">Integration Token</param>
        /// <returns>Task of ApiResponse (OAuthTokenResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<OAuthTokenResponse>> TokenAsyncWithHttpInfo(string grantType, string username, string password, string refreshToken, string clientId, string assertion, string integrationToken);
        #endregion Asynchronous Operations
    }
}
