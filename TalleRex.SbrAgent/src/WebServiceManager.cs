/*
 * Fetches the list of sbr addresses from a web service over HTTP GET and parses the JSON body as a
 * string array. The request goes to EsUrl followed by /esTransportAgentApi/ and the method name,
 * carrying ServerUrl as Referer and ApiKey as a header, with the configured timeout.
 */
using TalleRex.SbrAgent.Config;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace TalleRex.SbrAgent
{
    public class WebServiceManager
    {
        private readonly AgentConfig _config;

        public WebServiceManager(AgentConfig config)
        {
            _config = config;
        }

        public string[] GetSendConnectorsAddresses()
        {
            LogHelper.InfoDetail(_config, "GetSbrAddresses start");
            // Blocks on the async call; a failure inside it arrives wrapped in an
            // AggregateException. A JSON body of null yields a null array.
            var response = CallMethod("GetSbrAddresses").Result;
            LogHelper.Info(_config, response);
            var serializer = new JavaScriptSerializer();
            var list = serializer.Deserialize<List<string>>(response);
            LogHelper.InfoDetail(_config, "GetSbrAddresses end");
            return list?.ToArray();
        }

        private async Task<string> CallMethod(string methodName)
        {
            if (string.IsNullOrEmpty(_config.EsUrl))
                throw new Exception("Config.EsUrl is null");
            LogHelper.InfoDetail(_config, "DoRequest start");
            HttpResponseMessage response = await DoRequest(_config.EsUrl + "/esTransportAgentApi/" + methodName);
            string text = await response.Content.ReadAsStringAsync();
            // The body is read before the status check so the error message can include it.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Error on calling method " + methodName + ". " + text);
            }
            LogHelper.InfoDetail(_config, "DoRequest end");
            return text;
        }

        private async Task<HttpResponseMessage> DoRequest(string url)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Referer", _config.ServerUrl);
                httpClient.DefaultRequestHeaders.Add("ApiKey", _config.ApiKey);
                httpClient.Timeout = TimeSpan.FromSeconds(_config.WebCallTimeoutSeconds);
                LogHelper.Info(_config, url);
                return await httpClient.GetAsync(url);
            }
        }
    }
}
