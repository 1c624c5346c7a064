/*
 * Runs the nslookup command on a managed server through an operating-system provider proxy and
 * extracts NS or MX values from its text output. GetDomainDnsRecords checks its inputs against a
 * pattern, builds the command line, retries while the output reports a timeout, and passes the
 * final text to ParseNsLookupResult.
 */
using TalleRex.Core.Web;
using TalleRex.Providers.DNS;
using TalleRex.Providers.DomainLookup;
using TalleRex.Providers.OS;

using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.DnsServers
{
    public class Nslookup
    {
        private const string MxRecordPattern = "mail exchanger = (.+)";
        private const string NsRecordPattern = "nameserver = (.+)";
        private const string DnsTimeOutMessage = "dns request timed out";
        private const int DnsTimeOutRetryCount = 10;

        /// <summary>
        /// Accepts a value that starts with a letter, digit or underscore and continues with only
        /// those, dots, colons and hyphens, so values with spaces or other characters are rejected
        /// before they reach the command line.
        /// </summary>
        private static readonly Regex SafeArgumentRegex = new Regex("^[A-Za-z0-9_][A-Za-z0-9_.:-]*$");

        private readonly OperatingSystem _server;

        public Nslookup(ServerInfo server)
        {
            _server = new OperatingSystem();
            ServiceProviderProxy.ServerInit(_server, server.ServerId);
        }

        public IEnumerable<DnsRecordInfo> GetDomainDnsRecords(string domain, DnsRecordType recordType, string dnsServer = null)
        {
            if (!IsSafeArgument(domain) || !IsSafeArgument(dnsServer)) return null;

            var binaryPath = "nslookup";
            // With no DNS server the trailing blank is trimmed, e.g. MX and example.com give
            // "-type=MX example.com".
            var commandLineArguments = string.Format("-type={0} {1} {2}", recordType, domain, dnsServer).Trim();
            var raw = string.Empty;
            var retryCount = 0;
            // retryCount counts finished runs; after the tenth timed-out run ++retryCount reaches
            // 10 and the loop stops, leaving the last output in raw.
            do
            {
                raw = _server.Execute(binaryPath, commandLineArguments, null, false);
                if (!raw.ToLowerInvariant().Contains(DnsTimeOutMessage)) break;
            } while (++retryCount < DnsTimeOutRetryCount);

            if (raw.ToLowerInvariant().Contains(DnsTimeOutMessage)) return null;

            return ParseNsLookupResult(raw, dnsServer, recordType);
        }

        private static bool IsSafeArgument(string value)
        {
            // Null or empty passes, since the DNS server argument is optional.
            return string.IsNullOrEmpty(value) || SafeArgumentRegex.IsMatch(value);
        }

        private IEnumerable<DnsRecordInfo> ParseNsLookupResult(string raw, string dnsServer, DnsRecordType recordType)
        {
            var result = new List<DnsRecordInfo>();
            var regExPattern = string.Empty;

            switch (recordType)
            {
                case DnsRecordType.NS:
                    regExPattern = NsRecordPattern;
                    break;
                case DnsRecordType.MX:
                    regExPattern = MxRecordPattern;
                    break;
            }

            // For types other than NS and MX the pattern is empty; its matches hold only group 0,
            // so the count check skips them and an empty list is returned.
            var regex = new Regex(regExPattern, RegexOptions.IgnoreCase);
            foreach (Match match in regex.Matches(raw))
            {
                if (match.Groups.Count != 2) continue;

                var dnsRecordInfo = new DnsRecordInfo
                {
                    Value = match.Groups[1].Value != null
                        ? match.Groups[1].Value.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").ToLowerInvariant().Trim()
                        : null,
                    RecordType = recordType,
                    DnsServer = dnsServer
                };
                result.Add(dnsRecordInfo);
            }

            return result;
        }
    }
}
