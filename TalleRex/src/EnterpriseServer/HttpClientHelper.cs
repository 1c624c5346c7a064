/*
 * Extension methods for posting an object as JSON and reading a typed response body, blocking on
 * each task so callers stay synchronous.
 */
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;

namespace TalleRex.EnterpriseServer {
    public static class HttpClientHelper {
        public static HttpResponseMessage PostData<T>(this HttpClient client, string baseAddress, string url, T license) {
            // HttpClient rejects a BaseAddress change after its first request, so each client
            // should make one call.
            client.BaseAddress = new System.Uri(baseAddress);
            var jsonLicense = JsonConvert.SerializeObject(license, Formatting.Indented);
            var task = client.PostAsync(url, new StringContent(jsonLicense, Encoding.UTF8, "application/json"));
            task.Wait();
            return task.Result;
        }

        public static T GetResult<T>(this HttpResponseMessage response) {
            var task = response.Content.ReadAsAsync<T>();
            task.Wait();
            return task.Result;
        }
    }
}
