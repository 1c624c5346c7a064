using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.DNS;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class OnPremisesAndResolverTests
    {
        private sealed class Settings : IExternalDnsSettingsProvider
        {
            public ExternalDnsSettings Get() => ExternalDnsSettings.From("8.8.8.8;9.9.9.9;1.1.1.1", "1000", "1", new HashSet<string>());
        }

        private sealed class Transport : IDnsQueryTransport
        {
            public readonly List<string> Calls = new List<string>();
            public Func<ExternalDnsResolverEndpoint, RecordType, bool, DnsMessage> Answer;

            public Task<DnsMessage> QueryAsync(ExternalDnsResolverEndpoint server, DomainName name, RecordType recordType, bool checkingDisabled, int timeoutMs, CancellationToken cancellationToken)
            {
                Calls.Add($"{server}/{recordType}/{checkingDisabled}/{timeoutMs}");
                return Task.FromResult(Answer(server, recordType, checkingDisabled));
            }
        }

        private static DnsMessage Message(ReturnCode code, bool authenticData, params DnsRecordBase[] answers)
        {
            var message = new DnsMessage { ReturnCode = code, IsAuthenticData = authenticData };
            message.AnswerRecords.AddRange(answers);
            return message;
        }

        // A resolver that does not answer is tried 1 + Retries times, one that answers ServFail once; both hand on to
        // the next one. The answer holds only the records of the type asked for, mapped to the provider model.
        [Fact]
        public async Task ResolverFallsBackToTheNextResolverAndKeepsTheAskedType()
        {
            var name = DomainName.Parse("example.com");
            var transport = new Transport
            {
                Answer = (server, type, cd) => server.Address == "8.8.8.8" ? null
                    : server.Address == "9.9.9.9" ? Message(ReturnCode.ServerFailure, false)
                    : Message(ReturnCode.NoError, false,
                        new CNameRecord(name, 300, DomainName.Parse("alias.example.net")),
                        new MxRecord(name, 300, 10, DomainName.Parse("mail.example.com")))
            };
            var resolver = new ExternalDnsResolver(transport, new Settings());

            ExternalDnsLookupResult result = await resolver.ResolveAsync("example.com", DnsRecordType.MX);

            Assert.True(result.Success);
            Assert.Equal("1.1.1.1", result.Resolver);
            Assert.Equal("NoError", result.ReturnCode);
            DnsRecord mx = Assert.Single(result.Records);
            Assert.Equal(("mail.example.com", 10), (mx.RecordData, mx.MxPriority));
            Assert.Equal(new[] { "8.8.8.8/Mx/False/1000", "8.8.8.8/Mx/False/1000", "9.9.9.9/Mx/False/1000", "1.1.1.1/Mx/False/1000" }, transport.Calls);
        }

        // DNSSEC: a validating resolver's ServFail, with keys when checking is disabled, is a bogus zone; keys with the
        // Authenticated Data flag are a validated one; no keys is unsigned.
        [Fact]
        public async Task DnssecStatusTellsBogusValidatedAndUnsignedZones()
        {
            var name = DomainName.Parse("example.com");
            var key = new DnsKeyRecord(name, RecordClass.INet, 300, DnsKeyFlags.Zone, 3, DnsSecAlgorithm.RsaSha256, new byte[] { 1, 2, 3, 4 });

            var bogus = new ExternalDnsResolver(new Transport { Answer = (s, t, cd) => cd ? Message(ReturnCode.NoError, false, key) : Message(ReturnCode.ServerFailure, false) }, new Settings());
            var validated = new ExternalDnsResolver(new Transport { Answer = (s, t, cd) => Message(ReturnCode.NoError, true, key) }, new Settings());
            var unsigned = new ExternalDnsResolver(new Transport { Answer = (s, t, cd) => Message(ReturnCode.NoError, false) }, new Settings());

            Assert.Equal(DnssecState.Bogus, (await bogus.GetDnssecStatusAsync("example.com")).State);
            Assert.Equal(DnssecState.SignedAndValidated, (await validated.GetDnssecStatusAsync("example.com")).State);
            Assert.Equal(DnssecState.Unsigned, (await unsigned.GetDnssecStatusAsync("example.com")).State);
        }

        // Two resolvers that name the same SRV target on different ports give different answers.
        [Fact]
        public async Task ComparedResolversDifferOnTheSrvPort()
        {
            var name = DomainName.Parse("_sip._tcp.example.com");
            var target = DomainName.Parse("sip.example.com");
            var transport = new Transport
            {
                Answer = (server, type, cd) => Message(ReturnCode.NoError, false,
                    new SrvRecord(name, 300, 10, 5, (ushort)(server.Address == "8.8.8.8" ? 5060 : 5061), target))
            };
            var resolver = new ExternalDnsResolver(transport, new Settings());

            ExternalDnsLookupResult result = await resolver.ResolveAsync("_sip._tcp.example.com", DnsRecordType.SRV, new ExternalDnsLookupOptions { CompareFirstTwo = true });

            Assert.True(result.Success);
            Assert.Equal("Resolvers 8.8.8.8 and 9.9.9.9 give different answers.", result.Error);
        }

        // Disabling a user resets the password to one that meets the organization's policy: its length and at least its
        // counts of upper-case letters, digits and symbols; no policy (maximum length 0) or a policy no password can meet
        // gives none.
        [Fact]
        public void DisablePasswordMeetsTheOrganizationPolicy()
        {
            var generator = new RandomPassword();
            var settings = new OrganizationPasswordSettings { MaximumLength = 12, UppercaseLettersCount = 3, NumbersCount = 2, SymbolsCount = 2 };

            string password = DisableUserOptionsPolicy.GeneratePassword(settings, generator);

            Assert.Equal(12, password.Length);
            Assert.True(password.Count(char.IsUpper) >= 3);
            Assert.True(password.Count(char.IsDigit) >= 2);
            Assert.True(password.Count(c => !char.IsLetterOrDigit(c)) >= 2);
            Assert.Null(DisableUserOptionsPolicy.GeneratePassword(new OrganizationPasswordSettings { MaximumLength = 0 }, generator));
            Assert.Null(DisableUserOptionsPolicy.GeneratePassword(new OrganizationPasswordSettings { MaximumLength = 4, UppercaseLettersCount = 3, NumbersCount = 2 }, generator));
        }
    }
}
