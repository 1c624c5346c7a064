using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// Reads the External DNS settings once and reuses them for a short window, so a single check does not turn into one settings query per lookup.
    /// A failure to read the settings falls back to the defaults, which are kept for a few seconds only.
    /// </summary>
    public sealed class ExternalDnsSettingsProvider : IExternalDnsSettingsProvider
    {
        private static readonly TimeSpan CacheFor = TimeSpan.FromSeconds(60);
        private static readonly TimeSpan CacheFallbackFor = TimeSpan.FromSeconds(5);
        private static readonly object Sync = new object();
        private static readonly object RefreshSync = new object();

        private static ExternalDnsSettings? _cached;
        private static DateTime _cachedAtUtc;

        /// <summary>
        /// Bumped by <see cref="Invalidate"/>. A refresh that started before an invalidation must not publish a value read
        /// before the change, so it records the generation it started in and writes only if that generation still stands.
        /// </summary>
        private static int _generation;

        private readonly TalleRex.Base.Defer.Defer<Users.IUserController> _userController;
        private readonly TalleRex.Base.Defer.Defer<Servers.IServerController> _serverController;

        public ExternalDnsSettingsProvider(
            TalleRex.Base.Defer.Defer<Users.IUserController> userController,
            TalleRex.Base.Defer.Defer<Servers.IServerController> serverController)
        {
            _userController = userController;
            _serverController = serverController;
        }

        public ExternalDnsSettings Get()
        {
            lock (Sync)
            {
                // Fast path under Sync only, so readers never wait behind a refresh that is
                // reading the store.
                if (_cached != null && DateTime.UtcNow - _cachedAtUtc < CacheFor)
                {
                    return _cached;
                }
            }

            // RefreshSync lets only one caller rebuild at a time; the others queue and then hit
            // the re-check inside Refresh.
            lock (RefreshSync)
            {
                return Refresh();
            }
        }

        private ExternalDnsSettings Refresh()
        {
            int generation;

            lock (Sync)
            {
                // Re-checked because a caller that waited on RefreshSync may find the cache
                // already filled by the one before it.
                if (_cached != null && DateTime.UtcNow - _cachedAtUtc < CacheFor)
                {
                    return _cached;
                }

                // Captured before reading the store so an Invalidate during the read keeps this
                // result out of the cache.
                generation = _generation;
            }

            var failed = false;
            ExternalDnsSettings built;

            try
            {
                // Read on behalf of user 1; a null result leaves every value null, which gives the
                // defaults.
                var settings = _userController.Value.GetUserSettingsBehalfOfUser(1, Base.Users.UserSettings.DOMAIN_POLICY);

                built = ExternalDnsSettings.From(
                        settings?[Base.Users.UserSettings.DOMAIN_POLICY_EXTERNAL_DNS_RESOLVERS],
                        settings?[Base.Users.UserSettings.DOMAIN_POLICY_EXTERNAL_DNS_TIMEOUT_MS],
                        settings?[Base.Users.UserSettings.DOMAIN_POLICY_EXTERNAL_DNS_RETRIES],
                        OwnDnsServerAddresses())
                    .WithNewlyRegisteredDomainDays(settings?[Base.Users.UserSettings.DOMAIN_POLICY_NEWLY_REGISTERED_DOMAIN_DAYS])
                    .WithPublicSuffix(
                        settings?[Base.Users.UserSettings.DOMAIN_POLICY_PUBLIC_SUFFIX_INCLUDE_PRIVATE],
                        settings?[Base.Users.UserSettings.DOMAIN_POLICY_PUBLIC_SUFFIX_LOCAL_ADDITIONS],
                        settings?[Base.Users.UserSettings.DOMAIN_POLICY_PUBLIC_SUFFIX_AUTO_SYNC]);
            }
            catch (Exception)
            {
                // Any failure builds the defaults, but still excludes the platform's own servers.
                built = ExternalDnsSettings.From(null, null, null, OwnDnsServerAddresses());
                failed = true;
            }

            lock (Sync)
            {
                // If Invalidate ran meanwhile, the value is still returned to this caller but not
                // cached.
                if (generation == _generation)
                {
                    _cached = built;
                    // A fallback is back-dated so it expires after CacheFallbackFor: stamped 55 s
                    // in the past, it ages past the 60 s window in 5 s.
                    _cachedAtUtc = failed
                        ? (DateTime.UtcNow - CacheFor) + CacheFallbackFor
                        : DateTime.UtcNow;
                }
            }

            return built;
        }

        private HashSet<string> OwnDnsServerAddresses()
        {
            // Filled with IPAddress.ToString forms, so differently written equal addresses
            // collapse to one entry.
            var addresses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                var serverController = _serverController.Value;
                var serviceIds = serverController.GetServicesByGroupName("DNS")
                    .Select(s => s.ServerId).Distinct();

                foreach (var serviceId in serviceIds)
                {
                    try
                    {
                        var server = serverController.GetServerByIdInternal(serviceId);

                        // Brackets are trimmed so an IPv6 URL host can parse; a host name adds
                        // nothing here.
                        if (server is not null && Uri.TryCreate(server.ServerUrl, UriKind.Absolute, out var uri) &&
                            IPAddress.TryParse(uri.Host.Trim('[', ']'), out var serverIp))
                        {
                            addresses.Add(serverIp.ToString());
                        }

                        // Both the external and internal address of each pool entry are added,
                        // since a resolver could be set to either.
                        foreach (var ip in serverController.GetIPAddresses(Base.Servers.IPAddressPool.None, serviceId))
                        {
                            if (IPAddress.TryParse(ip.ExternalIP, out var external))
                            {
                                addresses.Add(external.ToString());
                            }
                            if (IPAddress.TryParse(ip.InternalIP, out var internalIp))
                            {
                                addresses.Add(internalIp.ToString());
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A server that cannot be read adds nothing; the remaining addresses still guard the check.
                    }
                }
            }
            catch (Exception)
            {
                // No server list available: resolution proceeds on whatever was collected.
            }

            return addresses;
        }

        /// <summary>
        /// Forces the settings to be reloaded on the next lookup. Call after the setting is saved.
        /// </summary>
        public static void Invalidate()
        {
            lock (Sync)
            {
                _cached = null;
                // The generation bump stops an in-flight refresh from caching a value read before
                // the save.
                _generation++;
            }
        }
    }
}
