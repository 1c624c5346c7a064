/*
 * Extension helpers that post an object as JSON, blocking until the reply arrives, and read a
 * response body as a string.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.System.Helpers
{
    public static class HttpClientHelper
    {
        /// <summary>
        /// Sets BaseAddress on the client and resolves url against it. It then waits synchronously,
        /// so send failures surface as an AggregateException from Wait.
        /// </summary>
        public static HttpResponseMessage PostData<T>(this HttpClient client, string baseAddress, string url, T license)
        {
            client.BaseAddress = new Uri(baseAddress);
            var requestJson = JsonConvert.SerializeObject(license, Formatting.Indented);

            var task = client.PostAsync(
                url,
                new StringContent(requestJson, Encoding.UTF8, "application/json"));

            task.Wait();

            return task.Result;
        }

        public static async Task<string> GetResultAsync(this HttpResponseMessage response)
        {
            return await response.Content.ReadAsStringAsync();
        }
    }
}
