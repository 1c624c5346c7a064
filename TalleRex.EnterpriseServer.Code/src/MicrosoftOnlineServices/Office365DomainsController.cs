/*
 * Looks up one record type for a domain through an external resolver and returns a single record
 * from the answer, or null.
 */
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public class Office365DomainsController : IOffice365DomainsController
{
    private readonly IExternalDnsResolver _resolver;

    public Office365DomainsController(IExternalDnsResolver resolver)
    {
        _resolver = resolver;
    }

    public DnsRecord GetDnsRecord(string domain, DnsRecordType dnsRecordType)
    {
        var result = _resolver.Resolve(domain, dnsRecordType, null);
        // A failed lookup gives null rather than throwing.
        if (!result.Success)
        {
            return null;
        }

        // Records with no data, and records beginning with "MS=" in any case, are never returned.
        List<DnsRecord> records = result.Records
            .Where(r => r.RecordData != null && !r.RecordData.StartsWith("MS=", StringComparison.OrdinalIgnoreCase))
            .ToList();

        if (dnsRecordType == DnsRecordType.TXT)
        {
            // For TXT, an SPF record is preferred; given "abc" then "v=spf1 -all", the second is
            // returned.
            return records.FirstOrDefault(r => r.RecordData.StartsWith("v=spf1", StringComparison.OrdinalIgnoreCase))
                   ?? records.FirstOrDefault();
        }

        // Other types return the first remaining record, or null if none is left.
        return records.FirstOrDefault();
    }
}
