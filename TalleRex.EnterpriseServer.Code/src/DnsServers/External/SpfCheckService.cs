#nullable disable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// An implementation of RFC 7208, SPF, for the 'check SPF' tool, which answers the
    /// question a recipient's mail server would ask: is this IP allowed to send mail for
    /// this domain?
    /// </summary>
    /// <remarks>
    /// <para>
    /// The body of a record is evaluated in order and stops at the first matching mechanism;
    /// <c>redirect=</c> is followed only when nothing in the body matched. Unknown modifiers,
    /// and <c>exp=</c>, are ignored. The DNS-querying terms of one check are capped at
    /// <see cref="LookupLimit"/> and the lookups that return no data at
    /// <see cref="VoidLookupLimit"/>, both counted across every record the check visits.
    /// </para>
    /// <para>
    /// A domain that does not exist or publishes no SPF record gives 'none', a failed lookup
    /// gives 'temperror', and a malformed record, more than one SPF record or an exceeded
    /// limit gives 'permerror'. Nothing is cached. Internationalised names are expected in
    /// their stored form – A-label, lower case.
    /// </para>
    /// </remarks>
    public sealed class SpfCheckService
    {
        /// <summary>The DNS-querying terms a check may spend, before the record is broken – RFC 7208 4.6.4.</summary>
        /// <remarks>
        /// Counted once, globally, across the record and all the records it points at. A term
        /// is the unit of work, not the query: a single MX term may resolve many hosts, and
        /// all of that is one term – RFC 7208 5.4, 5.6 and 4.6.4.
        /// </remarks>
        public const int LookupLimit = 10;

        /// <summary>Lookups that found nothing, before the record is broken – RFC 7208 4.6.4.</summary>
        /// <remarks>See the comment on <see cref="LookupLimit"/>; the two limits are separate and both apply.</remarks>
        public const int VoidLookupLimit = 2;

        /// <summary>The most MX hosts an <c>mx</c> term may resolve – RFC 7208 4.6.4.</summary>
        private const int MaxMxOrPtrNames = 10;

        /// <summary>How deep an include and redirect chain may run before it is treated as broken.</summary>
        private const int MaxDepth = 12;

        /// <summary>
        /// All DNS queries go through this resolver, and nothing is cached between or within
        /// checks.
        /// </summary>
        private readonly IExternalDnsResolver _resolver;

        public SpfCheckService(IExternalDnsResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>
        /// The <c>check_host</c> algorithm – RFC 7208 4 and 4.1. Result is 'pass', 'fail',
        /// 'softfail', 'neutral', 'none', 'temperror' or 'permerror', or
        /// 'invalid-input' when the inputs are not usable at all.
        /// </summary>
        public async Task<SpfCheckResult> CheckAsync(
            string domain,
            string senderIp,
            CancellationToken cancellationToken = default)
        {
            // The domain is trimmed, lower-cased and stripped of a trailing root dot before
            // anything else, so "Example.COM." and "example.com" check and report alike.
            string checkedDomain = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            var result = new SpfCheckResult { Domain = checkedDomain, SenderIp = (senderIp ?? string.Empty).Trim() };

            if (!IPAddress.TryParse(result.SenderIp, out var ip))
            {
                return Invalid(result, $"'{senderIp}' is not an IP address.");
            }

            if (ip.IsIPv4MappedToIPv6)
            {
                ip = ip.MapToIPv4();
            }

            // The reported sender is the normalised form, not the text that was passed in.
            result.SenderIp = ip.ToString();

            if (!IsValidDomain(checkedDomain))
            {
                return Invalid(result, $"'{domain}' is not a fully qualified domain name.");
            }

            // The sender domain used by the macros is the checked domain itself, because only a
            // domain and an address are given.
            var state = new State(ip, checkedDomain);
            // Evaluation starts at depth 0. Each include and redirect adds one level.
            Outcome outcome = await CheckHostAsync(checkedDomain, 0, state, cancellationToken).ConfigureAwait(false);

            result.Result = outcome.Result;
            result.MatchedMechanism = outcome.Mechanism;
            result.MatchedDomain = outcome.MatchedDomain;
            result.Record = state.TopRecord;
            result.LookupCount = state.Lookups;
            result.VoidLookupCount = state.VoidLookups;
            result.Trace = state.Trace;
            result.Explanation = Explain(result, outcome);

            return result;
        }

        /// <summary>RFC 7208 4.3 and 4.5: fetch and parse the SPF record of a domain, then evaluate it.</summary>
        private async Task<Outcome> CheckHostAsync(string domain, int depth, State state, CancellationToken ct)
        {
            // Depth starts at 0, so a chain of 12 include or redirect hops is allowed and the 13th
            // is refused. This also ends loops, such as a record that includes itself, that the
            // lookup limit has not already stopped.
            if (depth > MaxDepth)
            {
                return Outcome.Of("permerror", $"Nested more than {MaxDepth} levels deep at {domain}.");
            }

            // RFC 7208 4.3: the record is the TXT record that begins with the SPF version.
            ExternalDnsLookupResult lookup =
                await _resolver.ResolveAsync(domain, DnsRecordType.TXT, null, ct).ConfigureAwait(false);

            // A record that does not exist and one whose servers did not answer are not the
            // same answer, and an include: cannot be treated as a permanent pass when an
            // intermittent DNS fault is in the way – the transient/permanent split of
            // RFC 7208 2.4 and the ERRORS of 5.2 and 5.5.
            if (!lookup.Success)
            {
                state.Trace.Add($"{domain}: TXT lookup failed ({lookup.Error})");
                return Outcome.Of("temperror", $"The TXT lookup for {domain} failed: {lookup.Error}");
            }

            // The return code is compared as text, and a non-existent domain ends the check with
            // 'none' rather than an error. When used for an include, the caller turns this into
            // permerror.
            if (string.Equals(lookup.ReturnCode, "NxDomain", StringComparison.OrdinalIgnoreCase))
            {
                state.Trace.Add($"{domain}: no such domain");

                return Outcome.Of("none", $"{domain} does not exist."); // RFC 7208 2.4 and 5.2
            }

            // TXT strings that are not SPF, such as verification tokens, are dropped before
            // counting, so they never cause the multiple-records error.
            var records = lookup.Records.Select(r => r.RecordData).Where(IsSpfRecord).ToList();

            // Multiple SPF records are an error – RFC 7208 4.5.
            if (records.Count == 0)
            {
                state.Trace.Add($"{domain}: no SPF record");

                return Outcome.Of("none", $"{domain} publishes no SPF record."); // RFC 7208 5.1
            }

            if (records.Count > 1)
            {
                state.Trace.Add($"{domain}: {records.Count} SPF records published");
                return Outcome.Of("permerror", $"{domain} publishes more than one SPF record (RFC 7208 4.5).");
            }

            string record = records[0];
            // Only the queried domain's own record is reported as the record. Included and
            // redirected records appear in the trace only.
            if (depth == 0)
            {
                state.TopRecord = record;
            }

            state.Trace.Add($"{domain}: {record}");

            if (!TryParse(record, out List<Term> terms, out string redirect, out string parseError))
            {
                state.Trace.Add($"{domain}: {parseError}");
                return Outcome.Of("permerror", $"The SPF record of {domain} is malformed: {parseError}");
            }

            // RFC 7208 4.6: the body is evaluated in order and stops at the first match.
            // redirect= is held back until the body has been walked and nothing in it has
            // matched, so a record with a matching 'all' never redirects.
            foreach (Term term in terms)
            {
                Match match = await MatchAsync(term, domain, depth, state, ct).ConfigureAwait(false);
                if (match.Error != null)
                {
                    return match.Error;
                }

                if (!match.IsMatch)
                {
                    continue;
                }

                // An absent qualifier is parsed as '+', so the default arm is a pass.
                string result = term.Qualifier switch
                {
                    '-' => "fail",
                    '~' => "softfail",
                    '?' => "neutral",
                    _ => "pass"
                };

                // Via is set only by an include that passed, so the trace shows which mechanism in
                // which included record allowed the address.
                string description = match.Via == null ? term.Text : $"{term.Text} ({match.Via})";
                state.Trace.Add($"{domain}: {description} matched, result {result}");

                return new Outcome(result, description, domain, null);
            }

            // No mechanism matched, and 'all' is the only way a record can name a default,
            // because an absent or unrecognised default is Neutral – RFC 7208 4.7 and 5.
            if (redirect != null)
            {
                // The redirect spends one lookup before its target is expanded, so a redirect that
                // fails expansion has still used up budget.
                if (!state.TryCountLookup(out Outcome overLimit))
                {
                    return overLimit;
                }

                string expanded = ExpandDomain(redirect, domain, state, out string macroError);
                if (expanded == null)
                {
                    return Outcome.Of("permerror", $"The redirect target of {domain} is invalid: {macroError}");
                }

                state.Trace.Add($"{domain}: redirect={expanded}");
                Outcome outcome = await CheckHostAsync(expanded, depth + 1, state, ct).ConfigureAwait(false);

                // A redirect at a record with no SPF record is an error – RFC 7208 6.1.
                return outcome.Result == "none"
                    ? Outcome.Of("permerror", $"{domain} redirects to {expanded}, which publishes no SPF record.")
                    : outcome;
            }

            state.Trace.Add($"{domain}: no mechanism matched and no redirect, default result neutral");
            return Outcome.Of("neutral", $"No mechanism in the SPF record of {domain} matched {state.Ip}.");
        }

        /// <summary>
        /// Evaluates one mechanism – RFC 7208 5.1 to 5.7.
        /// </summary>
        /// <remarks>
        /// <c>include</c>, <c>a</c>, <c>mx</c>, <c>ptr</c> and <c>exists</c> probe the DNS, and
        /// each of them is counted against the one global budget of <see cref="LookupLimit"/>
        /// – 4.6.4 – so the eleventh such term of a check ends it in a permerror. <c>all</c>,
        /// <c>ip4</c> and <c>ip6</c> never reach <see cref="State.TryCountLookup"/>.
        /// </remarks>
        private async Task<Match> MatchAsync(Term term, string domain, int depth, State state, CancellationToken ct)
        {
            switch (term.Name)
            {
                case "all":
                    return Match.Hit(); // RFC 7208 5.1 'all'.

                case "ip4":
                    // A malformed ip4 was already rejected when the record was parsed.
                    return state.Ip.AddressFamily == AddressFamily.InterNetwork &&
                           InCidr(state.Ip, term.Address, term.Cidr4)
                        ? Match.Hit()
                        : Match.Miss();

                case "ip6":
                    return state.Ip.AddressFamily == AddressFamily.InterNetworkV6 &&
                           InCidr(state.Ip, term.Address, term.Cidr6)
                        ? Match.Hit()
                        : Match.Miss();

                case "include":
                    {
                        if (!state.TryCountLookup(out Outcome overLimit))
                        {
                            return Match.Fail(overLimit); // RFC 7208 4.6.4
                        }

                        string expanded = ExpandDomain(term.DomainSpec, domain, state, out string macroError);
                        if (expanded == null)
                        {
                            return Match.Fail(Outcome.Of("permerror", $"{term.Text} in {domain}: {macroError}"));
                        }

                        Outcome outcome = await CheckHostAsync(expanded, depth + 1, state, ct).ConfigureAwait(false);

                        switch (outcome.Result)
                        {
                            case "pass": // the only result that carries across – RFC 7208 5.2 and 5.3.
                                // The inner mechanism and domain travel up as Via, and the outer
                                // term is reported as the match.
                                return new Match { IsMatch = true, Via = $"{outcome.Mechanism} in {outcome.MatchedDomain}" };

                            case "fail":
                            case "softfail":
                            case "neutral":
                                return Match.Miss(); // 5.2: the term simply does not match.

                            case "temperror":
                                return Match.Fail(outcome);

                            case "none":
                                // 5.2: an include that finds no SPF record ends the whole
                                // evaluation in a permerror.
                                return Match.Fail(Outcome.Of("permerror", $"{term.Text} in {domain} points to {expanded}, which publishes no SPF record."));

                            default:
                                // permerror carries across unchanged (5.2).
                                return Match.Fail(outcome);
                        }
                    }

                case "ptr":
                case "a":
                case "mx":
                case "exists":
                    {
                        if (!state.TryCountLookup(out Outcome overLimit))
                        {
                            return Match.Fail(overLimit);
                        }

                        // Without a domain-spec, the term applies to the domain whose record is
                        // being evaluated, which is not necessarily the domain that was asked
                        // about.
                        string target = term.DomainSpec == null ? domain : ExpandDomain(term.DomainSpec, domain, state, out string macroError);
                        if (target == null)
                        {
                            return Match.Fail(Outcome.Of("permerror", $"{term.Text} in {domain}: invalid domain-spec."));
                        }

                        return term.Name switch // RFC 7208 5.3 to 5.7.
                        {
                            "a" => await MatchAddressAsync(target, term, state, ct).ConfigureAwait(false),
                            "mx" => await MatchMxAsync(target, term, state, ct).ConfigureAwait(false),
                            "exists" => await MatchExistsAsync(target, state, ct).ConfigureAwait(false),
                            _ => await MatchPtrAsync(target, state, ct).ConfigureAwait(false),
                        };
                    }
            }

            // Unreachable: every name the parser accepts has a case above.
            return Match.Fail(Outcome.Of("permerror", $"Unknown mechanism '{term.Name}'."));
        }

        /// <summary>
        /// RFC 7208 5.4: <c>a</c> matches when the target host has the same address as the
        /// client.
        /// </summary>
        /// <remarks>
        /// A lookup that returns no address is counted against the separate budget of
        /// <see cref="VoidLookupLimit"/> – RFC 7208 4.6.4.
        /// </remarks>
        private async Task<Match> MatchAddressAsync(string target, Term term, State state, CancellationToken ct)
        {
            Addresses found = await ResolveAddressesAsync(target, state, ct).ConfigureAwait(false);
            if (found.Error != null)
            {
                return Match.Fail(found.Error);
            }

            return found.Ips.Any(a => InCidr(state.Ip, a, state.Ip.AddressFamily == AddressFamily.InterNetwork ? term.Cidr4 : term.Cidr6))
                ? Match.Hit()
                : Match.Miss();
        }

        /// <summary>RFC 7208 5.5: <c>mx</c> matches when an MX host is the client address.</summary>
        private async Task<Match> MatchMxAsync(string target, Term term, State state, CancellationToken ct)
        {
            var mx = await _resolver.ResolveAsync(target, DnsRecordType.MX, null, ct).ConfigureAwait(false);
            if (!mx.Success)
            {
                return Match.Fail(Outcome.Of("temperror", $"The MX lookup for {target} failed: {mx.Error}"));
            }

            // Hosts are tried in MX priority order and the first host with a matching address
            // wins. Empty host data is dropped before the count of ten is checked.
            var hosts = mx.Records.OrderBy(r => r.MxPriority).Select(r => r.RecordData).Where(h => !String.IsNullOrEmpty(h)).ToList();

            // A target that has no MX host counts as a void look-up; a record naming more
            // than ten hosts is a malformed record, not an answer – RFC 7208 4.6.4.
            if (hosts.Count == 0)
            {
                // An MX answer with no usable hosts uses up one of the void lookups.
                if (!state.TryCountVoid(out Outcome overLimit))
                {
                    return Match.Fail(overLimit);
                }

                return Match.Miss();
            }

            if (hosts.Count > MaxMxOrPtrNames)
            {
                return Match.Fail(Outcome.Of("permerror", $"{target} has {hosts.Count} MX hosts; RFC 7208 allows at most {MaxMxOrPtrNames}."));
            }

            foreach (string host in hosts)
            {
                // RFC 7208 5.5: each MX host's addresses are looked up by its own host name;
                // a host without addresses is not counted as a void look-up.
                Addresses addresses = await ResolveAddressesAsync(host, state, ct, countVoid: false).ConfigureAwait(false);
                if (addresses.Error != null)
                {
                    return Match.Fail(addresses.Error);
                }

                // The CIDR length that applies depends on the client's family, so "mx/24//64" uses
                // 24 for an IPv4 client and 64 for an IPv6 one.
                if (addresses.Ips.Any(a => InCidr(state.Ip, a, state.Ip.AddressFamily == AddressFamily.InterNetwork ? term.Cidr4 : term.Cidr6)))
                {
                    return Match.Hit();
                }
            }

            return Match.Miss();
        }

        /// <summary>RFC 7208 5.7: <c>exists</c> matches when the target resolves at all.</summary>
        private async Task<Match> MatchExistsAsync(string target, State state, CancellationToken ct)
        {
            // 'Regardless of whether the domain name matches one of the "A" RRs returned'
            // – RFC 7208 5.7 – so the only question is whether any A RR comes back at all.
            var a = await _resolver.ResolveAsync(target, DnsRecordType.A, null, ct).ConfigureAwait(false);
            if (!a.Success)
            {
                return Match.Fail(Outcome.Of("temperror", $"The A lookup for {target} failed: {a.Error}"));
            }

            if (a.Records.Count > 0)
            {
                return Match.Hit();
            }

            return state.TryCountVoid(out Outcome overLimit) ? Match.Miss() : Match.Fail(overLimit);
        }

        /// <summary>RFC 7208 5.5: <c>ptr</c> validates the client's reverse name against its forward.</summary>
        private async Task<Match> MatchPtrAsync(string target, State state, CancellationToken ct)
        {
            var names = await _resolver.ResolvePtrAsync(state.Ip, ct).ConfigureAwait(false);

            // A failed reverse lookup makes the term simply not match.
            if (!names.Success)
            {
                return Match.Miss();
            }

            var recordType = state.Ip.AddressFamily == AddressFamily.InterNetworkV6 ? DnsRecordType.AAAA : DnsRecordType.A;
            // At most ten reverse names are checked, in the order the resolver returned them.
            foreach (string name in names.Records.Select(r => r.RecordData.ToLowerInvariant()).Take(MaxMxOrPtrNames))
            {
                var forward = await _resolver.ResolveAsync(name, recordType, null, ct).ConfigureAwait(false);
                bool stillTheClient = forward.Success &&
                                      forward.Records.Any(r => IPAddress.TryParse(r.RecordData, out var a) && a.Equals(state.Ip));

                if (!stillTheClient)
                {
                    continue;
                }

                // "Does the name belong to target" is a label comparison, not a substring
                // test, so a name that merely ends in the same letters does not match.
                if (name == target || name.EndsWith("." + target, StringComparison.Ordinal))
                {
                    return Match.Hit();
                }
            }

            return Match.Miss();
        }

        /// <summary>
        /// Resolves a name's addresses in the address family of <see cref="State.Ip"/> – RFC 7208
        /// 5.4's "get the IP addresses with A or AAAA RRs" – and records a void look-up when
        /// there are none, which is what RFC 7208 4.6.4 defines a void look-up to be: a
        /// response with a zero-count answer section.
        /// </summary>
        private async Task<Addresses> ResolveAddressesAsync(string name, State state, CancellationToken ct, bool countVoid = true)
        {
            var found = new Addresses();

            // Only the record type of the client's family is asked for. An IPv4 client never
            // triggers an AAAA lookup, and vice versa.
            var type = state.Ip.AddressFamily == AddressFamily.InterNetworkV6 ? DnsRecordType.AAAA : DnsRecordType.A;
            var lookup = await _resolver.ResolveAsync(name, type, null, ct).ConfigureAwait(false);
            if (!lookup.Success)
            {
                found.Error = Outcome.Of("temperror", $"The {type} lookup for {name} failed: {lookup.Error}");
                return found;
            }

            foreach (DnsRecord r in lookup.Records)
            {
                if (IPAddress.TryParse(r.RecordData, out IPAddress ip))
                {
                    // Mapped addresses in answers are unmapped so that they compare equal to an
                    // IPv4 client.
                    found.Ips.Add(ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip);
                }
            }

            // countVoid is false for MX hosts, so an MX host without addresses is skipped without
            // touching the void budget.
            if (found.Ips.Count == 0 && countVoid && !state.TryCountVoid(out Outcome overLimit))
            {
                found.Error = overLimit;
            }

            return found;
        }

        // ---------------------------------------------------------------------
        // Parsing
        // ---------------------------------------------------------------------

        /// <summary>
        /// Parses the record's character strings into its terms and its redirect modifier –
        /// RFC 7208 3.1. The first string is always exactly the version tag (4.3), so a
        /// <c>v=spf1</c> appearing as a later term cannot be confused with it.
        /// </summary>
        /// <remarks>
        /// A modifier is recognised by <c>name=</c> with a letter at the start of the name –
        /// RFC 7208 6. Modifiers other than <c>redirect</c> are skipped wherever they stand;
        /// an empty <c>redirect</c> or <c>exp</c>, and a second <c>redirect</c>, are syntax
        /// errors.
        /// </remarks>
        private static bool TryParse(string record, out List<Term> terms, out string redirect, out string error)
        {
            terms = new List<Term>();
            redirect = null;
            error = string.Empty;

            // The first token is the version tag that IsSpfRecord already checked, so it is
            // skipped and never parsed as a term.
            foreach (string token in record.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Skip(1))
            {
                if (ModifierName.IsMatch(token))
                {
                    string modifier = token.Substring(0, token.IndexOf('=')).ToLowerInvariant();
                    string value = token.Substring(token.IndexOf('=') + 1);

                    if (modifier == "redirect")
                    {
                        if (redirect != null)
                        {
                            error = "redirect appears more than once.";
                            return false;
                        }

                        if (value.Length == 0)
                        {
                            error = "redirect has no domain."; // RFC 7208 6.1 and 4.6.1
                            return false;
                        }

                        redirect = value;
                        continue;
                    }

                    if (modifier == "exp" && value.Length == 0)
                    {
                        error = "exp has no domain."; // RFC 7208 6.2 and 4.6.1
                        return false;
                    }

                    continue; // RFC 7208 6.
                }

                var term = new Term { Text = token };
                string rest = token;

                // Splitting with RemoveEmptyEntries guarantees at least one character, so rest[0]
                // exists. A token that is only a qualifier, such as "-", leaves an empty name and
                // is rejected by the default case.
                if ("+-~?".IndexOf(rest[0]) >= 0)
                {
                    term.Qualifier = rest[0];
                    rest = rest.Substring(1);
                }

                int colon = rest.IndexOf(':');
                int slash = rest.IndexOf('/');
                // The name ends at whichever of ':' and '/' comes first, or at the end of the
                // token. So "a:mail.example.com/24" splits at the colon, "mx/24" splits at the
                // slash, and "all" takes the whole token. The argument keeps its leading ':' or
                // '/' so the callers can tell the two forms apart.
                int split = colon >= 0 && (slash < 0 || colon < slash) ? colon : slash >= 0 ? slash : rest.Length;

                term.Name = rest.Substring(0, split).ToLowerInvariant();
                string argument = split < rest.Length ? rest.Substring(split) : string.Empty;

                switch (term.Name)
                {
                    case "all":
                        if (argument.Length > 0)
                        {
                            error = $"'{token}': all takes no argument.";
                            return false;
                        }

                        break;

                    case "include":
                    case "exists":
                        if (!argument.StartsWith(":", StringComparison.Ordinal) || argument.Length < 2)
                        {
                            error = $"'{token}': {term.Name} needs a domain.";
                            return false;
                        }

                        term.DomainSpec = argument.Substring(1);
                        break;

                    case "ptr":
                    case "a":
                    case "mx":
                        if (!TryParseDomainAndCidr(argument, term, out error))
                        {
                            error = $"'{token}': {error}";
                            return false;
                        }

                        break;

                    case "ip4":
                    case "ip6":
                        if (!argument.StartsWith(":", StringComparison.Ordinal) || !TryParseNetwork(argument.Substring(1), term, term.Name == "ip4", out error))
                        {
                            error = $"'{token}': {(string.IsNullOrEmpty(error) ? term.Name + " needs an address." : error)}";
                            return false;
                        }

                        break;

                    default:
                        error = $"'{token}' is not an SPF mechanism or modifier.";
                        return false;
                }

                terms.Add(term);
            }

            return true;
        }

        /// <summary>RFC 7208 5.4, 5.5 and 5.6: a target specification, optionally followed by CIDR lengths.</summary>
        private static bool TryParseDomainAndCidr(string argument, Term term, out string error)
        {
            error = string.Empty;
            // With a leading ':' the argument is a domain-spec that may carry CIDR lengths.
            // Without one it can only be CIDR lengths on the current domain, as in "a/24".
            string spec = argument.StartsWith(":", StringComparison.Ordinal) ? argument.Substring(1) : string.Empty;
            string cidr = argument.StartsWith(":", StringComparison.Ordinal) ? string.Empty : argument;

            if (spec.Length > 0)
            {
                // The CIDR length, when present, comes after the whole domain-spec – RFC 7208 5.6.
                global::System.Text.RegularExpressions.Match split = DualCidr.Match(spec);
                spec = split.Groups["spec"].Value;
                cidr = (split.Groups["v4"].Success ? "/" + split.Groups["v4"].Value : string.Empty)
                     + (split.Groups["v6"].Success ? "//" + split.Groups["v6"].Value : string.Empty);

                if (spec.Length == 0)
                {
                    error = "empty domain.";
                    return false;
                }

                // Slashes inside %{...} are macro delimiters, not CIDR lengths, so the macros are
                // removed first. A '/' still left over means the CIDR part did not parse as
                // trailing "/n" or "//m".
                if (MacroBody.Replace(spec, string.Empty).Contains('/'))
                {
                    error = "invalid CIDR length.";
                    return false;
                }

                term.DomainSpec = spec;
            }

            if (cidr.Length > 0)
            {
                global::System.Text.RegularExpressions.Match split = DualCidr.Match(cidr);
                // A non-empty spec group here means text stood before the first '/', so the
                // argument was not purely CIDR lengths.
                if (!split.Success || split.Groups["spec"].Value.Length > 0)
                {
                    error = "invalid CIDR length."; // RFC 7208 4.6.1.
                    return false;
                }

                if (split.Groups["v4"].Success)
                {
                    // The regex guarantees one or two ASCII digits, so int.Parse cannot throw
                    // here.
                    term.Cidr4 = int.Parse(split.Groups["v4"].Value, CultureInfo.InvariantCulture);
                    if (term.Cidr4 > 32)
                    {
                        error = "IPv4 CIDR length is more than 32.";
                        return false;
                    }
                }

                if (split.Groups["v6"].Success)
                {
                    term.Cidr6 = int.Parse(split.Groups["v6"].Value, CultureInfo.InvariantCulture);
                    if (term.Cidr6 > 128)
                    {
                        error = "IPv6 CIDR length is more than 128.";
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>RFC 7208 5.6: an IP address with an optional prefix length.</summary>
        private static bool TryParseNetwork(string text, Term term, bool ipv4, out string error)
        {
            error = string.Empty;

            int slash = text.IndexOf('/');
            string address = slash < 0 ? text : text.Substring(0, slash);

            if (!IPAddress.TryParse(address, out IPAddress parsed) ||
                parsed.AddressFamily != (ipv4 ? AddressFamily.InterNetwork : AddressFamily.InterNetworkV6))
            {
                error = $"'{address}' is not an {(ipv4 ? "IPv4" : "IPv6")} address.";
                return false;
            }

            int maximum = ipv4 ? 32 : 128;
            int prefix = maximum;

            // NumberStyles.None rejects signs, spaces and thousands separators, so "/-1" and "/
            // 24" are errors. With no slash, the prefix stays at the full length and the whole
            // address must match.
            if (slash >= 0 && (!int.TryParse(text.Substring(slash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out prefix) || prefix > maximum))
            {
                error = $"'{text.Substring(slash + 1)}' is not a valid prefix length.";
                return false;
            }

            term.Address = parsed;

            if (ipv4)
            {
                term.Cidr4 = prefix;
            }
            else
            {
                term.Cidr6 = prefix;
            }

            return true;
        }

        // ---------------------------------------------------------------------
        // Addresses, macros and names
        // ---------------------------------------------------------------------

        /// <summary>
        /// Whether an address is in a network – <c>prefix</c> bits of <paramref name="ip"/> are
        /// equal to the same bits of <paramref name="network"/> – expressed as the whole bytes
        /// that are wholly within the prefix followed by the remaining bits, under a mask.
        /// </summary>
        public static bool InCidr(IPAddress ip, IPAddress network, int prefix)
        {
            // An IPv4 client never matches an IPv6 network, or the reverse, because the byte
            // arrays would differ in length.
            if (ip.AddressFamily != network.AddressFamily)
            {
                return false;
            }

            byte[] a = ip.GetAddressBytes(), b = network.GetAddressBytes();
            int fullBytes = prefix / 8;

            // The i < a.Length guard stops the loop at the end of the address even if prefix / 8
            // is larger; parsed prefixes are capped at 32 and 128, but this method is public.
            for (int i = 0; i < fullBytes && i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }

            int remainingBits = prefix % 8;
            // A prefix of 0, 8, 16 or 24 has no partial byte. A prefix of 32 for IPv4, or 128 for
            // IPv6, has already compared every byte, and indexing a[fullBytes] there would run
            // past the array.
            if (remainingBits == 0 || fullBytes >= a.Length)
            {
                return true;
            }

            // The mask keeps the top remainingBits bits of the first partial byte. For a prefix of
            // 20, fullBytes is 2 and remainingBits is 4, so the mask is 0xFF << 4, which is 0xF0
            // after the cast, and only the high nibble of the third byte is compared.
            byte mask = (byte)(0xFF << (8 - remainingBits));
            return (a[fullBytes] & mask) == (b[fullBytes] & mask);
        }

        /// <summary>
        /// <c>include</c>'s and <c>redirect=</c>'s <c>domain-spec</c> resolved to an actual
        /// domain name – RFC 7208 5.2 and 6.1 both put the target through <c>macro-string</c>
        /// expansion. An empty <c>domain-spec</c> stays the current domain.
        /// </summary>
        private string ExpandDomain(string spec, string currentDomain, State state, out string error)
        {
            error = string.Empty;

            if (string.IsNullOrEmpty(spec))
            {
                return currentDomain;
            }

            string expanded = ExpandMacros(spec, currentDomain, state, out error);
            if (expanded == null)
            {
                return null;
            }

            // 4.8: a name with more than 253 characters is shortened "by removing leading
            // subdomains until the total length is less than or equal to 253"; a trailing
            // dot is dropped first.
            expanded = expanded.TrimEnd('.');
            // Leading labels are dropped one at a time until the name fits. A 260-character name
            // whose first label is 10 characters loses 11 characters, label and dot, and comes
            // down to 249. A name with no dot left stops the loop, and IsValidDomain then rejects
            // it.
            while (expanded.Length > 253 && expanded.Contains('.'))
            {
                expanded = expanded.Substring(expanded.IndexOf('.') + 1);
            }

            if (!IsValidDomain(expanded)) // RFC 7208 4.8.
            {
                error = $"'{expanded}' is not a valid domain name.";
                return null;
            }

            return expanded.ToLowerInvariant();
        }

        /// <summary>RFC 7208 7: expands the macros in a <c>domain-spec</c>.</summary>
        private static string ExpandMacros(string spec, string currentDomain, State state, out string error)
        {
            error = string.Empty;

            if (spec.IndexOf('%') < 0)
            {
                return spec;
            }

            var output = new StringBuilder();

            for (int i = 0; i < spec.Length; i++)
            {
                char c = spec[i];

                // RFC 7208 7.1: '%%', '%_' and '%-' are escapes; '%{..}' is a macro.
                if (c != '%')
                {
                    output.Append(c);
                    continue;
                }

                // This advances past '%' to the escape character. A '%' as the final character has
                // nothing to escape.
                if (++i >= spec.Length)
                {
                    error = "a macro ends with '%'.";
                    return null;
                }

                switch (spec[i])
                {
                    case '%':
                        output.Append('%');
                        break;
                    case '_':
                        output.Append(' ');
                        break;
                    case '-':
                        output.Append("%20");
                        break;
                    case '{':
                        // The search starts at '{', so the first '}' after it closes the macro,
                        // and nested braces are not supported.
                        int close = spec.IndexOf('}', i);
                        if (close < 0)
                        {
                            error = "a macro is not closed with '}'.";
                            return null;
                        }

                        string expanded = ExpandOne(spec.Substring(i + 1, close - i - 1), currentDomain, state, out error);
                        if (expanded == null)
                        {
                            return null;
                        }

                        output.Append(expanded);
                        // The loop's own i++ then moves past the '}'.
                        i = close;
                        break;
                    default:
                        error = $"'%{spec[i]}' is not a valid macro.";
                        return null;
                }
            }

            return output.ToString();
        }

        /// <summary>RFC 7208 7.3: one macro of a macro-string – letter, optional parts-to-keep and optional reversal.</summary>
        private static string ExpandOne(string body, string currentDomain, State state, out string error)
        {
            error = string.Empty;

            if (body.Length == 0)
            {
                error = "an empty macro.";
                return null;
            }

            char letter = char.ToLowerInvariant(body[0]);
            int i = 1;
            var digits = new StringBuilder();
            while (i < body.Length && body[i] is >= '0' and <= '9')
            {
                digits.Append(body[i++]);
            }

            bool reverse = false;
            if (i < body.Length && char.ToLowerInvariant(body[i]) == 'r')
            {
                reverse = true;
                i++;
            }

            // No delimiter means '.'; any character that is not a delimiter is an error – RFC 7208 7.1.
            string delimiters = i < body.Length ? body.Substring(i) : ".";
            if (delimiters.Any(ch => ".-+,/_=".IndexOf(ch) < 0))
            {
                error = $"'{body}' has an invalid delimiter.";
                return null;
            }

            // RFC 7208 7.2. There is no real sender or client name here, so 'p' is "unknown".
            string raw = letter switch
            {
                's' => "postmaster@" + state.SenderDomain,
                'l' => "postmaster", // RFC 7208 7.2 – %{l} without a useful local-part is postmaster.
                'o' => state.SenderDomain,
                'd' => currentDomain,
                'i' => DottedAddress(state.Ip),
                'p' => "unknown",
                'v' => state.Ip.AddressFamily == AddressFamily.InterNetwork ? "in-addr" : "ip6",
                'h' => state.SenderDomain, // RFC 7208 7.2 – the HELO/EHLO domain, which is the sender's domain here.
                _ => null
            };

            if (raw == null)
            {
                error = $"'%{{{body}}}' uses an unsupported macro letter.";
                return null;
            }

            // Each delimiter character splits the value, but the parts are always re-joined with
            // '.'. So "%{l-}" turns "a-b" into "a.b".
            var labels = raw.Split(delimiters.ToCharArray()).ToList();

            if (reverse)
            {
                labels.Reverse();
            }

            if (digits.Length > 0)
            {
                // The number of right-hand parts to keep – RFC 7208 7.2. A number too large
                // to parse keeps all of them.
                int keep = int.TryParse(digits.ToString(), NumberStyles.None, CultureInfo.InvariantCulture, out int d) ? d : int.MaxValue;
                if (keep == 0)
                {
                    error = "a macro keeps zero parts."; // RFC 7208 7.2 – keep >= 1.
                    return null;
                }

                if (keep < labels.Count)
                {
                    // Parts are kept from the right. "a.b.mail.example.com" with a keep of 2
                    // becomes "example.com". Reversal happens before this, so "%{ir}" and "%{i2r}"
                    // keep different parts.
                    labels = labels.Skip(labels.Count - keep).ToList();
                }
            }

            string joined = string.Join(".", labels);

            // RFC 7208 7.3: upper case means the value is percent-encoded afterwards.
            return char.IsUpper(body[0]) ? Uri.EscapeDataString(joined) : joined;
        }

        /// <summary>RFC 7208 7.2: the client's address with its IP fields separated by dots – nibbles for IPv6.</summary>
        private static string DottedAddress(IPAddress ip)
        {
            byte[] bytes = ip.GetAddressBytes();

            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                return string.Join(".", bytes);
            }

            // Each IPv6 byte becomes two lower-case hex nibbles, high nibble first, so 0x2a
            // becomes "2.a" and the full address becomes 32 dot-separated nibbles.
            return string.Join(".", bytes.SelectMany(b => new[] { (b >> 4).ToString("x", CultureInfo.InvariantCulture), (b & 0x0F).ToString("x", CultureInfo.InvariantCulture) }));
        }

        /// <summary>RFC 7208 4.5: whether a TXT string is an SPF record at all.</summary>
        private static bool IsSpfRecord(string record)
        {
            string text = record.TrimStart();
            // The character after "v=spf1" must be whitespace or the end of the string, so
            // "v=spf10" is not treated as version 1.
            return text.StartsWith("v=spf1", StringComparison.OrdinalIgnoreCase) &&
                   (text.Length == 6 || char.IsWhiteSpace(text[6]));
        }

        /// <summary>Whether a name has the shape of a fully qualified domain name – RFC 7208 4.8.</summary>
        private static bool IsValidDomain(string name)
        {
            // A name is accepted only with at least one dot, at most 253 characters, and labels of
            // 1 to 63 characters. A bare label such as "localhost" is therefore invalid input.
            return name.Length > 0 &&
                   name.Length <= 253 &&
                   name.Contains('.') &&
                   !name.Any(char.IsWhiteSpace) &&
                   name.Split('.').All(l => l.Length > 0 && l.Length <= 63);
        }

        /// <summary>
        /// For invalid input, the lookup counts and trace are left at their defaults because no DNS
        /// query was made.
        /// </summary>
        private static SpfCheckResult Invalid(SpfCheckResult result, string reason)
        {
            result.Result = "invalid-input";
            result.Explanation = $"{reason} No SPF check was made.";
            return result;
        }

        private static string Explain(SpfCheckResult result, Outcome outcome)
        {
            // Pass, fail, softfail and a matched neutral name the deciding mechanism. The other
            // results fall back to the detail text of the outcome.
            return result.Result switch
            {
                "pass" => $"{result.SenderIp} is authorised to send for {result.Domain}: {outcome.Mechanism} in the record of {outcome.MatchedDomain} matched.",
                "fail" => $"{result.SenderIp} is not authorised to send for {result.Domain}, and the record says to reject ({outcome.Mechanism} in {outcome.MatchedDomain}).",
                "softfail" => $"{result.SenderIp} is probably not authorised to send for {result.Domain} ({outcome.Mechanism} in {outcome.MatchedDomain}); the record asks to accept but mark.",
                "neutral" when outcome.Mechanism == null => outcome.Detail ?? $"{result.Domain} makes no statement about {result.SenderIp}.",
                "neutral" => $"{result.Domain} makes no statement about {result.SenderIp} ({outcome.Mechanism} in {outcome.MatchedDomain}).",
                _ => outcome.Detail ?? result.Result ?? string.Empty // none, temperror and permerror.
            };
        }

        /// <summary>
        /// The lazy spec group gives up the trailing "/n" and "//m" to the CIDR groups.
        /// "example.com/24//64" yields spec "example.com", v4 "24" and v6 "64". The digit limits
        /// stop int.Parse from overflowing, but v4 can still reach 99 and v6 999, which is why the
        /// range checks follow.
        /// </summary>
        private static readonly Regex DualCidr = new Regex(@"^(?<spec>.*?)(?:/(?<v4>\d{1,2}))?(?://(?<v6>\d{1,3}))?$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex MacroBody = new Regex(@"%\{[^}]*\}", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex ModifierName = new Regex(@"^[A-Za-z][A-Za-z0-9._-]*=", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // ---------------------------------------------------------------------
        // Values
        // ---------------------------------------------------------------------

        /// <summary>The result of one mechanism's evaluation – RFC 7208 4.6.</summary>
        private sealed class Match
        {
            public bool IsMatch { get; set; }
            public string Via { get; set; }
            public Outcome Error { get; set; }

            /// <summary>
            /// Hit and Miss carry no error. Fail carries the outcome that ends the whole
            /// evaluation, and the caller returns it before looking at IsMatch.
            /// </summary>
            public static Match Hit() => new Match { IsMatch = true };
            public static Match Miss() => new Match();
            public static Match Fail(Outcome error) => new Match { Error = error };
        }

        /// <summary>The addresses a name resolves to, or a terminal outcome when the lookup failed – RFC 7208 2.4.</summary>
        private sealed class Addresses
        {
            public List<IPAddress> Ips { get; } = new List<IPAddress>();
            public Outcome Error { get; set; }
        }

        /// <summary>
        /// One term of an SPF record, with the parameters its mechanism needs – RFC 7208 5.
        /// </summary>
        private sealed class Term
        {
            /// <summary>The qualifier, one of <c>+ - ~ ?</c> – RFC 7208 4.6.2.</summary>
            public char Qualifier { get; set; } = '+'; // RFC 7208 4.6.2: absent is Pass.

            public string Name { get; set; } = string.Empty; // RFC 7208 5.
            public string DomainSpec { get; set; } // as written, still to be macro-expanded.
            public IPAddress Address { get; set; }
            public int Cidr4 { get; set; } = 32; // RFC 7208 5.6 – both are the maximum, so the whole address matches when none is given.
            public int Cidr6 { get; set; } = 128;
            public string Text { get; set; } = string.Empty; // the term as written in the record.
        }

        /// <summary>Mutable evaluation state, shared across a record and every record it leads to.</summary>
        private sealed class State
        {
            /// <summary>
            /// A single State is shared by the top record and every record reached from it, which
            /// is what makes both limits global for one check.
            /// </summary>
            public State(IPAddress ip, string senderDomain)
            {
                Ip = ip;
                SenderDomain = senderDomain;
            }

            public IPAddress Ip { get; }
            public string SenderDomain { get; }
            public int Lookups { get; private set; }
            public int VoidLookups { get; private set; }
            public string TopRecord { get; set; }
            public List<string> Trace { get; } = new List<string>();

            /// <summary>Counts one DNS-querying term – RFC 7208 4.6.4's cap of <see cref="LookupLimit"/>, global across the whole evaluation.</summary>
            public bool TryCountLookup(out Outcome error)
            {
                // The counter is raised before the comparison, so the tenth term still passes and
                // the eleventh fails. The reported LookupCount then includes the term that crossed
                // the limit.
                Lookups++;
                if (Lookups > LookupLimit)
                {
                    error = Outcome.Of("permerror", $"More than {LookupLimit} DNS-querying terms are needed (RFC 7208 4.6.4), so the record cannot be evaluated.");
                    Trace.Add($"lookup limit exceeded at lookup {Lookups}");
                    return false;
                }

                error = null;
                return true;
            }

            /// <summary>Counts one void look-up – RFC 7208 4.6.4's cap of <see cref="VoidLookupLimit"/>, global across the whole evaluation.</summary>
            /// <remarks>
            /// Counted for <c>a</c>, for an <c>mx</c> target with no MX hosts and for
            /// <c>exists</c>.
            /// </remarks>
            public bool TryCountVoid(out Outcome error)
            {
                // The same pattern as TryCountLookup: the third void lookup is the first to fail,
                // and it stays counted.
                VoidLookups++;
                if (VoidLookups > VoidLookupLimit)
                {
                    error = Outcome.Of("permerror", $"More than {VoidLookupLimit} lookups returned no data (RFC 7208 4.6.4), so the record is treated as broken.");
                    Trace.Add($"void-lookup limit exceeded at void lookup {VoidLookups}");
                    return false;
                }

                error = null;
                return true;
            }
        }

        /// <summary>An evaluation result together with what decided it – RFC 7208 2.6.</summary>
        private sealed class Outcome
        {
            public Outcome(string result, string mechanism, string matchedDomain, string detail)
            {
                Result = result;
                Mechanism = mechanism;
                MatchedDomain = matchedDomain;
                Detail = detail;
            }

            public string Result { get; }
            public string Mechanism { get; }
            public string MatchedDomain { get; }
            public string Detail { get; }

            public static Outcome Of(string result, string detail) => new Outcome(result, null, null, detail);
        }
    }
}
