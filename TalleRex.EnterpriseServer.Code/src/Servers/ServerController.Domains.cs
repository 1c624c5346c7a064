using System.Data;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.DomainLookup;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>
/// Domains of the spaces, their DNS zones (through the DNS controller and the DNS service's agent proxy) and the
/// zones' records.
/// </summary>
public partial class ServerController
{
    private const string DnsGroupName = "DNS";

    #region Domains

    public List<DomainInfo> GetDomains(int packageId, bool recursive)
        => ObjectUtils.CreateListFromDataSet<DomainInfo>(_dataProvider.GetDomains(ActorId, packageId, recursive));

    public List<DomainInfo> GetDomains(int packageId) => GetDomains(packageId, true);

    public List<DomainInfo> GetDomainPointers(int domainId) => ObjectUtils.CreateListFromDataSet<DomainInfo>(_dataProvider.GetDomainPointers(ActorId, domainId));

    public List<DomainInfo> GetDomainsByZoneId(int zoneId) => ObjectUtils.CreateListFromDataSet<DomainInfo>(_dataProvider.GetDomainsByZoneId(ActorId, zoneId));

    public List<DomainInfo> GetDomainsByDomainItemId(int zoneId)
        => ObjectUtils.CreateListFromDataSet<DomainInfo>(_dataProvider.GetDomainsByDomainItemId(ActorId, zoneId));

    /// <summary>The space's own domains, without those of its sub-spaces.</summary>
    public List<DomainInfo> GetMyDomains(int packageId) => GetDomains(packageId, false);

    public List<DomainInfo> GetResellerDomains(int packageId) => ObjectUtils.CreateListFromDataSet<DomainInfo>(_dataProvider.GetResellerDomains(ActorId, packageId));

