/*
 * Resolves one DNS record with the ARSoft.Tools.Net default client and converts it into the
 * provider-neutral DnsRecord. GetRecord maps the TalleRex record type to ARSoft's enum by name,
 * sends the query, and passes the reply to Parse. Parse projects the answer records of the
 * matching class. TXT, MX, CNAME and SRV are handled, and any other type yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.Core.Common.Providers.Base.DNS;
using ARSoftDnsRecordType = ARSoft.Tools.Net.Dns.RecordType;
using TalleRexDnsRecordType = TalleRex.Core.Common.Providers.Base.DNS.DnsRecordType;

namespace TalleRex.EnterpriseServer.Code.DnsServers.Helpers
{
    public class DnsHelper
    {
        public static DnsRecord GetRecord(string recordName, TalleRexDnsRecordType recordType)
        {
            try
            {
                // Matches by name and ignores case, e.g. TXT to Txt and MX to Mx. A type that
                // ARSoft does not define makes Enum.Parse throw, which lands in the catch.
                ARSoftDnsRecordType type = (ARSoftDnsRecordType)Enum.Parse(typeof(ARSoftDnsRecordType), recordType.ToString(), true);
                DnsMessage message = DnsClient.Default.Resolve(DomainName.Parse(recordName), type, RecordClass.INet);

                var records = Parse(message, type);
                // Only the first answer is returned, e.g. one of several TXT entries. An empty
                // answer gives null through FirstOrDefault, and an unsupported type gives null
                // through the ?. operator.
                return records?.FirstOrDefault();
            }
            catch (Exception)
            {
                // Name, parse and network failures are all reported as null, the same result as no
                // record found.
                return null;
            }

        }

        /// <summary>
        /// Returns a lazy sequence. OfType drops answer records of other classes, such as CNAME
        /// entries returned alongside a TXT answer.
        /// </summary>
        internal static IEnumerable<DnsRecord> Parse(DnsMessage message, ARSoftDnsRecordType recordType)
        {
            switch (recordType)
            {
                case ARSoftDnsRecordType.Txt:
                    return message.AnswerRecords.OfType<TxtRecord>()
                        .Select(x => new DnsRecord()
                        {
                            RecordType = TalleRexDnsRecordType.TXT,
                            RecordName = x.Name.ToString(),
                            RecordData = x.TextData
                        });
                // Preference becomes MxPriority; under DNS rules, the lower value is tried first.
                case ARSoftDnsRecordType.Mx:
                    return message.AnswerRecords.OfType<MxRecord>()
                        .Select(x => new DnsRecord()
                        {
                            RecordType = TalleRexDnsRecordType.MX,
                            RecordName = x.Name.ToString(),
                            RecordData = x.ExchangeDomainName.ToString(),
                            MxPriority = x.Preference
                        });
                case ARSoftDnsRecordType.CName:
                    return message.AnswerRecords.OfType<CNameRecord>()
                        .Select(x => new DnsRecord()
                        {
                            RecordType = TalleRexDnsRecordType.CName,
                            RecordName = x.Name.ToString(),
                            RecordData = x.CanonicalName.ToString(),
                        });
                case ARSoftDnsRecordType.Srv:
                    return message.AnswerRecords.OfType<SrvRecord>()
                        .Select(x => new DnsRecord()
                        {
                            RecordType = TalleRexDnsRecordType.Srv,
                            RecordName = x.Name.ToString(),
                            RecordData = x.Target.ToString(),
                            SrvPort = x.Port,
                            SrvPriority = x.Priority,
                            SrvWeight = x.Weight
                        });
                default:
                    return null;
            }
        }
    }
}
