using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.DomainRegistrar.Godaddy;
using Xunit;
using DnsRecordType = TalleRex.Providers.Base.DNS.DnsRecordType;

namespace TalleRex.Providers.Small.Tests
{
    public class GodaddyTests : IDisposable
    {
        // The registrar's REST API: each request gets the next reply the test queued.
        private readonly Queue<(int, string)> replies = new Queue<(int, string)>();
        private readonly HttpStandIn registrar;
        private readonly Godaddy provider;

        public GodaddyTests()
        {
            registrar = new HttpStandIn(r => replies.Count > 0 ? replies.Dequeue() : (500, ""));
            // As the server agent creates a provider: the settings header's lines in, then the call.
            provider = new Godaddy
            {
                ProviderSettings = new ServiceProviderSettings(new[] { "ApiUrl=" + registrar.Url, "ApiKey=key1", "ApiSecretPassword=secret1" })
            };
        }

        public void Dispose() => registrar.Dispose();

        [Fact]
        public void CheckDomainAsksTheRegistrarWithTheKeyAndSecret()
        {
            replies.Enqueue((200, "{\"available\":true,\"domain\":\"example.com\",\"definitive\":true}"));

            var result = provider.CheckDomain("example.com", false);

            Assert.True(result.Avail);
            Assert.Equal("example.com", result.Name);
            var request = registrar.Requests.Single();
            Assert.Equal("GET", request.Method);
            Assert.Equal("/v1/domains/available?domain=example.com&forTransfer=false&checkType=FULL", request.PathAndQuery);
            Assert.Equal("sso-key key1:secret1", request.Authorization);
        }

        [Fact]
        public void RegistrarErrorsReachTheCallerAsTheirFieldMessages()
        {
            replies.Enqueue((422, "{\"code\":\"INVALID_BODY\",\"message\":\"Request body doesn't fulfill schema\",\"fields\":[{\"code\":\"MISMATCH_FORMAT\",\"path\":\"email\"}]}"));

            var ex = Assert.ThrowsAny<Exception>(() => provider.UpdateShopper("s1", new Shopper { Email = "bad" }));

            Assert.Contains("MISMATCH_FORMAT: email", ex.Message);
        }

        [Theory]
        [InlineData("")]
        [InlineData("{\"code\":\"NOT_FOUND\",\"message\":\"The given domain is not registered\"}")]
        public void AMissingDomainReadsAsNull(string body)
        {
            replies.Enqueue((404, body));

            Assert.Null(provider.GetRegistredDomain("s1", "nowhere.example"));
            Assert.Equal("s1", registrar.Requests.Single().Headers["X-Shopper-Id"]);
        }

        [Fact]
        public void RecordsOfOneTypeReplaceOnlyThatTypeAndDropTheOthers()
        {
            replies.Enqueue((200, ""));

            provider.UpdateDnsRecordsByType("s1", "example.com", DnsRecordType.MX, new[]
            {
                new TalleRex.Providers.DNS.DnsRecord { RecordType = DnsRecordType.MX, RecordName = "@", RecordData = "mail.example.com", MxPriority = 10 },
                new TalleRex.Providers.DNS.DnsRecord { RecordType = DnsRecordType.A, RecordName = "www", RecordData = "192.0.2.1" }
            });

            var request = registrar.Requests.Single();
            Assert.Equal("PUT", request.Method);
            Assert.Equal("/v1/domains/example.com/records/MX", request.PathAndQuery);
            Assert.Equal("[{\"name\":\"@\",\"data\":\"mail.example.com\",\"priority\":10}]", request.Body);
        }

        [Fact]
        public void RecordsOfASubAccountsDomainAreReadAndReplacedInThatAccount()
        {
            replies.Enqueue((200, "[]"));
            replies.Enqueue((200, ""));

            provider.GetDnsRecords("s1", "example.com", DnsRecordType.MX, null, null, null);
            provider.UpdateDnsRecordsByType("s1", "example.com", DnsRecordType.MX, new[]
            {
                new TalleRex.Providers.DNS.DnsRecord { RecordType = DnsRecordType.MX, RecordName = "@", RecordData = "mail.example.com", MxPriority = 10 }
            });

            Assert.Equal(new[] { "s1", "s1" }, registrar.Requests.Select(r => r.Headers["X-Shopper-Id"]).ToArray());
        }
    }
}
