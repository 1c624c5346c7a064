/*
 * Looks up one DNS record over the network and turns the answer into the provider's DnsRecord
 * model. GetRecord maps the provider record type to the resolver's RecordType by name, resolves it
 * in the Internet class, and hands the reply to Parse, which keeps only the answers of the
 * requested type.
 */
using System;
using System.Linq;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.Providers.DNS;
using DnsRecordType = TalleRex.Providers.Base.DNS.DnsRecordType;

namespace TalleRex.EnterpriseServer.Code.DnsServers.Helpers
{
    public class DnsHelper
    {
        public static DnsRecord GetRecord(string recordName, DnsRecordType recordType)
        {
            try
            {
                // Parsing by name ignores case, so a provider value such as MX maps to
                // RecordType.Mx; a name with no match throws and ends in null below.
                var type = (RecordType) Enum.Parse(typeof (RecordType), recordType.ToString(), true);
                return Parse(DnsClient.Default.Resolve(DomainName.Parse(recordName), type, RecordClass.INet), type)?.FirstOrDefault();
            }
            catch (Exception)
            {
                // Any failure in type mapping, resolution or reading the reply gives null rather
                // than an exception.
                return null;
            }
        }

        internal static global::System.Collections.Generic.IEnumerable<DnsRecord> Parse(DnsMessage message, RecordType recordType)
        {
            // Only TXT, MX, CNAME and SRV are mapped; any other type returns null, which GetRecord
            // passes on as a null result.
            switch (recordType)
            {
                case RecordType.Txt:
                    return message.AnswerRecords.OfType<TxtRecord>().Select(x=> new DnsRecord {RecordType = DnsRecordType.TXT, RecordName = x.Name.ToString(), RecordData = x.TextData});

                case RecordType.Mx:
                    return message.AnswerRecords.OfType<MxRecord>().Select(x=> new DnsRecord {RecordType = DnsRecordType.MX, RecordName = x.Name.ToString(), RecordData = x.ExchangeDomainName.ToString(), MxPriority = x.Preference});

                case RecordType.CName:
                    return message.AnswerRecords.OfType<CNameRecord>().Select(x=> new DnsRecord {RecordType = DnsRecordType.CNAME, RecordName = x.Name.ToString(), RecordData = x.CanonicalName.ToString()});

                case RecordType.Srv:
                    return message.AnswerRecords.OfType<SrvRecord>().Select(x=> new DnsRecord {RecordType = DnsRecordType.SRV, RecordName = x.Name.ToString(), RecordData = x.Target.ToString(), SrvPort = x.Port, SrvPriority = x.Priority, SrvWeight = x.Weight});

                default:
                    return null;
            }
        }
    }
}
