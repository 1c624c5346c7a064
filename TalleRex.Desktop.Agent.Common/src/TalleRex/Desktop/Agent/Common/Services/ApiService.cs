using System;
using System.Net;
using TalleRex.Desktop.Agent.Common.WebClient;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// Web clients for the enterprise server's API and the server address for a domain.
    /// </summary>
    public class ApiService : Singleton<ApiService>
    {
        private ApiService()
        {
        }

        /// <summary>
        /// Allows TLS 1.2 (and 1.1) for the process's outgoing HTTPS calls.
        /// </summary>
        public static void SetupSecurityProtocol()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        public JsonWebClient WebClient()
        {
            return new JsonWebClient();
        }

        /// <summary>
        /// A JSON client that sends the token as a bearer token.
        /// </summary>
        public JsonWebClient JwtWebClient(string jwtToken)
        {
            var client = new JsonWebClient();
            client.Headers[HttpRequestHeader.Authorization] = "Bearer " + jwtToken;
            return client;
        }

        /// <summary>
        /// The API address for a domain: a full address is kept as given (without a trailing '/'),
        /// a bare domain name gets https.
        /// </summary>
        public string GetApiByDomainName(string domainName)
        {
            if (string.IsNullOrEmpty(domainName))
                throw new ArgumentException("Domain name is required", nameof(domainName));
            if (Uri.TryCreate(domainName, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return domainName.TrimEnd('/');
            return "https://" + domainName.Trim().TrimEnd('/');
        }
    }
}
