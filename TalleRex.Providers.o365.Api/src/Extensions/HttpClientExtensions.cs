using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http.Formatting;
namespace TalleRex.Providers.o365.Api.Extensions
{
    /// <summary>
    /// Extensions for HTTP verbs that HttpClient has no helper for on this framework.
    /// </summary>
    public static class HttpClientExtensions
    {
        /// <summary>
        /// This is ultimately like the HttpClient.SendAsync(..., HttpMethod.Patch, ...)
        /// It let us emit PATCH HTTP request
        /// </summary>
        public static Task<HttpResponseMessage> PatchAsJsonAsync<T>(this HttpClient client, string requestUri, T value)
        {


            // The value is serialized with the default JSON formatter, so Newtonsoft attributes on
            // the type decide the field names.
            var contentToSend = new ObjectContent<T>(value, new JsonMediaTypeFormatter());
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri)
            {
                Content = contentToSend
            };
            return client.SendAsync(request);
        }
    }
}
