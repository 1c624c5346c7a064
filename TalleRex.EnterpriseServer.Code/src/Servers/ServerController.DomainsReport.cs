using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>The domain members the domains report calls (UnprotectedDomainsReportLogic, DomainExpirationTask).</summary>
public partial class ServerController
{
    /// <summary>GetDomains already returns each domain's MX (and NS) columns.</summary>
    public List<DomainInfo> GetDomainsWithMx(int packageId, bool recursive) => GetDomains(packageId, recursive);

    public int AddDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData)
        => AddDnsZoneRecord(domainId, recordName, recordType, recordData, 0, 0, 0, 0, 0, null);

    public int UpdateDnsZoneRecord(int domainId, string originalRecordName, string originalRecordData, string recordName,
        DnsRecordType recordType, string recordData)
        => UpdateDnsZoneRecord(domainId, originalRecordName, originalRecordData, recordName, recordType, recordData, 0, 0, 0, 0, 0, null);

    /// <summary>No settings are laid over a service's own here, so its stored properties are GetServiceSettings'.</summary>
    public StringDictionary GetServiceSettingsNoOverlay(int serviceId) => GetServiceSettings(serviceId, true);

    /// <summary>
    /// Whether a zone record name is the domain's DMARC name: "_dmarc" relative to the zone, or "_dmarc.&lt;domain&gt;"
    /// written in full (case and a trailing root dot aside).
    /// </summary>
    public static bool IsDmarcRecordName(string recordName, string domainName)
    {
        string name = (recordName ?? string.Empty).Trim().TrimEnd('.');
        string domain = (domainName ?? string.Empty).Trim().TrimEnd('.');
        return string.Equals(name, "_dmarc", StringComparison.OrdinalIgnoreCase)
            || string.Equals(name, "_dmarc." + domain, StringComparison.OrdinalIgnoreCase);
    }
}
