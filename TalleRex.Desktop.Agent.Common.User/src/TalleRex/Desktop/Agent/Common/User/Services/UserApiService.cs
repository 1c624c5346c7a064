/*
 * Talks to the TalleRex portal for the signed-in user: it keeps a user-level JWT in the credential
 * store, makes JSON POST calls with and without that token, and drives password, refresh-token and
 * device-code sign-in. Authenticated calls go through GetFromApi, which wraps GetFromApiInternal
 * in a retry policy. GetFromApiInternal gets its token from GetUserLevelToken, which reuses a
 * stored token or mints one through RequestUserToken or RefreshAgentToken under a machine-wide
 * mutex. A stored token counts as valid only if its Key equals the computer GUID and it has more
 * than 60 seconds left. A timestamp field limits new token requests to one per five minutes, and
 * ResetUserToken and SaveDeviceAuthToken clear it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.User.Model;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.Desktop.Agent.Common.WebClient;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    #region UserApiService
    public class UserApiService : Singleton<UserApiService>
    {
        /// <summary>
        /// Minimum gap between two token requests from this process; GetUserLevelToken returns null
        /// inside the gap instead of calling the portal.
        /// </summary>
        private static TimeSpan JwtRequestInterval = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Guards only the in-process creation of the user GUID in GetUserGuid; token work uses the
        /// named mutex in ExecuteLocked instead.
        /// </summary>
        private readonly static object LockObject = new object();
        /// <summary>
        /// Safety margin in seconds: a token is treated as expired once fewer than this many
        /// seconds remain, so it does not lapse while a request is in flight.
        /// </summary>
        private const int TokenExpirationSubtractSec = 60;

        /// <summary>
        /// Local time of the last token request; MinValue means none yet, so the first call always
        /// passes the rate-limit check.
        /// </summary>
        private DateTime _lastJwtRequestTime = DateTime.MinValue;


        private UserApiService()
        {
        }

        /// <summary>
        /// Fetches an API key with a JWT-authenticated call and no payload, pairs it with the
        /// stored API URL, and hands both to the service manager; an empty key stops the flow, and
        /// errors are logged, not thrown.
        /// </summary>
        public void SetUpApiKey()
        {
            try
            {
                Log.Info("SetUpApiKey");
                ApiKeyModel apiKeyModel = new ApiKeyModel()
                {
                    Key = GetFromApi<string>("/api/v2/device/GetApiKey", null),
                    Url = UserSettingsHelper.Get<string>(UserSettings.Inst, UserSettingKeys.TalleRexApi)
                };

                // GetFromApi returns null both when no JWT could be obtained and when the portal
                // returns no key, so both cases end here.
                if (string.IsNullOrEmpty(apiKeyModel.Key))
                {
                    Log.Info("SetUpApiKey key is null.");
                    return;
                }

                ServiceManagerProvider.Inst.GetServiceManager().SetupApiKey(apiKeyModel);

                Log.Info("SetUpApiKey done");
            }
            catch (Exception err)
            {
                Log.Error(err, "Cannot SetUpApiKey");
            }
        }

        public string GetApiByUsername(string userName)
        {
            Log.Info("Try to set api for user: " + userName);
            Log.Info("Try to get domain name from username.");
            string domainName = userName.Split('@').Last();
            return ApiService.Inst.GetApiByDomainName(domainName);
        }

        public string GetApiFromRegistry()
        {
            return UserSettings.Inst[UserSettingKeys.TalleRexApi];
        }

        /// <summary>
        /// Posts the credentials anonymously to one of two validation endpoints and returns the
        /// portal's boolean answer. A WebException is rethrown so callers can tell "portal
        /// unreachable" from "credentials rejected"; any other failure, including a bad response
        /// body, yields false.
        /// </summary>
        public async Task<bool> ValidateAsync(string apiUrl, string username, string password, bool renew)
        {
            // An empty password is only logged; the request is still sent with it.
            if (string.IsNullOrEmpty(password))
            {
                Log.Info("Password is null or empty.");
            }
            Log.Info("Validate credentials for user: " + username);

            bool validateResult = false;

            try
            {

                string methodName = apiUrl + (renew ? "/api/v2/authentication/ValidateNewCred" : "/api/v2/authentication/Validate");
                Log.Info("Api method: " + methodName);

                string deviceGuid = null;
                // Only the renew endpoint gets the device GUID; if it cannot be read the request
                // goes on with DeviceGuid null.
                if (renew)
                {
                    try
                    {
                        deviceGuid = CommonSettings.Inst[CommonSettingKeys.ComputerGuid];
                    }
                    catch (Exception guidErr)
                    {
                        Log.Warn(guidErr, "ValidateAsync - could not retrieve DeviceGuid via WCF, proceeding without it");
                    }
                }

                string data = JsonConvert.SerializeObject(new { Login = username, Password = password, DeviceGuid = deviceGuid });

                using (JsonWebClient wc = ApiService.Inst.WebClient())
                {
                    string result = await wc.UploadStringTaskAsync(new Uri(methodName), data);
                    validateResult = JsonConvert.DeserializeObject<bool>(result);
                    Log.Info($"Validate response: {validateResult}");
                }
            }
            catch (WebException webExLow)
            {
                Log.WriteWebException(webExLow, "ValidateAsync WebException - service unavailable");
                throw;
            }
            catch (Exception err)
            {
                Log.Error(err, "Validate - auth failed");
            }

            return validateResult;
        }

        /// <summary>
        /// Empty username or password returns false without a call; the JWT call runs on the thread
        /// pool because GetFromApi blocks. Any failure, and a missing JWT (which makes GetFromApi
        /// return false), also gives false.
        /// </summary>
        public async Task<bool> IsUserValidForAadMigration(string username, string password)
        {
            Log.Info($"IsUserValidForAadMigration({username}) started..");
            try
            {
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    Log.Info("IsUserValidForAadMigration: Username or password is empty");
                    return false;
                }
                return await Task.Run(() => GetFromApi<bool>("/api/v2/device/IsUserValidForAadMigration", new { username = username, password = password }));
            }
            catch (Exception err)
            {
                Log.Error(err, "IsUserValidForAadMigration");
            }

            return false;
        }

        /// <summary>
        /// The token is kept as JSON in the password field of a credential entry; a missing entry
        /// or empty password means no token.
        /// </summary>
        private JwtCynedexToken GetUserLevelTokenFromVault()
        {
            CredentialModel credential = UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.UserJwtToken);
            if (string.IsNullOrEmpty(credential?.Password))
                return null;
            
            return JsonConvert.DeserializeObject<JwtCynedexToken>(credential.Password);
        }

        /// <summary>
        /// Null is passed through as a null credential, which is how the stored token is cleared.
        /// </summary>
        private void SaveUserLevelTokenToVault(JwtCynedexToken token)
        {
            UserSettingsHelper.SetCredentials(UserSettings.Inst, UserSettingKeys.UserJwtToken,
                token != null ? new CredentialModel { Username = "UserJwtToken", Password = JsonConvert.SerializeObject(token) } : null);
        }

        /// <summary>
        /// Runs act while holding a named Global mutex, so token refresh is serialized across every
        /// process and session on the machine. If the mutex cannot be had within one minute, act is
        /// skipped and default(T) is returned, which GetUserLevelToken's callers see as no token.
        /// </summary>
        private T ExecuteLocked<T>(Func<T> act)
        {
            const string mutexName = @"Global\{A59582CF-A28F-4B12-8C4D-AF0C0C6165DD}";

            using (Mutex mutex = new Mutex(false, mutexName))
            {
                bool acquired = false;
                try
                {
                    try
                    {
                        if (!mutex.WaitOne(TimeSpan.FromMinutes(1), false))
                        {
                            Log.Error("Another instance of ExecuteLocked is running");
                            return default(T);
                        }
                        acquired = true;
                    }
                    catch (AbandonedMutexException)
                    {
                        acquired = true;
                        Log.Error("Another instance of ExecuteLocked is Abandoned");
                    }
                    return act();
                }
                finally
                {
                    // ReleaseMutex may only be called by the owner, hence the flag; a timeout
                    // leaves it false.
                    if (acquired)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }

        /// <summary>
        /// Same check as the fast path of GetUserLevelToken. Example: expiry 12:00:30 UTC and now
        /// 11:59:45 gives now+60s = 12:00:45, past the expiry, so false. A token saved for another
        /// computer GUID also fails.
        /// </summary>
        public bool HasValidUserToken()
        {
            JwtCynedexToken token = GetUserLevelTokenFromVault();
            string deviceGuid = CommonSettings.Inst[CommonSettingKeys.ComputerGuid];

            return token != null && token.Expiration > DateTime.UtcNow.AddSeconds(TokenExpirationSubtractSec) && token.Key == deviceGuid;
        }

        /// <summary>
        /// Returns a usable JWT or null. It checks the stored token, then the rate limit, then
        /// repeats both under the mutex because another process may have stored a fresh token or
        /// this process may have just requested one while this call waited.
        /// </summary>
        public string GetUserLevelToken()
        {
            JwtCynedexToken token = GetUserLevelTokenFromVault();
            string deviceGuid = CommonSettings.Inst[CommonSettingKeys.ComputerGuid];
            if (token != null && token.Expiration > DateTime.UtcNow.AddSeconds(TokenExpirationSubtractSec) && token.Key == deviceGuid)
            {
                return token.Token;
            }

            // Example: last request at 10:00 and now 10:03 is under five minutes, so null is
            // returned without touching the portal.
            if (DateTime.Now - _lastJwtRequestTime < JwtRequestInterval)
            {
                Log.Warn($"JWT GetUserLevelToken: Requesting token too often. Last request was at {_lastJwtRequestTime.ToString(CultureInfo.InvariantCulture)}. Current time is {DateTime.Now.ToString(CultureInfo.InvariantCulture)}");
                return null;
            }

            // Reset rate-limit timestamp when passing the rate limit check under lock,
            // not before it — otherwise a rate-limited call stamps _lastJwtRequestTime,
            // extending the lockout window for every caller on the service thread.
            return ExecuteLocked(() =>
            {
                token = GetUserLevelTokenFromVault();
                if (token != null && token.Expiration > DateTime.UtcNow.AddSeconds(TokenExpirationSubtractSec) && token.Key == deviceGuid)
                {
                    return token.Token;
                }
                if (DateTime.Now - _lastJwtRequestTime < JwtRequestInterval)
                {
                    Log.Warn($"JWT GetUserLevelToken: Requesting token too often. Last request was at {_lastJwtRequestTime.ToString(CultureInfo.InvariantCulture)}. Current time is {DateTime.Now.ToString(CultureInfo.InvariantCulture)}");
                    return null;
                }
                // Stamped before the request, so a failed request also starts the five-minute
                // wait.
                _lastJwtRequestTime = DateTime.Now;
                Log.Info($"JWT GetUserLevelToken Expired token: exp {token?.Expiration}, token {(token?.Token == null ? null : TalleRex.Desktop.Agent.Common.Log.Ellipsis(token.Token, 3))}");
                token = RequestUserToken();
                // On failure a stored refresh token is kept so a later RefreshAgentToken can still
                // use it; otherwise the stored token is cleared.
                if (token == null)
                {
                    JwtCynedexToken existingToken = GetUserLevelTokenFromVault();
                    if (existingToken != null && !string.IsNullOrEmpty(existingToken.RefreshToken))
                    {
                        Log.Info("JWT token is null — preserving stored refresh token for future renewal");
                    }
                    else
                    {
                        SaveUserLevelTokenToVault(null);
                        Log.Info("JWT token is null");
                    }
                    return null;
                }
                Log.Info($"JWT GetUserLevelToken New token: exp {token.Expiration}, token {(token.Token == null ? null : TalleRex.Desktop.Agent.Common.Log.Ellipsis(token.Token, 3))}, DateTime.UtcNow {DateTime.UtcNow}, DateTime.Now {DateTime.Now}");

                // Binding the token to this computer GUID is what lets the validity checks accept
                // it later.
                token.Key = deviceGuid;
                SaveUserLevelTokenToVault(token);
                Log.Info($"JWT GetUserLevelToken replaced");
                return token.Token;
            });
        }

        /// <summary>
        /// Mints a token from the stored credentials; no stored credentials gives null, and an
        /// empty stored password switches to the refresh-token flow. Every failure, including an
        /// unparsable computer GUID or an empty response, is logged and turned into null.
        /// </summary>
        private JwtCynedexToken RequestUserToken()
        {
            try
            {
                CredentialModel credential = UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias);
                if (credential == null)
                {
                    return null;
                }

                if (string.IsNullOrEmpty(credential.Password))
                {
                    Log.Info("RequestUserToken: No password stored, attempting refresh token flow.");
                    return RefreshAgentToken();
                }

                var url = UserSettingsHelper.Get<string>(UserSettings.Inst, UserSettingKeys.TalleRexApi);
                var model = new AgentAccount()
                {
                    Login = credential?.Username,
                    Password = credential?.Password,
                    DeviceGuid = Guid.Parse(SettingsHelper.Get<string>(CommonSettings.Inst, CommonSettingKeys.ComputerGuid)),
                    DeviceType = ServiceManagerProvider.Inst.GetServiceManager().GetDeviceType()
                };
                string data = JsonConvert.SerializeObject(model);

                // The log records only whether a password or API key is present, never their
                // values.
                string urlRequest = $"Url: {url}, login: {model.Login}, guid: {model.DeviceGuid}, pass {!string.IsNullOrEmpty(model.Password)}, apikey {!string.IsNullOrEmpty(model.ApiKey)}";

                Log.Info($"RequestToken. {urlRequest}");

                string result;
                using (JsonWebClient wc = ApiService.Inst.WebClient())
                {
                    result = wc.UploadString(url + "/api/v2/authentication/RequestUserToken", data);
                }

                Log.Info("Result from api: " + TalleRex.Desktop.Agent.Common.Log.Ellipsis(result, 10) + ".");

                if (string.IsNullOrEmpty(result))
                {
                    throw new Exception("RequestToken response is empty. " + urlRequest);
                }

                var token = JsonConvert.DeserializeObject<JwtCynedexToken>(result);
                // Rebases the expiry on the agent's clock by keeping only the token's lifetime:
                // ValidFrom 10:00 and Expiration 11:00 give a one-hour lifetime, so Expiration
                // becomes the agent's UtcNow plus one hour, which removes clock skew between
                // portal and agent.
                if (token.ValidFrom != null)
                {
                    DateTime newExpiration = DateTime.UtcNow + (token.Expiration - token.ValidFrom.Value);
                    Log.Info("Expiration new: " + newExpiration.ToString("MM/dd/yyyy hh:mm:ss.fff tt") + ", old: " + token.Expiration.ToString("MM/dd/yyyy hh:mm:ss.fff tt"));
                    token.Expiration = newExpiration;
                }

                return token;
            }
            catch (Exception err)
            {
                Log.Error(err, "RequestUserToken");
                return null;
            }
        }

        // Refresh-token flow for MFA users who have no stored password.
        private JwtCynedexToken RefreshAgentToken()
        {
            try
            {
                JwtCynedexToken existing = GetUserLevelTokenFromVault();
                if (existing == null || string.IsNullOrEmpty(existing.RefreshToken))
                {
                    Log.Warn("RefreshAgentToken: No refresh token stored. User needs to re-authenticate via Microsoft login.");
                    return null;
                }

                var url = UserSettingsHelper.Get<string>(UserSettings.Inst, UserSettingKeys.TalleRexApi);
                string deviceGuid = SettingsHelper.Get<string>(CommonSettings.Inst, CommonSettingKeys.ComputerGuid);
                string data = JsonConvert.SerializeObject(new RefreshAgentTokenRequest
                {
                    RefreshToken = existing.RefreshToken,
                    DeviceGuid = Guid.Parse(deviceGuid)
                });

                Log.Info($"RefreshAgentToken: Attempting refresh for device {deviceGuid}");

                string result;
                using (JsonWebClient wc = ApiService.Inst.WebClient())
                {
                    result = wc.UploadString(
                        url.TrimEnd('/') + "/" + ("/api/v2/authentication/RefreshAgentToken").TrimStart('/'),
                        data);
                }

                if (string.IsNullOrEmpty(result))
                {
                    Log.Warn("RefreshAgentToken: Empty response from portal.");
                    return null;
                }

                var token = JsonConvert.DeserializeObject<JwtCynedexToken>(result);
                // Same lifetime rebasing as in RequestUserToken.
                if (token.ValidFrom != null)
                {
                    DateTime newExpiration = DateTime.UtcNow + (token.Expiration - token.ValidFrom.Value);
                    token.Expiration = newExpiration;
                }

                Log.Info($"RefreshAgentToken: Success. New token expires at {token.Expiration}, has refresh token: {!string.IsNullOrEmpty(token.RefreshToken)}");

                return token;
            }
            catch (Exception err)
            {
                Log.Error(err, "RefreshAgentToken");
                return null;
            }
        }

        /// <summary>
        /// With withCredential false, or with no stored credentials, username and password are null
        /// and only the API URL is filled.
        /// </summary>
        public UriCredentialModel GetUriCredentialModel(bool withCredential = true)
        {
            CredentialModel credential = withCredential ? UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias) : null;

            return new UriCredentialModel(
                GetApiFromRegistry(),
                credential?.Username,
                credential?.Password);
        }

        /// <summary>
        /// Returns null on any failure, and also when no JWT was available, since GetFromApi then
        /// yields default.
        /// </summary>
        public UserRemoteAppsResult GetUserRemoteApps(GetUserRemoteAppsRequest request = null)
        {
            try
            {
                return GetFromApi<UserRemoteAppsResult>("/api/v2/device/GetUserRemoteApps", request);
            }
            catch (Exception err)
            {
                Log.Warn("GetUserRemoteApps failed: " + err.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs the call under HttpAuthRetryPolicy and hands it, through the Polly context under
        /// the key "ResetToken", an action that invalidates the stored access token. That action
        /// sets Expiration to MinValue, so the next GetUserLevelToken call no longer accepts the
        /// token and requests a new one.
        /// </summary>
        public T GetFromApi<T>(string url, object payload)
        {
            var context = new Polly.Context
            {
                ["ResetToken"] = (Action)(() =>
                {
                    // If a refresh token is stored, clear only the access token and its Expiration so the
                    // existing refresh token survives — clearing it would strand MFA users
                    // whose only recovery path is the refresh-token flow in RefreshAgentToken().
                    // Clearing the whole vault entry is correct only when no
                    // refresh token is present (e.g. a user who logged in with a password).
                    JwtCynedexToken existing = GetUserLevelTokenFromVault();
                    if (existing != null && !string.IsNullOrEmpty(existing.RefreshToken))
                    {
                        Log.Info("HttpAuthRetryPolicy: 401/403 — clearing access token but preserving refresh token");
                        existing.Token = null;
                        existing.Expiration = DateTime.MinValue;
                        SaveUserLevelTokenToVault(existing);
                    }
                    else
                    {
                        Log.Info("HttpAuthRetryPolicy: 401/403 — clearing vault (no refresh token to preserve)");
                        SaveUserLevelTokenToVault(null);
                    }
                })
            };

            return TalleRex.Desktop.Agent.Common.Services.WcfResiliencePolicies
                .HttpAuthRetryPolicy
                .Execute(ctx => GetFromApiInternal<T>(url, payload), context);
        }

        /// <summary>
        /// Posts payload as JSON with the user JWT and deserializes the reply into T. No JWT means
        /// default(T) with no request sent; a null payload sends an empty body, and a string
        /// payload is sent as a JSON string literal.
        /// </summary>
        private T GetFromApiInternal<T>(string url, object payload)
        {
            var apiUrl = UserSettingsHelper.Get<string>(UserSettings.Inst, UserSettingKeys.TalleRexApi);
            var jwtToken = GetUserLevelToken();
            if (jwtToken == null)
            {
                Log.Info("GetFromApiInternal: jwt token is empty");
                return default(T);
            }

            using (JsonWebClient wc = ApiService.Inst.JwtWebClient(jwtToken))
            {
                var json = wc.UploadString(apiUrl.TrimEnd('/') + "/" + url.TrimStart('/'), payload == null ? "" : JsonConvert.SerializeObject(payload));
                Log.Info("GetFromApiInternal result: " + (json != null ? TalleRex.Desktop.Agent.Common.Log.Ellipsis(json, 10) : null) + ".");
                return json != null ? JsonConvert.DeserializeObject<T>(json) : default(T);
            }
        }

        /// <summary>
        /// Logged off means no stored portal credentials, regardless of any stored token.
        /// </summary>
        public bool IsUserLoggedOff()
        {
            return UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias) == null;
        }

        /// <summary>
        /// Returns the per-user device GUID, creating and storing a new random one the first time.
        /// The value is read again under the lock so two threads do not each store a different
        /// GUID; stored text that is not a GUID makes the constructor throw, and the error is
        /// logged and rethrown.
        /// </summary>
        public Guid GetUserGuid()
        {
            try
            {
                Log.Info("GetUserGuid");
                string sUserGuid = UserSettings.Inst[UserSettingKeys.UserDeviceGuid];
                if (string.IsNullOrEmpty(sUserGuid))
                {
                    lock (LockObject)
                    {
                        sUserGuid = UserSettings.Inst[UserSettingKeys.UserDeviceGuid];
                        if (string.IsNullOrEmpty(sUserGuid))
                        {
                            Log.Info("UserGuid is empty");
                            Guid newGuid = Guid.NewGuid();
                            sUserGuid = newGuid.ToString();
                            Log.Info("Set new guid: " + sUserGuid + " for the user of device");
                            UserSettings.Inst[UserSettingKeys.UserDeviceGuid] = sUserGuid;
                        }
                    }
                }

                return new Guid(sUserGuid);
            }
            catch (Exception err)
            {
                Log.Error(err, "Error UserGuid");
                throw;
            }
        }

        /// <summary>
        /// Unlike the ResetToken action in GetFromApi, this clears the whole stored entry,
        /// including any refresh token.
        /// </summary>
        public void ResetUserToken()
        {
            // Also clear _lastJwtRequestTime so the service thread can retry
            // immediately after a 401/403 instead of being blocked by the 5-minute floor.
            _lastJwtRequestTime = DateTime.MinValue;
            SaveUserLevelTokenToVault(null);
        }

        /// <summary>
        /// Saves the JWT minted by the device-auth completion endpoint after interactive
        /// Microsoft device-code auth, so callers like GetUserRemoteApps work.
        /// </summary>
        public void SaveDeviceAuthToken(JwtCynedexToken token)
        {
            // A null token is ignored and leaves the stored token untouched.
            if (token == null)
            {
                return;
            }
            // Bound to the computer GUID so the validity checks accept it.
            token.Key = SettingsHelper.Get<string>(CommonSettings.Inst, CommonSettingKeys.ComputerGuid);

            // Normalise the expiration by adding the missing time offset, consistent with
            // RequestUserToken. The portal uses its own UTC internally when signing the token;
            // if the agent stores that value raw, all expiry comparisons carry a UTC offset bias.
            if (token.ValidFrom != null)
            {
                DateTime newExpiration = DateTime.UtcNow + (token.Expiration - token.ValidFrom.Value);
                token.Expiration = newExpiration;
            }
            SaveUserLevelTokenToVault(token);

            // Reset the JWT rate-limit clock.
            _lastJwtRequestTime = DateTime.MinValue;

            Log.Info($"SaveDeviceAuthToken: Saved token exp={token.Expiration}, hasRefresh={!string.IsNullOrEmpty(token.RefreshToken)}");
        }

        /// <summary>
        /// Starts device-code sign-in with an anonymous call; any failure is logged and gives null.
        /// </summary>
        public DeviceAuthInitiateResult DeviceAuthInitiate(Guid deviceGuid, string loginHint)
        {
            try
            {
                var url = UserSettingsHelper.Get<string>(UserSettings.Inst, UserSettingKeys.TalleRexApi);
                var body = JsonConvert.SerializeObject(new DeviceAuthInitiateRequest { DeviceGuid = deviceGuid, LoginHint = loginHint });
                Log.Info($"DeviceAuthInitiate: deviceGuid={deviceGuid}, loginHint={loginHint}");
                using (JsonWebClient wc = ApiService.Inst.WebClient())
                {
                    string response = wc.UploadString(
                        url.TrimEnd('/') + "/" + ("/api/v2/authentication/DeviceAuthInitiate").TrimStart('/'),
                        body);
                    return JsonConvert.DeserializeObject<DeviceAuthInitiateResult>(response);
                }
            }
            catch (Exception err)
            {
                Log.Error(err, "DeviceAuthInitiate");
                return null;
            }
        }

        /// <summary>
        /// Unlike DeviceAuthInitiate, failures give a result with Status "error" and the exception
        /// message instead of null.
        /// </summary>
        public DeviceAuthPollResult DeviceAuthPoll(string sessionId)
        {
            try
            {
                var url = UserSettingsHelper.Get<string>(UserSettings.Inst, UserSettingKeys.TalleRexApi);
                var body = JsonConvert.SerializeObject(new DeviceAuthPollRequest { SessionId = sessionId });
                using (JsonWebClient wc = ApiService.Inst.WebClient())
                {
                    string response = wc.UploadString(
                        url.TrimEnd('/') + "/" + ("/api/v2/authentication/DeviceAuthPoll").TrimStart('/'),
                        body);
                    return JsonConvert.DeserializeObject<DeviceAuthPollResult>(response);
                }
            }
            catch (Exception err)
            {
                Log.Error(err, "DeviceAuthPoll");
                return new DeviceAuthPollResult { Status = "error", Error = err.Message };
            }
        }

        /// <summary>
        /// Sends the user name as a JSON string with the JWT; a null answer, a missing JWT or any
        /// error all become an empty string.
        /// </summary>
        public async Task<string> GetMigrationDestinationUpn(string currentUserName)
        {
            try
            {
                return await Task.Run(() => GetFromApi<string>("/api/v2/device/GetMigrationDestinationUpn", currentUserName)) ?? "";
            }
            catch (Exception err)
            {
                Log.Error(err, "GetMigrationDestinationUpn");
                return "";
            }
        }
    }

    #endregion
}
