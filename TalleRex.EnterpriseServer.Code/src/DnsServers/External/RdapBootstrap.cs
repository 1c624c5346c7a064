using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
///     The IANA RDAP bootstrap - the complete, authoritative map from a TLD to the RDAP server that operates it - and a
///     per-TLD service for resolving one.
/// </summary>
public sealed class RdapBootstrap
{
    /// <summary>The IANA RDAP DNS bootstrap document.</summary>
    public const string BootstrapUrl = "https://data.iana.org/rdap/dns.json";

    /// <summary>
    ///     Servers used ahead of the bootstrap, for a whole zone or for a TLD. Any unlisted TLD still resolves through
    ///     the bootstrap.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> Overrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["me"] = "https://rdap.nic.me/",
        ["de"] = "https://rdap.denic.de/",
        ["uk.com"] = "https://rdap.centralnicregistry.com/"
    };

    /// <summary>
    ///     How long the bootstrap is held once there is one to hold. IANA appends rows, so a 24-hour cache picks up a new
    ///     TLD within a day without putting IANA on the hot path of every lookup.
    /// </summary>
    private static readonly TimeSpan CacheFor = TimeSpan.FromHours(24);

    /// <summary>
    ///     How soon to retry when the bootstrap could not be reloaded while an older copy is still held.
    /// </summary>
    private static readonly TimeSpan RetryAfterFailure = TimeSpan.FromMinutes(10);

    /// <summary>
    /// One gate for every instance, so a cold or stale cache costs one bootstrap fetch however many
    /// callers arrive together.
    /// </summary>
    private static readonly SemaphoreSlim Sync = new(1, 1);
    private static Dictionary<string, string> _services;
    private static DateTime _loadedAtUtc;

    private readonly IPublicHttpClient _http;

    public RdapBootstrap(IPublicHttpClient http)
    {
        _http = http;
    }

    /// <summary>The RDAP server for a zone, taken from its last label; an override for the whole zone or its TLD wins. Null when IANA assigns none.</summary>
    public async Task<string> GetBaseUrlAsync(string zone, CancellationToken cancellationToken = default)
    {
        // "me." and ".Me" both become "me", so override and bootstrap keys are matched on the bare
        // lower-case name.
        var z = zone.Trim('.').ToLowerInvariant();

        // Checked before the TLD so a zone such as "uk.com" takes its own server rather than that
        // of "com".
        if (Overrides.TryGetValue(z, out var overridden)) return overridden;

        // With no dot LastIndexOf gives -1 and the slice starts at 0, so a single-label zone is
        // its own TLD: "co.uk" gives "uk", "com" gives "com".
        var tld = z[(z.LastIndexOf('.') + 1)..];
        if (Overrides.TryGetValue(tld, out overridden)) return overridden;

        var services = await LoadAsync(cancellationToken).ConfigureAwait(false);
        // Null services means no bootstrap has ever loaded; the caller sees the same null as for
        // an unassigned TLD.
        return services != null && services.TryGetValue(tld, out var url) ? url : null;
    }

    /// <summary>The synchronous face for callers that cannot await.</summary>
    public string GetBaseUrl(string zone)
    {
        // Task.Run moves the await off the caller's synchronisation context, so blocking on the
        // result cannot wait on a context the continuation needs.
        return Task.Run(() => GetBaseUrlAsync(zone)).GetAwaiter().GetResult();
    }

    private async Task<Dictionary<string, string>> LoadAsync(CancellationToken cancellationToken)
    {
        // Unlocked fast path; the check is repeated under the semaphore because another caller may
        // have reloaded while this one waited.
        if (_services != null && DateTime.UtcNow - _loadedAtUtc < CacheFor) return _services;

        await Sync.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (_services != null && DateTime.UtcNow - _loadedAtUtc < CacheFor) return _services;

            var (status, body) = await _http.GetAsync(BootstrapUrl, cancellationToken).ConfigureAwait(false);
            // A non-200 or unparsable body is treated as no bootstrap rather than as an error.
            var parsed = status == 200 ? Parse(body) : null;

            // An empty map is refused too, so a bootstrap with no services never replaces a held
            // one.
            if (parsed is { Count: > 0 })
            {
                _services = parsed;
                _loadedAtUtc = DateTime.UtcNow;
            }
            else if (_services != null)
            {
                // Keep what is held; push the next attempt out rather than stamping the map fresh again.
                _loadedAtUtc = DateTime.UtcNow - CacheFor + RetryAfterFailure;
            }

            // Null only when nothing has ever loaded and this attempt failed; the next call tries
            // again at once.
            return _services;
        }
        finally
        {
            Sync.Release();
        }
    }

    /// <summary>TLD to base URL. The first https:// server in each entry wins, and every TLD in the entry shares it.</summary>
    public static Dictionary<string, string> Parse(string json)
    {
        try
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var services = JObject.Parse(json)["services"] as JArray;
            if (services == null) return null;

            foreach (var entry in services.OfType<JArray>())
            {
                if (entry.Count < 2) continue;
                if (entry[0] is not JArray tlds) continue;
                if (entry[1] is not JArray urls) continue;

                // Candidates keep bootstrap order, so "first https" means the first listed, with a
                // plain-http server used only when no https one exists.
                var candidates = urls.Select(u => u.ToString()).Where(u => u.Length > 0).ToList();
                var serverUrl = candidates.FirstOrDefault(u => u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    ?? candidates.FirstOrDefault();
                if (serverUrl == null) continue;

                // Callers append "domain/<name>" straight onto this, so the trailing slash must be
                // there.
                if (!serverUrl.EndsWith("/", StringComparison.Ordinal)) serverUrl += "/";

                // A TLD listed in several entries ends with the server of the last entry that
                // names it.
                foreach (var tld in tlds.Select(t => t.ToString().ToLowerInvariant()))
                    map[tld] = serverUrl;
            }

            return map;
        }
        catch
        {
            // Any malformed JSON or unexpected shape yields null, which LoadAsync treats like a
            // failed fetch.
            return null;
        }
    }

    /// <summary>Tests reset this; a live process reloads it once a day.</summary>
    internal static void Reset()
    {
        // Only the map is cleared; a null map bypasses the age check, so the stale stamp does no
        // harm.
        _services = null;
    }
}
