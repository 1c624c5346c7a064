using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.WhoisApi;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.DnsServers;

/// <summary>
///     Reads a domain's registration date and classifies it against the configured newly-registered threshold.
/// </summary>
public sealed class DomainRegistrationService : IDomainRegistrationService
{
    /// <summary>
    ///     How long a found registration date is held. It changes only when the domain is re-registered, and a date
    ///     that has been seen is worth keeping for a while.
    /// </summary>
    private static readonly TimeSpan CacheFor = TimeSpan.FromHours(24);

    /// <summary>
    ///     How long a failed lookup is not retried. Long enough that a bulk import over domains a source will never
    ///     answer for does not search again for every row, short enough that a transient outage clears on its own.
    /// </summary>
    private static readonly TimeSpan CacheFailuresFor = TimeSpan.FromHours(1);

    private readonly IPublicSuffixList _publicSuffixList;
    private readonly IPublicHttpClient _http;
    private readonly RdapBootstrap _bootstrap;
    private readonly IExternalDnsSettingsProvider _settings;
    private readonly Defer<IServerController> _serverController;
    private readonly Defer<IWhoisApiClient> _whoisApiClient;
    private readonly IMemoryCache _cache;

    public DomainRegistrationService(
        IPublicHttpClient http,
        IExternalDnsSettingsProvider settings,
        Defer<IServerController> serverController,
        Defer<IWhoisApiClient> whoisApiClient,
        IMemoryCache cache,
        // Optional; without it the organisational domain is used.
        IPublicSuffixList publicSuffixList = null)
    {
        _publicSuffixList = publicSuffixList;
        _http = http;
        _bootstrap = new RdapBootstrap(http);
        _settings = settings;
        _serverController = serverController;
        _whoisApiClient = whoisApiClient;
        _cache = cache;
    }

    public async Task<DomainRegistrationResult> GetDomainRegistrationAsync(string domain, CancellationToken cancellationToken = default)
    {
        // A null domain becomes empty and is refused just below along with any single-label name.
        var name = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
        var threshold = _settings.Get().NewlyRegisteredDomainDays;
        if (name.Length == 0 || !name.Contains('.'))
            return new DomainRegistrationResult { Domain = name, ThresholdDays = threshold, Error = "A domain name such as example.com is required." };

        // The registrable name - the public suffix plus one label - is what is found and fetched: a query for
        // any deeper name answers NXDOMAIN while the registry still holds one that can be read.
        var registrable = _publicSuffixList != null
            ? _publicSuffixList.GetRegistrationDomain(name, out _)
            : DomainMailAuthService.OrganisationalDomain(name);
        // Keyed on the registrable name so every subdomain of one registration shares a single
        // lookup and cache entry.
        var cacheKey = "DomainRegistration:" + registrable;
        if (_cache.TryGetValue(cacheKey, out DomainRegistrationResult cached) && cached != null)
            return Finish(Copy(cached, name), threshold);

        // Sources are tried in order and the first carrying a creation date wins; each returns
        // null instead of throwing.
        var found = FromHosted(registrable)
            ?? await FromRdapAsync(registrable, cancellationToken).ConfigureAwait(false)
            ?? FromWhois(registrable)
            ?? new DomainRegistrationResult { Source = DomainRegistrationSource.None, Error = "No registration date was found through RDAP or WHOIS." };

        found.Domain = name;
        found.RegistrableDomain ??= registrable;

        // A result with no date is cached for an hour so repeated lookups of unanswerable domains
        // are not retried every time.
        _cache.Set(cacheKey, found, found.CreatedDate != null ? CacheFor : CacheFailuresFor);
        return Finish(found, threshold);
    }

    /// <summary>Works the age out against the configured threshold.</summary>
    public static DomainRegistrationResult Finish(DomainRegistrationResult result, int thresholdDays, DateTime? nowUtc = null)
    {
        result.ThresholdDays = thresholdDays;

        if (result.CreatedDate != null)
        {
            // Registered dates are read off the registries in universal time: to the day, which is the
            // granularity this is compared and displayed at, every source agrees.
            var created = result.CreatedDate.Value.Kind == DateTimeKind.Local ? result.CreatedDate.Value.ToUniversalTime() : result.CreatedDate.Value;
            // Whole days, truncated and floored at zero so a date slightly in the future never
            // gives a negative age: 29.9 days gives 29.
            result.AgeDays = Math.Max(0, (int)((nowUtc ?? DateTime.UtcNow) - created).TotalDays);
            // Strictly less than: with a threshold of 30, a 29-day-old domain is new and a
            // 30-day-old one is not.
            result.IsNewlyRegistered = result.AgeDays < thresholdDays;
        }
        else
        {
            result.AgeDays = null;
            result.IsNewlyRegistered = null;
        }

        return result;
    }

