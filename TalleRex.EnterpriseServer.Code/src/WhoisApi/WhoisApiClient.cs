/*
 * Looks up domain registration data from an external WHOIS web service and turns its JSON reply
 * into a WhoisApiClientMainRecord. The constructor fixes the endpoint and API key once, so every
 * later lookup on the instance uses them. LookupDomain builds a GET query, blocks on a static
 * HttpClient shared by all instances, and reports problems through the task manager. It returns
 * null on HTTP 204, on any other non-200 status and on any exception; callers never see a thrown
 * error.
 */
using System;
using System.Net;
using System.Net.Http;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WhoisApi;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WhoisApi
{
    public class WhoisApiClient : IWhoisApiClient
    {
        private readonly SecurityContext _securityContext;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        private readonly string _whoisXMLApiKey;
        private readonly string _whoisXMLApiUrl;

        public WhoisApiClient(ITaskManager taskManager, Defer<ISystemController> systemController, Defer<IUserController> userController, SecurityContext securityContext)
        {
            _taskManager = taskManager;
            _systemController = systemController;
            _userController = userController;
            _securityContext = securityContext;

            // Endpoint comes from the "WhoisXMLAPI" system settings group; the built-in default
            // URL below is used when "WhoisApiUrl" is not set there.
            var settings = _systemController.Value.GetSystemSettingsInternal("WhoisXMLAPI", false);
            _whoisXMLApiUrl = settings.GetValueOrDefault("WhoisApiUrl", DefaultWhoisXMLApiUrl);

            // Key resolution order is the current user's domain policy, then the administrator's,
            // then an empty string. The next source is tried whenever the previous lookup yields
            // null, whether the settings object is missing or the value itself is null.
            _whoisXMLApiKey = _userController.Value.GetUserSettings(_securityContext.User.UserId, UserSettings.DOMAIN_POLICY)?[UserSettings.DOMAIN_POLICY_WHOIS_XML_API_KEY]
                              ?? _userController.Value.GetUserSettings(SecurityContext.AdminId, UserSettings.DOMAIN_POLICY)?[UserSettings.DOMAIN_POLICY_WHOIS_XML_API_KEY]
                              ?? string.Empty;
        }

        public WhoisApiClientMainRecord LookupDomain(string domainName, bool logWhoisApiErrors = true, bool useForcedLookup = false)
        {
            _taskManager.Write($"WhoisApiClient. Lookuping domain: '{domainName}'.");

            try
            {
                // The flag is sent as "1" or "0" in the _hardRefresh query parameter.
                var forceLookup = useForcedLookup ? "1" : "0";

                var queryString = $"{_whoisXMLApiUrl}?domainName={domainName}&apiKey={_whoisXMLApiKey}&outputFormat=JSON&_hardRefresh={forceLookup}";
                // The call blocks synchronously. A timeout after the client's 60 seconds surfaces
                // as an exception, which the catch below turns into a null result.
                var response = _httpClient.GetAsync(queryString).GetAwaiter().GetResult();

                // No Content is treated as "no record" and returns null without writing an error,
                // unlike the other non-OK statuses.
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    return null;
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _taskManager.WriteError($"WhoisApiClient.Failed to lookup domain:'{domainName}'. Response status code: {response.StatusCode}");
                    return null;
                }

                var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                var result = JsonConvert.DeserializeObject<WhoisApiClientMainRecord>(content);

                // These checks only log. The result is still returned when it carries DataError or
                // ErrorMessage, so callers must inspect those fields themselves.
                if (logWhoisApiErrors && result is not null)
                {
                    if (result.WhoisRecord is not null && !string.IsNullOrEmpty(result.WhoisRecord.DataError))
                    {
                        _taskManager.WriteWarning($"WhoisApiClient. Whois API returned Data Error:'{result.WhoisRecord.DataError}' for domain:'{domainName}'.");
                    }
                    if (result.ErrorMessage is not null)
                    {
                        _taskManager.WriteError($"WhoisApiClient. Whois API returned Error for domain:'{domainName}'. Error Code:'{result.ErrorMessage.ErrorCode}'. Error Message:'{result.ErrorMessage.Msg}'.");
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Catches network, timeout and JSON deserialization failures alike and logs them
                // with the domain name.
                _taskManager.WriteError(ex, $"WhoisApiClient. Error on lookup domain:'{domainName}'.");
                return null;
            }
        }

        private const string DefaultWhoisXMLApiUrl = "https://www.whoisxmlapi.com/whoisserver/WhoisService";

        /// <summary>
        /// Static, so one HttpClient and its connections are reused across every WhoisApiClient
        /// instance.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(60)
        };
    }
}
