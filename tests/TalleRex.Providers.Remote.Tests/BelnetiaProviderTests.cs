using System;
using System.Linq;
using Xunit;

namespace TalleRex.Providers.Remote.Tests
{
    /// <summary>The Belnetia provider (TalleRex.Providers.Belnetia) through the Unity API SDK client (Belnetia.UnityAPI.SDK.Client) against a stand-in of the API.</summary>
    public class BelnetiaProviderTests
    {
        private const string TokenJson = "{\"access_token\":\"tok-5\",\"expires_in\":3600,\"refresh_token\":\"ref-5\",\"token_type\":\"bearer\"}";

        private static TalleRex.Providers.Belnetia.Belnetia Provider(HttpStandIn api, string clientId)
        {
            // The provider keeps one signed-in SDK client per client id for the process, so each test has its own.
            return new TalleRex.Providers.Belnetia.Belnetia
            {
                ProviderSettings = new ServiceProviderSettings(new[]
                {
                    "ApiUrl=" + api.BaseUrl, "ClientId=" + clientId, "ClientSecret=secret", "UserName=partner@example.test",
                    "Password=pw", "KeyCode=GSM-KEY"
                })
            };
        }

        [Fact]
        public void ListsTheGsmSitesOfTheConsole()
        {
            using (var api = new HttpStandIn(r => r.PathAndQuery == "/AUTH/token"
                ? (200, TokenJson)
                : (200, "{\"TotalCount\":1,\"Sites\":[{\"SiteId\":\"S-1\",\"SiteName\":\"Acme\",\"AccountKeyCode\":\"KC-1\","
                    + "\"DevicesAllowed\":25,\"TotalEndpoints\":7,\"Suspended\":true,\"EndDate\":\"2027-01-31T00:00:00\","
                    + "\"Modules\":[{\"Type\":\"DNS\",\"LicenseType\":\"Full\",\"EndDate\":\"2027-01-31T00:00:00\"}]}]}")))
            {
                var sites = Provider(api, "client-sites").GetGSMSites();

                var sent = api.Requests.ToArray();
                Assert.Equal("/AUTH/token", sent[0].PathAndQuery);
                Assert.Contains("scope=Console.GSM", sent[0].Body);
                Assert.Equal("/SERVICE/api/console/gsm/GSM-KEY/sites", sent[1].PathAndQuery);
                Assert.Equal("Bearer tok-5", sent[1].Headers["Authorization"]);
                // The agent string carries this provider's own file version.
                Assert.Contains("TalleRex/1.0.0", sent[1].Headers["User-Agent"]);

                var site = Assert.Single(sites);
                Assert.Equal("S-1", site.SiteId);
                Assert.Equal("Acme", site.SiteName);
                Assert.Equal("KC-1", site.AccountKeyCode);
                Assert.Equal(25, site.DevicesAllowed);
                Assert.Equal(7, site.TotalEndpoints);
                Assert.True(site.Suspended);
                var module = Assert.Single(site.Modules);
                Assert.Equal("DNS", module.Type);
                Assert.Equal(new DateTime(2027, 1, 31), module.EndDate);
            }
        }

        [Fact]
        public void WrapsAnApiErrorWithTheApiAnswerInside()
        {
            using (var api = new HttpStandIn(r => r.PathAndQuery == "/AUTH/token"
                ? (200, TokenJson)
                : (404, "{\"Error\":\"not_found\",\"Error_Description\":\"no such GSM key\"}")))
            {
                var error = Assert.Throws<TalleRex.Providers.Belnetia.BelnetiaClientAPIException>(() => Provider(api, "client-error").GetGSMSites());

                // Each call is tried three times before the error is given up on.
                Assert.Equal(3, api.Requests.Count(r => r.PathAndQuery.StartsWith("/SERVICE/")));
                var apiError = Flatten(error).OfType<global::Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException>().First();
                Assert.Equal("no such GSM key", apiError.ErrorResponseUnityAPI.Error_Description);
            }
        }

        private static System.Collections.Generic.IEnumerable<Exception> Flatten(Exception e)
        {
            for (; e != null; e = e is AggregateException a && a.InnerExceptions.Count == 1 ? a.InnerExceptions[0] : e.InnerException)
                yield return e;
        }
    }
}
