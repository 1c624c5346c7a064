using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Nager.PublicSuffix;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.DomainsReport;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.EmailSecurity;
using Xunit;
using DomainInfo = Nager.PublicSuffix.DomainInfo;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class EmailSecurityAndDomainsReportTests
    {
        // The gateway's mail log: a classification line in scope gets its delivery line attached by message id and
        // recipient; a message of other domains is dropped.
        [Fact]
        public void MailLogKeepsScopedMessagesWithTheirDeliveries()
        {
            var lines = new[]
            {
                new EmailSecurityMailLogLine { Text = "INFO 1a2b3c-4d5e6f-AB , node1 , 2026-12-01 10:00:00 , SENDER_IP=1.2.3.4 , S=Ann@Sender.com , R=Bob , D=Example.com , Subject=Hello , MAIN_CLASS=Spam , STATUS=quarantined, PRODUCT=in" },
                new EmailSecurityMailLogLine { Text = "INFO node1 , 1a2b3c-4d5e6f-AB , STATUS_UPDATE=deferred , R=bob , D=example.com , DELIVERY_DATE=2026-12-01 10:00:05 , DELIVERY_host=mx.example.com" },
                new EmailSecurityMailLogLine { Text = "INFO 9z9z9z-9z9z9z-ZZ , node1 , 2026-12-01 09:00:00 , S=x@other.org , R=y , D=else.org , STATUS=accepted" },
            };

            var message = Assert.Single(SpamExpertsMailLogParser.Parse(lines, new[] { "example.com" }));

            Assert.Equal("bob@example.com", message.Recipient);
            Assert.Equal("ann@sender.com", message.Sender);
            Assert.Equal("quarantined", message.Status);
            Assert.Equal("Inbound", message.Direction);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), message.TimeUtc);
            var delivery = Assert.Single(message.Deliveries);
            Assert.Equal("deferred", delivery.Status);
            Assert.Equal("mx.example.com", delivery.Host);
        }

        // The domains report's DMARC column: one record equal to the baseline (spacing and case aside) is compliant, two
        // records never are, none is missing; the report writes the mismatch as "Non-Compliant".
        [Fact]
        public void DmarcRecordsAreClassifiedAgainstTheBaseline()
        {
            const string baseline = "v=DMARC1;p=reject";

            Assert.Equal(DomainDmarcRecordPolicyCompliance.Compliant, UnprotectedDomainsReportLogic.ClassifyDmarc(new List<string> { "V=DMARC1; P=REJECT" }, baseline));
            var twice = UnprotectedDomainsReportLogic.ClassifyDmarc(new List<string> { baseline, baseline }, baseline);
            Assert.Equal("Non-Compliant", UnprotectedDomainsReportLogic.DmarcComplianceText(twice));
            Assert.Equal(DomainDmarcRecordPolicyCompliance.Missing, UnprotectedDomainsReportLogic.ClassifyDmarc(new List<string>(), baseline));
        }

        // Live mail authentication: the SPF include tree is walked and its DNS-querying terms counted, and a subdomain
        // without a DMARC record of its own takes the organisational domain's.
        [Fact]
        public async Task MailAuthWalksSpfIncludesAndFallsBackToTheOrganisationalDmarc()
        {
            var resolver = new FakeResolver();
            resolver.Add("mail.example.com", DnsRecordType.TXT, "v=spf1 include:_spf.a.net mx -all", "google-site-verification=x");
            resolver.Add("_spf.a.net", DnsRecordType.TXT, "v=spf1 ip4:1.2.3.4 include:_b.a.net ~all");
            resolver.Add("_b.a.net", DnsRecordType.TXT, "v=spf1 a -all");
            resolver.Add("_dmarc.example.com", DnsRecordType.TXT, "v=DMARC1; p=quarantine; pct=50; rua=mailto:d@example.com");
            var service = new DomainMailAuthService(resolver, new OrganisationalDomains());

            DomainMailAuthResult result = await service.GetDomainMailAuthAsync("Mail.Example.com.");

            Assert.Equal("v=spf1 include:_spf.a.net mx -all", result.Spf.Record);
            Assert.Equal("-", result.Spf.AllQualifier);
            Assert.Equal(4, result.Spf.LookupCount);
            Assert.Equal(new[] { ("_spf.a.net", 1), ("_b.a.net", 2) }, result.Spf.Includes.Select(i => (i.Domain, i.Depth)));
            Assert.Equal("_dmarc.example.com", result.Dmarc.FoundAt);
            Assert.Equal("quarantine", result.Dmarc.Policy);
            Assert.Equal(50, result.Dmarc.Percent);
            Assert.False(result.Spf.Authenticated);
        }

        // A domain on a route with its own MX hosts: MX records all among the hosts are valid, no MX records are not.
        [Fact]
        public void ADomainWithoutMxRecordsIsNotValidForARouteWithMxHosts()
        {
            var controller = new EmailSecurityController(null, null, null, null, null, null, null, null, null, null, null);
            var route = new TalleRex.EnterpriseServer.Base.EmailSecurity.EmailSecurityRoute { MxHosts = "mx1.gw.test, mx2.gw.test" };
            var hosts = new TalleRex.EnterpriseServer.Base.EmailSecurity.ExternalFQDN();

            Assert.True(controller.CheckDomainMx(new TalleRex.EnterpriseServer.Base.EmailSecurity.ExternalFQDN("mx2.gw.test"), route, hosts).Item1);
            var (valid, message) = controller.CheckDomainMx(new TalleRex.EnterpriseServer.Base.EmailSecurity.ExternalFQDN(), route, hosts);
            Assert.False(valid);
            Assert.Equal(" should be mx1.gw.test, mx2.gw.test", message);
        }

        private sealed class FakeResolver : IExternalDnsResolver
        {
            private readonly Dictionary<(string, DnsRecordType), List<DnsRecord>> _records = new();

            public void Add(string name, DnsRecordType type, params string[] data)
                => _records[(name, type)] = data.Select(d => new DnsRecord { RecordType = type, RecordName = name, RecordData = d }).ToList();

            public IReadOnlyList<ExternalDnsResolverEndpoint> Resolvers => Array.Empty<ExternalDnsResolverEndpoint>();

            public Task<ExternalDnsLookupResult> ResolveAsync(string name, DnsRecordType recordType, ExternalDnsLookupOptions options = null, CancellationToken cancellationToken = default)
                => Task.FromResult(Resolve(name, recordType, options));

            public ExternalDnsLookupResult Resolve(string name, DnsRecordType recordType, ExternalDnsLookupOptions options = null)
                => new ExternalDnsLookupResult
                {
                    Success = true,
                    ReturnCode = "NoError",
                    Records = _records.TryGetValue((name, recordType), out var records) ? records : new List<DnsRecord>()
                };

            public async Task<IReadOnlyList<ExternalDnsLookupResult>> ResolveManyAsync(string name, IEnumerable<DnsRecordType> recordTypes, CancellationToken cancellationToken = default)
                => await Task.WhenAll(recordTypes.Select(t => ResolveAsync(name, t)));

            public Task<ExternalDnsLookupResult> ResolvePtrAsync(IPAddress address, CancellationToken cancellationToken = default)
                => ResolveAsync(address.ToString(), DnsRecordType.PTR);

            public Task<DnssecStatusResult> GetDnssecStatusAsync(string domain, CancellationToken cancellationToken = default)
                => Task.FromResult(new DnssecStatusResult { Domain = domain, State = DnssecState.Unsigned });
        }

        // The organisational domain by the label heuristic the list service falls back on.
        private sealed class OrganisationalDomains : IPublicSuffixList
        {
            public string GetOrganizationalDomain(string domain, out bool usedList)
            {
                usedList = false;
                return DomainMailAuthService.OrganisationalDomain(domain);
            }

            public string GetRegistrationDomain(string domain, out bool usedList) => GetOrganizationalDomain(domain, out usedList);

            public DomainInfo Parse(string domain) => null;

            public DomainInfo ParseForRegistration(string domain) => null;

            public PublicSuffixListInfo GetInfo() => null;

            public Task<PublicSuffixSyncResult> SyncAsync(string requestedBy, CancellationToken cancellationToken = default) => Task.FromResult<PublicSuffixSyncResult>(null);

            public Task<PublicSuffixSyncResult> SyncIfDueAsync(string requestedBy, TimeSpan maxAge, CancellationToken cancellationToken = default) => Task.FromResult<PublicSuffixSyncResult>(null);
        }
    }
}
