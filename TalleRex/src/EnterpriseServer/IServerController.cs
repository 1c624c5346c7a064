/*
 * Declares the server-management operations of the enterprise server: servers and their virtual
 * services, service settings, providers and resource groups, IP address pools and their allocation
 * to packages and items, clusters, global and zone DNS records, domains and whois data, and Excel
 * report and access-token helpers. Many reads come in pairs, a raw DataSet form and a typed list
 * form of the same query. Paged queries share one shape: a filter column and value, a sort column,
 * a start row and a maximum row count. Results come back as plain ints, ResultObject, BoolResult
 * or IntResult wrappers, DataSets or lists, depending on the member.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;

using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers;
using TalleRex.Core.Common.Providers.Base;
using TalleRex.Core.Common.Providers.Base.CloudSolutions;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.Core.Common.Providers.Base.DomainLookup;
using TalleRex.Core.Common.Providers.Base.EmailSecurity;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Providers.Base.SharePoint;
using TalleRex.Core.Common.Providers.Base.SharePointOnlineServices;
using TalleRex.CoreBase;
using TalleRex.CoreBase.OS;
using TalleRex.CoreBase.Core.Web;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common.ResultObjects;


namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Optional-parameter defaults declared on this interface are compiled into each caller that
    /// calls through it, so they override any different defaults an implementing class declares.
    /// Changing one here changes what every such caller passes.
    /// </summary>
    public interface IServerController
    {
        List<ServerInfo> GetAllServers();
        DataSet GetRawAllServers();
        List<ServerInfo> GetServers();
        List<ServerServicesInfo> GetServersWithServices();
        DataSet GetRawServers();
        DataSet GetRawServersWithInfo();
        ServerInfo GetServerByIdInternal(int serverId);
        TimeSpan GetTimeout();
        ServerInfo GetServerShortDetails(int serverId);
        ServerInfo GetServerById(int serverId);
        /// <summary>
        /// Both parameters are int, so swapping userId and serverId still compiles; the user id
        /// comes first.
        /// </summary>
        ServerInfo GetServerById(int userId, int serverId);
        ServerInfo GetServerByName(string serverName);
        /// <summary>
        /// The availability check returns an int code rather than a bool.
        /// </summary>
        int CheckServerAvailable(string serverUrl, string password);
        int AddServer(ServerInfo server, bool autoDiscovery);
        int UpdateServer(ServerInfo server);
        int UpdateServerConnectionPassword(int serverId, string password);
        int UpdateServerADPassword(int serverId, string adPassword);
        int DeleteServer(int serverId);
        DataSet GetVirtualServers();
        List<ServerInfo> GetVirtualServersList();
        DataSet GetAvailableVirtualServices(int serverId);
        DataSet GetVirtualServices(int serverId);
        DataSet GetVirtualServices(int userId, int serverId);
        /// <summary>
        /// The ids array lets one call attach many services to the server; DeleteVirtualServices
        /// below takes the same shape.
        /// </summary>
        int AddVirtualServices(int serverId, int[] ids);
        int DeleteVirtualServices(int serverId, int[] ids);
        int UpdateVirtualGroups(int serverId, VirtualGroupInfo[] groups);

        DataSet GetRawServicesByServerId(int serverId);
        List<ServiceInfo> GetServicesByServerId(int serverId);
        List<ServiceInfo> GetServicesByServerIdGroupName(int serverId, string groupName);

        DataSet GetRawServicesByGroupId(int groupId);
        DataSet GetRawServicesByGroupName(string groupName);
        List<ServiceInfo> GetServicesByGroupName(string groupName);
        bool CheckServiceExists(string groupName);
        ServiceInfo GetServiceInfoAdmin(int serviceId);
        ServiceInfo GetServiceInfo(int serviceId);
        int AddService(ServiceInfo service);
        int UpdateService(ServiceInfo service);
        int DeleteService(int serviceId);

        StringDictionary GetServiceSettingsAdmin(int serviceId);
        StringDictionary GetServiceSettings(int serviceId);
        /// <summary>
        /// Settings come back as a StringDictionary, which stores its keys in lower case. This
        /// overload adds a decryptPassword flag; the two readers above take only the service id.
        /// </summary>
        StringDictionary GetServiceSettings(int serviceId, bool decryptPassword);
        /// <summary>
        /// Settings are written as a string array, unlike the StringDictionary the readers return.
        /// </summary>
        int UpdateServiceSettings(int serviceId, string[] settings);
        string[] InstallService(int serviceId);

        QuotaInfo GetProviderServiceQuota(int providerId);
        List<ProviderInfo> GetInstalledProviders(int groupId);
        List<ResourceGroupInfo> GetResourceGroups();
        ResourceGroupInfo GetResourceGroup(int groupId);
        ResourceGroupInfo GetResourceGroupByName(string name);
        ProviderInfo GetProvider(int providerId);
        List<ProviderInfo> GetProviders();
        List<ProviderInfo> GetProvidersByGroupID(int groupId);
        ProviderInfo GetPackageServiceProvider(int packageId, string groupName);
        /// <summary>
        /// Callers that omit withLog pass true.
        /// </summary>
        BoolResult IsInstalled(int serverId, int providerId, bool withLog = true);
        string GetServerVersion(int serverId);

        ServerConnectionInfoInstance GetServerConnectionInfo(int serverId);

        /// <summary>
        /// Takes no arguments, while RefreshServerInfoCache below targets a single server id.
        /// </summary>
        void ResetCache();

        /// <summary>
        /// Only types and runtime have no default, and runtime is nullable, so null may be passed
        /// explicitly. The other parameters default to null, so callers can name just what they
        /// set, for example SetServerBindings(types, null, HttpsPort: 443).
        /// </summary>
        void SetServerBindings(
            TalleRex.Core.Common.Providers.Base.OS.ServerTypes types,
            Runtimes? runtime,
            Bindings? bindings = null,
            int? HttpPort = null, int? HttpsPort = null, int? NetTcpPort = null,
            X509Certificate httpsCertificate = null,
            X509Certificate tcpCertificate = null,
            bool? allowUnsafeCertificates = null);

        void RefreshServerInfoCache(int serverId);

        string GetServerSID(int serverId);

        /// <summary>
        /// The result is nullable, so callers must check HasValue before using it.
        /// </summary>
        Guid? GetServerGuid(int serverId);

        bool IsAzure(int serverId);

        int UpgradeServer(int serverId);

        List<IPAddressInfo> GetIPAddresses(IPAddressPool pool, int serverId);
        /// <summary>
        /// An omitted locationId is passed as 0. The paging arguments follow the shared filter,
        /// sort, start-row and maximum-rows shape.
        /// </summary>
        PackageIPAddressesPaged GetAllLocationsIPAddresses(int packageId, int orgId, IPAddressPool pool,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0);
        PackageIPAddress GetLocationIPAddressByExternalIP(int packageId, int orgId, string externalIP);
        IPAddressesPaged GetAllLocationsIPAddressesFormattedToGeneral(int packageId, int orgId, IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0);
        /// <summary>
        /// An omitted remove flag is passed as false.
        /// </summary>
        ResultObject DeallocateLocationPackageIPAddresses(int packageId, int[] packageIPAddresses, bool remove = false);

        IPAddressesPaged GetIPAddressesPaged(IPAddressPool pool, int serverId,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        IPAddressInfo GetIPAddress(int addressId);
        string GetExternalIPAddress(int addressId);

        /// <summary>
        /// A single address takes only externalIP and returns an IntResult. The range variants
        /// below add endIP and return an int array or a ResultObject.
        /// </summary>
        IntResult AddIPAddress(IPAddressPool pool, int serverId,
            string externalIP, string publicIP,
            string subnetMask, string defaultGateway, string comments);

        int[] AddCustomerIPAddressesRange(int packageId, int orgId, IPAddressPool pool, int serverId,
            string externalIP, string endIP, string publicIP,
            string subnetMask, string defaultGateway, string comments);

        ResultObject AddIPAddressesRange(IPAddressPool pool, int serverId,
            string externalIP, string endIP, string publicIP,
            string subnetMask, string defaultGateway, string comments);

        ResultObject UpdateIPAddress(int addressId, IPAddressPool pool, int serverId,
            string externalIP, string publicIP,
            string subnetMask, string defaultGateway, string comments);

        /// <summary>
        /// The bulk update has no externalIP or publicIP, so only the subnet mask, gateway and
        /// comments can be applied across the whole addresses array.
        /// </summary>
        ResultObject UpdateIPAddresses(int[] addresses, IPAddressPool pool, int serverId,
            string subnetMask, string defaultGateway, string comments);

        ResultObject DeleteIPAddresses(int[] addresses);

        ResultObject DeleteIPAddress(int addressId);

        PackageIPAddressesPaged GetPackageIPAddresses(int packageId, int orgId, IPAddressPool pool,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0);
        /// <summary>
        /// Takes the scope arguments of GetPackageIPAddresses without the filter, sort and paging
        /// arguments.
        /// </summary>
        int GetPackageIPAddressesCount(int packageId, int orgId, IPAddressPool pool, int locationId = 0);

        /// <summary>
        /// An omitted orgId is passed as 0.
        /// </summary>
        List<IPAddressInfo> GetUnallottedIPAddresses(int packageId, string groupName, IPAddressPool pool, int orgId = 0);
        List<PackageIPAddress> GetPackageUnassignedIPAddresses(int packageId, int orgId, IPAddressPool pool);
        /// <summary>
        /// Same as the overload above but without orgId.
        /// </summary>
        List<PackageIPAddress> GetPackageUnassignedIPAddresses(int packageId, IPAddressPool pool);
        void AllocatePackageIPAddresses(int packageId, int[] addressId);
        /// <summary>
        /// locationId is nullable but has no default, so callers must pass it, null included. This
        /// overload returns a ResultObject, while the two-argument overload above returns nothing.
        /// </summary>
        ResultObject AllocatePackageIPAddresses(int packageId, int orgId, string groupName, IPAddressPool pool, bool allocateRandom, int addressesNumber, int[] addressId, int? locationId);

        ResultObject AllocateMaximumPackageIPAddresses(int packageId, string groupName, IPAddressPool pool);
        ResultObject DeallocatePackageIPAddresses(int packageId, int[] addressId);

        List<PackageIPAddress> GetItemIPAddresses(int itemId, IPAddressPool pool);
        PackageIPAddress GetPackageIPAddress(int packageAddressId);
        int AddItemIPAddress(int itemId, int packageAddressId);
        int SetItemPrimaryIPAddress(int itemId, int packageAddressId);
        int DeleteItemIPAddress(int itemId, int packageAddressId);
        int DeleteItemIPAddresses(int itemId);
        /// <summary>
        /// Turns an array of ids into an XML string.
        /// </summary>
        string PrepareIPsXML(int[] items);

        //Clusters
        List<ClusterInfo> GetClusters();
        int AddCluster(ClusterInfo cluster);
        int DeleteCluster(int clusterId);

        // DNS
        DataSet GetRawDnsRecordsByService(int serviceId);
        DataSet GetRawDnsRecordsByServer(int serverId);
        DataSet GetRawDnsRecordsByPackage(int packageId);
        DataSet GetRawDnsRecordsByGroup(int groupId);
        DataSet GetRawDnsRecordsTotal(int packageId);
        List<GlobalDnsRecord> GetDnsRecordsByService(int serviceId);
        List<GlobalDnsRecord> GetDnsRecordsByServer(int serverId);
        List<GlobalDnsRecord> GetDnsRecordsByPackage(int packageId);
        List<GlobalDnsRecord> GetDnsRecordsByGroup(int groupId);
        List<GlobalDnsRecord> GetDnsRecordsTotal(int packageId);
        GlobalDnsRecord GetDnsRecord(int recordId);
        int AddDnsRecord(GlobalDnsRecord record);
        int UpdateDnsRecord(GlobalDnsRecord record);
        int DeleteDnsRecord(int recordId);

        List<DnsRecordInfo> GetDomainDnsRecords(int domainId);
        List<DnsRecordInfo> GetDomainDnsRecords(int domainId, DnsRecordType recordType);

        //Domains
        int CheckDomain(string domainName);

        /// <summary>
        /// The overload below drops the recursive flag.
        /// </summary>
        List<DomainInfo> GetDomains(int packageId, bool recursive);
        List<DomainInfo> GetDomains(int packageId);
        List<DomainInfo> GetDomainPointers(int domainId);
        List<DomainInfo> GetDomainsByZoneId(int zoneId);
        List<DomainInfo> GetDomainsByDomainItemId(int zoneId);
        List<DomainInfo> GetMyDomains(int packageId);
        List<DomainInfo> GetResellerDomains(int packageId);

        DataSet GetDomainsPaged(int packageId, int serverId, bool recursive,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Callers that omit withLog pass true.
        /// </summary>
        DomainInfo GetDomain(int domainId, bool withLog = true);
        DomainInfo GetDomain(string domainName);
        /// <summary>
        /// The two bool flags sit side by side, so swapping them still compiles; the same holds for
        /// GetDomainItem below.
        /// </summary>
        DomainInfo GetDomain(string domainName, bool searchOnDomainPointer, bool isDomainPointer);

        DomainInfo GetDomainItem(int domainId);
        DomainInfo GetDomainItem(string domainName);
        DomainInfo GetDomainItem(string domainName, bool searchOnDomainPointer, bool isDomainPointer);
        string GetDomainAlias(int packageId, string domainName);

        /// <summary>
        /// Several int ids and bool flags run in sequence, so naming the arguments guards against
        /// misordering. An omitted isAutoRenew is passed as false.
        /// </summary>
        int AddDomainWithProvisioning(int packageId, string domainName, DomainType domainType, bool createWebSite,
            int pointWebSiteId, int pointMailDomainId, bool createDnsZone, bool createInstantAlias, bool allowSubDomains, string hostName, bool isAutoRenew = false);

        int AddDomain(DomainInfo domain);
        int AddDomain(DomainInfo domain, bool createInstantAlias, bool createZone);
        int AddDomainItem(DomainInfo domain);

        void AddServiceDNSRecords(int packageId, string groupName, DomainInfo domain, string serviceIP);
        void AddServiceDNSRecords(int packageId, string groupName, DomainInfo domain, string serviceIP, bool wildcardOnly);
        DnsRecord GetDomainDnsRecord(int domainId, string recordName, DnsRecordType recordType);
        void RemoveServiceDNSRecords(int packageId, string groupName, DomainInfo domain, string serviceIP, bool wildcardOnly);

        int UpdateDomain(DomainInfo domain);
        int DetachDomain(int domainId);
        int DeleteDomain(int domainId);
        int DisableDomainDns(int domainId);
        int EnableOrDisableDomainDns(int domainId, bool enable);
        int EnableDomainDns(int domainId);

        int CreateDomainInstantAlias(string hostName, int domainId);
        int DeleteDomainInstantAlias(int domainId);
        /// <summary>
        /// expires is nullable. An omitted ignoreResetAutoRenew is passed as false.
        /// </summary>
        DomainInfo UpdateDomainWhoisData(DomainInfo domain, DateTime? expires, bool ignoreResetAutoRenew = false);

        string GetWhois(string ipOrDomain, bool isHtml);
        /// <summary>
        /// This overload takes separate nullable creation and expiration dates and a registrar
        /// name.
        /// </summary>
        DomainInfo UpdateDomainWhoisData(DomainInfo domain,
            DateTime? creationDate,
            DateTime? expirationDate,
            string registrarName);

        // Zone
        DnsRecord[] GetDnsZoneRecords(int domainId);
        DataSet GetRawDnsZoneRecords(int domainId);

        /// <summary>
        /// An omitted recordData is passed as null.
        /// </summary>
        DnsRecord GetDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData = null);
        /// <summary>
        /// Takes the MX, SRV and CAA arguments for every record type, so callers must supply values
        /// even when the type uses none of them.
        /// </summary>
        int AddDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData, int mxPriority, int srvPriority, int srvWeight, int srvPort, int caaFlags, string caaTag);
        /// <summary>
        /// originalRecordName and originalRecordData come before the new values.
        /// </summary>
        int UpdateDnsZoneRecord(int domainId, string originalRecordName, string originalRecordData, string recordName, DnsRecordType recordType, string recordData, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag);
        DnsSOARecord GetDnsSOARecord(int domainId);
        int SetDnsSOARecord(int domainId, DnsSOARecord dnsSoa);

        /// <summary>
        /// The record to delete is given by name, type and data together.
        /// </summary>
        int DeleteDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData);

        bool IsDailyJournalEmailsSettingsEnabled(int packageId);
        EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId);

        /// <summary>
        /// Both reports are returned as raw byte arrays.
        /// </summary>
        byte[] GenerateLocationsIPAddressesReportExcel(int itemId);
        byte[] GenerateIPAddressesReportExcel(int serverId);

        string GenerateDomainAccessTokenLink(string webPortalUrl, int ownerUserId,
            int customerId, int domainId, TalleRex.CoreEnterpriseServer.Base.Servers.DomainAccessTokenTypeEnum tokenType);
        /// <summary>
        /// Takes only the token Guid and returns bytes.
        /// </summary>
        byte[] PressDomainAccessTokenLink(Guid accessTokenGuid);


        List<TalleRex.CoreEnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo> GetUnallocatedIPAddressesCommentsWithDevicesInfo(int itemId, bool includeNotAssociatedDeviceIps);
        List<TalleRex.CoreEnterpriseServer.Base.Servers.UnallocatedIPAddressComment> GetUnallocatedIPAddressesComments(int itemId);
        TalleRex.CoreEnterpriseServer.Base.Servers.UnallocatedIPAddressComment GetUnallocatedIPAddressesComment(int itemId, int id, string externalIP);
        void AddUnallocatedIPAddressComment(TalleRex.CoreEnterpriseServer.Base.Servers.UnallocatedIPAddressComment data);
        /// <summary>
        /// lastSeen is nullable; the method below updates only that value.
        /// </summary>
        void UpdateUnallocatedIPAddressComment(int itemId, int id, string comments, DateTime? lastSeen);
        void UpdateUnallocatedIPAddressCommentLastSeen(int itemId, int id, DateTime? lastSeen);
    }
}
