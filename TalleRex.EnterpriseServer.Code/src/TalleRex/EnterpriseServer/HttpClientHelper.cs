/*
 * Sends and reads JSON over HttpClient synchronously. PostData points the client at baseAddress,
 * asks for a JSON reply, serialises the value with the JSON formatter and blocks until the POST
 * finishes. GetResult blocks while the response body is read back as T.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;

namespace TalleRex.EnterpriseServer
{
    public static class HttpClientHelper
    {
        public static HttpResponseMessage PostData<T>(this HttpClient client, string baseAddress, string url, T license)
        {
            // BaseAddress is reassigned on every call, so url is resolved relative to baseAddress
            // and each call expects a fresh client.
            client.BaseAddress = new Uri(baseAddress);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var content = new ObjectContent<T>(license, new JsonMediaTypeFormatter());
            var postAsync = client.PostAsync(url, content);
            postAsync.Wait();
            return postAsync.Result;
        }

        public static T GetResult<T>(this HttpResponseMessage response)
        {
            var task = response.Content.ReadAsAsync<T>();
            task.Wait();
            return task.Result;
        }
    }
}
