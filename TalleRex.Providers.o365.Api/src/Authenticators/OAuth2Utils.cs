using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Providers.o365.Api.Authenticators
{
    public class OAuth2Utils
    {
        private const string AuthBaseUrl = "https://login.microsoftonline.com";
        private const string Oauth2TokenApiVersion = "oauth2/token";

        public static async Task<JObject> GetAADTokenFromRefreshToken(string tenantId,string resource, string clientId, string clientSecret, string refreshToken)
        {
            var request = WebRequest.Create(AuthBaseUrl + "/" + tenantId + "/" + Oauth2TokenApiVersion);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Each variable value is URL-encoded so that characters such as '&' or '=' in a secret
            // cannot split the form. The fixed parts grant_type=refresh_token and scope=openid
            // need no encoding.
            string content = "resource=" + HttpUtility.UrlEncode(resource) + "&" +
                             "client_id=" + HttpUtility.UrlEncode(clientId) + "&" +
                             "client_secret=" + HttpUtility.UrlEncode(clientSecret) + "&" +
                             "grant_type=refresh_token&" +
                             "refresh_token=" + HttpUtility.UrlEncode(refreshToken) + "&" +
                             "scope=openid";

            return await GetResponse(request, content);
        }

        private static async Task<JObject> GetResponse(WebRequest request, string content)
        {
            // The body has to be written before GetResponseAsync is called, and disposing the
            // writer closes the request stream.
            using (var writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write(content);
            }

            try
            {
                WebResponse response = await request.GetResponseAsync();

                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    return JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                }
            }
            catch (WebException webException)
            {
                // An error reply that has a body is rethrown as ApplicationException carrying that
                // body text. A WebException with no response, as on a connection failure, is
                // swallowed, and the method returns null.
                if (webException.Response != null)
                {
                    using (var reader = new StreamReader(webException.Response.GetResponseStream() ?? throw new InvalidOperationException("Invalid operation")))
                    {
                        throw new ApplicationException(reader.ReadToEnd());
                    }
                }
            }
            return null;
        }
    }
}
