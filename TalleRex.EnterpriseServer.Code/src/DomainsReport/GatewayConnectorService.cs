/*
 * Works out which IP addresses inbound mail for a domain is expected to come from, and checks them
 * against Exchange Online inbound connectors. GatewayConnectorService takes either the route's own
 * MX hosts or the email security service's MX hosts. It uses literal addresses as they are,
 * resolves other names through external DNS A lookups, and caches each result per instance,
 * failures included. GatewayConnectorRules then picks the enabled connector whose sender entries
 * cover the most of those IPs. It reports whether all of them are allowed, whether they sit in the
 * enhanced filtering skip list, and whether the connector's own sender entries are all covered by
 * that skip list. An entry may be a single address, a CIDR block or a dash range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.DomainsReport
{
	public sealed class GatewayConnectorService : IGatewayConnectorService
	{
		/// <summary>
		/// The resolver is read through Value only when a host is not a literal IP address.
		/// </summary>
		private readonly Defer<IExternalDnsResolver> _externalDnsResolver;
		private readonly ITaskManager _taskManager;
		/// <summary>
		/// Keyed by the comma-joined, normalized host list, compared case-insensitively, so
		/// "a.com,b.com" and "b.com,a.com" are separate keys; a null value records a set that
		/// failed or resolved to nothing.
		/// </summary>
		private readonly Dictionary<string, List<string>> _gatewayIpsByHosts = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public GatewayConnectorService(Defer<IExternalDnsResolver> externalDnsResolver, ITaskManager taskManager)
		{
			_externalDnsResolver = externalDnsResolver;
			_taskManager = taskManager;
		}

		public List<string> ResolveGatewayIps(IEnumerable<string> hosts)
		{
			// Blank entries are dropped, and a trailing root dot is removed, so " mx.example.com.
			// " and "mx.example.com" share one cache key.
			var normalizedHosts = hosts
				.Where(h => !string.IsNullOrWhiteSpace(h))
				.Select(h => h.Trim().TrimEnd('.'))
				.ToList();
			var cacheKey = string.Join(",", normalizedHosts);

			// A cached null is returned as well, so a host set that failed once keeps returning
			// null without another lookup.
			if (_gatewayIpsByHosts.TryGetValue(cacheKey, out var cached))
			{
				return cached;
			}

			var gatewayIps = new List<string>();
			foreach (var host in normalizedHosts)
			{
				if (IPAddress.TryParse(host, out var ip))
				{
					gatewayIps.Add(ip.ToString());
					continue;
				}

				// Only A records are requested and kept, so a host with only AAAA records
				// contributes no addresses.
				var lookup = _externalDnsResolver.Value.Resolve(host, DnsRecordType.A, null);
				// One failed lookup discards addresses already gathered from earlier hosts and
				// caches null for the whole set.
				if (!lookup.Success)
				{
					_taskManager.WriteWarning($"External DNS lookup failed for gateway host '{host}': {lookup.Error}");
					_gatewayIpsByHosts[cacheKey] = null;
					return null;
				}

				gatewayIps.AddRange(lookup.Records
					.Where(r => r.RecordType == DnsRecordType.A && !string.IsNullOrWhiteSpace(r.RecordData))
					.Select(r => r.RecordData.Trim()));
			}

			// Hosts sharing addresses are collapsed to one entry each; an empty list is then
			// treated like a failure.
			gatewayIps = gatewayIps.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
			if (gatewayIps.Count == 0)
			{
				_gatewayIpsByHosts[cacheKey] = null;
				return null;
			}

			_gatewayIpsByHosts[cacheKey] = gatewayIps;
			return gatewayIps;
		}

		/// <summary>
		/// For a route that is not a SpamExperts route the route's MX hosts are expected, otherwise
		/// the service MX (empty if null); with no hosts null is returned without touching the
		/// cache.
		/// </summary>
		public List<string> GetExpectedMxHostIps(EmailSecurityRoute route, ExternalFQDN emailSecurityServiceMx)
		{
			var expectedHosts = !GatewayConnectorRules.IsSpamExpertsRoute(route)
				? new ExternalFQDN(route.MxHosts).Items
				: (emailSecurityServiceMx?.Items ?? new List<string>());

			return expectedHosts.Count > 0 ? ResolveGatewayIps(expectedHosts) : null;
		}
	}

	internal static class GatewayConnectorRules
	{
		/// <summary>
		/// For each enabled connector this lists the gateway IPs its sender entries miss. It drops
		/// connectors that cover none and keeps the one missing fewest, with ties going to the
		/// earlier connector because OrderBy is stable. Example: with IPs {A,B}, where X covers A
		/// and Y covers A and B, the result is Y with an empty missing list.
		/// </summary>
		internal static (ExchangeOnlineInboundConnector Connector, List<string> MissingIps)? FindGatewayConnector(
			IEnumerable<ExchangeOnlineInboundConnector> connectors, IReadOnlyCollection<string> gatewayIps)
		{
			var best = (connectors ?? Enumerable.Empty<ExchangeOnlineInboundConnector>())
				.Where(c => c != null && c.Enabled)
				.Select(c => (Connector: c, MissingIps: gatewayIps.Where(ip => !IsIpCovered(ip, c.SenderIPAddresses)).ToList()))
				.Where(x => x.MissingIps.Count < gatewayIps.Count)
				.OrderBy(x => x.MissingIps.Count)
				.FirstOrDefault();

			// When no candidate survives, FirstOrDefault yields a tuple whose Connector is null,
			// which is turned into a null result.
			return best.Connector != null ? best : ((ExchangeOnlineInboundConnector Connector, List<string> MissingIps)?)null;
		}

		internal static bool IsSpamExpertsRoute(EmailSecurityRoute route)
		{
			// A null route is never a SpamExperts route; a route with no MX hosts counts as one
			// even if the flag is off.
			return route != null && (route.EnableSpamExperts || new ExternalFQDN(route.MxHosts).Count == 0);
		}

		/// <summary>
		/// Returns all nulls when there are no expected IPs, and (false, false, null, null) when no
		/// connector covers any of them. Otherwise MxRecordAllowed tests the expected IPs against
		/// EFSkipIPs, while EnhancedFilermatch tests the connector's own sender entries against
		/// EFSkipIPs.
		/// </summary>
		internal static (bool? GatewayIpAllowed, bool? MxRecordAllowed, bool? EnhancedFilermatch, ExchangeOnlineInboundConnector Connector) EvaluateGatewayColumns(
			IEnumerable<ExchangeOnlineInboundConnector> connectors, IReadOnlyCollection<string> expectedIps)
		{
			if (expectedIps == null || expectedIps.Count == 0)
			{
				return (null, null, null, null);
			}

			var match = FindGatewayConnector(connectors, expectedIps);
			if (match == null)
			{
				return (false, false, null, null);
			}

			var connector = match.Value.Connector;
			return (
				GatewayIpAllowed: match.Value.MissingIps.Count == 0,
				MxRecordAllowed: expectedIps.All(ip => IsIpCovered(ip, connector.EFSkipIPs)),
				EnhancedFilermatch: IsEnhancedFilterMatch(connector.SenderIPAddresses, connector.EFSkipIPs),
				connector);
		}

		internal static bool IsEnhancedFilterMatch(IEnumerable<string> senderIps, IEnumerable<string> efSkipIps)
		{
			return SenderIpsMissingFromEnhancedFiltering(senderIps, efSkipIps).Count == 0;
		}

		internal static List<string> SenderIpsMissingFromEnhancedFiltering(IEnumerable<string> senderIps, IEnumerable<string> efSkipIps)
		{
			var skipEntries = (efSkipIps ?? Enumerable.Empty<string>())
				.Where(x => !string.IsNullOrWhiteSpace(x))
				.Select(x => x.Trim())
				.ToList();
			var skipIps = new HashSet<string>(skipEntries, StringComparer.OrdinalIgnoreCase);

			return (senderIps ?? Enumerable.Empty<string>())
				.Where(x => !string.IsNullOrWhiteSpace(x))
				.Select(x => x.Trim())
				.Where(x => !skipIps.Contains(x) && !IsEntryCovered(x, skipEntries))
				.ToList();
		}

		private static bool IsEntryCovered(string entry, IReadOnlyCollection<string> entries)
		{
			if (IPAddress.TryParse(entry, out _))
			{
				return IsIpCovered(entry, entries);
			}

			if (!TryGetBounds(entry, out var first, out var last))
			{
				return false;
			}

			// Both bounds must fall in the same listed entry, so a range split across two adjacent
			// skip entries is not covered.
			return entries.Any(listed =>
				IsIpCovered(first.ToString(), new[] { listed }) &&
				IsIpCovered(last.ToString(), new[] { listed }));
		}

		private static bool TryGetBounds(string entry, out IPAddress first, out IPAddress last)
		{
			first = last = IPAddress.None;

			var slash = entry.IndexOf('/');
			if (slash > 0)
			{
				if (!IPAddress.TryParse(entry.Substring(0, slash).Trim(), out var networkAddress) ||
					!int.TryParse(entry.Substring(slash + 1).Trim(), out var prefixLength))
				{
					return false;
				}

				var networkBytes = networkAddress.GetAddressBytes();
				if (prefixLength < 0 || prefixLength > networkBytes.Length * 8)
				{
					return false;
				}

				var firstBytes = new byte[networkBytes.Length];
				var lastBytes = new byte[networkBytes.Length];
				for (var i = 0; i < networkBytes.Length; i++)
				{
					// Bits of the prefix falling in byte i: for prefix 26, bytes 0 to 2 get 8,
					// byte 3 gets 2 and any later byte 0.
					var maskBits = Math.Min(8, Math.Max(0, prefixLength - (i * 8)));
					var mask = maskBits == 0 ? 0 : (byte)((0xFF << (8 - maskBits)) & 0xFF);
					firstBytes[i] = (byte)(networkBytes[i] & mask);
					lastBytes[i] = (byte)(networkBytes[i] | (~mask & 0xFF));
				}

				first = new IPAddress(firstBytes);
				last = new IPAddress(lastBytes);
				return true;
			}

			var dash = entry.IndexOf('-');
			if (dash > 0 &&
				IPAddress.TryParse(entry.Substring(0, dash).Trim(), out var start) &&
				IPAddress.TryParse(entry.Substring(dash + 1).Trim(), out var end) &&
				start.AddressFamily == end.AddressFamily)
			{
				first = start;
				last = end;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Entries are tried in order. One containing '/' is only tried as CIDR, and one with a
		/// dash after its first character only as a range; any other entry must equal the
		/// candidate. Unparseable entries are skipped, and an unparseable candidate is never
		/// covered.
		/// </summary>
		internal static bool IsIpCovered(string ip, IEnumerable<string> entries)
		{
			if (!IPAddress.TryParse(ip?.Trim(), out var candidate))
			{
				return false;
			}

			foreach (var rawEntry in entries ?? Enumerable.Empty<string>())
			{
				var entry = rawEntry?.Trim();
				if (string.IsNullOrEmpty(entry))
				{
					continue;
				}

				if (entry.Contains('/'))
				{
					if (IsInCidr(candidate, entry))
					{
						return true;
					}
					continue;
				}

				var dash = entry.IndexOf('-');
				if (dash > 0)
				{
					if (IPAddress.TryParse(entry.Substring(0, dash).Trim(), out var start) &&
						IPAddress.TryParse(entry.Substring(dash + 1).Trim(), out var end) &&
						IsInRange(candidate, start, end))
					{
						return true;
					}
					continue;
				}

				if (IPAddress.TryParse(entry, out var single) && single.Equals(candidate))
				{
					return true;
				}
			}

			return false;
		}

		private static bool IsInCidr(IPAddress address, string cidr)
		{
			var parts = cidr.Split('/');
			if (parts.Length != 2 || !IPAddress.TryParse(parts[0].Trim(), out var network) || !int.TryParse(parts[1].Trim(), out var prefixLength))
			{
				return false;
			}

			var addressBytes = address.GetAddressBytes();
			var networkBytes = network.GetAddressBytes();
			// An IPv4 and an IPv6 address (4 versus 16 bytes) never match each other here.
			if (addressBytes.Length != networkBytes.Length || prefixLength < 0 || prefixLength > addressBytes.Length * 8)
			{
				return false;
			}

			for (var i = 0; i < addressBytes.Length; i++)
			{
				var maskBits = Math.Min(8, Math.Max(0, prefixLength - (i * 8)));
				var mask = maskBits == 0 ? 0 : (byte)((0xFF << (8 - maskBits)) & 0xFF);
				if ((addressBytes[i] & mask) != (networkBytes[i] & mask))
				{
					return false;
				}
			}

			return true;
		}

		private static bool IsInRange(IPAddress address, IPAddress first, IPAddress last)
		{
			var addressBytes = address.GetAddressBytes();
			var firstBytes = first.GetAddressBytes();
			var lastBytes = last.GetAddressBytes();
			if (addressBytes.Length != firstBytes.Length || addressBytes.Length != lastBytes.Length)
			{
				return false;
			}

			return CompareBytes(addressBytes, firstBytes) >= 0 && CompareBytes(addressBytes, lastBytes) <= 0;
		}

		private static int CompareBytes(byte[] left, byte[] right)
		{
			for (var i = 0; i < left.Length; i++)
			{
				if (left[i] != right[i])
				{
					return left[i].CompareTo(right[i]);
				}
			}

			return 0;
		}
	}
}
