/*
 * Connects the generated ConnectWise proxy to an HttpClient. The factory constructor uses the
 * named client, which has the retry and circuit-breaker pipeline. The other constructor builds a
 * plain client with the same 7-minute timeout and no resilience handler.
 */
using System;
using System.Net.Http;
using ConnectWiseProxy;
using ConnectWiseProxy.Model;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public class CynedexConnectWiseApi : ConnectWiseApi
    {
        private static readonly TimeSpan ConnectWiseTimeout = TimeSpan.FromMinutes(7);

        public CynedexConnectWiseApi(string apiUrl, MemberApiCredentials credentials,
            IHttpClientFactory httpClientFactory)
            : base(apiUrl, credentials, httpClientFactory.CreateClient(ConnectWiseHttpClientExtensions.ConnectWiseApiClientName))
        {
        }

        public CynedexConnectWiseApi(string apiUrl, MemberApiCredentials credentials)
            : base(apiUrl, credentials, CreateFallbackHttpClient())
        {
        }

        private static HttpClient CreateFallbackHttpClient()
        {
            return new HttpClient { Timeout = ConnectWiseTimeout };
        }
    }
}
