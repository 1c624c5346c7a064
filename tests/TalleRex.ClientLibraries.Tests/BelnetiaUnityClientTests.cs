using System;
using System.Linq;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client;
using Belnetia.UnityAPI.SDK.Client.Console.Model;
using Xunit;

namespace TalleRex.ClientLibraries.Tests
{
    public class BelnetiaUnityClientTests
    {
        private static Task<UnityAPISDKCredentials> SignIn(HttpStandIn server) =>
            UnityAPISDKCredentials.CreateFromPasswordAuthenticationAsync(
                server.BaseUrl + "/AUTH/", server.BaseUrl + "/SERVICE/", "client-1", "secret-1",
                "partner@example.test", "pw", new[] { "Console.GSM" }, "TalleRex/1.0");

        private const string TokenJson = "{\"access_token\":\"tok-9\",\"expires_in\":3600,\"refresh_token\":\"ref-9\",\"token_type\":\"bearer\"}";

        [Fact]
        public async Task SignsInThenListsTheActiveEndpointsOfASite()
        {
            using var server = new HttpStandIn(request => request.PathAndQuery == "/AUTH/token"
                ? (200, TokenJson)
                : (200, "{\"TotalAvailable\":1,\"PageNr\":1,\"PageSize\":1000,\"Endpoints\":[{\"EndpointId\":\"E-1\",\"HostName\":\"PC-01\","
                        + "\"LastSeen\":\"2026-12-01T10:00:00\",\"InfectedNow\":true,\"Seq\":7}]}"));

            // The calls the Belnetia provider makes to list a site's agents.
            var client = new UnityAPISDKClient(await SignIn(server));
            var response = await client.GetConsoleClient().GetGSMSiteEndpointsAsync(new GetGSMSiteEndpointsRequest
            {
                GsmKey = "GSM-KEY",
                SiteId = "SITE-1",
                PageSize = 1000,
                PageNr = 1,
                Type = "active"
            });

            var sent = server.Requests.ToArray();
            Assert.Equal("POST", sent[0].Method);
            Assert.Contains("grant_type=password", sent[0].Body);
            Assert.Contains("client_id=client-1", sent[0].Body);
            Assert.Contains("scope=Console.GSM", sent[0].Body);

            Assert.Equal("GET", sent[1].Method);
            Assert.Equal("/SERVICE/api/console/gsm/GSM-KEY/sites/SITE-1/endpoints?type=active&pageSize=1000&pageNr=1", sent[1].PathAndQuery);
            Assert.Equal("Bearer tok-9", sent[1].Authorization);

            var endpoint = response.Endpoints.Single();
            Assert.Equal(1, response.TotalAvailable);
            Assert.Equal("PC-01", endpoint.HostName);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), endpoint.LastSeen);
            Assert.True(endpoint.InfectedNow);
            Assert.Equal(200, response.ResponseMetadata.StatusCode);
        }

        [Fact]
        public async Task ErrorAnswersBecomeTheSdkExceptions()
        {
            using var server = new HttpStandIn(request =>
                request.PathAndQuery == "/AUTH/token" ? (200, TokenJson)
                : request.PathAndQuery.Contains("/sites/GONE") ? (404, "{\"Error\":\"not_found\",\"Error_Description\":\"no such site\"}")
                : (401, "{\"Error\":\"invalid_token\",\"Error_Description\":\"Expired token\"}"));
            var console = new UnityAPISDKClient(await SignIn(server)).GetConsoleClient();

            var notFound = await Assert.ThrowsAsync<UnityAPIErrorException>(() =>
                console.GetGSMSiteAsync(new GetGSMSiteRequest { GsmKey = "GSM-KEY", SiteId = "GONE" }));
            Assert.Equal("no such site", notFound.ErrorResponseUnityAPI.Error_Description);

            await Assert.ThrowsAsync<UnityAPISDKTokenExpiredException>(() =>
                console.GetGSMSitesAsync(new GetGSMSitesRequest { GsmKey = "GSM-KEY" }));
        }

        [Fact]
        public async Task SignsInWithoutScopes()
        {
            using var server = new HttpStandIn(request => (200, TokenJson));

            // The Belnetia provider passes its scopes through, and they may be left unset.
            var credentials = await UnityAPISDKCredentials.CreateFromPasswordAuthenticationAsync(
                server.BaseUrl + "/AUTH/", server.BaseUrl + "/SERVICE/", "client-1", "secret-1",
                "partner@example.test", "pw", null, "TalleRex/1.0");

            var sent = server.Requests.Single();
            Assert.Contains("grant_type=password", sent.Body);
            Assert.Contains("scope=", sent.Body);
            Assert.Equal("tok-9", credentials.AccessToken);
        }
    }
}
