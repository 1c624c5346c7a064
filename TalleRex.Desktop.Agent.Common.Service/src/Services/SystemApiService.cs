/*
 * Stores an API key (a URL plus a key) in device settings and turns it into an access model
 * carrying a JWT, which is then used to post payloads to API endpoints through a retry policy.
 * When no key is stored but a system-level credential exists, GetAgentAccessModel provisions a key
 * under a lock through userless token and key requests, then saves it with SetApiKey. GetFromApi
 * appends an endpoint path to the access model's URL, sends any argument as JSON through
 * UploadString, and optionally deserializes the reply. A retried upload rebuilds the access model
 * so that it picks up a fresh token. The two leading classes are plain result and health-data
 * holders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.WebClient;
using Newtonsoft.Json;
using Polly;
using Microsoft.Azure.Devices.Shared;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Result of Windows Update installation attempt
    /// </summary>
    public class UpdateInstallationResult
    {
        /// <summary>
        /// Overall success (all updates installed successfully)
        /// </summary>
        public bool OverallSuccess { get; set; }
        
        /// <summary>
        /// Whether a reboot is required to complete installation
        /// </summary>
        public bool RebootRequired { get; set; }
        
        /// <summary>
        /// Number of successfully installed updates
        /// </summary>
        public int SucceededCount { get; set; }
        
        /// <summary>
        /// Number of failed updates
        /// </summary>
        public int FailedCount { get; set; }
        
        /// <summary>
        /// List of update titles that failed to install
        /// </summary>
        public List<string> FailedUpdates { get; set; } = new List<string>();
        
        /// <summary>
        /// Last error message if installation failed
        /// </summary>
        public string LastError { get; set; }
    }

    /// <summary>
    /// Windows Update service health information including remediation status
    /// </summary>
    public class WindowsUpdateHealthInfo
    {
        /// <summary>
        /// Overall health status
        /// </summary>
        public string Status { get; set; } = "Unknown";
        
        /// <summary>
        /// Windows Update COM API responsive status
        /// </summary>
        public bool WuApiResponsive { get; set; } = true;
        
        /// <summary>
        /// Windows Update service (wuauserv) running status
        /// </summary>
        public bool WuServiceRunning { get; set; }

        /// <summary>
        /// BITS service is healthy
        /// </summary>
        public bool BitsServiceHealthy { get; set; }

        /// <summary>
        /// CryptSvc (Cryptographic Services) is running
        /// </summary>
        public bool CryptSvcRunning { get; set; }

        /// <summary>
        /// Free disk space on system drive in MB
        /// </summary>
        public long FreeDiskSpaceMB { get; set; }
        
        /// <summary>
        /// Whether there are pending updates from previous installations
        /// </summary>
        public bool RebootPendingForUpdates { get; set; }
        
        /// <summary>
        /// Last error message from WU API
        /// </summary>
        public string LastError { get; set; }
        
        /// <summary>
        /// Whether remediation was attempted
        /// </summary>
        public bool RemediationAttempted { get; set; }
        
        /// <summary>
        /// Last time the health check was performed (UTC)
        /// </summary>
        public DateTime? CheckTimeUtc { get; set; }

        /// <summary>
        /// Date of last successful Windows Update search (UTC).
        /// </summary>
        public DateTime? LastSearchSuccessDate { get; set; }
    }

    public class SystemApiService : Singleton<SystemApiService>
    {
        /// <summary>
        /// Lock object that lets only one thread at a time run the provisioning block in
        /// SetupUserlessApiKey.
        /// </summary>
        static object _setupUserlessApiKey = new object();

        /// <summary>
        /// The constructor is private, so instances cannot be created with new outside this class.
        /// </summary>
        SystemApiService()
        {

        }

        /// <summary>
        /// Replaces the stored API credential, or returns early when the stored URL and key already
        /// match exactly; a missing URL is taken from the previously stored credential.
        /// </summary>
        public void SetApiKey(ApiKeyModel apiKey) 
        {
            Log.Info("Check credentials for ApiKey.");

            var existCredentials = DeviceSettingsHelper.GetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.ApiKey);

            if (existCredentials != null)
            {
                Log.Info("credentials.Username: " + existCredentials.Username + ", apiKey.Url " + apiKey.Url);
                if (existCredentials.Username == apiKey.Url && existCredentials.Password == apiKey.Key)
                {
                    Log.Info("Credentials exists " + Log.Ellipsis(apiKey.Key) + " skip replacing...");
                    return;
                }

                // A key-only update keeps the URL that was stored before, so callers may pass just
                // a new key.
                if (string.IsNullOrEmpty(apiKey.Url))
                {
                    apiKey.Url = existCredentials.Username;
                }

                // API key changed: invalidate the cached JWT, but keep it as a fallback
                // until a fresh one is obtained.
                Log.Info("API key changed — invalidating JWT token (old token kept as fallback).");
                AuthenticationService.Inst.InvalidateToken();

                Log.Info("Another credentials exists for ApiKey. Deleting...");
                // The old credential is deleted before the new one is written, and only after the
                // token has been invalidated.
                DeviceSettingsHelper.SetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.ApiKey, null);
            }

            // This throws only when no stored credential existed to supply a URL, or when its
            // stored username was itself empty.
            if (string.IsNullOrEmpty(apiKey.Url))
            {
                throw new Exception("Url is required");
            }

            Log.Info("Create credentials for ApiKey " + Log.Ellipsis(apiKey.Key));
            DeviceSettingsHelper.SetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.ApiKey, apiKey.Url, apiKey.Key);
            // Every successful SetApiKey empties the system-level credential entry, including the
            // call made at the end of SetupUserlessApiKey.
            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.SystemLevelCredential] = null;
        }

        /// <summary>
        /// Returns null both when nothing is stored and when the stored key is empty; an empty URL
        /// is still returned as is.
        /// </summary>
        public ApiKeyModel GetApiKey()
        {
            var creds = DeviceSettingsHelper.GetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.ApiKey);
            if (creds == null){
                Log.Info("Api credentials is empty.");
                return null;
            }

            // Logs only whether a key is present, never the key itself.
            Log.Info(String.Format("Api Key credentials url: {0}, key {1}", creds.Username, !string.IsNullOrEmpty(creds.Password)));
            if (string.IsNullOrEmpty(creds.Password)){
                Log.Info("Api credentials Password is empty.");
                return null;
            }

            return new ApiKeyModel { Url = creds.Username, Key = creds.Password };
        }

        public AgentAccessModel GetAgentAccessModel()
        {
            return GetAgentAccessModel(null);
        }


        /// <summary>
        /// Returns null when no key can be found or provisioned, when no URL is known, or when no
        /// JWT can be obtained; otherwise the model holds a URL and a non-empty token.
        /// </summary>
        public AgentAccessModel GetAgentAccessModel(string apiUri)
        {
            AgentAccessModel result = new AgentAccessModel();

            var apiKey = GetApiKey();            

            // A non-empty apiUri overrides the stored URL; with apiUri "" or null, the stored
            // key's URL is used.
            result.ApiUrl = !string.IsNullOrEmpty(apiUri) ? apiUri : apiKey?.Url;
            if (apiKey == null )
            {
                if (DeviceSettingsHelper.GetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.SystemLevelCredential) != null)
                {
                    Log.Info("User is ProvisionningInstallation");
                    // Provisioning overwrites result.ApiUrl with the URL resolved from the system
                    // credential, even when apiUri was passed in.
                    apiKey = SetupUserlessApiKey(result);
                }
                else if (apiKey == null)
                {
                    apiKey = GetApiKey();
                    if (apiKey == null)
                    {
                        Log.Error("Api Key can not be null");
                        return null;
                    }
                }
            }                       

            // The URL can be empty here when apiUri was empty and the stored key carries no URL.
            if (string.IsNullOrEmpty(result.ApiUrl))
            {
                Log.Error("apiUrl is empty.");
                 return null;
            }

            result.JWToken = AuthenticationService.Inst.GetToken(result.ApiUrl, apiKey.Key);

            if (string.IsNullOrEmpty(result.JWToken))
            {
                Log.Warn("GetAgentAccessModel: JWT token unavailable — returning null.");
                return null;
            }

            return result;
        }
        
        /// <summary>
        /// Exceptions are logged and rethrown, so they propagate out of GetAgentAccessModel to its
        /// caller.
        /// </summary>
        ApiKeyModel SetupUserlessApiKey(AgentAccessModel agentAccess) {
            try
            {

            lock (_setupUserlessApiKey)
            {
                        
                var creds = DeviceSettingsHelper.GetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.SystemLevelCredential);

                // If the system credential is gone by the time the lock is taken, whatever key is
                // currently stored is returned instead of requesting a new one.
                if (creds == null) {
                    return GetApiKey();
                }

                // The API URL is resolved from the credential's username, and it must be set
                // before the token request that uses it.
                agentAccess.ApiUrl = ApiService.Inst.GetApiByDomainName(creds.Username);

                // The key request needs the userless token, so the two calls must stay in this
                // order.
                var jwtoken = AuthenticationService.Inst.RueqestUserlessToken(agentAccess.ApiUrl, creds);
                var apiKey = new ApiKeyModel {
                    Key = AuthenticationService.Inst.RueqestUserlessApiKey(agentAccess.ApiUrl, jwtoken), 
                    Url = agentAccess.ApiUrl
                };  

                // Persisting the key here means later GetAgentAccessModel calls find it through
                // GetApiKey and skip provisioning.
                SetApiKey(apiKey);

                return apiKey;
            }

            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(SetupUserlessApiKey));
                throw;
            }


        }

        public T GetFromApi<T>(AgentAccessModel accessModel, string api)
        {
            return GetFromApi<T>(accessModel, api, false);
        }

        /// <summary>
        /// A null or empty reply yields default(T), for example null for a class or 0 for int;
        /// anything else is parsed as JSON.
        /// </summary>
        public T GetFromApi<T>(AgentAccessModel accessModel, string api, bool throwIfError = false, object arg = null)
        {
            var result = GetFromApi(accessModel, api, throwIfError, arg);
            if (string.IsNullOrEmpty(result))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(result);
        }

        /// <summary>
        /// Forwards to the private overload that catches and logs errors.
        /// </summary>
        public string GetFromApi(AgentAccessModel accessModel, string api, bool throwIfError = false, object arg = null) 
        {
            return GetFromApi(accessModel, api, throwIfError, arg, false);
        }

        public string UploadString(AgentAccessModel accessModel, string url, string payload)
        {
            return UploadString(accessModel, url, payload, null);
        }

        /// <summary>
        /// Uploads a string payload with an optional custom timeout.
        /// </summary>
        public string UploadString(AgentAccessModel accessModel, string url, string payload, TimeSpan? timeout)
            => UploadString(accessModel, url, payload, timeout, resetTokenOnForbidden: true);

        /// <summary>
        /// Uploads a string payload including resetTokenOnForbidden parameter.
        /// Set resetTokenOnForbidden = false to use the retry policy that does not reset
        /// the token on authorization failures.
        /// </summary>
        public string UploadString(AgentAccessModel accessModel, string url, string payload, TimeSpan? timeout, bool resetTokenOnForbidden)
        {
            // Picks the policy that can reset the token on authorization failures, or the plain
            // retry policy when resetTokenOnForbidden is false.
            var policy = resetTokenOnForbidden
                ? WcfResiliencePolicies.HttpAuthRetryPolicy
                : WcfResiliencePolicies.HttpRetryPolicy;

            var context = new Polly.Context();
            // Stores under the "ResetToken" key an action the policy can look up to reset the
            // authentication token.
            context["ResetToken"] = (Action)(() =>
            {
                AuthenticationService.Inst.ResetToken();
            });

            return policy.Execute((ctx) =>
            {
                // Refresh token on retry
                var effectiveAccess = ctx.ContainsKey("Retried") ? GetAgentAccessModel(accessModel.ApiUrl) ?? accessModel : accessModel;
                ctx["Retried"] = true;
                return UploadStringInternal(effectiveAccess, url, payload, timeout);
            }, context);
        }

        private string UploadStringInternal(AgentAccessModel accessModel, string url, string payload, TimeSpan? timeout)
        {
            // A new client is created and disposed on every attempt, each built with that
            // attempt's token.
            using (var webClient = ApiService.Inst.JwtWebClient(accessModel.JWToken))
            {
                if (timeout.HasValue)
                    webClient.Timeout = (int)timeout.Value.TotalMilliseconds;
                var result = webClient.UploadString(url, payload);
                // Only an abbreviated form of the reply is logged.
                Log.Info("Result from api: " + (result != null ? Log.Ellipsis(result) : null) + ".");
                return result;
            }
        }

        /// <summary>
        /// Returns null for a missing model or URL. Failures surface here only after the upload's
        /// retry policy has finished, and they are rethrown only when throwIfError is true.
        /// </summary>
        private string GetFromApi(AgentAccessModel accessModel, string api, bool throwIfError = false, object arg = null, bool secondAttempt = false) 
        {
            try
            {
                Log.Info("Getting property from api...");
                if (accessModel == null)
                {
                    Log.Error("GetFromApi - accessModel is null (no credentials provisioned yet).");
                    return null;
                }
                string url = accessModel.ApiUrl;
                if (url == null)
                {
                    Log.Error("ApiUrl is null");
                    return null;
                }

                string apiAddress = $"{url}{api}";

                Log.Info($"Get property from api by url: {apiAddress}.");

                // Every request is sent as an upload, with an empty body when there is no argument
                // and the argument serialized as JSON otherwise.
                return UploadString(accessModel, apiAddress, arg != null ? JsonConvert.SerializeObject(arg) : "");
                
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(GetFromApi));
                // The as-cast passes null when the exception is not a WebException.
                Log.WriteWebException(Log, ex as System.Net.WebException);
                
                if(throwIfError) {
                    throw;
                }

                return null;
            }
        }

        /// <summary>
        /// Downloads into the temp directory under the given name, first deleting any file already
        /// there, and returns the full path.
        /// </summary>
        public string DownloadFile(string agentUrl, string fileName)
        {
            var filePath = Path.Combine(Path.GetTempPath(), fileName);
            if (File.Exists(filePath))
            {                
                File.Delete(filePath);
            }

            Log.Info("Downloading installer " + agentUrl);

            using (var webClient = new DownloadWebClient())
            {
                webClient.DownloadFile(agentUrl, filePath);
            };

            return filePath;
        }


    }
}
