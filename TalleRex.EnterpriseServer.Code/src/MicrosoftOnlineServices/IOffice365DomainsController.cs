/*
 * Declares one lookup that returns a DnsRecord for a domain name and a record type.
 */
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IOffice365DomainsController
    {
        DnsRecord GetDnsRecord(string domain, DnsRecordType dnsRecordType);
    }
}
