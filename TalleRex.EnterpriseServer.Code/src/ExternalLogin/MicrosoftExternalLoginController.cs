/*
 * Signs users in with the Microsoft identity platform through the OAuth 2.0 authorization code
 * flow. Both public steps read their settings for the destination on behalf of user 1.
 * GetChallengeUrl builds the authorize URL and stores a random state in the memory cache for five
 * minutes. GetExternalLoginData takes the redirect arguments, turns error replies into redirection
 * exceptions or plain exceptions, checks and consumes the state, then exchanges the code for
 * tokens. It reads the sign-in name from a token and records whether the token claims MFA for the
 * matching portal user or Exchange account. The challenge must come first, within five minutes and
 * against the same cache.
 */
using System;
using System.Net.Http;
using System.Text;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.JsonWebTokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Common;
using TalleRex.EnterpriseServer.Code.Common;
using System.Linq;
using System.IdentityModel.Tokens.Jwt;
using System.IO;

namespace TalleRex.EnterpriseServer.Code.ExternalLogin
{
    public class MicrosoftExternalLoginController : IExternalLoginController
    {
        /// <summary>
        /// Each value maps to the authorize endpoint's prompt parameter through PromptToStr.
        /// </summary>
        private enum LoginPrompt
        {
            Login = 0,
            None = 1,
            Consent = 2,
            SelectAccount = 3
        }

        /// <summary>
        /// The same scope is sent in the authorize request and in the token request.
        /// </summary>
        const string Scope = "user.read openid profile";
        private readonly IUserController _userController;
        private readonly IExchangeServerController _exchangeServerController;
        private readonly IMemoryCache _memoryCache;
        private readonly SecurityContext _securityContext;

        public MicrosoftExternalLoginController(IMemoryCache memoryCache, IUserController userController, IExchangeServerController exchangeServerController, SecurityContext securityContext)
        {
            _memoryCache = memoryCache;
            _userController = userController;
            _exchangeServerController = exchangeServerController;
            _securityContext = securityContext;
        }

        /// <summary>
        /// The logout address is the fixed common endpoint and does not use the configured tenant.
        /// </summary>
        public string LogoutUrl => "https://login.microsoftonline.com/common/oauth2/v2.0/logout";

        private string PromptToStr(LoginPrompt prompt)
        {
            switch (prompt)
            {
                case LoginPrompt.Consent:
                    return "consent";
                case LoginPrompt.Login:
                    return "login";
                case LoginPrompt.None:
                    return "none";
                case LoginPrompt.SelectAccount:
                    return "select_account";
                default:
                    // Reached only for a LoginPrompt value outside the four named members.
                    throw new IndexOutOfRangeException();
            }
        }

        private UserSettings GetSettings(ExternalLoginDest destination)
        {
            // Settings are always read on behalf of user id 1. The settings name comes from the
            // destination, so the portal and Exchange can each have their own configuration.
            UserSettings settings = _userController.GetUserSettingsBehalfOfUser(1, destination.GetUserSettingsName());

            return settings;
        }

        /// <summary>
        /// Испоользуем сразу Production URL: https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize
        /// </summary>
        private string GetChallengeUrl(ExternalLoginDest destination, LoginPrompt? prompt)
        {
            // code || id_token || token
            string responseType = "code";
            // With the query response mode, code, state and any error come back as query
            // arguments, which GetExternalLoginData reads from its args.
            string responseMode = "query";
            // A new GUID for each challenge serves as the state. It is both the cached value and
            // part of the cache key.
            string stateName = Guid.NewGuid().ToString();

            UserSettings userSettingsExternalLogin = GetSettings(destination);
            // When this authentication context id is set, a claims parameter asks for an essential
            // acrs value equal to it in the access token.
            string mmacSrsAcrId = userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_AUTH_CONTEXT_ID];
            string? tenantId = userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_TENANT_ID];
            // An empty tenant falls back to the common endpoint; the token exchange repeats this
            // rule, so both requests go to the same authority.
            if (string.IsNullOrEmpty(tenantId))
                tenantId = "common";

