/*
 * Answers public suffix and registrable-domain questions from a rule set cached per process, and
 * keeps the stored copy of the Public Suffix List up to date. Lookups go through Snapshot, which
 * reuses the cached parser while it is current and otherwise has Build assemble one. Build uses
 * the stored list, or the embedded seed when nothing usable is stored, plus the operator's
 * additions. PublicSuffixRules turns list text into TldRule objects and rejects downloads that do
 * not look like the full list. SyncAsync downloads, validates and stores a new list, then calls
 * PublicSuffixCache.Invalidate.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;
using Nager.PublicSuffix;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
	/// <summary>
	/// Every lookup first normalises the name, then asks Snapshot for a parser. Parse and
	/// ParseForRegistration let parser exceptions reach the caller; the two registrable-domain
	/// methods fall back instead of throwing.
	/// </summary>
	public sealed class PublicSuffixListService : IPublicSuffixList
	{
		/// <summary>
		/// Upper age of a cached snapshot, so the store and settings are re-read at least every
		/// five minutes even if nothing invalidates the cache.
		/// </summary>
		private static readonly TimeSpan RebuildAfter = TimeSpan.FromMinutes(5);

		private readonly IPublicSuffixListStore _store;
		private readonly IExternalDnsSettingsProvider _settings;
		private readonly IPublicHttpClient _http;
		/// <summary>
		/// Holds the lock, the snapshot and the last seen version, so instances sharing it share
		/// one built parser.
		/// </summary>
		private readonly PublicSuffixCache _cache;

		public PublicSuffixListService(IPublicSuffixListStore store, IExternalDnsSettingsProvider settings, IPublicHttpClient http, PublicSuffixCache cache)
		{
			_store = store;
			_settings = settings;
			_http = http;
			_cache = cache;
		}

		public DomainInfo Parse(string domain)
		{
			return this.Snapshot().Parser.Parse(Normalize(domain));
		}

		public DomainInfo ParseForRegistration(string domain)
		{
			return this.Snapshot().RegistrationParser.Parse(Normalize(domain));
		}

		public string GetOrganizationalDomain(string domain, out bool usedList)
		{
			return this.RegistrableDomain(domain, forRegistration: false, out usedList);
		}

		public string GetRegistrationDomain(string domain, out bool usedList)
		{
			return this.RegistrableDomain(domain, forRegistration: true, out usedList);
		}

		/// <summary>
		/// usedList reports whether the answer came from the list (true) or from
		/// DomainMailAuthService.OrganisationalDomain (false). An empty name after normalising
		/// returns empty with usedList false.
		/// </summary>
		private string RegistrableDomain(string domain, bool forRegistration, out bool usedList)
		{
			string normalized = Normalize(domain);
			usedList = false;
			if (normalized.Length == 0) {
				return normalized;
			}
			DomainParser parser;
			try {
				PublicSuffixSnapshot snapshot = this.Snapshot();
				parser = forRegistration ? snapshot.RegistrationParser : snapshot.Parser;
			}
			catch (Exception) {
				// A failure to build the snapshot, for example an unreadable embedded resource,
				// still yields an answer without the list.
				return DomainMailAuthService.OrganisationalDomain(normalized);
			}
			try {
				DomainInfo info = parser.Parse(normalized);
				usedList = true;
				// A missing RegistrableDomain falls back to the normalised input.
				return info.RegistrableDomain ?? normalized;
			}
			catch (Exception) {
				// The domain is directly under the effective TLD (github.io,
				// co.uk, ...): it has no owner of its own, so it is its own org
				// domain.
				try {
					// If normalized is "co.uk", the probe is "x.co.uk". Its registrable domain is
					// the probe itself, which proves "co.uk" is a suffix, so "co.uk" is returned
					// with usedList true.
					string probe = "x." + normalized;
					if (string.Equals(parser.Parse(probe).RegistrableDomain, probe, StringComparison.Ordinal)) {
						usedList = true;
						return normalized;
					}
				}
				catch (Exception) {
				}
				return DomainMailAuthService.OrganisationalDomain(normalized);
			}
		}

		public PublicSuffixListInfo GetInfo()
		{
			return this.Snapshot().Info;
		}

		public async Task<PublicSuffixSyncResult> SyncAsync(string requestedBy, CancellationToken cancellationToken = default(CancellationToken))
		{
			// VersionBefore and Info are filled before the download, so every early return still
			// describes the list that was kept.
			PublicSuffixListInfo before = this.GetInfo();
			PublicSuffixSyncResult result = new PublicSuffixSyncResult {
				VersionBefore = Describe(before),
				Info = before
			};
			var download = await _http.GetAsync(PublicSuffixRules.SourceUrl, cancellationToken).ConfigureAwait(false);
			int status = download.Item1;
			string content = download.Item2;
			// The HTTP client reports status 0 when the server could not be reached; any status
			// other than 200 leaves the store untouched.
			if (status != 200) {
				result.Message = status == 0
					? PublicSuffixRules.SourceUrl + " could not be reached. The stored list was kept."
					: PublicSuffixRules.SourceUrl + " answered HTTP " + status.ToString(CultureInfo.InvariantCulture) + ". The stored list was kept.";
				return result;
			}
			PublicSuffixListContent parsed;
			string problem;
			if (!PublicSuffixRules.TryValidate(content, out parsed, out problem)) {
				result.Message = problem + " The stored list was kept.";
				return result;
			}
			// A leading byte-order mark is stripped on both sides, so a list that differs from the
			// stored one only by a BOM counts as unchanged.
			var text = (content ?? string.Empty).TrimStart('\uFEFF');
			StoredPublicSuffixList existing = _store.GetCurrent();
			bool changed = existing == null
				|| !string.Equals(existing.Content.TrimStart('\uFEFF'), text, StringComparison.Ordinal);
			// The store is replaced even when unchanged, which refreshes SyncedUtc and SyncedBy
			// and restarts the SyncIfDueAsync age clock.
			_store.Replace(new StoredPublicSuffixList {
				Content = text,
				Version = parsed.Version,
				Commit = parsed.Commit,
				IcannRuleCount = parsed.IcannRuleCount,
				PrivateRuleCount = parsed.PrivateRuleCount,
				SourceUrl = PublicSuffixRules.SourceUrl,
				IsEmbeddedSeed = false,
				SyncedUtc = DateTime.UtcNow,
				SyncedBy = requestedBy
			});
			// Called before GetInfo, so the result describes the list just stored; the five-minute
			// rebuild interval alone would not guarantee that.
			PublicSuffixCache.Invalidate();
			PublicSuffixListInfo after = this.GetInfo();
			result.Success = true;
			result.Changed = changed;
			result.Info = after;
			result.VersionAfter = Describe(after);
			result.Message = changed
				? "Updated from " + result.VersionBefore + " to " + result.VersionAfter
					+ " (" + after.IcannRuleCount.ToString(CultureInfo.InvariantCulture) + " ICANN and "
					+ after.PrivateRuleCount.ToString(CultureInfo.InvariantCulture) + " private rules)."
				: "Already up to date (" + result.VersionAfter + ").";
			return result;
		}

		/// <summary>
		/// A null return means no sync was attempted, either because auto-sync is off or because
		/// the list is fresh. With a maxAge of one day and a list synced three hours ago, it
		/// returns null.
		/// </summary>
		public async Task<PublicSuffixSyncResult> SyncIfDueAsync(string requestedBy, TimeSpan maxAge, CancellationToken cancellationToken = default(CancellationToken))
		{
			ExternalDnsSettings settings = _settings.Get();
			if (!settings.PublicSuffixAutoSync) {
				return null;
			}
			PublicSuffixListInfo info = this.GetInfo();
			// An embedded seed, or a list with no sync time, always counts as due.
			if (info.IsEmbeddedSeed == false && info.SyncedUtc.HasValue) {
				if (DateTime.UtcNow - info.SyncedUtc.Value < maxAge) {
					return null;
				}
			}
			return await this.SyncAsync(requestedBy, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Picks the most specific label available, in order: version stamp, seed marker, sync time
		/// in UTC, then a generic text.
		/// </summary>
		public static string Describe(PublicSuffixListInfo info)
		{
			if (!string.IsNullOrEmpty(info.Version)) {
				return info.Version;
			}
			if (info.IsEmbeddedSeed) {
				return "shipped copy (no version stamp)";
			}
			if (info.SyncedUtc.HasValue) {
				return "unversioned list synced " + info.SyncedUtc.Value.ToString("yyyy-MM-dd HH:mm") + " UTC";
			}
			return "unversioned list";
		}

		private PublicSuffixSnapshot Snapshot()
		{
			ExternalDnsSettings settings = _settings.Get();
			// Settings are read outside the lock. The snapshot is reused only when the cache
			// version, age, private-section flag and additions text all match the current
			// settings; any change in the additions text triggers a rebuild.
			lock (_cache.Sync) {
				PublicSuffixSnapshot current = _cache.Snapshot;
				bool valid = current != null
					&& _cache.SeenVersion == PublicSuffixCache.Version
					&& DateTime.UtcNow - current.LoadedUtc < RebuildAfter
					&& current.IncludePrivate == settings.PublicSuffixIncludePrivate
					&& string.Equals(current.Additions, settings.PublicSuffixLocalAdditions, StringComparison.Ordinal);
				if (valid) {
					return current;
				}
				// The version is captured before Build. If an invalidation happens while Build
				// runs, SeenVersion stays behind and the next call rebuilds again.
				int version = PublicSuffixCache.Version;
				current = this.Build(settings);
				_cache.Snapshot = current;
				_cache.SeenVersion = version;
				return current;
			}
		}

		private PublicSuffixSnapshot Build(ExternalDnsSettings settings)
		{
			StoredPublicSuffixList store;
			try {
				store = _store.GetCurrent();
			}
			catch (Exception) {
				store = null;
			}
			string storedContent = store == null ? null : store.Content;
			PublicSuffixListContent list;
			if (!string.IsNullOrWhiteSpace(storedContent)) {
				list = PublicSuffixRules.Parse(storedContent);
				// A stored list with no usable rules is replaced by the seed. Setting store to
				// null makes the info report the seed rather than the stored sync details.
				if (list.Rules.Count == 0) {
					store = null;
					list = PublicSuffixRules.Parse(PublicSuffixRules.ReadEmbeddedList());
				}
			}
			else {
				store = null;
				list = PublicSuffixRules.Parse(PublicSuffixRules.ReadEmbeddedList());
			}
			List<string> dropped;
			IReadOnlyList<TldRule> additions = PublicSuffixRules.ParseLocalAdditions(settings.PublicSuffixLocalAdditions, out dropped);
			// Invalid addition lines are dropped quietly here; the valid ones still apply.
			IReadOnlyList<TldRule> effective = PublicSuffixRules.EffectiveRules(list, settings.PublicSuffixIncludePrivate, additions);
			PublicSuffixListInfo info = new PublicSuffixListInfo {
				Version = list.Version,
				Commit = list.Commit,
				SourceUrl = (store == null ? null : store.SourceUrl) ?? PublicSuffixRules.SourceUrl,
				IcannRuleCount = list.IcannRuleCount,
				PrivateRuleCount = list.PrivateRuleCount,
				LocalRuleCount = additions.Count,
				SyncedUtc = store == null ? (DateTime?)null : store.SyncedUtc,
				SyncedBy = store == null ? null : store.SyncedBy,
				IsEmbeddedSeed = store == null || store.IsEmbeddedSeed
			};
			// The registration parser goes in as a factory delegate over the same parsed list. It
			// uses RegistrationRules, which leave out the PRIVATE section whatever the operator
			// setting.
			return new PublicSuffixSnapshot(
				PublicSuffixRules.BuildParser(effective),
				info,
				settings.PublicSuffixIncludePrivate,
				settings.PublicSuffixLocalAdditions,
				DateTime.UtcNow,
				() => PublicSuffixRules.BuildParser(PublicSuffixRules.RegistrationRules(list)));
		}

		private static string Normalize(string domain)
		{
			// For example, " Example.COM.. " becomes "example.com"; all trailing dots are removed,
			// not just one.
			return (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
		}
	}

	/// <summary>
	/// Counts include only lines that TldRule accepted within a section. The Has flags need both
	/// the begin and the end marker.
	/// </summary>
	public sealed class PublicSuffixListContent
	{
		public IReadOnlyList<TldRule> Rules { get; set; } = Array.Empty<TldRule>();
		public int IcannRuleCount { get; set; }
		public int PrivateRuleCount { get; set; }
		public string Version { get; set; }
		public string Commit { get; set; }
		public bool HasIcannSection { get; set; }
		public bool HasPrivateSection { get; set; }
	}

	/// <summary>
	/// Parsing and validation of the Public Suffix List file itself
	/// (https://publicsuffix.org/list/public_suffix_list.dat). The shipped seed
	/// is an assembly resource read by <see cref="ReadEmbeddedList"/>; the
	/// downloaded copy is handed over as a string.
	/// </summary>
	public static class PublicSuffixRules
	{
		public const string SourceUrl = "https://publicsuffix.org/list/public_suffix_list.dat";

		public const int MinimumRuleCount = 5000;

		public const int MaximumContentLength = 4 * 1024 * 1024;

		private const string BeginIcann = "// ===BEGIN ICANN DOMAINS===";
		private const string EndIcann = "// ===END ICANN DOMAINS===";
		private const string BeginPrivate = "// ===BEGIN PRIVATE DOMAINS===";
		private const string EndPrivate = "// ===END PRIVATE DOMAINS===";
		private static readonly Regex VersionLine = new Regex(
			@"^//\s*VERSION:\s*(\S+)", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		private static readonly Regex CommitLine = new Regex(
			@"^//\s*COMMIT:\s*(\S+)", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static PublicSuffixListContent Parse(string content)
		{
			// Version and Commit come from the first matching comment line anywhere in the text,
			// or are null when there is none.
			content = (content ?? string.Empty).TrimStart('\uFEFF');
			PublicSuffixListContent result = new PublicSuffixListContent {
				HasIcannSection = content.Contains(BeginIcann, StringComparison.Ordinal)
					&& content.Contains(EndIcann, StringComparison.Ordinal),
				HasPrivateSection = content.Contains(BeginPrivate, StringComparison.Ordinal)
					&& content.Contains(EndPrivate, StringComparison.Ordinal),
				Version = FirstGroup(VersionLine, content),
				Commit = FirstGroup(CommitLine, content),
			};
			// The capacity is only a preallocation sized above the list's usual rule count.
			List<TldRule> rules = new List<TldRule>(12000);
			TldRuleDivision? current = null;
			using (StringReader reader = new StringReader(content)) {
				string line;
				while ((line = reader.ReadLine()) != null) {
					string trimmed = line.Trim();
					if (trimmed.Length == 0) {
						continue;
					}
					// Section markers must match a whole trimmed line exactly. An end marker of
					// either kind closes whichever section is open.
					if (trimmed.StartsWith("//", StringComparison.Ordinal)) {
						if (trimmed.Equals(BeginIcann, StringComparison.Ordinal)) {
							current = TldRuleDivision.ICANN;
						}
						else if (trimmed.Equals(BeginPrivate, StringComparison.Ordinal)) {
							current = TldRuleDivision.Private;
						}
						else if (trimmed.Equals(EndIcann, StringComparison.Ordinal)
							|| trimmed.Equals(EndPrivate, StringComparison.Ordinal)) {
							current = null;
						}
						continue;
					}
					if (current == null) {
						// Rules outside a section are skipped.
						continue;
					}
					TldRule rule;
					// A rule ends at the first space or tab, and lines that TldRule rejects are
					// skipped without counting.
					if (!TryCreateRule(FirstToken(trimmed), current.Value, out rule)) {
						continue;
					}
					rules.Add(rule);
					if (current == TldRuleDivision.ICANN) {
						result.IcannRuleCount++;
					}
					else {
						result.PrivateRuleCount++;
					}
				}
			}
			result.Rules = rules;
			return result;
		}

		public static bool TryValidate(string content, out PublicSuffixListContent parsed, out string error)
		{
			parsed = null;
			if (string.IsNullOrWhiteSpace(content)) {
				error = "The download is empty.";
				return false;
			}
			// The limit counts characters, not bytes; the message reports it as 4096 KB.
			if (content.Length > MaximumContentLength) {
				error = "The download is larger than " + (MaximumContentLength / 1024).ToString(CultureInfo.InvariantCulture)
					+ " KB, which is not the Public Suffix List.";
				return false;
			}
			var candidate = Parse(content);
			if (candidate.HasIcannSection == false || candidate.HasPrivateSection == false) {
				error = "The download has no ICANN and PRIVATE section markers, so it is not (or not all of) the Public Suffix List.";
				return false;
			}
			int total = candidate.IcannRuleCount + candidate.PrivateRuleCount;
			// The total must exceed the minimum, so exactly 5000 rules is rejected.
			if (total <= MinimumRuleCount) {
				error = "The download has only " + total.ToString(CultureInfo.InvariantCulture)
					+ " rules; the Public Suffix List has more than " + MinimumRuleCount.ToString(CultureInfo.InvariantCulture) + ". It looks truncated.";
				return false;
			}
			parsed = candidate;
			error = string.Empty;
			return true;
		}

		/// <summary>
		/// One rule per line; blank lines and // comments are skipped. Used for
		/// the operator's PSL additions. Invalid lines are reported, never thrown.
		/// </summary>
		public static IReadOnlyList<TldRule> ParseLocalAdditions(string text, out List<string> errors)
		{
			errors = new List<string>();
			List<TldRule> rules = new List<TldRule>();
			if (string.IsNullOrWhiteSpace(text)) {
				return rules;
			}
			using (StringReader reader = new StringReader(text)) {
				string line;
				// Line numbers count every line, including blanks and comments, so they match what
				// the operator typed.
				int number = 0;
				while ((line = reader.ReadLine()) != null) {
					number++;
					string trimmed = line.Trim();
					if (trimmed.Length == 0 || trimmed.StartsWith("//", StringComparison.Ordinal)) {
						continue;
					}
					string token = FirstToken(trimmed);
					TldRule rule;
					// Additions are tagged Private, yet EffectiveRules appends them after
					// filtering, so they apply even when the PRIVATE section is excluded.
					if (TryCreateRule(token, TldRuleDivision.Private, out rule) && IsPlausibleRule(token)) {
						rules.Add(rule);
					}
					else {
						errors.Add("Line " + number.ToString(CultureInfo.InvariantCulture) + ": '" + token
							+ "' is not a public suffix rule (use e.g. example.co, *.example.co or !www.example.co).");
					}
				}
			}
			return rules;
		}

		/// <summary>
		/// The rule set used for the public suffix and the organisational domain.
		/// With <paramref name="includePrivate"/> false the PRIVATE section is
		/// left out. The operator's additions always apply.
		/// </summary>
		public static IReadOnlyList<TldRule> EffectiveRules(PublicSuffixListContent list, bool includePrivate, IEnumerable<TldRule> additions)
		{
			// Additions go after the list rules. The input list is not changed; a new list is
			// built each call.
			List<TldRule> rules = includePrivate ? list.Rules.ToList() : list.Rules.Where(r => r.Division != TldRuleDivision.Private).ToList();
			if (additions != null) {
				rules.AddRange(additions);
			}
			return rules;
		}

		/// <summary>
		/// Rules for the registration/authority suffix. The PRIVATE section is
		/// always left out; RDAP bootstrap overrides that name a multi-label
		/// suffix are added as ICANN rules.
		/// </summary>
		public static IReadOnlyList<TldRule> RegistrationRules(PublicSuffixListContent list)
		{
			List<TldRule> rules = list.Rules.Where(r => r.Division != TldRuleDivision.Private).ToList();
			// Only override keys containing a dot are multi-label; keys that TldRule rejects are
			// skipped.
			foreach (string key in RdapBootstrap.Overrides.Keys.Where(k => k.Contains('.'))) {
				TldRule rule;
				if (TryCreateRule(key, TldRuleDivision.ICANN, out rule)) {
					rules.Add(rule);
				}
			}
			return rules;
		}

		public static DomainParser BuildParser(IEnumerable<TldRule> rules)
		{
			return new DomainParser(rules);
		}

		/// <summary>
		/// Reads the shipped copy of the list from the assembly's embedded
		/// resources.
		/// </summary>
		public static string ReadEmbeddedList()
		{
			Assembly assembly = typeof(PublicSuffixRules).Assembly;
			// Single throws when no resource, or more than one, ends with the list file name. That
			// exception reaches Build and then Snapshot.
			string name = assembly.GetManifestResourceNames().Single(
				n => n.EndsWith("public_suffix_list.dat", StringComparison.OrdinalIgnoreCase));
			using (Stream stream = assembly.GetManifestResourceStream(name)) {
				using (StreamReader reader = new StreamReader(stream)) {
					return reader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Any exception from the TldRule constructor is turned into a false result, so a malformed
		/// rule never stops parsing.
		/// </summary>
		private static bool TryCreateRule(string token, TldRuleDivision division, out TldRule rule)
		{
			try {
				rule = new TldRule(token, division);
				return true;
			}
			catch (Exception) {
				rule = null;
				return false;
			}
		}

		private static bool IsPlausibleRule(string token)
		{
			// At most one prefix is stripped: "!" for exceptions, or "*." for wildcards.
			// "*.example.co" checks "example.co", while "!" alone leaves an empty label and fails.
			string label = token.StartsWith("!", StringComparison.Ordinal) ? token.Substring(1)
				: token.StartsWith("*.", StringComparison.Ordinal) ? token.Substring(2) : token;
			if (label.Length == 0) {
				return false;
			}
			foreach (string part in label.Split('.')) {
				// Each dot-separated label must be non-empty and hold only letters, digits or
				// hyphens, so "a..b" fails. char.IsLetterOrDigit also accepts non-ASCII letters.
				if (part.Length == 0 || part.All(c => char.IsLetterOrDigit(c) || c == '-') == false) {
					return false;
				}
			}
			return true;
		}

		private static string FirstToken(string line)
		{
			// Only spaces and tabs end a token; a line without either is returned whole.
			int idx = line.IndexOfAny(new char[] { ' ', '\t' });
			return idx < 0 ? line : line.Substring(0, idx);
		}

		private static string FirstGroup(Regex regex, string content)
		{
			Match match = regex.Match(content);
			// Returns null rather than an empty string when the pattern is absent, so Describe
			// falls through to its other labels.
			return match.Success ? match.Groups[1].Value : null;
		}
	}
}
