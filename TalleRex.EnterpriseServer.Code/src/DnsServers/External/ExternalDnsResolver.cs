using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// Looks names up at the public resolvers of the domain policy (IExternalDnsSettingsProvider), through
    /// IDnsQueryTransport: each resolver in turn, each tried 1 + Retries times with the policy's timeout, until one
    /// answers. An answer (NoError or NxDomain) is a success; a resolver that fails, refuses or times out hands on to
    /// the next one.
    /// </summary>
    public sealed class ExternalDnsResolver : IExternalDnsResolver
    {
        private readonly IDnsQueryTransport _transport;
        private readonly IExternalDnsSettingsProvider _settings;

        public ExternalDnsResolver(IDnsQueryTransport transport, IExternalDnsSettingsProvider settings)
        {
            _transport = transport;
            _settings = settings;
        }

        public IReadOnlyList<ExternalDnsResolverEndpoint> Resolvers => _settings.Get().Resolvers;

        public async Task<ExternalDnsLookupResult> ResolveAsync(string name, DnsRecordType recordType, ExternalDnsLookupOptions options = null, CancellationToken cancellationToken = default)
        {
            RecordType? queryType = DnsRecordMapper.ToQueryType(recordType);
            if (queryType == null)
            {
                return new ExternalDnsLookupResult { Success = false, Error = $"Record type {recordType} cannot be looked up." };
            }

            DomainName domainName;
            try
            {
                domainName = DomainName.Parse((name ?? string.Empty).Trim());
            }
            catch (Exception ex)
            {
                return new ExternalDnsLookupResult { Success = false, Error = $"'{name}' is not a valid domain name: {ex.Message}" };
            }

            return await LookupAsync(domainName, queryType.Value, options, cancellationToken).ConfigureAwait(false);
        }

        public ExternalDnsLookupResult Resolve(string name, DnsRecordType recordType, ExternalDnsLookupOptions options = null)
        {
            return ResolveAsync(name, recordType, options).GetAwaiter().GetResult();
        }

        public async Task<IReadOnlyList<ExternalDnsLookupResult>> ResolveManyAsync(string name, IEnumerable<DnsRecordType> recordTypes, CancellationToken cancellationToken = default)
        {
            var lookups = (recordTypes ?? Enumerable.Empty<DnsRecordType>()).Select(type => ResolveAsync(name, type, null, cancellationToken));
            return await Task.WhenAll(lookups).ConfigureAwait(false);
        }

        public async Task<ExternalDnsLookupResult> ResolvePtrAsync(IPAddress address, CancellationToken cancellationToken = default)
        {
            if (address == null)
            {
                return new ExternalDnsLookupResult { Success = false, Error = "No address to look up." };
            }

            return await LookupAsync(address.GetReverseLookupDomain(), RecordType.Ptr, null, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks for the zone's DNSKEY records with the DNSSEC OK bit. No keys: Unsigned. Keys with the resolver's
        /// Authenticated Data flag: SignedAndValidated; without it: SignedNotValidated. A validating resolver answers
        /// ServFail for a zone whose signatures do not check out; when the same query with Checking Disabled then
        /// returns keys, the zone is Bogus. No answer at all: Unknown.
        /// </summary>
        public async Task<DnssecStatusResult> GetDnssecStatusAsync(string domain, CancellationToken cancellationToken = default)
        {
            var status = new DnssecStatusResult { Domain = domain, State = DnssecState.Unknown };

            DomainName domainName;
            try
            {
                domainName = DomainName.Parse((domain ?? string.Empty).Trim());
            }
            catch (Exception)
            {
                return status;
            }

            var settings = _settings.Get();
            foreach (var server in settings.Resolvers)
            {
                var response = await QueryAsync(server, domainName, RecordType.DnsKey, false, settings, cancellationToken).ConfigureAwait(false);
                if (response == null || response.ReturnCode == ReturnCode.Refused)
                {
                    continue;
                }

                status.Resolver = server.ToString();

                if (response.ReturnCode == ReturnCode.ServerFailure)
                {
                    var unchecked_ = await QueryAsync(server, domainName, RecordType.DnsKey, true, settings, cancellationToken).ConfigureAwait(false);
                    if (unchecked_ != null && unchecked_.ReturnCode == ReturnCode.NoError && HasKeys(unchecked_))
                    {
                        status.State = DnssecState.Bogus;
                        return status;
                    }

                    continue;
                }

                if (response.ReturnCode != ReturnCode.NoError || !HasKeys(response))
                {
                    status.State = DnssecState.Unsigned;
                }
                else
                {
                    status.State = response.IsAuthenticData ? DnssecState.SignedAndValidated : DnssecState.SignedNotValidated;
                }

                return status;
            }

            status.Resolver = null;
            return status;
        }

        private static bool HasKeys(DnsMessage response)
        {
            return response.AnswerRecords.Any(record => record.RecordType == RecordType.DnsKey);
        }

        private async Task<ExternalDnsLookupResult> LookupAsync(DomainName name, RecordType type, ExternalDnsLookupOptions options, CancellationToken cancellationToken)
        {
            var settings = _settings.Get();
            var checkingDisabled = options?.CheckingDisabled ?? false;
            IReadOnlyList<ExternalDnsResolverEndpoint> servers = options?.Server != null
                ? new[] { options.Server }
                : settings.Resolvers;

            if (servers.Count == 0)
            {
                return new ExternalDnsLookupResult { Success = false, Error = "No external DNS resolver is configured." };
            }

            var stopwatch = Stopwatch.StartNew();
            var errors = new List<string>();
            ExternalDnsLookupResult first = null;
            var index = 0;

            for (; index < servers.Count; index++)
            {
                first = await AnswerAsync(servers[index], name, type, checkingDisabled, settings, errors, cancellationToken).ConfigureAwait(false);
                if (first != null)
                {
                    break;
                }
            }

            if (first == null)
            {
                return new ExternalDnsLookupResult
                {
                    Success = false,
                    Error = string.Join(" ", errors),
                    ElapsedMs = stopwatch.ElapsedMilliseconds
                };
            }

            // The second resolver's view, when asked for: a disagreement is reported in Error, the first answer stands.
            if (options != null && options.CompareFirstTwo && options.Server == null && index + 1 < servers.Count)
            {
                var second = await AnswerAsync(servers[index + 1], name, type, checkingDisabled, settings, errors, cancellationToken).ConfigureAwait(false);
                if (second != null && (first.ReturnCode != second.ReturnCode || !DnsRecordMapper.SameAnswer(first.Records, second.Records)))
                {
                    first.Error = $"Resolvers {first.Resolver} and {second.Resolver} give different answers.";
                }
            }

            first.ElapsedMs = stopwatch.ElapsedMilliseconds;
            return first;
        }

        /// <returns>The resolver's answer, or null (with the reason added to errors) when it gave none.</returns>
        private async Task<ExternalDnsLookupResult> AnswerAsync(ExternalDnsResolverEndpoint server, DomainName name, RecordType type, bool checkingDisabled,
            ExternalDnsSettings settings, List<string> errors, CancellationToken cancellationToken)
        {
            var response = await QueryAsync(server, name, type, checkingDisabled, settings, cancellationToken).ConfigureAwait(false);
            if (response == null)
            {
                errors.Add($"{server} did not answer.");
                return null;
            }

            if (response.ReturnCode != ReturnCode.NoError && response.ReturnCode != ReturnCode.NxDomain)
            {
                errors.Add($"{server} answered {response.ReturnCode}.");
                return null;
            }

            return new ExternalDnsLookupResult
            {
                Success = true,
                ReturnCode = response.ReturnCode.ToString(),
                Resolver = server.ToString(),
                // Only the records of the type asked for: a CNAME chain in the answer is not the data itself.
                Records = response.AnswerRecords.Where(record => record.RecordType == type).Select(DnsRecordMapper.Map).ToList()
            };
        }

        private async Task<DnsMessage> QueryAsync(ExternalDnsResolverEndpoint server, DomainName name, RecordType type, bool checkingDisabled,
            ExternalDnsSettings settings, CancellationToken cancellationToken)
        {
            for (var attempt = 0; attempt <= settings.Retries; attempt++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    var response = await _transport.QueryAsync(server, name, type, checkingDisabled, settings.TimeoutMs, cancellationToken).ConfigureAwait(false);
                    if (response != null)
                    {
                        return response;
                    }
                }
                catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                catch (Exception)
                {
                    // A transport error counts as no answer from this try.
                }
            }

            return null;
        }
    }
}