            // The state is cached before the URL is returned, so a reply that comes more than five
            // minutes later fails the state check.
            _memoryCache.Set(GetStateMarkerMemoryCacheKey(stateName), stateName, TimeSpan.FromMinutes(5));
            string promptStr = prompt.HasValue ? "&prompt=" + this.PromptToStr(prompt.Value) : string.Empty;
            // A prompt and the domain hint never appear together: SelectAccount adds
            // "&prompt=select_account" with no hint, and no prompt adds
            // "&domain_hint=organizations".
            string addDirectoryUserInput = prompt.HasValue ? string.Empty : "&domain_hint=organizations";
            // Each placeholder value is escaped separately. Placeholder {7} carries the whole
            // claims fragment, or nothing when no context id is set.
            return string.Format("https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize?" +
                                     "client_id={1}" +
                                     "&response_type={2}" +
                                     "&redirect_uri={3}" +
                                     "&response_mode={4}" +
                                     "&scope={5}" +
                                     "&state={6}" + promptStr + addDirectoryUserInput + "{7}",
                                     Uri.EscapeDataString(tenantId),
                                     Uri.EscapeDataString(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_CLIENT_ID]),
                                     Uri.EscapeDataString(responseType),
                                     Uri.EscapeDataString(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_REDIRECT_URL]),
                                     Uri.EscapeDataString(responseMode),
                                     Uri.EscapeDataString(Scope),
                                     Uri.EscapeDataString(stateName),
                                     !string.IsNullOrEmpty(mmacSrsAcrId) ? ("&claims=" + Uri.EscapeDataString("{\"access_token\":{\"acrs\":{\"essential\":true,\"value\":\"" + mmacSrsAcrId + "\"}}}")) : "");
        }

        private static string GetStateMarkerMemoryCacheKey(string stateMarker)
        {
            // For example, a state "abc" gives the key
            // "MicrosoftExternalLoginController_State_abc".
            return string.Format("{0}_State_{1}", typeof(MicrosoftExternalLoginController).Name, stateMarker);
        }

        public string GetChallengeUrl(ExternalLoginDest destination)
        {
            UserSettings userSettingsExternalLogin = this.GetSettings(destination);

            // An empty setting counts as false; any other text goes to bool.Parse, which throws
            // FormatException for values other than true or false.
            bool? useDefaultLogin = string.IsNullOrEmpty(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_USE_SSO_LOGIN])
                                   ? (bool?)false
                                   : bool.Parse(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_USE_SSO_LOGIN])
            ;
            // false gives the select_account prompt. true gives no prompt, so the URL carries the
            // organizations domain hint instead.
            LoginPrompt? prompt = useDefaultLogin == false ? LoginPrompt.SelectAccount : null;

            return this.GetChallengeUrl(destination, prompt);
        }

        public string GetExternalLoginData(ExternalLoginDest destination, KeyValue[] args)
        {
            // When a key appears more than once, the first occurrence wins; a missing key gives
            // null.
            string code = args.FirstOrDefault(o => o.Key == "code")?.Value;
            string error = args.FirstOrDefault(o => o.Key == "error")?.Value;
            string error_description = args.FirstOrDefault(o => o.Key == "error_description")?.Value;
            string state = args.FirstOrDefault(o => o.Key == "state")?.Value;
            // Errors are handled before the state check, so an error reply leaves the cached state
            // in place.
            if (!string.IsNullOrEmpty(error))
            {
                if (error == "consent_required")
                {
                    // The caller is expected to redirect to the carried URL, a new challenge that
                    // asks for consent.
                    string customRedirectUrl = GetChallengeUrl(destination, LoginPrompt.Consent);
                    throw new ExternalLoginNeedRedirectionException(error + ": " + error_description, customRedirectUrl);
                }
                else if (error == "interaction_required")
                {
                    string customRedirectUrl = GetChallengeUrl(destination, LoginPrompt.SelectAccount);
                    throw new ExternalLoginNeedRedirectionException(error + ": " + error_description, customRedirectUrl);
                }
                else if (error?.Contains("AADSTS50078") == true || error_description?.Contains("AADSTS50078") == true)
                {
                    throw new Exception("MFA is expired. Please do MFA.");
                }

                throw new Exception(error + ": " + error_description);
            }

            UserSettings userSettingsExternalLogin = this.GetSettings(destination);

            // Check State
            if (!_memoryCache.TryGetValue(GetStateMarkerMemoryCacheKey(state), out string? stateMarker) || stateMarker != state)
            {
                string customRedirectUrl = GetChallengeUrl(destination);
                throw new ExternalLoginNeedRedirectionException("State marker is not valid or expired. Please try again.", customRedirectUrl);
            }

            // The state is removed once it matches, so a reply cannot be used twice; this happens
            // before the token exchange, so a failed exchange needs a new challenge.
            _memoryCache.Remove(GetStateMarkerMemoryCacheKey(state));

            string grantType = "authorization_code";

            // The body is form-encoded. With no code argument, code is null, and
            // Uri.EscapeDataString throws ArgumentNullException here.
            string content = string.Format(
                "client_id={0}" +
                "&scope={1}" +
                "&code={2}" +
                "&redirect_uri={3}" +
                "&grant_type={4}" +
                "&client_secret={5}",
                Uri.EscapeDataString(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_CLIENT_ID]),
                Uri.EscapeDataString(Scope),
                Uri.EscapeDataString(code),
                Uri.EscapeDataString(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_REDIRECT_URL]),
                Uri.EscapeDataString(grantType),
                Uri.EscapeDataString(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_CLIENT_SECRET])
            );

            using (var httpClient = new HttpClient())
            {
                string? tenantId = userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_TENANT_ID];
                if (string.IsNullOrEmpty(tenantId))
                    tenantId = "common";

                var request = new HttpRequestMessage(HttpMethod.Post, "https://login.microsoftonline.com/" + tenantId + "/oauth2/v2.0/token");
                request.Content = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");

                try
                {
                    // Blocking on .Result wraps errors from sending in AggregateException, so the
                    // catch below mainly sees the HttpRequestException that
                    // EnsureSuccessStatusCode throws for a non-success status.
                    HttpResponseMessage response = httpClient.SendAsync(request).Result;
                    response.EnsureSuccessStatusCode();
                    using var reader = new StreamReader(response.Content.ReadAsStreamAsync().Result);
                    JToken token = JsonConvert.DeserializeObject<JToken>(reader.ReadToEnd());
                    // The access token is parsed first, and the id token is used only when that
                    // parse throws.
                    JwtSecurityToken jwtToken = GetJwtToken(token["access_token"]?.ToString(), token["id_token"]?.ToString());
                    jwtToken.Payload.TryGetValue("upn", out object? upn);
                    // When upn is missing, preferred_username is tried. If both are missing, the
                    // method returns null and the MFA update runs with a null identity.
                    if (upn == null)
                    {
                        jwtToken.Payload.TryGetValue("preferred_username", out upn);
                    }

                    // MFA counts as passed only when the token's amr claim contains "mfa".
                    UpdateMfaPassed(destination, upn?.ToString(), jwtToken.Payload.Amr.Contains("mfa"));

                    return upn?.ToString();
                }
                catch (HttpRequestException e)
                {
                    throw new Exception("HTTP request failed: " + e.Message);
                }
            }
        }

        private void UpdateMfaPassed(ExternalLoginDest destination, string identity, bool value)
        {
            switch (destination)
            {
                case ExternalLoginDest.Portal:
                    // An identity with no matching user gives id 0, which is still passed on with
                    // the MFA flag.
                    var userId = _userController.GetUserIdByExternalLoginIdentity(ExternalLoginType.Microsoft, identity);
                    _userController.UpdateUserMfaPassed(ExternalLoginType.Microsoft, userId ?? 0, value);
                    break;
                // Exchange identities are resolved through the Exchange controller, but the flag
                // is written through the user controller. Destinations other than Portal and
                // Exchange update nothing.
                case ExternalLoginDest.Exchange:
                    var exchangeAccountId = _exchangeServerController.GetExchangeAccountIdByExternalIdentity(ExternalLoginType.Microsoft, identity);
                    _userController.UpdateExchangeAccountMfaPassed(ExternalLoginType.Microsoft, exchangeAccountId ?? 0, value);
                    break;
            }
        }

        private JwtSecurityToken GetJwtToken(string accessToken, string idToken)
        {
            try
            {
                // The constructor throws for null or for text that is not a compact JWT, and that
                // is what triggers the fallback; if the id token fails too, its exception
                // propagates.
                return new JwtSecurityToken(accessToken);
            }
            catch (Exception)
            {
                return new JwtSecurityToken(idToken);
            }
        }

        public bool IsEnabled(ExternalLoginDest destination)
        {
            UserSettings userSettingsExternalLogin = this.GetSettings(destination);
            // Enabled only when settings exist and the redirect URL, client id and client secret
            // are all non-empty; the tenant and the other values are optional.
            return userSettingsExternalLogin != null &&
                   !string.IsNullOrEmpty(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_REDIRECT_URL]) &&
                   !string.IsNullOrEmpty(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_CLIENT_ID]) &&
                   !string.IsNullOrEmpty(userSettingsExternalLogin[UserSettings.EXTERNAL_LOGIN_MS_CLIENT_SECRET]);
        }
    }
}
