/*
 * Looks up geolocation data for an IP address over HTTP and returns it as an
 * IPGeolocationApiMainRecord, logging progress and problems through the task manager. The
 * constructor reads the endpoint from the "IPGeolocationAPI" system settings and the API key from
 * user 1's geolocation policy settings, so both stay fixed for the life of the instance.
 * LookupIPAddress builds a query URL from them, fetches the JSON, logs an indented copy via
 * JsonPrettifyAsHtml, deserializes it and attaches the raw text to the record. Any exception
 * during the lookup is logged and turns into a null result.
 */
using System;
using System.IO;
using System.Net.Http;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.IPGeolocationApi;
using TalleRex.EnterpriseServer.Base.Users;
using Newtonsoft.Json;
using IUserController = TalleRex.EnterpriseServer.Code.Users.IUserController;

namespace TalleRex.EnterpriseServer.Code.IPGeolocationApi
{
    public class IPGeolocationApiClient : IIPGeolocationApiClient
    {
        private readonly string _ipGeolocationApiKey;
        private readonly string _ipGeolocationApiUrl;
        private readonly SecurityContext _securityContext;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private const string DefaultIPGeolocationApiUrl = "https://ip-geolocation.whoisxmlapi.com/api/v1";
        /// <summary>
        /// Shared by every instance, so all lookups reuse one client; a request that runs past 60
        /// seconds is cancelled with an exception, which LookupIPAddress catches.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public IPGeolocationApiClient(ITaskManager taskManager, Defer<ISystemController> systemController,
            Defer<IUserController> userController, SecurityContext securityContext)
        {
            _taskManager = taskManager;
            _systemController = systemController;
            _userController = userController;
            _securityContext = securityContext;
            var systemSettings = _systemController.Value.GetSystemSettingsInternal("IPGeolocationAPI", false);
            _ipGeolocationApiUrl = systemSettings.GetValueOrDefault("IpGeolocationAPIUrl", DefaultIPGeolocationApiUrl);
            // The key comes from the policy settings of user id 1; when those settings are null
            // the key is null, and string.Format then writes an empty apiKey value into the query.
            _ipGeolocationApiKey = _userController.Value.GetUserSettingsBehalfOfUserWithCache(
                1,
                UserSettings.IP_GEOLOCATION_POLICY)?[UserSettings.IP_GEOLOCATION_POLICY_API_KEY];
        }

        public IPGeolocationApiMainRecord LookupIPAddress(string ipAddress, bool logApiErrors = true)
        {
            _taskManager.Write("IPGeolocationApiClient. Lookuping ip address: '" + ipAddress + "'.");
            try
            {
                // Address and key are inserted as given; the output format and the reverseIp=1
                // option are fixed.
                var url = string.Format("{0}?ipAddress={1}&apiKey={2}&outputFormat=JSON&reverseIp=1",
                    _ipGeolocationApiUrl, ipAddress, _ipGeolocationApiKey);
                // Blocks the calling thread until the response arrives; the status code is not
                // checked, so an error body is still read, logged and deserialized.
                HttpResponseMessage response = _httpClient.GetAsync(url).GetAwaiter().GetResult();
                var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                _taskManager.Write("IPGeolocationApiClient. Returned Object: <br/>" + JsonPrettifyAsHtml(content));
                // Empty content deserializes to null, which skips both the FullJsonResponse
                // assignment and the diagnostics below.
                var result = JsonConvert.DeserializeObject<IPGeolocationApiMainRecord>(content);
                if (result != null)
                {
                    // The raw JSON text travels with the record alongside the mapped fields.
                    result.FullJsonResponse = content;
                }

                // Diagnostics only: an API error message is logged as an error; otherwise a
                // missing location, an empty country or the country code "zz" in any case is
                // logged as a warning. The result is returned either way.
                if (logApiErrors && result != null)
                {
                    if (!string.IsNullOrWhiteSpace(result.Error))
                    {
                        _taskManager.WriteError(
                            $"IPGeolocationApiClient. API returned Error for ip address:'{ipAddress}'. Error Message:'{result.Error}'.");
                    }
                    else if (result.Location == null || string.IsNullOrWhiteSpace(result.Location.Country)
                                                     || result.Location.Country.ToLower() == "zz")
                    {
                        _taskManager.WriteWarning(
                            "IPGeolocationApiClient. API returned unknown or unspecified country for ip address:'" +
                            ipAddress + "'.");
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, "IPGeolocationApiClient. Error on lookup ip address:'" + ipAddress + "'.");
                // Callers get null both for a failed request and for a body that is not valid
                // JSON.
                return null;
            }
        }

        /// <summary>
        /// Re-indents JSON and replaces CRLF sequences with &lt;br/&gt; so the task log shows one
        /// line per JSON line.
        /// </summary>
        private string JsonPrettifyAsHtml(string json)
        {
            using (var stringReader = new StringReader(json))
            using (var stringWriter = new StringWriter())
            {
                var jsonReader = new JsonTextReader(stringReader);
                var jsonWriter = new JsonTextWriter(stringWriter) { Formatting = Formatting.Indented };
                // WriteToken copies the whole token tree from the reader; invalid JSON throws here
                // and ends in LookupIPAddress's catch.
                jsonWriter.WriteToken(jsonReader);
                return stringWriter.ToString().Replace("\r\n", "<br/>");
            }
        }
    }
}
