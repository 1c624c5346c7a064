/*
 * Sends JSON requests to the registrar API and turns the replies into typed results or errors.
 * GetRequest, DeleteRequest, PostRequest and PutRequest append query parameters taken from an
 * object's properties, then call Request. Request resolves the path against ApiUrl, adds the
 * key-and-secret Authorization header, writes a serialized body when one is given and parses the
 * reply through ParseResponse. JSON is read and written with string enums and ISO dates. On a
 * failed call, Request parses the error body into GodaddyError and throws its messages through
 * Common.ErrorCodes.Throw. A 404 on GET or DELETE is the exception: it is let through so those
 * helpers can return a default value.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Collections.Specialized;
using System.IO;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace TalleRex.Providers.DomainRegistrar.Godaddy
{
    public class GodaddyServiceBase
    {
        /// <summary>
        /// Request reads the base URL, key and secret from here; only the settings constructor
        /// assigns it.
        /// </summary>
        protected readonly GodaddySettings _settings;

        /// <summary>
        /// Sets the process-wide TLS protocol list on ServicePointManager, which affects every
        /// later request in the process, not only this instance. It leaves _settings unassigned.
        /// </summary>
        public GodaddyServiceBase()
        {

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Does not touch ServicePointManager, so requests use whatever protocol list the process
        /// currently has.
        /// </summary>
        public GodaddyServiceBase(GodaddySettings settings)
        {
            this._settings = settings;
        }

        /// <summary>
        /// Appends each non-null public property of getParams as name=value, using "?" before the
        /// first one and "&amp;" after it. For example, path "domains" with new { limit = 5, marker
        /// = (string)null } gives "domains?limit=5". Values are written with ToString.
        /// </summary>
        private string PrepareGetPath(string path, object getParams)
        {
            if (getParams != null)
            {
                foreach (PropertyInfo pi in getParams.GetType().GetProperties())
                {
                    object val = pi.GetValue(getParams);
                    if (val != null)
                    {
                        path = path + (path.Contains("?") ? "&" : "?") + pi.Name + "=" + (val != null ? val.ToString() : null);
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// A 404 reply yields default(TOutput), which is null for reference types, so callers must
        /// treat null as not found. Any other web error is rethrown.
        /// </summary>
        protected TOutput GetRequest<TOutput>(string path, NameValueCollection headers = null, object getParams = null)
        {
            try
            {
                return Request<TOutput>(Method.GET, null, PrepareGetPath(path, getParams), headers);
            }
            catch (WebException ex)
            {
                var resp = ex.Response as HttpWebResponse;
                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                {
                    return default(TOutput);
                }
                else
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Applies the same 404-to-default handling as GetRequest, so deleting something that no
        /// longer exists returns default instead of failing.
        /// </summary>
        protected TOutput DeleteRequest<TOutput>(string path, NameValueCollection headers = null, object getParams = null)
        {
            try
            {
                return Request<TOutput>(Method.DELETE, null, PrepareGetPath(path, getParams), headers);
            }
            catch (WebException ex)
            {
                var resp = ex.Response as HttpWebResponse;
                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                {
                    return default(TOutput);
                }
                else
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Sends the POST and discards the parsed reply.
        /// </summary>
        protected void PostRequest(object obj, string path, NameValueCollection headers = null, object getParams = null)
        {
            Request<object>(Method.POST, obj, PrepareGetPath(path, getParams), headers);
        }


        protected TOutput PostRequest<TOutput>(object obj, string path, NameValueCollection headers = null, object getParams = null) where TOutput : new()
        {
            return Request<TOutput>(Method.POST, obj, PrepareGetPath(path, getParams), headers);
        }

        protected TOutput PutRequest<TOutput>(object obj, string path, NameValueCollection headers = null, object getParams = null) where TOutput : new()
        {
            return Request<TOutput>(Method.PUT, obj, PrepareGetPath(path, getParams), headers);
        }

        public enum Method
        {
            GET,
            POST,
            PUT,
            DELETE,
            HEAD,
            OPTIONS,
            PATCH,
            MERGE
        }

        /// <summary>
        /// A null or empty body gives default(T), so an empty reply becomes null instead of a JSON
        /// parse error.
        /// </summary>
        private T Deserialize<T>(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(input, new StringEnumConverter(), new IsoDateTimeConverter());
        }

        private string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, new StringEnumConverter(), new IsoDateTimeConverter());
        }

        protected void Request(Method method, object obj, string path, NameValueCollection headers = null)
        {
            Request<object>(method, obj, path, headers);
        }

        protected TOutput Request<TOutput>(Method method, object obj, string path, NameValueCollection headers = null)
        {
            // The path is resolved against ApiUrl using Uri rules. If ApiUrl ends in a slash,
            // "v1/domains" is appended to it. Without the slash, the last segment of ApiUrl is
            // replaced. A path starting with "/" replaces the whole path.
            Uri url = new Uri(new Uri(_settings.ApiUrl), path);

            var httpRequest = WebRequest.Create(url);

            httpRequest.Proxy = WebRequest.DefaultWebProxy;
            // The enum member's name is sent as the HTTP verb, so member names must match the verb
            // spelling exactly.
            httpRequest.Method = Enum.GetName(typeof(Method), method);
            httpRequest.Headers.Add("Authorization", "sso-key " + _settings.ApiKey + ":" + _settings.ApiSecret);
            // The timeout is in milliseconds, so 300000 is five minutes.
            httpRequest.Timeout = 300000;

            if (headers != null)
            {
                httpRequest.Headers.Add(headers);
            }

            // A body is written only when obj is non-null. ContentLength must be set before
            // GetRequestStream is called, because HttpWebRequest does not allow it to change once
            // the stream is open.
            if (obj != null)
            {
                httpRequest.ContentType = "application/json";
                var data = Encoding.UTF8.GetBytes(Serialize(obj));
                httpRequest.ContentLength = data.Length;
                httpRequest.GetRequestStream().Write(data, 0, data.Length);
            }

            try
            {
                return ParseResponse<TOutput>(() => httpRequest.GetResponse().GetResponseStream());
            }
            catch (WebException ex)
            {
                // Only the error response body is used below; the request's own exception is kept
                // as the fallback to throw.
                var resp = ex.Response as HttpWebResponse;
                // A GET or DELETE 404 is passed on unchanged so that GetRequest and DeleteRequest
                // can turn it into a default result. Any other 404 is still parsed as an API error.
                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound && (method == Method.GET || method == Method.DELETE))
                {
                    throw;
                }

                // If the error body cannot be read or parsed, or it yields no messages, the
                // original WebException is thrown.
                GodaddyError error = null;
                try
                {
                    error = ParseResponse<GodaddyError>(() => ex.Response.GetResponseStream());
                }
                catch
                {
                    throw ex;
                }

                if (error == null || error.GetMessages() == null || error.GetMessages().Length == 0)
                {
                    throw ex;
                }

                // Common.ErrorCodes.Throw returns the exception, and that exception is what gets
                // thrown here.
                throw Common.ErrorCodes.Throw(error.GetMessages(), false);
            }
        }

        /// <summary>
        /// Reads the whole stream line by line, and AppendLine adds a newline after each line. So a
        /// body "abc" comes back as "abc" followed by Environment.NewLine, and CRLF and LF bodies
        /// end up with the same line endings. A string result returns this text without JSON
        /// parsing. Other types are deserialized, and for GodaddyError the raw text is also stored
        /// in response so that GetMessages can fall back to it.
        /// </summary>
        private TOutput ParseResponse<TOutput>(Func<Stream> streamFunc)
        {
            using (Stream stream = streamFunc.Invoke())
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    StringBuilder s = new StringBuilder();
                    while (true)
                    {
                        string line = reader.ReadLine();
                        if (line == null)
                        {
                            break;
                        }

                        s.AppendLine(line);
                    }

                    if (typeof(TOutput) == typeof(string))
                    {
                        return (TOutput)(object)s.ToString();
                    }

                    TOutput resp = Deserialize<TOutput>(s.ToString());

                    if (typeof(TOutput) == typeof(GodaddyError))
                    {
                        ((GodaddyError)(object)resp).response = s.ToString();
                    }

                    return resp;
                }
            }
        }

        public class GodaddyError
        {
            public string code { get; set; }
            public string message { get; set; }
            public string responseModel { get; set; }
            public string response { get; set; }

            public Field[] fields { get; set; }

            /// <summary>
            /// Uses the first source that has content. Field errors come first, one "code: path"
            /// entry per field; for example, code INVALID with path body.domain gives "INVALID:
            /// body.domain". Next is a single "code: message" entry, then the raw body, and
            /// otherwise null, which Request treats as having no messages.
            /// </summary>
            public string[] GetMessages()
            {
                if (fields != null && fields.Length > 0)
                {
                    return fields.Select(o => o.code + ": " + o.path).ToArray();
                }

                if (!string.IsNullOrEmpty(message))
                {
                    return new[] { code + ": " + message };
                }

                if (!string.IsNullOrEmpty(response))
                {
                    return new[] { response };
                }

                return null;
            }

            public class Field
            {
                public string message { get; set; }
                public string path { get; set; }
                public string code { get; set; }
            }
        }

    }
}
