using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Desktop.Agent.VeeamO365.Api;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using Xunit;

namespace TalleRex.ClientLibraries.Tests
{
    public class VeeamO365ClientTests
    {
        private static readonly Guid OrganizationId = Guid.Parse("2b7e1f0a-5c3d-4e8f-9a1b-0c2d3e4f5a6b");

        [Fact]
        public void SignsInThenListsAPageOfUsersWithTheBearerToken()
        {
            using var server = new HttpStandIn(request => request.PathAndQuery == "/v6/Token"
                ? (200, "{\"access_token\":\"tok-1\",\"token_type\":\"bearer\",\"expires_in\":3600}")
                : (200, "{\"offset\":0,\"limit\":2,\"results\":[{\"id\":\"u-1\",\"name\":\"ann@example.test\",\"displayName\":\"Ann\"}],"
                        + "\"_links\":{\"next\":{\"href\":\"/v6/Organizations/x/Users?offset=2&limit=2\"}}}"));

            // As the desktop agent's VeeamO365HttpClient does: a token first, then a configuration
            // that carries it to every API object.
            var token = new AuthApi(server.BaseUrl).Token("password", "backup-admin", "s3cret");
            var configuration = new Configuration
            {
                BasePath = server.BaseUrl,
                DefaultHeader = new Dictionary<string, string> { { "Authorization", "Bearer " + token.AccessToken } }
            };
            IPagedResut<TalleRex.Desktop.Agent.VeeamO365.Model.RESTUser> page =
                new OrganizationUserApi(configuration).OrganizationUserGet(OrganizationId, limit: 2, offset: 0);

            var sent = server.Requests.ToArray();
            Assert.Equal("POST", sent[0].Method);
            Assert.StartsWith("application/x-www-form-urlencoded", sent[0].ContentType);
            Assert.Equal("grant_type=password&username=backup-admin&password=s3cret", sent[0].Body);

            Assert.Equal("GET", sent[1].Method);
            Assert.Equal("/v6/Organizations/" + OrganizationId + "/Users?limit=2&offset=0", sent[1].PathAndQuery);
            Assert.Equal("Bearer tok-1", sent[1].Authorization);

            Assert.Equal("Ann", page.Results.Single().DisplayName);
            Assert.Equal(2, page.Limit);
            Assert.True(page.Links.ContainsKey("next"));
        }

        [Fact]
        public void AFailedCallThrowsApiExceptionWithTheStatusAndBody()
        {
            using var server = new HttpStandIn(request => (401, "{\"message\":\"token expired\"}"));

            // The agent's retry policy signs in again when ErrorCode is 401.
            var unauthorized = Assert.Throws<ApiException>(() => new JobApi(server.BaseUrl).JobGetById(Guid.NewGuid()));
            Assert.Equal(401, unauthorized.ErrorCode);
            Assert.Equal("{\"message\":\"token expired\"}", unauthorized.ErrorContent);

            // A missing path parameter fails before anything is sent.
            var missing = Assert.Throws<ApiException>(() => new JobApi(server.BaseUrl).JobGetById(null));
            Assert.Equal(400, missing.ErrorCode);
            Assert.Single(server.Requests);
        }
    }
}
