/*
 * Static helpers that send bearer-token HTTP requests with WebRequest and turn JSON replies into
 * JObject or a chosen type. GET and DELETE send no body. POST and PATCH share one helper that
 * writes a JSON body before reading the reply. The methods treat failures differently: GET turns a
 * 404 into null and throws on other errors, while the other methods return the parsed error body.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Providers.o365.Api.Http
{
    public class ApiCalls
    {
        /// <summary>
        /// A thin wrapper that deserializes into JObject.
        /// </summary>
        public static async Task<JObject> GetAsync(string token, string url)
        {
            return await GetAsync<JObject>(token, url);
        }

        /// <summary>
        /// Each call builds a new request, and the token is sent as the "Bearer {token}"
        /// Authorization header.
        /// </summary>
        public static async Task<T> GetAsync<T>(string token, string url) where T : class
        {
            var request = WebRequest.Create(url);
            request.Method = "GET";
            request.Headers.Add("Authorization", "Bearer " + token);

            try
            {
                using (var reader = new StreamReader((await request.GetResponseAsync()).GetResponseStream() ??
                                                     throw new ApplicationException()))
                {
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                }
            }
            catch (WebException ex)
            {
                // A not-found reply is recognised only by "(404)" in the exception message text,
                // and it yields null instead of an exception.
                if (ex.Message.Contains("(404)"))
                {
                    return null;
                }

                // For every other failure, the raw reply body is appended to the message, as in
                // "The remote server returned an error: (500) Internal Server Error. {body}".
                using (var reader = new StreamReader(ex.Response.GetResponseStream() ?? throw new ApplicationException()))
                {
                    var content = reader.ReadToEnd();

                    throw new ApplicationException(ex.Message + ". " + content);
                }
            }
        }

        public static async Task<JObject> PostAsync(string token, string url, string content)
        {
            return await RequestWithMethodAsync(token, url, content, "POST");
        }

        public static async Task<JObject> PatchAsync(string token, string url, string content)
        {
            return await RequestWithMethodAsync(token, url, content, "PATCH");
        }

        /// <summary>
        /// Shared by PostAsync and PatchAsync, which pass only a different method string.
        /// </summary>
        private static async Task<JObject> RequestWithMethodAsync(
            string token,
            string url,
            string content,
            string method)
        {
            // ContentLength must be the UTF-8 byte count, not the character count; for example "é"
            // is one character but two bytes.
            var dataBytes = Encoding.UTF8.GetBytes(content);

            var request = WebRequest.Create(url);
            request.Method = method;
            request.ContentType = "application/json";
            request.Headers.Add("Authorization", "Bearer " + token);
            request.ContentLength = dataBytes.Length;

            // The body must be fully written and the stream closed before GetResponseAsync is
            // called.
            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(dataBytes, 0, dataBytes.Length);
            }

            try
            {
                using (var reader = new StreamReader((await request.GetResponseAsync()).GetResponseStream()))
                {
                    return JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                }
            }
            catch (WebException ex)
            {
                // An error reply body is parsed and returned just like a successful one, so
                // callers must inspect the JObject. When there is no response at all, the method
                // falls through to null.
                if (ex.Response != null)
                {
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        return JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Follows the same error handling as RequestWithMethodAsync, but without a request body.
        /// </summary>
        public static async Task<JObject> DeleteAsync(string token, string url)
        {
            var request = WebRequest.Create(url);
            request.Method = "DELETE";
            request.Headers.Add("Authorization", "Bearer " + token);

            try
            {
                using (var reader = new StreamReader((await request.GetResponseAsync()).GetResponseStream()))
                {
                    return JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        return JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                    }
                }
            }

            return null;
        }
    }
}
