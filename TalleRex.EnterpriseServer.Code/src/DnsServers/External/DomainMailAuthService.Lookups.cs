using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// The live lookups of IDomainMailAuthService, through the external resolvers: SPF with its include tree, DMARC with
    /// the organisational-domain fallback, DKIM keys of the Microsoft 365 selectors and a given one, MX, the sender's PTR
    /// and DNSSEC. A record counts as Authenticated when the domain's zone is signed and validated.
    /// </summary>
    public partial class DomainMailAuthService : IDomainMailAuthService
    {
        /// <summary>The selectors Microsoft 365 signs with; a caller's selector is checked besides them.</summary>
        private static readonly string[] CommonDkimSelectors = { "selector1", "selector2" };

        /// <summary>SPF terms that cost a DNS lookup (RFC 7208 4.6.4).</summary>
        private static readonly string[] LookupTerms = { "include", "a", "mx", "ptr", "exists", "redirect" };

        private static readonly Regex Modifier = new Regex(@"^[A-Za-z][A-Za-z0-9\-_.]*=", RegexOptions.CultureInvariant);

        private readonly IExternalDnsResolver _resolver;
        private readonly IPublicSuffixList _publicSuffixList;

        public DomainMailAuthService(IExternalDnsResolver resolver, IPublicSuffixList publicSuffixList)
        {
            _resolver = resolver;
            _publicSuffixList = publicSuffixList;
        }

        public async Task<DomainMailAuthResult> GetDomainMailAuthAsync(string domain, string dkimSelector = null, string senderIp = null, CancellationToken cancellationToken = default)
        {
            DomainMailAuthResult result = await GetSpfAndMxAsync(domain, cancellationToken).ConfigureAwait(false);
            if (result.Domain.Length == 0)
            {
                return result;
            }

            result.Dmarc = await ReadDmarcAsync(result.Domain, cancellationToken).ConfigureAwait(false);

            string given = (dkimSelector ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            foreach (string selector in CommonDkimSelectors.Concat(given.Length > 0 ? new[] { given } : Array.Empty<string>()).Distinct())
            {
                result.Dkim.Add(await ReadDkimAsync(result.Domain, selector, cancellationToken).ConfigureAwait(false));
            }

            if (!string.IsNullOrWhiteSpace(senderIp))
            {
                result.SenderPtr = await ReadPtrAsync(senderIp.Trim(), result.Notes, cancellationToken).ConfigureAwait(false);
            }

            result.Dnssec = (await _resolver.GetDnssecStatusAsync(result.Domain, cancellationToken).ConfigureAwait(false)).State;
            bool authenticated = result.Dnssec == DnssecState.SignedAndValidated;
            result.Spf.Authenticated = authenticated && result.Spf.Record != null;
            result.Dmarc.Authenticated = authenticated && result.Dmarc.Record != null;
            result.MxAuthenticated = authenticated && result.MxHosts.Count > 0;
            foreach (DkimKeyEvaluation key in result.Dkim)
            {
                key.Authenticated = authenticated && key.Found;
            }

            if (result.Dnssec != DnssecState.SignedAndValidated)
            {
                result.Notes.Add($"DNSSEC state of {result.Domain}: {result.Dnssec}; the answers above could have been altered in transit.");
            }

            return result;
        }

        public async Task<DomainMailAuthResult> GetSpfAndMxAsync(string domain, CancellationToken cancellationToken = default)
        {
            var result = new DomainMailAuthResult { Domain = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant() };
            if (result.Domain.Length == 0)
            {
                result.Notes.Add("No domain was given.");
                return result;
            }

            result.Spf = await ReadSpfAsync(result.Domain, cancellationToken).ConfigureAwait(false);

            ExternalDnsLookupResult mx = await _resolver.ResolveAsync(result.Domain, DnsRecordType.MX, null, cancellationToken).ConfigureAwait(false);
            if (mx.Success)
            {
                result.MxHosts = mx.Records.OrderBy(r => r.MxPriority).Select(r => r.RecordData).Where(h => !string.IsNullOrEmpty(h)).ToList();
                if (result.MxHosts.Count == 0)
                {
                    result.Notes.Add($"{result.Domain} publishes no MX record.");
                }
            }
            else
            {
                result.Notes.Add($"The MX lookup for {result.Domain} failed: {mx.Error}");
            }

            return result;
        }

        public Task<SpfCheckResult> CheckSpfResultAsync(string domain, string senderIp, CancellationToken cancellationToken = default)
        {
            return new SpfCheckService(_resolver).CheckAsync(domain, senderIp, cancellationToken);
        }

        public async Task<DmarcAlignmentResult> CheckDmarcAlignmentAsync(string headerFrom, string mailFrom, string dkimDomain, string spfResult, string dkimResult, CancellationToken cancellationToken = default)
        {
            string fromDomain = DmarcAlignmentChecker.DomainOf(headerFrom);
            DmarcEvaluation dmarc = fromDomain.Length == 0
                ? new DmarcEvaluation { Error = "No header From domain was given." }
                : await ReadDmarcAsync(fromDomain, cancellationToken).ConfigureAwait(false);

            return DmarcAlignmentChecker.Evaluate(dmarc, headerFrom, mailFrom, dkimDomain, spfResult, dkimResult, OrganizationalDomain);
        }

        private (string OrganizationalDomain, bool UsedPublicSuffixList) OrganizationalDomain(string domain)
        {
            string organizational = _publicSuffixList.GetOrganizationalDomain(domain, out bool usedList);
            return (organizational, usedList);
        }

        // ---- SPF ---------------------------------------------------------------------------

        private async Task<SpfEvaluation> ReadSpfAsync(string domain, CancellationToken cancellationToken)
        {
            var spf = new SpfEvaluation();
            (List<string> records, string error) = await ReadTxtAsync(domain, "v=spf1", cancellationToken).ConfigureAwait(false);
            if (error != null)
            {
                spf.Error = error;
                return spf;
            }

            if (records.Count == 0)
            {
                spf.Error = $"{domain} publishes no SPF record.";
                return spf;
            }

            spf.Record = records[0];
            spf.MultipleRecords = records.Count > 1;
            if (spf.MultipleRecords)
            {
                spf.Error = $"{domain} publishes {records.Count} SPF records; receivers treat that as a permanent error (RFC 7208 4.5).";
            }

            List<string> terms = Terms(spf.Record);
            spf.Mechanisms = terms.Where(t => !Modifier.IsMatch(t)).ToList();
            string all = spf.Mechanisms.FirstOrDefault(t => string.Equals(t.TrimStart('+', '-', '~', '?'), "all", StringComparison.OrdinalIgnoreCase));
            spf.AllQualifier = all == null ? null : (all[0] == '-' || all[0] == '~' || all[0] == '?' || all[0] == '+' ? all.Substring(0, 1) : "+");

            var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { domain };
            spf.LookupCount = CountLookups(terms) + await WalkIncludesAsync(terms, 1, spf.Includes, visited, cancellationToken).ConfigureAwait(false);
            spf.LookupLimitExceeded = spf.LookupCount > SpfCheckService.LookupLimit;
            return spf;
        }

        /// <returns>The lookups the included and redirected records spend, their own terms counted.</returns>
        private async Task<int> WalkIncludesAsync(List<string> terms, int depth, List<SpfInclude> includes, HashSet<string> visited, CancellationToken cancellationToken)
        {
            int lookups = 0;
            foreach (string target in terms.Select(Target).Where(t => t != null))
            {
                var include = new SpfInclude { Domain = target, Depth = depth };
                includes.Add(include);
                if (!visited.Add(target))
                {
                    include.Error = $"{target} is already part of this record's tree (a loop).";
                    continue;
                }

                if (depth > 10)
                {
                    include.Error = "Nested too deep; receivers stop before this level.";
                    continue;
                }

                (List<string> records, string error) = await ReadTxtAsync(target, "v=spf1", cancellationToken).ConfigureAwait(false);
                if (error != null || records.Count != 1)
                {
                    include.Error = error ?? (records.Count == 0 ? $"{target} publishes no SPF record." : $"{target} publishes {records.Count} SPF records.");
                    continue;
                }

                include.Record = records[0];
                List<string> inner = Terms(include.Record);
                lookups += CountLookups(inner) + await WalkIncludesAsync(inner, depth + 1, includes, visited, cancellationToken).ConfigureAwait(false);
            }

            return lookups;
        }

        /// <summary>The domain of an include: mechanism or a redirect= modifier; null for any other term or one with macros.</summary>
        private static string Target(string term)
        {
            string body = term.TrimStart('+', '-', '~', '?');
            string value = body.StartsWith("include:", StringComparison.OrdinalIgnoreCase) ? body.Substring(8)
                : term.StartsWith("redirect=", StringComparison.OrdinalIgnoreCase) ? term.Substring(9)
                : null;
            value = value?.Trim().TrimEnd('.').ToLowerInvariant();
            return string.IsNullOrEmpty(value) || value.Contains('%') ? null : value;
        }

        private static int CountLookups(List<string> terms)
        {
            return terms.Count(t =>
            {
                string name = new string(t.TrimStart('+', '-', '~', '?').TakeWhile(c => c != ':' && c != '/' && c != '=').ToArray());
                return LookupTerms.Contains(name, StringComparer.OrdinalIgnoreCase);
            });
        }

        private static List<string> Terms(string record)
        {
            return record.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToList();
        }

        // ---- DMARC -------------------------------------------------------------------------

        /// <summary>The record at _dmarc.domain, else at the organisational domain's (RFC 7489 6.6.3).</summary>
        private async Task<DmarcEvaluation> ReadDmarcAsync(string domain, CancellationToken cancellationToken)
        {
            var dmarc = new DmarcEvaluation();
            var names = new List<string> { "_dmarc." + domain };
            string organizational = OrganizationalDomain(domain).OrganizationalDomain;
            if (!string.IsNullOrEmpty(organizational) && !string.Equals(organizational, domain, StringComparison.OrdinalIgnoreCase))
            {
                names.Add("_dmarc." + organizational);
            }

            foreach (string name in names)
            {
                (List<string> records, string error) = await ReadTxtAsync(name, "v=DMARC1", cancellationToken).ConfigureAwait(false);
                if (error != null)
                {
                    dmarc.Error = error;
                    return dmarc;
                }

                if (records.Count == 0)
                {
                    continue;
                }

                if (records.Count > 1)
                {
                    dmarc.Error = $"{name} publishes {records.Count} DMARC records, so receivers apply none of them.";
                    return dmarc;
                }

                dmarc.Record = records[0];
                dmarc.FoundAt = name;
                Dictionary<string, string> tags = Tags(dmarc.Record);
                dmarc.Policy = Tag(tags, "p");
                dmarc.SubdomainPolicy = Tag(tags, "sp");
                dmarc.Rua = Tag(tags, "rua");
                dmarc.Ruf = Tag(tags, "ruf");
                dmarc.AlignmentDkim = Tag(tags, "adkim") ?? dmarc.AlignmentDkim;
                dmarc.AlignmentSpf = Tag(tags, "aspf") ?? dmarc.AlignmentSpf;
                if (int.TryParse(Tag(tags, "pct"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int percent))
                {
                    dmarc.Percent = Math.Clamp(percent, 0, 100);
                }

                return dmarc;
            }

            return dmarc;
        }

        // ---- DKIM, PTR ---------------------------------------------------------------------

        private async Task<DkimKeyEvaluation> ReadDkimAsync(string domain, string selector, CancellationToken cancellationToken)
        {
            var key = new DkimKeyEvaluation { Selector = selector, Name = selector + "._domainkey." + domain };

            ExternalDnsLookupResult cname = await _resolver.ResolveAsync(key.Name, DnsRecordType.CNAME, null, cancellationToken).ConfigureAwait(false);
            key.CnameTarget = cname.Success ? cname.Records.Select(r => r.RecordData).FirstOrDefault(t => !string.IsNullOrEmpty(t)) : null;

            (List<string> records, string _) = await ReadTxtAsync(key.Name, null, cancellationToken).ConfigureAwait(false);
            string record = records.FirstOrDefault(r => Tags(r).ContainsKey("p"));
            if (record == null)
            {
                return key;
            }

            Dictionary<string, string> tags = Tags(record);
            key.Found = true;
            key.KeyType = Tag(tags, "k") ?? "rsa";
            key.Revoked = string.IsNullOrEmpty(Tag(tags, "p"));
            return key;
        }

        private async Task<PtrEvaluation> ReadPtrAsync(string senderIp, List<string> notes, CancellationToken cancellationToken)
        {
            var ptr = new PtrEvaluation { IpAddress = senderIp };
            if (!IPAddress.TryParse(senderIp, out IPAddress ip))
            {
                notes.Add($"'{senderIp}' is not an IP address, so no PTR was looked up.");
                return ptr;
            }

            ExternalDnsLookupResult reverse = await _resolver.ResolvePtrAsync(ip, cancellationToken).ConfigureAwait(false);
            if (!reverse.Success)
            {
                notes.Add($"The PTR lookup for {senderIp} failed: {reverse.Error}");
                return ptr;
            }

            ptr.PtrNames = reverse.Records.Select(r => r.RecordData).Where(n => !string.IsNullOrEmpty(n)).ToList();
            DnsRecordType forward = ip.AddressFamily == global::System.Net.Sockets.AddressFamily.InterNetworkV6 ? DnsRecordType.AAAA : DnsRecordType.A;
            foreach (string name in ptr.PtrNames)
            {
                ExternalDnsLookupResult back = await _resolver.ResolveAsync(name, forward, null, cancellationToken).ConfigureAwait(false);
                if (back.Success && back.Records.Any(r => IPAddress.TryParse(r.RecordData, out IPAddress a) && a.Equals(ip)))
                {
                    ptr.ForwardConfirmed = true;
                    break;
                }
            }

            return ptr;
        }

        // ---- TXT helpers -------------------------------------------------------------------

        /// <returns>The TXT strings at name (those starting with the version tag when one is given), or the lookup's error.</returns>
        private async Task<(List<string> Records, string Error)> ReadTxtAsync(string name, string version, CancellationToken cancellationToken)
        {
            ExternalDnsLookupResult lookup = await _resolver.ResolveAsync(name, DnsRecordType.TXT, null, cancellationToken).ConfigureAwait(false);
            if (!lookup.Success)
            {
                return (new List<string>(), $"The TXT lookup for {name} failed: {lookup.Error}");
            }

            List<string> records = lookup.Records.Select(r => (r.RecordData ?? string.Empty).Trim())
                .Where(r => version == null || r.Equals(version, StringComparison.OrdinalIgnoreCase)
                    || r.StartsWith(version + " ", StringComparison.OrdinalIgnoreCase) || r.StartsWith(version + ";", StringComparison.OrdinalIgnoreCase))
                .ToList();
            return (records, null);
        }

        /// <summary>The tag=value pairs of a DMARC or DKIM record, names lower-cased.</summary>
        private static Dictionary<string, string> Tags(string record)
        {
            var tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in record.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0)
                {
                    tags[part.Substring(0, equals).Trim().ToLowerInvariant()] = part.Substring(equals + 1).Trim();
                }
            }

            return tags;
        }

        private static string Tag(Dictionary<string, string> tags, string name)
        {
            return tags.TryGetValue(name, out string value) && value.Length > 0 ? value : null;
        }
    }
}
