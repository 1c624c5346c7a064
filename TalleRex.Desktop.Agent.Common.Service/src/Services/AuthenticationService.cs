using System;
using Newtonsoft.Json;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// The device's JWT for the enterprise server: asked for with the API key and the device guid
    /// (/api/v2/authentication/RequestUserToken) and kept until shortly before it expires. An
    /// invalidated token is only used again when no new one can be had; a reset one is dropped.
    /// </summary>
    public class AuthenticationService : Singleton<AuthenticationService>
    {
        private const string RequestTokenApi = "/api/v2/authentication/RequestUserToken";
        private const string GetApiKeyApi = "/api/v2/device/GetApiKey";
        private static readonly TimeSpan ExpirationMargin = TimeSpan.FromMinutes(1);

        private readonly object _lock = new object();
        private JwtCynedexToken _token;
        private JwtCynedexToken _fallbackToken;

        private AuthenticationService()
        {
        }

        public bool IsTokenValid
        {
            get
            {
                var token = _token;
                return token?.Token != null && token.Expiration - ExpirationMargin > DateTime.UtcNow;
            }
        }

        public string GetToken(string apiUrl, string apiKey)
        {
            lock (_lock)
            {
                if (IsTokenValid)
                    return _token.Token;

                try
                {
                    var account = new AgentAccount
                    {
                        ApiKey = apiKey,
                        DeviceGuid = GuidService.Inst.GetDeviceGuid(),
                        DeviceType = WindowsService.Inst.DeviceType
                    };
                    _token = RequestToken(apiUrl, account, null);
                    _fallbackToken = null;
                    return _token?.Token;
                }
                catch (Exception e)
                {
                    Log.Error(e, "GetToken failed.");
                    Log.WriteWebException(e as System.Net.WebException);
                    return _fallbackToken?.Expiration > DateTime.UtcNow ? _fallbackToken.Token : null;
                }
            }
        }

        /// <summary>
        /// The current token is no longer handed out, but stays as a fallback until a new one is had.
        /// </summary>
        public void InvalidateToken()
        {
            lock (_lock)
            {
                _fallbackToken = _token ?? _fallbackToken;
                _token = null;
            }
        }

        public void ResetToken()
        {
            lock (_lock)
            {
                _token = null;
                _fallbackToken = null;
            }
        }

        /// <summary>
        /// The token of a provisioning (userless) installation, asked for with its stored login.
        /// </summary>
        public string RueqestUserlessToken(string apiUrl, CredentialModel credentials)
        {
            var account = new AgentAccount
            {
                Login = credentials.Username,
                Password = credentials.Password,
                DeviceGuid = GuidService.Inst.GetDeviceGuid(),
                DeviceType = WindowsService.Inst.DeviceType
            };
            return RequestToken(apiUrl, account, null)?.Token;
        }

        /// <summary>
        /// The device's API key, given to a provisioning installation signed in with its token.
        /// </summary>
        public string RueqestUserlessApiKey(string apiUrl, string jwtToken)
        {
            using (var client = ApiService.Inst.JwtWebClient(jwtToken))
            {
                var result = client.UploadString(apiUrl + GetApiKeyApi, JsonConvert.SerializeObject(GuidService.Inst.GetDeviceGuid()));
                return JsonConvert.DeserializeObject<string>(result);
            }
        }

        private JwtCynedexToken RequestToken(string apiUrl, AgentAccount account, string jwtToken)
        {
            using (var client = jwtToken == null ? ApiService.Inst.WebClient() : ApiService.Inst.JwtWebClient(jwtToken))
            {
                var result = client.UploadString(apiUrl + RequestTokenApi, JsonConvert.SerializeObject(account));
                if (string.IsNullOrEmpty(result))
                    throw new Exception("RequestToken response is empty.");

                var token = JsonConvert.DeserializeObject<JwtCynedexToken>(result);
                // The lifetime is re-based on this machine's clock, as the user-session side does.
                if (token.ValidFrom != null)
                    token.Expiration = DateTime.UtcNow + (token.Expiration - (DateTime)token.ValidFrom);
                Log.Info($"JWT received, expires {token.Expiration:u}, token {Log.Ellipsis(token.Token, 3)}");
                return token;
            }
        }
    }
}