    private static DomainRegistrationResult Copy(DomainRegistrationResult source, string name)
    {
        return new DomainRegistrationResult
        {
            Domain = name,
            RegistrableDomain = source.RegistrableDomain,
            CreatedDate = source.CreatedDate,
            ExpirationDate = source.ExpirationDate,
            LastChanged = source.LastChanged,
            Registrar = source.Registrar,
            Statuses = source.Statuses.ToList(),
            Source = source.Source,
            RdapServer = source.RdapServer,
            Error = source.Error
        };
    }

    /// <summary>
    ///     The domains this platform holds, checked locally first: one database read, cheaper than a lookup.
    /// </summary>
    private DomainRegistrationResult FromHosted(string registrable)
    {
        try
        {
            var info = _serverController.Value.GetDomain(registrable);
            if (info == null || info.CreationDate == null) return null;

            return new DomainRegistrationResult
            {
                RegistrableDomain = registrable,
                CreatedDate = info.CreationDate,
                ExpirationDate = info.ExpirationDate,
                Registrar = info.RegistrarName,
                Source = DomainRegistrationSource.Hosted
            };
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    ///     RDAP: the server is found through the bootstrap for the zone under the registrable name. A 429, a 5xx or
    ///     no response is retried once after a second; anything else that is not a 200 is no answer from here.
    /// </summary>
    public async Task<DomainRegistrationResult> FromRdapAsync(string registrable, CancellationToken cancellationToken)
    {
        // Drops the first label: "example.co.uk" asks for the "co.uk" zone, so a second-level
        // override can apply.
        var zone = registrable[(registrable.IndexOf('.') + 1)..];
        var baseUrl = await _bootstrap.GetBaseUrlAsync(zone, cancellationToken).ConfigureAwait(false);
        if (baseUrl == null) return null;

        for (var attempt = 0; attempt < 2; attempt++)
        {
            // The name is escaped so unusual characters cannot alter the request path.
            var (status, body) = await _http.GetAsync(baseUrl + "domain/" + Uri.EscapeDataString(registrable), cancellationToken).ConfigureAwait(false);
            // Status 0 stands for no response. Two attempts in all; a failure on the second falls
            // out of the loop to null.
            if (status == 429 || status >= 500 || status == 0)
            {
                if (attempt == 0) await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken).ConfigureAwait(false);
                continue;
            }

            if (status != 200) return null;

            var info = RdapDomainInfo.Parse(body);
            // A response with no registration event counts as no answer, so the WHOIS source still
            // gets its turn.
            if (info?.Registered == null) return null;

            var result = new DomainRegistrationResult
            {
                RegistrableDomain = registrable,
                CreatedDate = info.Registered,
                ExpirationDate = info.Expiration,
                LastChanged = info.LastChanged,
                Registrar = info.Registrar,
                Source = DomainRegistrationSource.Rdap,
                RdapServer = baseUrl
            };
            result.Statuses.AddRange(info.Statuses);
            return result;
        }

        return null;
    }

    /// <summary>
    ///     RDAP gave no date. When the WhoisXmlApi setting is on, the answer is taken from there.
    /// </summary>
    private DomainRegistrationResult FromWhois(string registrable)
    {
        try
        {
            // Checked on every call, so turning the setting off takes effect without restarting.
            if (!_serverController.Value.GetUseWhoisXmlApiSettingValue()) return null;

            var record = _whoisApiClient.Value.LookupDomain(registrable, false, false);
            if (record == null || record.CreatedDate == null) return null;

            return new DomainRegistrationResult
            {
                RegistrableDomain = registrable,
                CreatedDate = record.CreatedDate,
                ExpirationDate = record.ExpiresDate,
                LastChanged = record.UpdatedDate,
                Registrar = record.RegistrarName,
                Source = DomainRegistrationSource.WhoisXmlApi
            };
        }
        catch
        {
            return null;
        }
    }
}
