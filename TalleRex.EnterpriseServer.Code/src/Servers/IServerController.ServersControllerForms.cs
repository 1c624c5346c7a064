using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.Servers
{
    /// <summary>
    /// The members of IServerController in the form esServersController calls them: PAM and access requests,
    /// location IP addresses, domain DNS state and suspension, DNS record import/export, geolocation.
    /// </summary>
    public partial interface IServerController
    {
        PAMRequestsPaged GetPAMRequestsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId);
        AccessRequestsPaged GetAccessRequestsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId, int requestType);
        PAMUserActionsHistoryPaged GetPAMAccessUserActionsHistoryPaged(string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int userId, int actionId);
        List<string> GetSupportedProviders();
        List<ServiceInfo> GetServicesByServerIdGroupNameAsPeer(int serverId, string groupName);
        StringDictionary GetAppPoolSettings(int serviceId);
        Task<int> GetIPAddressesCountByUserId(int userId);
        int[] AddLocationIPAddresses(int packageId, int orgId, int locationId, string startIP, string endIP, string natIP, string subnetMask, string defaultGateway, string comments);
        ResultObject UpdateLocationIPAddress(int packageId, int orgId, int addressId, string externalIP, string natIP, string subnetMask, string defaultGateway, string comments);
        ResultObject DeleteLocationIPAddresses(int packageId, int orgId, int[] addressIds);
        void SyncIpAddresses(int[] addressIds);
        PackageIPAddressesPaged GetAllLocationsIPAddresses(int packageId, int orgId, IPAddressPool pool, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, bool recursive, int locationId, bool includeGeolocationData);
        byte[] GenerateSystemIPAddressesReportExcel(int serverId);

        List<DomainInfo> GetDomainsForInstantAlias(int packageId);
        List<DomainInfo> GetDomainsForHyperV(int packageId);
        Task<int> GetActiveDomainsCountByUserId(int userId);
        Task<DomainStatus?> GetDomainStatus(int domainId);
        int AddDomainWithProvisioning(int packageId, string domainName, DomainType domainType, bool createWebSite, bool enableSSLForWebSite,
            int pointWebSiteId, int pointMailDomainId, bool createDnsZone, bool allowSubDomains, string hostName,
            bool isAutoRenew, bool isUseForInstanceAliasHostnames, bool allowHypervHostnames, bool allowHypervForAllCustomers,
            bool excludeDomainFromDmarcAutoCorrection, bool cwDisableTicketCreationDkimDnsMissing, bool cwDisableTicketCreationSpfDnsMissing,
            bool cwDisableTicketCreationDmarcDnsMissing, bool cwDisableTicketCreationDkimSignatureNotConfigured, bool cwDisableTicketCreationDmarcRecordIsNonCompliant);
        int AddDomainWithBackgroundProvisioning(int packageId, AddDomainWithProvisioningModel addDomain);
        int CreateDomainInstantAlias(int domainIdForInstantAlias, int domainId);
        int SuspendDomainDns(int domainId, ServiceItemSuspendOrigin origin);
        int ResumeDomainDns(int domainId);
        DnsZoneState GetDomainDnsState(int domainId);
        Dictionary<int, DnsZoneState> GetDomainDnsStates(int packageId, int[] domainIds);
        DomainsWidgetInfo GetDomainsWidgetInfo(int packageId);

        CloudflareZoneInfo GetCloudflareZoneInfo(int domainId);
        List<DnsRecord> GetDnsRecordsFromFile(byte[] fileData);
        int AddDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData, uint timeToLive,
            int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText);
        Task<int> AddMultipleDnsZoneRecords(int domainId, List<DnsRecord> dnsRecords, bool overrideDuplicates);
        Task RepairDnsZone(int packageId, string zoneName, bool ignoreGlobalDNSRecords);
        int UpdateDnsZoneRecord(int domainId, string originalRecordName, string originalRecordData, string recordName, DnsRecordType recordType,
            string recordData, uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText);
        int DeleteDnsZoneRecords(int domainId, List<DnsRecord> records);
        int DeleteAllDomainDnsZoneRecords(int domainId);
        ExportDnsRecord[] ExportDnsRecords(int domainId);

        IpGeolocationDataDbModel GetIpGeolocation(string externalIp);
        /// <summary>Refreshes the stored geolocation of an IP when it is older than the given days; the bool skips the "API enabled" check.</summary>
        IpGeolocationDataDbModel GetIpGeolocation(string externalIp, bool skipApiEnabledCheck, int numberOfDaysBetweenIpGeolocationDataRefresh, int orgId);
        List<IpGeolocationDataDbModel> GetIpGeolocationDataByIds(List<int> ids);
        AzureMapsSasToken GetAzureMapsSasToken();

        List<ServicePAMShadowGroup> GetServicePAMShadowGroups(int serviceId);
        void UpdateServicePAMShadowGroups(int serviceId, List<ServicePAMShadowGroup> shadowGroups);
        PAMServiceModel FindHostedOrgPAMServiceWithGroups(string domainName);
    }
}
