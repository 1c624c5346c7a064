/*
 * Gets a domain's NS or MX records by running nslookup through the OperatingSystem proxy and
 * scraping its text output. GetDomainDnsRecords filters its arguments, reruns the command while
 * the output reports a timeout, and passes the text to ParseNsLookupResult. ParseNsLookupResult
 * extracts host names with one regex per record type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Core.Common.Providers.Base.DomainLookup;
using TalleRex.Core.Common.Providers.DomainLookups;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.DnsServers.Helpers;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.CoreBase;
using TalleRex.Core.Common.Providers.Base.DNS;
using ARSoft.Tools.Net.Dns;
using TalleRex.Core.Common.Exceptions;
using OperatingSystem = TalleRex.CoreEsToServerProxy.Proxy.OperatingSystem;

namespace TalleRex.EnterpriseServer.Code.DnsServers
{
    public class Nslookup
    {
        private const string MxRecordPattern = @"mail exchanger = (.+)";
        private const string NsRecordPattern = @"nameserver = (.+)";
        private const string DnsTimeOutMessage = @"dns request timed out";
        /// <summary>
        /// This counts total attempts, not extra ones: the loop stops once the counter reaches 10.
        /// </summary>
        private const int DnsTimeOutRetryCount = 10;

        private readonly OperatingSystem _server;

        public Nslookup(ServerInfo server)
        {
            _server = new OperatingSystem();
        }

        public IEnumerable<DnsRecordInfo> GetDomainDnsRecords(string domain, DnsRecordType recordType, string dnsServer = null)
        {
            var command = "nslookup";
            // With dnsServer null, the trailing space is trimmed, e.g. MX for example.com gives
            // "-type=MX example.com".
            var arguments = $"-type={recordType.ToString()} {SanitizeArgument(domain)} {SanitizeArgument(dnsServer)}".Trim();

            var result = string.Empty;
            var retryIndex = 0;
            do
            {
                result = _server.Execute(command, arguments, null, false);
                // The constant is lowercase, so lowering the output makes this check
                // case-insensitive.
                if (!result.ToLowerInvariant().Contains(DnsTimeOutMessage))
                    break;

                retryIndex++;
            } while (retryIndex < DnsTimeOutRetryCount);

            // A timeout on the last attempt gives null, which callers can tell apart from an empty
            // list of records.
            if (result.ToLowerInvariant().Contains(DnsTimeOutMessage))
                return null;

            return ParseNsLookupResult(result, dnsServer, recordType);
        }

        private static string SanitizeArgument(string value)
        {
            // Removes everything except word characters, dots, hyphens and colons, so "a b.com"
            // becomes "ab.com" and IPv6 server addresses keep their colons.
            return value == null ? null : Regex.Replace(value, @"[^\w\.\-:]", "");
        }

        private IEnumerable<DnsRecordInfo> ParseNsLookupResult(string raw, string dnsServer, DnsRecordType recordType)
        {
            var records = new List<DnsRecordInfo>();

            string recordPattern = string.Empty;

            // Any other type keeps the empty pattern. That pattern matches everywhere but has only
            // group 0, so the Count check drops every match and the result is an empty list.
            switch (recordType)
            {
                case DnsRecordType.NS:
                    recordPattern = NsRecordPattern;
                    break;
                case DnsRecordType.MX:
                    recordPattern = MxRecordPattern;
                    break;
            }

            var regex = new Regex(recordPattern, RegexOptions.IgnoreCase);

            foreach (Match match in regex.Matches(raw))
            {
                if (match.Groups.Count == 2)
                {
                    // "." matches "\r" but not "\n", so a capture like "mail.example.com\r" is
                    // stripped and lowercased to "mail.example.com".
                    var record = new DnsRecordInfo()
                    {
                        Value = match.Groups[1].Value != null ? match.Groups[1].Value.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").ToLowerInvariant().Trim() : null,
                        RecordType = recordType,
                        DnsServer = dnsServer
                    };
                    records.Add(record);
                }
            }
            return records;
        }
    }
}
