/*
 * Looks up one DNS record of a given type for a domain through the default DNS client and returns
 * the first parsed record whose data does not start with "MS=". Any failure, from parsing the type
 * name to resolution, gives null.
 */
using System;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using System.Linq;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.DnsServers.Helpers;

using RecordType = ARSoft.Tools.Net.Dns.RecordType;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Domains  operations
    /// </summary>
    public class Office365DomainsController : Singleton<Office365DomainsController>
    {
        #region Load

        /// <summary>
        /// Returns DNS record
        /// </summary>
        /// <param name="domain">Domain</param>
        /// <param name="dnsRecordType">DNS record type</param>
        /// <returns>DNS record</returns>
        public DnsRecord GetDnsRecord(string domain, DnsRecordType dnsRecordType)
        {
            try
            {
                // The name is parsed case-insensitively. A DnsRecordType name that has no match in
                // RecordType throws, and the catch turns that into null.
                var type = (RecordType)Enum.Parse(typeof(RecordType), dnsRecordType.ToString(), true);
                return
                    DnsHelper.Parse(DnsClient.Default.Resolve(DomainName.Parse(domain), type), type).
                        FirstOrDefault(
                            r => r.RecordData.StartsWith("MS=") == false);
            }
            catch (Exception)
            {
                // Failed resolution and bad input both end here, so null cannot tell an error
                // apart from an empty result.
                return null;
            }
        }

        #endregion
    }
}
