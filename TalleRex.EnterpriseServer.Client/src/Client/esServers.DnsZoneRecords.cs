/*
 * Wraps the server's DNS zone operations as client calls, each posting one request to an
 * "esServers/" route named after the method and returning the response data. Most operations come
 * in pairs: a blocking form that runs the request through AsyncHelpers.RunSync, and an awaitable
 * form that awaits the same request directly. Both halves of a pair send the same route and
 * payload, so a change to one must be copied to the other. Single-id calls send the int itself as
 * the body, while multi-argument calls send an anonymous object built from the parameters. The
 * methods keep no fields of their own, so calls need no particular order, and a failed response
 * always throws instead of yielding data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.DNS;
using TalleRex.EnterpriseServer.Base.HostedSolution;
namespace TalleRex.EnterpriseServer.Client;

public partial class esServers : ServiceProxy
{
    /// <summary>
    /// Get domain DNS state
    /// </summary>
    public async Task<DnsZoneState> GetDomainDnsStateAsync(int domainId)
    {
        // The domain id goes out as a bare int body, not wrapped in an object.
        // CancellationToken.None means the caller cannot cancel the request once it has started.
        var response = await SendPostRequestAsync<DnsZoneState, object>(EnviromentHelper.GetUri("esServers/GetDomainDnsState"), domainId,true,CancellationToken.None);
        // IsSuccess gates the result: on failure the exception from GetException is thrown, so
        // callers never see Data from a failed call and must catch to handle errors.
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Get domains DNS state
    /// </summary>
    public Dictionary<int, DnsZoneState> GetDomainDnsStates(int packageId, int[] domainIds)
    {
        // The anonymous object takes its property names from packageId and domainIds, so renaming
        // either parameter renames what the request carries. The post sits inside a lambda so
        // RunSync receives something it can invoke, which lets this method return the dictionary
        // directly rather than a Task.
        var response = AsyncHelpers.RunSync<ApiResponse<Dictionary<int, DnsZoneState>>>(() => SendPostRequestAsync<Dictionary<int, DnsZoneState>, object>(EnviromentHelper.GetUri("esServers/GetDomainDnsStates"), new { packageId, domainIds },true,CancellationToken.None));
        // Same success check as the awaitable form below; the two must stay in step.
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Get domains DNS state
    /// </summary>
    public async Task<Dictionary<int, DnsZoneState>> GetDomainDnsStatesAsync(int packageId, int[] domainIds)
    {
        // Sends the same route and payload as GetDomainDnsStates, awaiting the post instead of
        // handing it to RunSync.
        var response = await SendPostRequestAsync<Dictionary<int, DnsZoneState>, object>(EnviromentHelper.GetUri("esServers/GetDomainDnsStates"), new { packageId, domainIds },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Create Domain Instant Alias
    /// </summary>
    public int CreateDomainInstantAlias(int domainIdForInstantAlias, int domainId)
    {
        // Both ids travel together in one object. They share the int type, so the compiler cannot
        // catch a swapped pair of arguments at the call site.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/CreateDomainInstantAlias"), new { domainIdForInstantAlias, domainId },true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        // The int from the response is passed back unchanged; nothing here checks its value.
        return response.Data;
    }
    
    /// <summary>
    /// Create Domain Instant Alias
    /// </summary>
    public async Task<int> CreateDomainInstantAliasAsync(int domainIdForInstantAlias, int domainId)
    {
        // Must build the same two-property object as CreateDomainInstantAlias so both forms send
        // identical requests.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/CreateDomainInstantAlias"), new { domainIdForInstantAlias, domainId },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Delete Domain Instant Alias
    /// </summary>
    public int DeleteDomainInstantAlias(int domainId)
    {
        // Only the domain id is sent, as a bare int like the other single-id calls.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDomainInstantAlias"), domainId,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Delete Domain Instant Alias
    /// </summary>
    public async Task<int> DeleteDomainInstantAliasAsync(int domainId)
    {
        // Awaitable twin of DeleteDomainInstantAlias with the same route and bare int body.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDomainInstantAlias"), domainId,true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }


    /// <summary>
    /// Get DNS zone records
    /// </summary>
    public DnsRecord[] GetDnsZoneRecords(int domainId)
    {
        // The response is read as a DnsRecord array; the route and result type must match those in
        // GetDnsZoneRecordsAsync.
        var response = AsyncHelpers.RunSync<ApiResponse<DnsRecord[]>>(() => SendPostRequestAsync<DnsRecord[], object>(EnviromentHelper.GetUri("esServers/GetDnsZoneRecords"), domainId,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Get DNS zone records
    /// </summary>
    public async Task<DnsRecord[]> GetDnsZoneRecordsAsync(int domainId)
    {
        // Awaited form of GetDnsZoneRecords; a failed response throws before any array is
        // returned.
        var response = await SendPostRequestAsync<DnsRecord[], object>(EnviromentHelper.GetUri("esServers/GetDnsZoneRecords"), domainId,true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Get dns zone records
    /// </summary>
    public DataSet GetRawDnsZoneRecords(int domainId)
    {
        // Raw records come back as a DataSet rather than DnsRecord objects, so callers read tables
        // and columns instead of typed properties.
        var response = AsyncHelpers.RunSync<ApiResponse<DataSet>>(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawDnsZoneRecords"), domainId,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Get dns zone records
    /// </summary>
    public async Task<DataSet> GetRawDnsZoneRecordsAsync(int domainId)
    {
        // Same route and DataSet result as GetRawDnsZoneRecords, awaited instead of run through
        // RunSync.
        var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawDnsZoneRecords"), domainId,true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Get cloudflare zone info
    /// </summary>
    public CloudflareZoneInfo GetCloudflareZoneInfo(int domainId)
    {
        // The domain id is sent as the bare body, and the reply is read as a CloudflareZoneInfo
        // object.
        var response = AsyncHelpers.RunSync<ApiResponse<CloudflareZoneInfo>>(() => SendPostRequestAsync<CloudflareZoneInfo, object>(EnviromentHelper.GetUri("esServers/GetCloudflareZoneInfo"), domainId,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Get cloudflare zone info
    /// </summary>
    public async Task<CloudflareZoneInfo> GetCloudflareZoneInfoAsync(int domainId)
    {
        // Awaitable twin of GetCloudflareZoneInfo with the same route and result type.
        var response = await SendPostRequestAsync<CloudflareZoneInfo, object>(EnviromentHelper.GetUri("esServers/GetCloudflareZoneInfo"), domainId,true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Returns DNS records from file
    /// </summary>
    public DnsRecord[] GetDnsRecordsFromFile(byte[] fileData)
    {
        // The file contents go out as the byte array itself, with no file name or encoding
        // alongside, and the parsed records come back as a DnsRecord array.
        var response = AsyncHelpers.RunSync<ApiResponse<DnsRecord[]>>(() => SendPostRequestAsync<DnsRecord[], object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsFromFile"), fileData,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Returns DNS records from file
    /// </summary>
    public async Task<DnsRecord[]> GetDnsRecordsFromFileAsync(byte[] fileData)
    {
        // Sends the same raw byte body as GetDnsRecordsFromFile.
        var response = await SendPostRequestAsync<DnsRecord[], object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsFromFile"), fileData,true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Add DNS zone record
    /// </summary>
    public int AddDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData,
        uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText = null)
    {
        // All twelve parameters become properties of the payload, including the MX, SRV and CAA
        // fields, and each one is sent whatever recordType is. recordText stays in the anonymous
        // object even when left at its default of null.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDnsZoneRecord"),
            new { domainId, recordName, recordType, recordData, timeToLive, mxPriority,
                srvPriority, srvWeight, srvPortNumber, caaFlags, caaTag, recordText },true,CancellationToken.None));
        // A failed add throws here, so the int below is returned only after a successful response.
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Add DNS zone record
    /// </summary>
    public async Task<int> AddDnsZoneRecordAsync(int domainId, string recordName, DnsRecordType recordType, string recordData,
        uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText = null)
    {
        // Must list the same twelve properties as the payload in AddDnsZoneRecord; a property
        // added to one and not the other would make the two forms send different requests.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDnsZoneRecord"),
            new { domainId, recordName, recordType, recordData, timeToLive, mxPriority,
                srvPriority, srvWeight, srvPortNumber, caaFlags, caaTag, recordText },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Add multiple DNS zone records
    /// </summary>
    public int AddMultipleDnsZoneRecords(int domainId, DnsRecord[] dnsRecords, bool overrideDuplicates)
    {
        // overrideDuplicates is sent alongside the record array; this method only forwards the
        // flag and does nothing else with it.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddMultipleDnsZoneRecords"), new { domainId, dnsRecords, overrideDuplicates },true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Add multiple DNS zone records
    /// </summary>
    public async Task<int> AddMultipleDnsZoneRecordsAsync(int domainId, DnsRecord[] dnsRecords, bool overrideDuplicates)
    {
        // Same three-property payload as AddMultipleDnsZoneRecords, awaited directly.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddMultipleDnsZoneRecords"), new { domainId, dnsRecords, overrideDuplicates },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Repairs DNS zone
    /// </summary>
    public void RepairDnsZone(int packageId, string zoneName, bool ignoreGlobalDNSRecords)
    {
        // Uses the non-generic SendPostRequestAsync, whose ApiResponse has no Data, so this method
        // returns nothing and signals failure only by throwing.
        var response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esServers/RepairDnsZone"), new { packageId, zoneName, ignoreGlobalDNSRecords },true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    /// <summary>
    /// Repairs DNS zone
    /// </summary>
    public async Task RepairDnsZoneAsync(int packageId, string zoneName, bool ignoreGlobalDNSRecords)
    {
        // Awaitable form of RepairDnsZone; the returned Task completes only after the success
        // check passes.
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esServers/RepairDnsZone"), new { packageId, zoneName, ignoreGlobalDNSRecords },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// Update DNS zone record
    /// </summary>
    public int UpdateDnsZoneRecord(int domainId, string originalRecordName, string originalRecordData,
        string recordName, DnsRecordType recordType, string recordData,
        uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText = null)
    {
        // The original record name and data are sent next to the new values, fourteen properties
        // in all. Renaming any parameter renames its property in the request.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateDnsZoneRecord"),
            new { domainId, originalRecordName, originalRecordData, recordName, recordType, recordData, timeToLive, mxPriority,
                srvPriority, srvWeight, srvPortNumber, caaFlags, caaTag, recordText },true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Update DNS zone record
    /// </summary>
    public async Task<int> UpdateDnsZoneRecordAsync(int domainId, string originalRecordName, string originalRecordData,
        string recordName, DnsRecordType recordType, string recordData,
        uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText = null)
    {
        // Must match the fourteen-property payload of UpdateDnsZoneRecord exactly.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateDnsZoneRecord"),
            new { domainId, originalRecordName, originalRecordData, recordName, recordType, recordData, timeToLive, mxPriority,
                srvPriority, srvWeight, srvPortNumber, caaFlags, caaTag, recordText },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Delete DNS zone record
    /// </summary>
    public int DeleteDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData)
    {
        // recordName, recordType and recordData are sent together without any checks here, so a
        // null name or data goes out as it is.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDnsZoneRecord"), new { domainId, recordName, recordType, recordData },true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Delete DNS zone record
    /// </summary>
    public async Task<int> DeleteDnsZoneRecordAsync(int domainId, string recordName, DnsRecordType recordType, string recordData)
    {
        // Same four-property payload as DeleteDnsZoneRecord, awaited.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDnsZoneRecord"), new { domainId, recordName, recordType, recordData },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Delete DNS zone records
    /// </summary>
    public int DeleteDnsZoneRecords(int domainId, DnsRecord[] records)
    {
        // The whole records array goes in one request, so a single failed response throws for the
        // batch as a whole, not for individual records.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDnsZoneRecords"), new { domainId, records },true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Delete DNS zone records
    /// </summary>
    public async Task<int> DeleteDnsZoneRecordsAsync(int domainId, DnsRecord[] records)
    {
        // Awaitable twin of DeleteDnsZoneRecords with the same domainId and records payload.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDnsZoneRecords"), new { domainId, records },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Delete all domain DNS zone records
    /// </summary>
    public int DeleteAllDomainDnsZoneRecords(int domainId)
    {
        // Only the domain id is sent; unlike DeleteDnsZoneRecords, no record list is passed.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteAllDomainDnsZoneRecords"), domainId,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Delete all domain DNS zone records
    /// </summary>
    public async Task<int> DeleteAllDomainDnsZoneRecordsAsync(int domainId)
    {
        // Same bare int body and route as DeleteAllDomainDnsZoneRecords.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteAllDomainDnsZoneRecords"), domainId,true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Get DNS SOA record
    /// </summary>
    public DnsSOARecord GetDnsSOARecord(int domainId)
    {
        // Returns the SOA record as a DnsSOARecord object, the same type that SetDnsSOARecord
        // later sends back.
        var response = AsyncHelpers.RunSync<ApiResponse<DnsSOARecord>>(() => SendPostRequestAsync<DnsSOARecord, object>(EnviromentHelper.GetUri("esServers/GetDnsSOARecord"), domainId,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Get DNS SOA record
    /// </summary>
    public async Task<DnsSOARecord> GetDnsSOARecordAsync(int domainId)
    {
        // Awaited form of GetDnsSOARecord with the same route and result type.
        var response = await SendPostRequestAsync<DnsSOARecord, object>(EnviromentHelper.GetUri("esServers/GetDnsSOARecord"), domainId,true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Set DNS SOA record
    /// </summary>
    public int SetDnsSOARecord(int domainId, DnsSOARecord dnsSoa)
    {
        // The SOA object is nested under the property name dnsSoa, next to domainId, in one
        // payload.
        var response = AsyncHelpers.RunSync<ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/SetDnsSOARecord"), new { domainId, dnsSoa },true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Set DNS SOA record
    /// </summary>
    public async Task<int> SetDnsSOARecordAsync(int domainId, DnsSOARecord dnsSoa)
    {
        // Must keep the domainId and dnsSoa property names used by SetDnsSOARecord.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/SetDnsSOARecord"), new { domainId, dnsSoa },true,CancellationToken.None);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Export DNS zone record
    /// </summary>
    public ExportDnsRecord[] ExportDnsZoneRecord(int domainId)
    {
        // Follows the same pattern as the other reads: the domain id as the bare body, an
        // ExportDnsRecord array as the result, and an exception on failure.
        var response = AsyncHelpers.RunSync<ApiResponse<ExportDnsRecord[]>>(() => SendPostRequestAsync<ExportDnsRecord[], object>(EnviromentHelper.GetUri("esServers/ExportDnsZoneRecord"), domainId,true,CancellationToken.None));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
}