    public DataSet GetDomainsPaged(int packageId, int serverId, bool recursive,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        => _dataProvider.GetDomainsPaged(ActorId, packageId, serverId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);

    /// <summary>The domain; withLog records the read in the audit log.</summary>
    public DomainInfo GetDomain(int domainId, bool withLog = true)
    {
        if (!withLog)
            return GetDomainItem(domainId);

        using (_taskManager.StartTask("DOMAIN", "GET", domainId))
        {
            try
            {
                return GetDomainItem(domainId);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public DomainInfo GetDomain(string domainName) => GetDomainItem(domainName);

    public DomainInfo GetDomain(string domainName, bool searchOnDomainPointer, bool isDomainPointer)
        => GetDomainItem(domainName, searchOnDomainPointer, isDomainPointer);

    public DomainInfo GetDomainItem(int domainId) => _dataProvider.GetDomain(ActorId, domainId).FillObjectFromDataReader<DomainInfo>();

    public DomainInfo GetDomainItem(string domainName) => GetDomainItem(domainName, false, false);

    public DomainInfo GetDomainItem(string domainName, bool searchOnDomainPointer, bool isDomainPointer)
        => _dataProvider.GetDomainByName(ActorId, domainName, searchOnDomainPointer, isDomainPointer).FillObjectFromDataReader<DomainInfo>();

    /// <summary>The data provider's answer for a name outside any space: 0 when the name is free, else an error code.</summary>
    public int CheckDomain(string domainName) => _dataProvider.CheckDomain(-10, domainName, false);

    /// <summary>Adds the domain record to its space after the space and name checks (no zone, no alias).</summary>
    public int AddDomain(DomainInfo domain)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
        if (accountCheck < 0)
            return accountCheck;

        int packageCheck = _securityContext.CheckPackage(domain.PackageId, DemandPackage.IsActive);
        if (packageCheck < 0)
            return packageCheck;

        int nameCheck = _dataProvider.CheckDomain(domain.PackageId, domain.DomainName, domain.IsDomainPointer);
        if (nameCheck < 0)
            return nameCheck;

        return AddDomainItem(domain);
    }

    /// <summary>Stores the domain row as it is; no checks.</summary>
    public int AddDomainItem(DomainInfo domain) => _dataProvider.AddDomain(ActorId, domain);

    public int UpdateDomain(DomainInfo domain)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
        if (accountCheck < 0)
            return accountCheck;

        int packageCheck = _securityContext.CheckPackage(domain.PackageId, DemandPackage.IsActive);
        if (packageCheck < 0)
            return packageCheck;

        _dataProvider.UpdateDomain(ActorId, domain);
        return 0;
    }

    /// <summary>Removes the domain's DNS zone, then the domain.</summary>
    public int DeleteDomain(int domainId)
    {
        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return 0;

        int result = DisableDomainDns(domainId);
        if (result < 0)
            return result;

        _dataProvider.DeleteDomain(ActorId, domainId);
        return 0;
    }

    #endregion

    #region Domain DNS

    /// <summary>Creates the domain's zone on the space's DNS service and links it; 0 when it already has one.</summary>
    public int EnableDomainDns(int domainId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
        if (accountCheck < 0)
            return accountCheck;

        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;
        if (domain.ZoneItemId > 0)
            return 0;

        int packageCheck = _securityContext.CheckPackage(domain.PackageId, DemandPackage.IsActive);
        if (packageCheck < 0)
            return packageCheck;

        int serviceId = _dataProvider.GetPackageServiceId(ActorId, domain.PackageId, DnsGroupName);
        if (serviceId <= 0)
            return BusinessErrorCodes.ERROR_DNS_SERVICE_NOT_FOUND;

        int zoneItemId = _dnsServerController.Value.AddZone(domain.PackageId, serviceId, domain.DomainName);
        if (zoneItemId < 0)
            return zoneItemId;

        domain.ZoneItemId = zoneItemId;
        _dataProvider.UpdateDomain(ActorId, domain);
        return 0;
    }

    /// <summary>Deletes the domain's zone and unlinks it; 0 when it has none.</summary>
    public int DisableDomainDns(int domainId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
        if (accountCheck < 0)
            return accountCheck;

        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;
        if (domain.ZoneItemId <= 0)
            return 0;

        int result = _dnsServerController.Value.DeleteZone(domain.ZoneItemId);
        if (result < 0)
            return result;

        domain.ZoneItemId = 0;
        _dataProvider.UpdateDomain(ActorId, domain);
        return 0;
    }

    public int EnableOrDisableDomainDns(int domainId, bool enable) => enable ? EnableDomainDns(domainId) : DisableDomainDns(domainId);

    public int SuspendDomainDns(int domainId, ServiceItemSuspendOrigin origin)
    {
        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;

        return domain.ZoneItemId > 0 ? _dnsServerController.Value.SuspendZone(domain.ZoneItemId, origin) : 0;
    }

    public int ResumeDomainDns(int domainId)
    {
        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;

        return domain.ZoneItemId > 0 ? _dnsServerController.Value.ResumeZone(domain.ZoneItemId) : 0;
    }

    /// <summary>The state of the domain's zone; Unknown for a domain without one.</summary>
    public DnsZoneState GetDomainDnsState(int domainId)
    {
        DomainInfo domain = GetDomainItem(domainId);
        return domain == null || domain.ZoneItemId <= 0 ? DnsZoneState.Unknown : _dnsServerController.Value.GetZoneState(domain.ZoneItemId);
    }

    /// <summary>The zone state of each of the space's given domains (Unknown for one without a zone).</summary>
    public Dictionary<int, DnsZoneState> GetDomainDnsStates(int packageId, int[] domainIds)
    {
        var wanted = new HashSet<int>(domainIds ?? Array.Empty<int>());
        List<DomainInfo> domains = GetDomains(packageId).Where(d => wanted.Contains(d.DomainId)).ToList();
        int[] zoneItemIds = domains.Where(d => d.ZoneItemId > 0).Select(d => d.ZoneItemId).Distinct().ToArray();
        Dictionary<int, DnsZoneState> zoneStates = zoneItemIds.Length == 0
            ? new Dictionary<int, DnsZoneState>()
            : _dnsServerController.Value.GetZoneStates(packageId, DnsGroupName, zoneItemIds);

        return domains.ToDictionary(d => d.DomainId,
            d => d.ZoneItemId > 0 && zoneStates.TryGetValue(d.ZoneItemId, out var state) ? state : DnsZoneState.Unknown);
    }

    public async Task RepairDnsZone(int packageId, string zoneName, bool ignoreGlobalDNSRecords)
    {
        int serviceId = _dataProvider.GetPackageServiceId(ActorId, packageId, DnsGroupName);
        await _dnsServerController.Value.RepairZone(packageId, serviceId, zoneName, ignoreGlobalDNSRecords);
    }

    /// <summary>The records external lookups found for the domain (all types).</summary>
    public List<DnsRecordInfo> GetDomainDnsRecords(int domainId) => _dataProvider.GetDomainAllDnsRecords(ActorId, domainId).CreateListFromDataReader<DnsRecordInfo>();

    public List<DnsRecordInfo> GetDomainDnsRecords(int domainId, DnsRecordType recordType)
        => _dataProvider.GetDomainDnsRecords(ActorId, domainId, recordType).CreateListFromDataReader<DnsRecordInfo>();

    public DnsRecord GetDomainDnsRecord(int domainId, string recordName, DnsRecordType recordType) => GetDnsZoneRecord(domainId, recordName, recordType);

    /// <summary>
    /// The hosted zone's records of the name (given in full, or relative to the domain) and type, shaped as an
    /// external lookup's answer; null for a domain without a zone.
    /// </summary>
    public global::TalleRex.EnterpriseServer.Base.DnsServers.ExternalDnsLookupResult GetDomainDnsRecordSet(int domainId, string recordName, DnsRecordType recordType)
    {
        var watch = global::System.Diagnostics.Stopwatch.StartNew();
        DomainInfo domain = GetDomainItem(domainId);
        DNSServerProxy dns = GetZoneProxy(domain, out string zoneName);
        if (dns == null)
            return null;

        string name = (recordName ?? string.Empty).Trim().TrimEnd('.');
        string relative = name.Equals(domain.DomainName, StringComparison.OrdinalIgnoreCase) ? string.Empty
            : name.EndsWith("." + domain.DomainName, StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - domain.DomainName.Length - 1)
            : name;
        // the name's records of any type: a name that has some but none of the type answers NoError with no records
        List<DnsRecord> named = dns.GetZoneRecords(zoneName)
            .Where(r => IsRecord(r, relative, r.RecordType, null) || IsRecord(r, name, r.RecordType, null))
            .ToList();
        List<DnsRecord> records = named.Where(r => r.RecordType == recordType).ToList();

        return new global::TalleRex.EnterpriseServer.Base.DnsServers.ExternalDnsLookupResult
        {
            Success = true,
            ReturnCode = named.Count > 0 ? "NoError" : "NxDomain",
            Records = records,
            Resolver = zoneName,
            ElapsedMs = watch.ElapsedMilliseconds
        };
    }

    #endregion

    #region Zone records

    /// <summary>The records of the domain's zone as the DNS service holds them; none for a domain without a zone.</summary>
    public DnsRecord[] GetDnsZoneRecords(int domainId)
    {
        DNSServerProxy dns = GetZoneProxy(domainId, out string zoneName);
        return dns == null ? Array.Empty<DnsRecord>() : dns.GetZoneRecords(zoneName);
    }

    public DataSet GetRawDnsZoneRecords(int domainId)
    {
        var table = new DataTable();
        table.Columns.Add("RecordType", typeof(string));
        table.Columns.Add("RecordName", typeof(string));
        table.Columns.Add("RecordData", typeof(string));
        table.Columns.Add("MxPriority", typeof(int));
        table.Columns.Add("SrvPriority", typeof(int));
        table.Columns.Add("SrvWeight", typeof(int));
        table.Columns.Add("SrvPort", typeof(int));
        foreach (DnsRecord record in GetDnsZoneRecords(domainId))
            table.Rows.Add(record.RecordType.ToString(), record.RecordName, record.RecordData, record.MxPriority, record.SrvPriority,
                record.SrvWeight, record.SrvPort);

        var ds = new DataSet();
        ds.Tables.Add(table);
        return ds;
    }

    /// <summary>The zone's record of the name (case ignored) and type, and of the data when given.</summary>
    public DnsRecord GetDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData = null)
    {
        return GetDnsZoneRecords(domainId).FirstOrDefault(r => IsRecord(r, recordName, recordType, recordData));
    }

    public int AddDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData, int mxPriority,
        int srvPriority, int srvWeight, int srvPort, int caaFlags, string caaTag)
    {
        return AddDnsZoneRecord(domainId, recordName, recordType, recordData, 0, mxPriority, srvPriority, srvWeight, srvPort, caaFlags,
            caaTag, null);
    }

