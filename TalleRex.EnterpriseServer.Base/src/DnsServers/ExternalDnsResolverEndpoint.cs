using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// One public DNS resolver the external lookups ask: its IP address (as text) and port.
    /// </summary>
    public class ExternalDnsResolverEndpoint
    {
        public const int DefaultPort = 53;

        public string Address { get; set; }

        public int Port { get; set; } = DefaultPort;

        /// <summary>"8.8.8.8", "8.8.8.8:5353", "2001:4860:4860::8888" or "[2001:4860:4860::8888]:5353".</summary>
        public override string ToString()
        {
            if (Port == DefaultPort)
            {
                return Address;
            }
            string address = Address != null && Address.Contains(":") ? "[" + Address + "]" : Address;
            return address + ":" + Port.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The resolver list of the domain policy ("8.8.8.8;8.8.4.4;1.1.1.1"), parsed: the usable resolvers and, for each
    /// entry that was dropped, why.
    /// </summary>
    public class ExternalDnsResolverList
    {
        public List<ExternalDnsResolverEndpoint> Resolvers { get; } = new List<ExternalDnsResolverEndpoint>();

        public List<string> Errors { get; } = new List<string>();

        /// <summary>
        /// Entries are separated by semicolons, commas or white space. Each is an IP address with an optional port
        /// ("1.1.1.1:53", "[::1]:53"); names, private, loopback and other non-public addresses and repeats are dropped
        /// with an error.
        /// </summary>
        public static ExternalDnsResolverList Parse(string text)
        {
            ExternalDnsResolverList list = new ExternalDnsResolverList();
            HashSet<string> seen = new HashSet<string>();
            foreach (string raw in (text ?? string.Empty).Split(new[] { ';', ',', ' ', '\t', '\r', '\n' }, global::System.StringSplitOptions.RemoveEmptyEntries))
            {
                string entry = raw.Trim();
                string host = entry;
                int port = ExternalDnsResolverEndpoint.DefaultPort;
                if (entry.StartsWith("["))
                {
                    int close = entry.IndexOf(']');
                    if (close < 0 || (close < entry.Length - 1 && (entry[close + 1] != ':' || !TryPort(entry.Substring(close + 2), out port))))
                    {
                        list.Errors.Add($"'{entry}' is not an IP address with an optional port.");
                        continue;
                    }
                    host = entry.Substring(1, close - 1);
                }
                else if (entry.IndexOf(':') >= 0 && entry.IndexOf(':') == entry.LastIndexOf(':'))
                {
                    // One colon: an IPv4 address with a port (an IPv6 address has several).
                    int colon = entry.IndexOf(':');
                    if (!TryPort(entry.Substring(colon + 1), out port))
                    {
                        list.Errors.Add($"'{entry}' has no valid port (1 to 65535).");
                        continue;
                    }
                    host = entry.Substring(0, colon);
                }
                IPAddress address;
                if (!IPAddress.TryParse(host, out address) || (address.AddressFamily != AddressFamily.InterNetwork && address.AddressFamily != AddressFamily.InterNetworkV6))
                {
                    list.Errors.Add($"'{entry}' is not an IP address.");
                    continue;
                }
                if (!IsPublicAddress(address))
                {
                    list.Errors.Add($"'{entry}' is not a public address.");
                    continue;
                }
                ExternalDnsResolverEndpoint endpoint = new ExternalDnsResolverEndpoint { Address = address.ToString(), Port = port };
                if (!seen.Add(endpoint.ToString()))
                {
                    list.Errors.Add($"'{entry}' is listed more than once.");
                    continue;
                }
                list.Resolvers.Add(endpoint);
            }
            return list;
        }

        /// <summary>
        /// False for unspecified, loopback, private (RFC 1918), shared (100.64/10), link-local, multicast, reserved
        /// and documentation ranges, and for IPv6 unique-local, link-local and site-local addresses.
        /// </summary>
        public static bool IsPublicAddress(IPAddress ip)
        {
            if (ip == null)
            {
                return false;
            }
            if (ip.IsIPv4MappedToIPv6)
            {
                ip = ip.MapToIPv4();
            }
            if (IPAddress.IsLoopback(ip) || ip.Equals(IPAddress.Any) || ip.Equals(IPAddress.IPv6Any) || ip.Equals(IPAddress.Broadcast))
            {
                return false;
            }
            byte[] b = ip.GetAddressBytes();
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                return !(b[0] == 0 || b[0] == 10 || b[0] == 127 || b[0] >= 224
                    || (b[0] == 100 && b[1] >= 64 && b[1] <= 127)
                    || (b[0] == 169 && b[1] == 254)
                    || (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                    || (b[0] == 192 && b[1] == 168)
                    || (b[0] == 192 && b[1] == 0 && (b[2] == 0 || b[2] == 2))
                    || (b[0] == 198 && (b[1] == 18 || b[1] == 19))
                    || (b[0] == 198 && b[1] == 51 && b[2] == 100)
                    || (b[0] == 203 && b[1] == 0 && b[2] == 113));
            }
            if (ip.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return !(ip.IsIPv6LinkLocal || ip.IsIPv6SiteLocal || ip.IsIPv6Multicast
                    || (b[0] & 0xfe) == 0xfc
                    || (b[0] == 0x20 && b[1] == 0x01 && b[2] == 0x0d && b[3] == 0xb8));
            }
            return false;
        }

        private static bool TryPort(string text, out int port)
        {
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out port) && port >= 1 && port <= 65535;
        }
    }
}
