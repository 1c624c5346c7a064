/*
 * Implements an OAuth 2.0 style token endpoint for automation clients, turning an authorization
 * code or a refresh token into an access and refresh token pair. A request passes three gates in
 * order: the grant type must be present, the client id and secret must be verified by the
 * automation controller, and then the code branches on the grant type, checks that grant's own
 * parameter and delegates to the auth controller. Every outcome is wrapped in a Result. Failures
 * carry the standard OAuth error codes under the DataValidation error type.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.OAuth;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.AutomationIntegration;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Issues automation api tokens.
    /// </summary>
    [ApiController]
    [Authorize]
    [ApiExplorerSettings(GroupName = "automation")]
    [Route("[controller]/[action]")]
    public class esAutomationAuthController : ControllerBase
    {
        /// <summary>
        /// Client verification goes to the automation controller, while issuing and refreshing
        /// tokens goes to the auth controller.
        /// </summary>
        private readonly IAuthController _authController;
        private readonly IAutomationController _automationController;

        public esAutomationAuthController(
            IAuthController authController, 
            IAutomationController automationController)
        {
            _authController = authController;
            _automationController = automationController;
        }

        /// <summary>
        /// Returns an access token.
        /// </summary>
        /// <param name="grantType">"authorization_code" or "refresh_token" grant type.</param>
        /// <param name="clientId">Client id.</param>
        /// <param name="clientSecret">Client's secret.</param>
        /// <param name="redirectUri">A redirect uri specified for the authorization request.</param>
        /// <param name="code">An authorization code.</param>
        /// <param name="refreshToken">A refresh token.</param>
        /// <returns>Token response.</returns>
        [HttpPost]
        [AllowAnonymous]
        [AnonymousAccess] 
        public async Task<Result<AuthTokenResponse>> Token(
            string grantType,
            string clientId,
            string clientSecret,
            string redirectUri,
            string code,
            string refreshToken)
        {
            // This is checked before the client, so a request with no grant type never reaches
            // client verification.
            if (string.IsNullOrEmpty(grantType))
            {
                return Result<AuthTokenResponse>.Failure(new Error(
                    ResultErrorType.DataValidation, 
                    "invalid_request",
                    "grant_type is required."));
            }

            // Client authentication runs before either grant is examined, so even an unsupported
            // grant type sent with bad credentials reports invalid_client.
            if (!await _automationController.VerifyAutomationClient(clientId, clientSecret))
            {
                return Result<AuthTokenResponse>.Failure(new Error(
                    ResultErrorType.DataValidation,
                    "invalid_client",
                    "Client authentication failed."));
            }

            // The string comparison is ordinal and case-sensitive, so "Refresh_Token" falls
            // through to unsupported_grant_type.
            if (grantType == "refresh_token")
            {
                if (string.IsNullOrEmpty(refreshToken))
                {
                    return Result<AuthTokenResponse>.Failure(new Error(
                        ResultErrorType.DataValidation,
                        "invalid_request",
                        "refresh_token is required."));
                }

                var refreshResult = _authController.RefreshAutomationJwtToken(refreshToken, clientId);
                
                // ExpiresIn comes from the fixed access-token lifetime, not from the refresh
                // result, and the cast drops fractional seconds: a lifetime of 90.5 seconds
                // reports 90. Every result code other than Success collapses into the same
                // invalid_grant error.
                return refreshResult.Result == JwtAuthResultCode.Success
                    ? Result<AuthTokenResponse>.Success(new AuthTokenResponse
                    {
                        AccessToken = refreshResult.AccessToken,
                        RefreshToken = refreshResult.RefreshToken,
                        ExpiresIn = (int)AuthConsts.JwtAccessTokenExpiration.TotalSeconds
                    })
                    : Result<AuthTokenResponse>.Failure(new Error(
                        ResultErrorType.DataValidation,
                        "invalid_grant",
                        "Invalid refresh token."));
            }

            if (grantType == "authorization_code")
            {
                if (string.IsNullOrEmpty(code))
                {
                    return Result<AuthTokenResponse>.Failure(new Error(
                        ResultErrorType.DataValidation,
                        "invalid_request",
                        "authorization_code is required."));
                }

                // redirectUri is not checked here; it goes to ExchangeCode together with the code
                // and client id, and it may be null or empty.
                var result = _authController.ExchangeCode(code, clientId, redirectUri);

                return result.Result == JwtAuthResultCode.Success
                    ? Result<AuthTokenResponse>.Success(new AuthTokenResponse
                    {
                        AccessToken = result.AccessToken,
                        RefreshToken = result.RefreshToken,
                        ExpiresIn = (int)AuthConsts.JwtAccessTokenExpiration.TotalSeconds
                    })
                    : Result<AuthTokenResponse>.Failure(new Error(
                        ResultErrorType.DataValidation,
                        "invalid_grant",
                        "Invalid authorization code."));
            }

            // This is reached only by a grant type that is present but neither of the two handled,
            // and only after the client has passed verification.
            return Result<AuthTokenResponse>.Failure(new Error(
                ResultErrorType.DataValidation,
                "unsupported_grant_type",
                "The specified grant_type is not supported."));
        }
    }
}