    /// <summary>Adds the record to the domain's zone (the space must be active).</summary>
    public int AddDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData, uint timeToLive,
        int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText)
    {
        int check = CheckZoneAccess(domainId, out DNSServerProxy dns, out string zoneName);
        if (check < 0)
            return check;

        dns.AddZoneRecord(zoneName, NewRecord(recordName, recordType, recordData, timeToLive, mxPriority, srvPriority, srvWeight,
            srvPortNumber, caaFlags, caaTag, recordText));
        return 0;
    }

    /// <summary>Adds the records in one call; with overrideDuplicates the zone's records of the same name and type go first.</summary>
    public Task<int> AddMultipleDnsZoneRecords(int domainId, List<DnsRecord> dnsRecords, bool overrideDuplicates)
    {
        int check = CheckZoneAccess(domainId, out DNSServerProxy dns, out string zoneName);
        if (check < 0)
            return Task.FromResult(check);

        if (overrideDuplicates)
        {
            DnsRecord[] duplicates = dns.GetZoneRecords(zoneName)
                .Where(r => dnsRecords.Any(n => IsRecord(r, n.RecordName, n.RecordType, null))).ToArray();
            if (duplicates.Length > 0)
                dns.DeleteZoneRecords(zoneName, duplicates);
        }

        dns.AddZoneRecords(zoneName, dnsRecords.ToArray());
        return Task.FromResult(0);
    }

    public int UpdateDnsZoneRecord(int domainId, string originalRecordName, string originalRecordData, string recordName,
        DnsRecordType recordType, string recordData, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags,
        string caaTag)
    {
        return UpdateDnsZoneRecord(domainId, originalRecordName, originalRecordData, recordName, recordType, recordData, 0, mxPriority,
            srvPriority, srvWeight, srvPortNumber, caaFlags, caaTag, null);
    }

    /// <summary>Replaces the zone's record (found by its original name, the type and its original data) with the new values.</summary>
    public int UpdateDnsZoneRecord(int domainId, string originalRecordName, string originalRecordData, string recordName,
        DnsRecordType recordType, string recordData, uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber,
        int caaFlags, string caaTag, string recordText)
    {
        int check = CheckZoneAccess(domainId, out DNSServerProxy dns, out string zoneName);
        if (check < 0)
            return check;

        DnsRecord original = dns.GetZoneRecords(zoneName).FirstOrDefault(r => IsRecord(r, originalRecordName, recordType, originalRecordData));
        if (original != null)
            dns.DeleteZoneRecord(zoneName, original);

        dns.AddZoneRecord(zoneName, NewRecord(recordName, recordType, recordData, timeToLive, mxPriority, srvPriority, srvWeight,
            srvPortNumber, caaFlags, caaTag, recordText));
        return 0;
    }

    public int DeleteDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData)
    {
        int check = CheckZoneAccess(domainId, out DNSServerProxy dns, out string zoneName);
        if (check < 0)
            return check;

        DnsRecord record = dns.GetZoneRecords(zoneName).FirstOrDefault(r => IsRecord(r, recordName, recordType, recordData));
        if (record != null)
            dns.DeleteZoneRecord(zoneName, record);

        return 0;
    }

    public int DeleteDnsZoneRecords(int domainId, List<DnsRecord> records)
    {
        int check = CheckZoneAccess(domainId, out DNSServerProxy dns, out string zoneName);
        if (check < 0)
            return check;

        if (records != null && records.Count > 0)
            dns.DeleteZoneRecords(zoneName, records.ToArray());

        return 0;
    }

    public DnsSOARecord GetDnsSOARecord(int domainId)
    {
        DNSServerProxy dns = GetZoneProxy(domainId, out string zoneName);
        return dns?.GetDnsSOARecord(zoneName);
    }

    public int SetDnsSOARecord(int domainId, DnsSOARecord dnsSoa)
    {
        int check = CheckZoneAccess(domainId, out DNSServerProxy dns, out string zoneName);
        if (check < 0)
            return check;

        dns.SetDnsSOARecord(zoneName, dnsSoa);
        return 0;
    }

    /// <summary>The zone's records for a file: each record as the DNS service holds it.</summary>
    public ExportDnsRecord[] ExportDnsRecords(int domainId)
    {
        return GetDnsZoneRecords(domainId).Select(r => new ExportDnsRecord
        {
            RecordType = r.RecordType,
            RecordName = r.RecordName,
            RecordData = r.RecordData,
            MxPriority = r.MxPriority,
            SrvPriority = r.SrvPriority,
            SrvWeight = r.SrvWeight,
            SrvPort = r.SrvPort,
            TimeToLive = r.TimeToLive,
            CaaFlags = r.CaaFlags,
            CaaTag = r.CaaTag,
            CaaValue = r.CaaValue,
            RecordText = r.RecordText
        }).ToArray();
    }

    public void AddServiceDNSRecords(int packageId, string groupName, DomainInfo domain, string serviceIP)
        => AddServiceDNSRecords(packageId, groupName, domain, serviceIP, false);

    /// <summary>
    /// Adds to the domain's zone the global DNS records of the space's service of the group, filled in for the
    /// domain and the service's address; wildcardOnly takes only the "*" records.
    /// </summary>
    public void AddServiceDNSRecords(int packageId, string groupName, DomainInfo domain, string serviceIP, bool wildcardOnly)
    {
        List<DnsRecord> records = BuildServiceDnsRecords(packageId, groupName, domain, serviceIP, wildcardOnly);
        DNSServerProxy dns = GetZoneProxy(domain, out string zoneName);
        if (dns != null && records.Count > 0)
            dns.AddZoneRecords(zoneName, records.ToArray());
    }

    /// <summary>Takes the records AddServiceDNSRecords adds out of the domain's zone again.</summary>
    public void RemoveServiceDNSRecords(int packageId, string groupName, DomainInfo domain, string serviceIP, bool wildcardOnly)
    {
        List<DnsRecord> records = BuildServiceDnsRecords(packageId, groupName, domain, serviceIP, wildcardOnly);
        DNSServerProxy dns = GetZoneProxy(domain, out string zoneName);
        if (dns != null && records.Count > 0)
            dns.DeleteZoneRecords(zoneName, records.ToArray());
    }

    private List<DnsRecord> BuildServiceDnsRecords(int packageId, string groupName, DomainInfo domain, string serviceIP, bool wildcardOnly)
    {
        int serviceId = _dataProvider.GetPackageServiceId(ActorId, packageId, groupName);
        if (serviceId <= 0 || domain == null)
            return new List<DnsRecord>();

        List<GlobalDnsRecord> globalRecords = GetDnsRecordsByService(serviceId);
        if (wildcardOnly)
            globalRecords = globalRecords.Where(r => r.RecordName == "*").ToList();

        return _dnsServerController.Value.BuildDnsResourceRecords(globalRecords, string.Empty, domain.DomainName, serviceIP);
    }

    #endregion

    /// <summary>The agent proxy of the DNS service holding the domain's zone, and the zone's name; null without a zone.</summary>
    private DNSServerProxy GetZoneProxy(int domainId, out string zoneName) => GetZoneProxy(GetDomainItem(domainId), out zoneName);

    private DNSServerProxy GetZoneProxy(DomainInfo domain, out string zoneName)
    {
        zoneName = null;
        if (domain == null || domain.ZoneItemId <= 0)
            return null;

        ServiceProviderItem zone = _packageController.Value.GetPackageItem(domain.ZoneItemId);
        if (zone == null)
            return null;

        zoneName = zone.Name;
        var dns = new DNSServerProxy();
        ServiceProviderHelper.Init(_apiEnviromentHelper, this, dns, zone.ServiceId);
        return dns;
    }

    /// <summary>A zone change needs a non-demo account, the domain's active space and the domain's zone.</summary>
    private int CheckZoneAccess(int domainId, out DNSServerProxy dns, out string zoneName)
    {
        dns = null;
        zoneName = null;
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
        if (accountCheck < 0)
            return accountCheck;

        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return BusinessErrorCodes.ERROR_DOMAIN_NOT_FOUND;

        int packageCheck = _securityContext.CheckPackage(domain.PackageId, DemandPackage.IsActive);
        if (packageCheck < 0)
            return packageCheck;

        dns = GetZoneProxy(domainId, out zoneName);
        return dns == null ? BusinessErrorCodes.ERROR_DNS_ZONE_NOT_FOUND : 0;
    }

    private static bool IsRecord(DnsRecord record, string recordName, DnsRecordType recordType, string recordData)
    {
        return record.RecordType == recordType
            && string.Equals(record.RecordName ?? string.Empty, recordName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
            && (recordData == null || string.Equals(record.RecordData, recordData, StringComparison.OrdinalIgnoreCase));
    }

    private static DnsRecord NewRecord(string recordName, DnsRecordType recordType, string recordData, uint timeToLive, int mxPriority,
        int srvPriority, int srvWeight, int srvPort, int caaFlags, string caaTag, string recordText)
    {
        return new DnsRecord
        {
            RecordName = recordName,
            RecordType = recordType,
            RecordData = recordData,
            TimeToLive = timeToLive,
            MxPriority = mxPriority,
            SrvPriority = srvPriority,
            SrvWeight = srvWeight,
            SrvPort = srvPort,
            CaaFlags = (byte)caaFlags,
            CaaTag = caaTag,
            CaaValue = recordType == DnsRecordType.CAA ? recordData : null,
            RecordText = recordText
        };
    }
}
