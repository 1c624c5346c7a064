using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.DNS;
using TalleRex.Providers.DomainLookup;
using TalleRex.Providers;
using TalleRex.Providers.ResultObjects;

using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.EmailSecurity;

namespace TalleRex.EnterpriseServer.WebServices
{
    [ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    [DebuggerStepThrough]
    [System.Web.Http.RoutePrefix("esServers")]
    [DesignerCategory("")]
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    public class esServersController : System.Web.Http.ApiController
    {
        #region Raw Data Access

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawDnsRecordsByGroup/{groupId}")]
        public DataSet GetRawDnsRecordsByGroup(int groupId)
        {
            return _service.GetRawDnsRecordsByGroup(groupId);
        }
        
        #endregion

        #region Dns records
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDnsRecordsByService/{serviceId}")]
        public List<TalleRex.EnterpriseServer.GlobalDnsRecord> GetDnsRecordsByService(int serviceId)
        {
            return _service.GetDnsRecordsByService(serviceId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDnsRecordsByServer/{serverId}")]
        public List<TalleRex.EnterpriseServer.GlobalDnsRecord> GetDnsRecordsByServer(int serverId)
        {
            return _service.GetDnsRecordsByServer(serverId);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDnsRecordsByPackage/{packageId}")]
        public List<TalleRex.EnterpriseServer.GlobalDnsRecord> GetDnsRecordsByPackage(int packageId)
        {
            return _service.GetDnsRecordsByPackage(packageId);
        }
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDnsRecordsByGroup/{groupId}")]
        public List<TalleRex.EnterpriseServer.GlobalDnsRecord> GetDnsRecordsByGroup(int groupId)
        {
            return _service.GetDnsRecordsByGroup(groupId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDnsRecord/{recordId}")]
        public TalleRex.EnterpriseServer.GlobalDnsRecord GetDnsRecord(int recordId)
        {
            return _service.GetDnsRecord(recordId);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddDnsRecord")]
        public int AddDnsRecord([System.Web.Http.FromBody] TalleRex.EnterpriseServer.GlobalDnsRecord record)
        {
            return _service.AddDnsRecord(record);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateDnsRecord")]
        public int UpdateDnsRecord([System.Web.Http.FromBody] TalleRex.EnterpriseServer.GlobalDnsRecord record)
        {
            return _service.UpdateDnsRecord(record);
        }
        
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteDnsRecord/{recordId}")]
        public int DeleteDnsRecord(int recordId)
        {
            return _service.DeleteDnsRecord(recordId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDomainDnsRecord/{domainId}/{recordName}/{recordType}")]
        public DnsRecord GetDomainDnsRecord(int domainId, string recordName, TalleRex.Providers.DNS.DnsRecordType recordType)
        {
            return _service.GetDomainDnsRecord(domainId, recordName, recordType);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDomainDnsRecords/{domainId}")]
        public List<DnsRecordInfo> GetDomainDnsRecords(int domainId)
        {
            return _service.GetDomainDnsRecords(domainId);
        }
        
        #endregion

        #region Domain management

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDomains/{packageId}")]
        public List<TalleRex.EnterpriseServer.DomainInfo> GetDomains(int packageId)
        {
            return _service.GetDomains(packageId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDomainPointers/{domainId}")]
        public List<TalleRex.EnterpriseServer.DomainInfo> GetDomainPointers(int domainId)
        {
            return _service.GetDomainPointers(domainId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDomainsByDomainId/{domainId}")]
        public List<TalleRex.EnterpriseServer.DomainInfo> GetDomainsByDomainId(int domainId)
        {
            return _service.GetDomainsByDomainId(domainId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetMyDomains/{packageId}")]
        public List<TalleRex.EnterpriseServer.DomainInfo> GetMyDomains(int packageId)
        {
            return _service.GetMyDomains(packageId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetResellerDomains/{packageId}")]
        public List<TalleRex.EnterpriseServer.DomainInfo> GetResellerDomains(int packageId)
        {
            return _service.GetResellerDomains(packageId);
        }

        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddDomain")]
        public int AddDomain([System.Web.Http.FromBody] TalleRex.EnterpriseServer.DomainInfo domain)
        {
            return _service.AddDomain(domain);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("GetDomainsPaged")]
        public DataSet GetDomainsPaged([System.Web.Http.FromBody] GetDomainsPagedArgs body)
        {
            return _service.GetDomainsPaged(body.packageId, body.serverId, body.recursive, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDomain/{domainId}")]
        public TalleRex.EnterpriseServer.DomainInfo GetDomain(int domainId)
        {
            return _service.GetDomain(domainId);
        }

        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddDomainWithProvisioning")]
        public int AddDomainWithProvisioning([System.Web.Http.FromBody] AddDomainWithProvisioningArgs body)
        {
            return _service.AddDomainWithProvisioning(body.packageId, body.domainName, body.domainType, body.createWebSite, body.pointWebSiteId, body.pointMailDomainId, body.createDnsZone, body.createInstantAlias, body.allowSubDomains, body.hostName, body.isAutoRenew);
        }

        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateDomain")]
        public int UpdateDomain([System.Web.Http.FromBody] TalleRex.EnterpriseServer.DomainInfo domain)
        {
            return _service.UpdateDomain(domain);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteDomain/{domainId}")]
        public int DeleteDomain(int domainId)
        {
            return _service.DeleteDomain(domainId);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        [System.Web.Http.HttpGet, System.Web.Http.Route("DetachDomain/{domainId}")]
        public int DetachDomain(int domainId)
        {
            return _service.DetachDomain(domainId);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        [System.Web.Http.HttpGet, System.Web.Http.Route("EnableDomainDns/{domainId}")]
        public int EnableDomainDns(int domainId)
        {
            return _service.EnableDomainDns(domainId);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        [System.Web.Http.HttpGet, System.Web.Http.Route("DisableDomainDns/{domainId}")]
        public int DisableDomainDns(int domainId)
        {
            return _service.DisableDomainDns(domainId);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        [System.Web.Http.HttpPost, System.Web.Http.Route("CreateDomainInstantAlias/{hostName}/{domainId}")]
        public int CreateDomainInstantAlias(string hostName, int domainId)
        {
            return _service.CreateDomainInstantAlias(hostName, domainId);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("SpaceDomains", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteDomainInstantAlias/{domainId}")]
        public int DeleteDomainInstantAlias(int domainId)
        {
            return _service.DeleteDomainInstantAlias(domainId);
        }


        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDnsZoneRecords/{domainId}")]
        public DnsRecord[] GetDnsZoneRecords(int domainId)
        {
            return _service.GetDnsZoneRecords(domainId);
        }


        #region Raw Data Access
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawDnsZoneRecords/{domainId}")]
        public DataSet GetRawDnsZoneRecords(int domainId)
        {
            return _service.GetRawDnsZoneRecords(domainId);
        }
        
        #endregion

        [System.Web.Http.HttpPost, System.Web.Http.Route("AddDnsZoneRecord")]
        public int AddDnsZoneRecord([System.Web.Http.FromBody] AddDnsZoneRecordArgs body)
        {
            return _service.AddDnsZoneRecord(body.domainId, body.recordName, body.recordType, body.recordData, body.mxPriority, body.srvPriority, body.srvWeight, body.srvPortNumber, body.caaFlags, body.caaTag);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("UpdateDnsZoneRecord")]
        public int UpdateDnsZoneRecord([System.Web.Http.FromBody] UpdateDnsZoneRecordArgs body)
        {
            return _service.UpdateDnsZoneRecord(body.domainId, body.originalRecordName, body.originalRecordData, body.recordName, body.recordType, body.recordData, body.mxPriority, body.srvPriority, body.srvWeight, body.srvPortNumber, body.caaFlags, body.caaTag);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("DeleteDnsZoneRecord")]
        public int DeleteDnsZoneRecord([System.Web.Http.FromBody] DeleteDnsZoneRecordArgs body)
        {
            return _service.DeleteDnsZoneRecord(body.domainId, body.recordName, body.recordType, body.recordData);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDnsSOARecord/{domainId}")]
        public TalleRex.Providers.DNS.DnsSOARecord GetDnsSOARecord(int domainId)
        {
            return _service.GetDnsSOARecord(domainId);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("SetDnsSOARecord/{domainId}")]
        public int SetDnsSOARecord(int domainId, [System.Web.Http.FromBody] TalleRex.Providers.DNS.DnsSOARecord dnsSoa)
        {
            return _service.SetDnsSOARecord(domainId, dnsSoa);
        }

        #endregion

        #region OS methods

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetTerminalServicesSessions/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public TerminalSession[] GetTerminalServicesSessions(int serverId)
        {
            return _service.GetTerminalServicesSessions(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("CloseTerminalServicesSession/{serverId}/{sessionId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int CloseTerminalServicesSession(int serverId, int sessionId)
        {
            return _service.CloseTerminalServicesSession(serverId, sessionId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetSystemProcesses/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public SystemProcess[] GetSystemProcesses(int serverId)
        {
            return _service.GetSystemProcesses(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("TerminateSystemProcess/{serverId}/{pid}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int TerminateSystemProcess(int serverId, int pid)
        {
            return _service.TerminateSystemProcess(serverId, pid);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("CheckLoadUserProfile/{serverId}")]
        public bool CheckLoadUserProfile(int serverId)
        {
            return _service.CheckLoadUserProfile(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("EnableLoadUserProfile/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public void EnableLoadUserProfile(int serverId)
        {
            _service.EnableLoadUserProfile(serverId);
        }

        #endregion
        
        #region Web Platform Installer

        [System.Web.Http.HttpGet, System.Web.Http.Route("InitWPIFeeds/{serverId}")]
        public void InitWPIFeeds(int serverId)
        {
            _service.InitWPIFeeds(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetWPITabs/{serverId}")]
        public WPITab[] GetWPITabs(int serverId)
        {
            return _service.GetWPITabs(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetWPIKeywords/{serverId}")]
        public WPIKeyword[] GetWPIKeywords(int serverId)
        {
            return _service.GetWPIKeywords(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetWPIProducts/{serverId}/{tabId}/{keywordId}")]
        public WPIProduct[] GetWPIProducts(int serverId, string tabId, string keywordId)
        {
            return _service.GetWPIProducts(serverId, tabId, keywordId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetWPIProductsFiltered/{serverId}/{keywordId}")]
        public WPIProduct[] GetWPIProductsFiltered(int serverId, string keywordId)
        {
            return _service.GetWPIProductsFiltered(serverId, keywordId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetWPIProductById/{serverId}/{productdId}")]
        public WPIProduct GetWPIProductById(int serverId, string productdId)
        {
            return _service.GetWPIProductById(serverId, productdId);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("GetWPIProductsWithDependencies/{serverId}")]
        public WPIProduct[] GetWPIProductsWithDependencies(int serverId, [System.Web.Http.FromBody] string[] products)
        {
            return _service.GetWPIProductsWithDependencies(serverId, products);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("InstallWPIProducts/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public void InstallWPIProducts(int serverId, [System.Web.Http.FromBody] string[] products)
        {
            _service.InstallWPIProducts(serverId, products);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("CancelInstallWPIProducts/{serviceId}")]
        public void CancelInstallWPIProducts(int serviceId)
        {
            _service.CancelInstallWPIProducts(serviceId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetWPIStatus/{serverId}")]
        public string GetWPIStatus(int serverId)
        {
            return _service.GetWPIStatus(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("WpiGetLogFileDirectory/{serverId}")]
        public string WpiGetLogFileDirectory(int serverId)
        {
            return _service.WpiGetLogFileDirectory(serverId);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("WpiGetLogsInDirectory/{serverId}")]
        public SettingPair[] WpiGetLogsInDirectory(int serverId, [System.Web.Http.FromBody] string Path)
        {
            return _service.WpiGetLogsInDirectory(serverId, Path);
        }

        #endregion

        #region OS Services/events/upgrades
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetSystemServices/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public SystemService[] GetSystemServices(int serverId)
        {
            return _service.GetSystemServices(serverId);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("ChangeSystemServiceStatus/{serverId}/{id}/{status}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int ChangeSystemServiceStatus(int serverId, string id, SystemServiceStatus status)
        {
            return _service.ChangeSystemServiceStatus(serverId, id, status);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetLogNames/{serverId}")]
        public string[] GetLogNames(int serverId)
        {
            return _service.GetLogNames(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetLogEntries/{serverId}/{logName}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public SystemLogEntry[] GetLogEntries(int serverId, string logName)
        {
            return _service.GetLogEntries(serverId, logName);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("GetLogEntriesPaged")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public SystemLogEntriesPaged GetLogEntriesPaged([System.Web.Http.FromBody] GetLogEntriesPagedArgs body)
        {
            return _service.GetLogEntriesPaged(body.serverId, body.logName, body.startRow, body.maximumRows);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("ClearLog/{serverId}/{logName}")]
        public int ClearLog(int serverId, string logName)
        {
            return _service.ClearLog(serverId, logName);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("RebootSystem/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int RebootSystem(int serverId)
        {
            return _service.RebootSystem(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("UpgradeServer/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpgradeServer(int serverId)
        {
            return _service.UpgradeServer(serverId);
        }

        #endregion

        #region EmailSecurity Customer Settings

        [System.Web.Http.HttpGet, System.Web.Http.Route("IsDailyJournalEmailsSettingsEnabled/{packageId}")]
        public bool IsDailyJournalEmailsSettingsEnabled(int packageId)
        {
            return _service.IsDailyJournalEmailsSettingsEnabled(packageId);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetDailyJournalEmailsSettingsFrequency/{packageId}")]
        public EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId)
        {
            return _service.GetDailyJournalEmailsSettingsFrequency(packageId);
        }
        #endregion
        #region Packages IP addresses
        [System.Web.Http.HttpPost, System.Web.Http.Route("GetAllLocationsIPAddresses")]
        public PackageIPAddressesPaged GetAllLocationsIPAddresses([System.Web.Http.FromBody] GetAllLocationsIPAddressesArgs body)
        {
            return _service.GetAllLocationsIPAddresses(body.packageId, body.orgId, body.pool, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.recursive, body.locationId);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("GetLocationIPAddressByExternalIP/{packageId}/{orgId}")]
        public PackageIPAddress GetLocationIPAddressByExternalIP(int packageId, int orgId, [System.Web.Http.FromBody] string externalIP)
        {
            return _service.GetLocationIPAddressByExternalIP(packageId, orgId, externalIP);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("GetAllLocationsIPAddressesFormattedToGeneral")]
        public IPAddressesPaged GetAllLocationsIPAddressesFormattedToGeneral([System.Web.Http.FromBody] GetAllLocationsIPAddressesFormattedToGeneralArgs body)
        {
            return _service.GetAllLocationsIPAddressesFormattedToGeneral(body.packageId, body.orgId, body.pool, body.filterColumn, body.filterValue,
                body.sortColumn, body.startRow, body.maximumRows, body.recursive, body.locationId);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("DeallocateLocationPackageIPAddresses/{packageId}/{remove}")]
        public ResultObject DeallocateLocationPackageIPAddresses(int packageId, [System.Web.Http.FromBody] int[] packageIPAddresses, bool remove)
        {
            return _service.DeallocateLocationPackageIPAddresses(packageId, packageIPAddresses, remove);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GenerateLocationsIPAddressesReportExcel/{itemId}")]
        public byte[] GenerateLocationsIPAddressesReportExcel(int itemId)
        {
            return _service.GenerateLocationsIPAddressesReportExcel(itemId);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GenerateIPAddressesReportExcel/{serverId}")]
        public byte[] GenerateIPAddressesReportExcel(int serverId)
        {
            return _service.GenerateIPAddressesReportExcel(serverId);
        }

        #endregion
        #region ComboBoxAddresses Methods

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetUnallocatedIPAddressesCommentsWithDevicesInfo/{itemId}/{includeNotAssociatedDeviceIps}")]
        public List<LocationsIPAddressesDeviceInfo> GetUnallocatedIPAddressesCommentsWithDevicesInfo(int itemId, bool includeNotAssociatedDeviceIps)
        {
            return _service.GetUnallocatedIPAddressesCommentsWithDevicesInfo(itemId, includeNotAssociatedDeviceIps);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetUnallocatedIPAddressesComments/{itemId}")]
        public List<UnallocatedIPAddressComment> GetUnallocatedIPAddressesComments(int itemId)
        {
            return _service.GetUnallocatedIPAddressesComments(itemId);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("GetUnallocatedIPAddressesComment/{itemId}/{id}")]
        public UnallocatedIPAddressComment GetUnallocatedIPAddressesComment(int itemId, int id, [System.Web.Http.FromBody] string externalIP)
        {
            return _service.GetUnallocatedIPAddressesComment(itemId, id, externalIP);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("AddUnallocatedIPAddressComment")]
        public void AddUnallocatedIPAddressComment([System.Web.Http.FromBody] UnallocatedIPAddressComment data)
        {
            _service.AddUnallocatedIPAddressComment(data);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("UpdateUnallocatedIPAddressComment")]
        public void UpdateUnallocatedIPAddressComment([System.Web.Http.FromBody] UpdateUnallocatedIPAddressCommentArgs body)
        {
            _service.UpdateUnallocatedIPAddressComment(body.itemId, body.id, body.comments, body.lastSeen);
        }

        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateUnallocatedIPAddressCommentLastSeen/{itemId}/{id}/{lastSeen}")]
        public void UpdateUnallocatedIPAddressCommentLastSeen(int itemId, int id, System.Nullable<DateTime> lastSeen)
        {
            _service.UpdateUnallocatedIPAddressCommentLastSeen(itemId, id, lastSeen);
        }

        #endregion

        #region Server management
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetAllServers")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public List<TalleRex.EnterpriseServer.ServerInfo> GetAllServers()
        {
            return _service.GetAllServers();
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawAllServers")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public DataSet GetRawAllServers()
        {
            return _service.GetRawAllServers();
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServers")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public List<TalleRex.EnterpriseServer.ServerInfo> GetServers()
        {
            return _service.GetServers();
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServersWithServices")]
        public List<ServerServicesInfo> GetServersWithServices()
        {
            return _service.GetServersWithServices();
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawServers")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public DataSet GetRawServers()
        {
            return _service.GetRawServers();
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawServersWithInfo")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public DataSet GetRawServersWithInfo()
        {
            return _service.GetRawServersWithInfo();
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServerShortDetails/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public TalleRex.EnterpriseServer.ServerInfo GetServerShortDetails(int serverId)
        {
            return _service.GetServerShortDetails(serverId);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServerById/{serverId}")]
        public TalleRex.EnterpriseServer.ServerInfo GetServerById(int serverId)
        {
            return _service.GetServerById(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("CheckHealth/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public void CheckHealth(int serverId)
        {
            _service.CheckHealth(serverId);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServerByName/{serverName}")]
        public TalleRex.EnterpriseServer.ServerInfo GetServerByName(string serverName)
        {
            return _service.GetServerByName(serverName);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddServer/{autoDiscovery}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public int AddServer([System.Web.Http.FromBody] TalleRex.EnterpriseServer.ServerInfo server, bool autoDiscovery)
        {
            return _service.AddServer(server, autoDiscovery);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("CheckServerAvailable")]
        public int CheckServerAvailable([System.Web.Http.FromBody] CheckServerAvailableArgs body)
        {
            return _service.CheckServerAvailable(body.serverUrl, body.password);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateServer")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateServer([System.Web.Http.FromBody] TalleRex.EnterpriseServer.ServerInfo server)
        {
            return _service.UpdateServer(server);
        }

        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateServerConnectionPassword/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateServerConnectionPassword(int serverId, [System.Web.Http.FromBody] string password)
        {
            return _service.UpdateServerConnectionPassword(serverId, password);
        }

        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateServerADPassword/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateServerADPassword(int serverId, [System.Web.Http.FromBody] string adPassword)
        {
            return _service.UpdateServerADPassword(serverId, adPassword);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteServer/{serverId}")]
        public int DeleteServer(int serverId)
        {
            return _service.DeleteServer(serverId);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("AddVirtualServer/{autoDiscovery}")]
        [TalleRex.EnterpriseServer.MethodAccess("VirtualServers", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public int AddVirtualServer([System.Web.Http.FromBody] TalleRex.EnterpriseServer.ServerInfo server, bool autoDiscovery)
        {
            return _service.AddVirtualServer(server, autoDiscovery);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetVirtualServerById/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("VirtualServers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public TalleRex.EnterpriseServer.ServerInfo GetVirtualServerById(int serverId)
        {
            return _service.GetVirtualServerById(serverId);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateVirtualServer")]
        [TalleRex.EnterpriseServer.MethodAccess("VirtualServers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateVirtualServer([System.Web.Http.FromBody] TalleRex.EnterpriseServer.ServerInfo server)
        {
            return _service.UpdateVirtualServer(server);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("VirtualServers", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteVirtualServer/{serverId}")]
        public int DeleteVirtualServer(int serverId)
        {
            return _service.DeleteVirtualServer(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetVirtualServers")]
        public DataSet GetVirtualServers()
        {
            return _service.GetVirtualServers();
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetVirtualServersList")]
        public List<TalleRex.EnterpriseServer.ServerInfo> GetVirtualServersList()
        {
            return _service.GetVirtualServersList();
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetAvailableVirtualServices/{serverId}")]
        public DataSet GetAvailableVirtualServices(int serverId)
        {
            return _service.GetAvailableVirtualServices(serverId);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetVirtualServices/{serverId}")]
        public DataSet GetVirtualServices(int serverId)
        {
            return _service.GetVirtualServices(serverId);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("AddVirtualServices/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("VirtualServers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int AddVirtualServices(int serverId, [System.Web.Http.FromBody] int[] ids)
        {
            return _service.AddVirtualServices(serverId, ids);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("VirtualServers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteVirtualServices/{serverId}")]
        public int DeleteVirtualServices(int serverId, [System.Web.Http.FromBody] int[] ids)
        {
            return _service.DeleteVirtualServices(serverId, ids);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateVirtualGroups/{serverId}")]
        [TalleRex.EnterpriseServer.MethodAccess("VirtualServers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateVirtualGroups(int serverId, [System.Web.Http.FromBody] TalleRex.EnterpriseServer.VirtualGroupInfo[] groups)
        {
            return _service.UpdateVirtualGroups(serverId, groups);
        }
        #endregion

        #region Service Management
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawServicesByServerId/{serverId}")]
        public DataSet GetRawServicesByServerId(int serverId)
        {
            return _service.GetRawServicesByServerId(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServicesByServerId/{serverId}")]
        public List<TalleRex.EnterpriseServer.ServiceInfo> GetServicesByServerId(int serverId)
        {
            return _service.GetServicesByServerId(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServicesByServerIdGroupName/{serverId}/{groupName}")]
        public List<TalleRex.EnterpriseServer.ServiceInfo> GetServicesByServerIdGroupName(int serverId, string groupName)
        {
            return _service.GetServicesByServerIdGroupName(serverId, groupName);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawServicesByGroupId/{groupId}")]
        public DataSet GetRawServicesByGroupId(int groupId)
        {
            return _service.GetRawServicesByGroupId(groupId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetRawServicesByGroupName/{groupName}")]
        public DataSet GetRawServicesByGroupName(string groupName)
        {
            return _service.GetRawServicesByGroupName(groupName);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("CheckServiceExists/{groupName}")]
        public bool CheckServiceExists(string groupName)
        {
            return _service.CheckServiceExists(groupName);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServiceInfo/{serviceId}")]
        public TalleRex.EnterpriseServer.ServiceInfo GetServiceInfo(int serviceId)
        {
            return _service.GetServiceInfo(serviceId);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddService")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public int AddService([System.Web.Http.FromBody] TalleRex.EnterpriseServer.ServiceInfo service)
        {
            return _service.AddService(service);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateService")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateService([System.Web.Http.FromBody] TalleRex.EnterpriseServer.ServiceInfo service)
        {
            return _service.UpdateService(service);
        }
        
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteService/{serviceId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        public int DeleteService(int serviceId)
        {
            return _service.DeleteService(serviceId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServiceSettings/{serviceId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public string[] GetServiceSettings(int serviceId)
        {
            return _service.GetServiceSettings(serviceId);
        }
        
        [System.Web.Http.HttpPatch, System.Web.Http.Route("UpdateServiceSettings/{serviceId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateServiceSettings(int serviceId, [System.Web.Http.FromBody] string[] settings)
        {
            return _service.UpdateServiceSettings(serviceId, settings);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("InstallService/{serviceId}")]
        [TalleRex.EnterpriseServer.MethodAccess("Servers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public string[] InstallService(int serviceId)
        {
            return _service.InstallService(serviceId);
        }
        #endregion
        
        #region Administrator Manage Resource Groups

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetProviderServiceQuota/{providerId}")]
        public QuotaInfo GetProviderServiceQuota(int providerId)
        {
            return _service.GetProviderServiceQuota(providerId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetInstalledProviders/{groupId}")]
        public List<TalleRex.EnterpriseServer.ProviderInfo> GetInstalledProviders(int groupId)
        {
            return _service.GetInstalledProviders(groupId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetResourceGroups")]
        public List<TalleRex.EnterpriseServer.ResourceGroupInfo> GetResourceGroups()
        {
            return _service.GetResourceGroups();
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetResourceGroup/{groupId}")]
        public TalleRex.EnterpriseServer.ResourceGroupInfo GetResourceGroup(int groupId)
        {
            return _service.GetResourceGroup(groupId);
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetProvider/{providerId}")]
        public TalleRex.EnterpriseServer.ProviderInfo GetProvider(int providerId)
        {
            return _service.GetProvider(providerId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetProviders")]
        public List<TalleRex.EnterpriseServer.ProviderInfo> GetProviders()
        {
            return _service.GetProviders();
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetProvidersByGroupId/{groupId}")]
        public List<TalleRex.EnterpriseServer.ProviderInfo> GetProvidersByGroupId(int groupId)
        {
            return _service.GetProvidersByGroupId(groupId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetPackageServiceProvider/{packageId}/{groupName}")]
        public TalleRex.EnterpriseServer.ProviderInfo GetPackageServiceProvider(int packageId, string groupName)
        {
            return _service.GetPackageServiceProvider(packageId, groupName);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("IsInstalled/{serverId}/{providerId}")]
        public BoolResult IsInstalled(int serverId, int providerId)
        {
            return _service.IsInstalled(serverId, providerId);
        }
        #endregion
        
        #region Common
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServerVersion/{serverId}")]
        public string GetServerVersion(int serverId)
        {
            return _service.GetServerVersion(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetServerConnectionInfo/{serverId}")]
        public TalleRex.Core.Web.ServerConnectionInfoInstance GetServerConnectionInfo(int serverId)
        {
            return _service.GetServerConnectionInfo(serverId);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("ResetCache")]
        public void ResetCache()
        {
            _service.ResetCache();
        }

        [System.Web.Http.HttpGet, System.Web.Http.Route("GetIPAddresses/{pool}/{serverId}")]
        public List<TalleRex.EnterpriseServer.IPAddressInfo> GetIPAddresses(IPAddressPool pool, int serverId)
        {
            return _service.GetIPAddresses(pool, serverId);
        }
        #endregion
        
        #region IP Addresses
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("GetIPAddressesPaged")]
        public IPAddressesPaged GetIPAddressesPaged([System.Web.Http.FromBody] GetIPAddressesPagedArgs body)
        {
            return _service.GetIPAddressesPaged(body.pool, body.serverId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddIPAddress")]
        [TalleRex.EnterpriseServer.MethodAccess("IPAddresses", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public IntResult AddIPAddress([System.Web.Http.FromBody] AddIPAddressArgs body)
        {
            return _service.AddIPAddress(body.pool, body.serverId, body.externalIP, body.internalIP, body.subnetMask, body.defaultGateway, body.comments);
        }
        
        [System.Web.Http.HttpGet, System.Web.Http.Route("GetIPAddress/{addressId}")]
        public IPAddressInfo GetIPAddress(int addressId)
        {
            return _service.GetIPAddress(addressId);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddIPAddressesRange")]
        [TalleRex.EnterpriseServer.MethodAccess("IPAddresses", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public ResultObject AddIPAddressesRange([System.Web.Http.FromBody] AddIPAddressesRangeArgs body)
        {
            return _service.AddIPAddressesRange(body.pool, body.serverId, body.externalIP, body.endIP, body.internalIP, body.subnetMask, body.defaultGateway, body.comments);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddCustomerIPAddressesRange")]
        [TalleRex.EnterpriseServer.MethodAccess("IPAddresses", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public int[] AddCustomerIPAddressesRange([System.Web.Http.FromBody] AddCustomerIPAddressesRangeArgs body)
        {
            return _service.AddCustomerIPAddressesRange(body.packageId, body.orgId, body.pool, body.serverId, body.externalIP, body.endIP, body.internalIP, body.subnetMask, body.defaultGateway, body.comments);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("UpdateIPAddress")]
        [TalleRex.EnterpriseServer.MethodAccess("IPAddresses", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public ResultObject UpdateIPAddress([System.Web.Http.FromBody] UpdateIPAddressArgs body)
        {
            return _service.UpdateIPAddress(body.addressId, body.pool, body.serverId, body.externalIP, body.internalIP, body.subnetMask, body.defaultGateway, body.comments);
        }

        [System.Web.Http.HttpPost, System.Web.Http.Route("UpdateIPAddresses")]
        [TalleRex.EnterpriseServer.MethodAccess("IPAddresses", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public ResultObject UpdateIPAddresses([System.Web.Http.FromBody] UpdateIPAddressesArgs body)
        {
            return _service.UpdateIPAddresses(body.addresses, body.pool, body.serverId, body.subnetMask, body.defaultGateway, body.comments);
        }
        
        [TalleRex.EnterpriseServer.MethodAccess("IPAddresses", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteIPAddress/{addressId}")]
        public ResultObject DeleteIPAddress(int addressId)
        {
            return _service.DeleteIPAddress(addressId);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddPhoneNumber")]
        [TalleRex.EnterpriseServer.MethodAccess("PhoneNumbers", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public IntResult AddPhoneNumber([System.Web.Http.FromBody] AddPhoneNumberArgs body)
        {
            return _service.AddPhoneNumber(body.pool, body.serverId, body.externalIP, body.internalIP, body.subnetMask, body.defaultGateway, body.comments);
        }
        
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteIPAddresses")]
        [TalleRex.EnterpriseServer.MethodAccess("IPAddresses", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        public ResultObject DeleteIPAddresses([System.Web.Http.FromBody] int[] addresses)
        {
            return _service.DeleteIPAddresses(addresses);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("AddPhoneNumbersRange")]
        [TalleRex.EnterpriseServer.MethodAccess("PhoneNumbers", TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public ResultObject AddPhoneNumbersRange([System.Web.Http.FromBody] AddPhoneNumbersRangeArgs body)
        {
            return _service.AddPhoneNumbersRange(body.pool, body.serverId, body.externalIP, body.endIP, body.internalIP, body.subnetMask, body.defaultGateway, body.comments);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("UpdatePhoneNumber")]
        [TalleRex.EnterpriseServer.MethodAccess("PhoneNumbers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public ResultObject UpdatePhoneNumber([System.Web.Http.FromBody] UpdatePhoneNumberArgs body)
        {
            return _service.UpdatePhoneNumber(body.addressId, body.pool, body.serverId, body.externalIP, body.internalIP, body.subnetMask, body.defaultGateway, body.comments);
        }
        
        [System.Web.Http.HttpPost, System.Web.Http.Route("UpdatePhoneNumbers")]
        [TalleRex.EnterpriseServer.MethodAccess("PhoneNumbers", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public ResultObject UpdatePhoneNumbers([System.Web.Http.FromBody] UpdatePhoneNumbersArgs body)
        {
            return _service.UpdatePhoneNumbers(body.addresses, body.pool, body.serverId, body.subnetMask, body.defaultGateway, body.comments);
        }
        
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeletePhoneNumber/{addressId}")]
        [TalleRex.EnterpriseServer.MethodAccess("PhoneNumbers", TalleRex.EnterpriseServer.RoleAccessType.Full)]
        public ResultObject DeletePhoneNumber(int addressId)
        {
            return _service.DeletePhoneNumber(addressId);
        }
        
        [System.Web.Http.HttpDelete, System.Web.Http.Route("DeletePhoneNumbers")]
        [TalleRex.EnterpriseServer.MethodAccess("PhoneNumbers", TalleRex.EnterpriseServer.RoleAccessType.Full)]
		public ResultObject DeletePhoneNumbers([System.Web.Http.FromBody] int[] addresses)
		{
			return _service.DeletePhoneNumbers(addresses);
		}

		[System.Web.Http.HttpPost, System.Web.Http.Route("GetUnallottedIPAddresses")]
		public List<IPAddressInfo> GetUnallottedIPAddresses([System.Web.Http.FromBody] GetUnallottedIPAddressesArgs body)
		{
			return _service.GetUnallottedIPAddresses(body.packageId, body.groupName, body.pool, body.orgId);
		}

		[System.Web.Http.HttpPost, System.Web.Http.Route("GetPackageIPAddresses")]
		public PackageIPAddressesPaged GetPackageIPAddresses([System.Web.Http.FromBody] GetPackageIPAddressesArgs body)
		{
			return _service.GetPackageIPAddresses(body.packageId, body.orgId, body.pool, body.filterColumn, body.filterValue,
				body.sortColumn, body.startRow, body.maximumRows, body.recursive);
		}

		[System.Web.Http.HttpPost, System.Web.Http.Route("GetLocationPackageIPAddresses")]
		public PackageIPAddressesPaged GetLocationPackageIPAddresses([System.Web.Http.FromBody] GetLocationPackageIPAddressesArgs body)
		{
			return _service.GetLocationPackageIPAddresses(body.packageId, body.orgId, body.pool, body.locationId, body.filterColumn, body.filterValue,
				body.sortColumn, body.startRow, body.maximumRows, body.recursive);
		}

		[System.Web.Http.HttpGet, System.Web.Http.Route("GetPackageIPAddressesCount/{packageId}/{orgId}/{pool}")]
		public int GetPackageIPAddressesCount(int packageId, int orgId, IPAddressPool pool)
		{
			return _service.GetPackageIPAddressesCount(packageId, orgId, pool);
		}

		[System.Web.Http.HttpPost, System.Web.Http.Route("GetLocationPackageIPAddressesCount")]
		public int GetLocationPackageIPAddressesCount([System.Web.Http.FromBody] GetLocationPackageIPAddressesCountArgs body)
		{
			return _service.GetLocationPackageIPAddressesCount(body.packageId, body.orgId, body.pool, body.locationId);
		}

		[System.Web.Http.HttpGet, System.Web.Http.Route("GetPackageIPAddress/{packageAddressId}")]
		public PackageIPAddress GetPackageIPAddress(int packageAddressId)
		{
			return _service.GetPackageIPAddress(packageAddressId);
		}
		
		[System.Web.Http.HttpGet, System.Web.Http.Route("GetPackageUnassignedIPAddresses/{packageId}/{orgId}/{pool}")]
		public List<PackageIPAddress> GetPackageUnassignedIPAddresses(int packageId, int orgId, IPAddressPool pool)
		{
			return _service.GetPackageUnassignedIPAddresses(packageId, orgId, pool);
		}

		[System.Web.Http.HttpPost, System.Web.Http.Route("AllocatePackageIPAddresses")]
		public ResultObject AllocatePackageIPAddresses([System.Web.Http.FromBody] AllocatePackageIPAddressesArgs body)
		{
			return _service.AllocatePackageIPAddresses(body.packageId, body.orgId, body.groupName, body.pool, body.allocateRandom, body.addressesNumber, body.addressId);
		}

		[System.Web.Http.HttpPost, System.Web.Http.Route("AllocateLocationPackageIPAddresses")]
		public ResultObject AllocateLocationPackageIPAddresses([System.Web.Http.FromBody] AllocateLocationPackageIPAddressesArgs body)
		{
			return _service.AllocateLocationPackageIPAddresses(body.packageId, body.orgId, body.groupName, body.pool, body.addressId, body.locationId);
		}

		[System.Web.Http.HttpGet, System.Web.Http.Route("AllocateMaximumPackageIPAddresses/{packageId}/{groupName}/{pool}")]
		public ResultObject AllocateMaximumPackageIPAddresses(int packageId, string groupName, IPAddressPool pool)
		{
			return _service.AllocateMaximumPackageIPAddresses(packageId, groupName, pool);
		}
		
		[System.Web.Http.HttpPost, System.Web.Http.Route("DeallocatePackageIPAddresses/{packageId}")]
		public ResultObject DeallocatePackageIPAddresses(int packageId, [System.Web.Http.FromBody] int[] addressId)
		{
			return _service.DeallocatePackageIPAddresses(packageId, addressId);
		}
		
		#region Clusters management
		[System.Web.Http.HttpGet, System.Web.Http.Route("GetClusters")]
		public List<ClusterInfo> GetClusters()
		{
			return _service.GetClusters();
		}
		
		[System.Web.Http.HttpPost, System.Web.Http.Route("AddCluster")]
		public int AddCluster([System.Web.Http.FromBody] ClusterInfo cluster)
		{
			return _service.AddCluster(cluster);
		}
		
		[System.Web.Http.HttpDelete, System.Web.Http.Route("DeleteCluster/{clusterId}")]
		public int DeleteCluster(int clusterId)
		{
			return _service.DeleteCluster(clusterId);
		}
		#endregion


		#region Raw Data Access
		
		[System.Web.Http.HttpGet, System.Web.Http.Route("GetRawDnsRecordsByService/{serviceId}")]
		public DataSet GetRawDnsRecordsByService(int serviceId)
		{
			return _service.GetRawDnsRecordsByService(serviceId);
		}
		
		[System.Web.Http.HttpGet, System.Web.Http.Route("GetRawDnsRecordsByServer/{serverId}")]
		public DataSet GetRawDnsRecordsByServer(int serverId)
		{
			return _service.GetRawDnsRecordsByServer(serverId);
		}

		[System.Web.Http.HttpGet, System.Web.Http.Route("GetRawDnsRecordsByPackage/{packageId}")]
		public DataSet GetRawDnsRecordsByPackage(int packageId)
		{
			return _service.GetRawDnsRecordsByPackage(packageId);
		}

		#endregion
		#endregion

		private esServers _service = new esServers();
            
        public esServersController() { }

        [System.Web.Http.FromBody]
        public class GetDomainsPagedArgs
        {
            public int packageId;
            public int serverId;
            public bool recursive;
            public int startRow;
            public int maximumRows;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public GetDomainsPagedArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AddDomainWithProvisioningArgs
        {
            public int packageId;
            public bool createWebSite;
            public int pointWebSiteId;
            public int pointMailDomainId;
            public bool createDnsZone;
            public bool createInstantAlias;
            public bool allowSubDomains;
            public bool isAutoRenew;
            public string domainName { get; set; }
            public TalleRex.EnterpriseServer.DomainType domainType { get; set; }
            public string hostName { get; set; }
            public AddDomainWithProvisioningArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AddDnsZoneRecordArgs
        {
            public int domainId;
            public int mxPriority;
            public int srvPriority;
            public int srvWeight;
            public int srvPortNumber;
            public int caaFlags;
            public string recordName { get; set; }
            public TalleRex.Providers.DNS.DnsRecordType recordType { get; set; }
            public string recordData { get; set; }
            public string caaTag { get; set; }
            public AddDnsZoneRecordArgs() { }
        }

        [System.Web.Http.FromBody]
        public class UpdateDnsZoneRecordArgs
        {
            public int domainId;
            public int mxPriority;
            public int srvPriority;
            public int srvWeight;
            public int srvPortNumber;
            public int caaFlags;
            public string originalRecordName { get; set; }
            public string originalRecordData { get; set; }
            public string recordName { get; set; }
            public TalleRex.Providers.DNS.DnsRecordType recordType { get; set; }
            public string recordData { get; set; }
            public string caaTag { get; set; }
            public UpdateDnsZoneRecordArgs() { }
        }

        [System.Web.Http.FromBody]
        public class DeleteDnsZoneRecordArgs
        {
            public int domainId;
            public string recordName { get; set; }
            public TalleRex.Providers.DNS.DnsRecordType recordType { get; set; }
            public string recordData { get; set; }
            public DeleteDnsZoneRecordArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetLogEntriesPagedArgs
        {
            public int serverId;
            public int startRow;
            public int maximumRows;
            public string logName { get; set; }
            public GetLogEntriesPagedArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetAllLocationsIPAddressesArgs
        {
            public int packageId;
            public int orgId;
            public int startRow;
            public int maximumRows;
            public bool recursive;
            public int locationId;
            public IPAddressPool pool { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public GetAllLocationsIPAddressesArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetAllLocationsIPAddressesFormattedToGeneralArgs
        {
            public int packageId;
            public int orgId;
            public int startRow;
            public int maximumRows;
            public bool recursive;
            public int locationId;
            public IPAddressPool pool { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public GetAllLocationsIPAddressesFormattedToGeneralArgs() { }
        }

        [System.Web.Http.FromBody]
        public class UpdateUnallocatedIPAddressCommentArgs
        {
            public int itemId;
            public int id;
            public System.Nullable<DateTime> lastSeen;
            public string comments { get; set; }
            public UpdateUnallocatedIPAddressCommentArgs() { }
        }

        [System.Web.Http.FromBody]
        public class CheckServerAvailableArgs
        {
            public string serverUrl { get; set; }
            public string password { get; set; }
            public CheckServerAvailableArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetIPAddressesPagedArgs
        {
            public int serverId;
            public int startRow;
            public int maximumRows;
            public IPAddressPool pool { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public GetIPAddressesPagedArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AddIPAddressArgs
        {
            public int serverId;
            public IPAddressPool pool { get; set; }
            public string externalIP { get; set; }
            public string internalIP { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public AddIPAddressArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AddIPAddressesRangeArgs
        {
            public int serverId;
            public IPAddressPool pool { get; set; }
            public string externalIP { get; set; }
            public string endIP { get; set; }
            public string internalIP { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public AddIPAddressesRangeArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AddCustomerIPAddressesRangeArgs
        {
            public int packageId;
            public int orgId;
            public int serverId;
            public IPAddressPool pool { get; set; }
            public string externalIP { get; set; }
            public string endIP { get; set; }
            public string internalIP { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public AddCustomerIPAddressesRangeArgs() { }
        }

        [System.Web.Http.FromBody]
        public class UpdateIPAddressArgs
        {
            public int addressId;
            public int serverId;
            public IPAddressPool pool { get; set; }
            public string externalIP { get; set; }
            public string internalIP { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public UpdateIPAddressArgs() { }
        }

        [System.Web.Http.FromBody]
        public class UpdateIPAddressesArgs
        {
            public int serverId;
            public int[] addresses { get; set; }
            public IPAddressPool pool { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public UpdateIPAddressesArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AddPhoneNumberArgs
        {
            public int serverId;
            public IPAddressPool pool { get; set; }
            public string externalIP { get; set; }
            public string internalIP { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public AddPhoneNumberArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AddPhoneNumbersRangeArgs
        {
            public int serverId;
            public IPAddressPool pool { get; set; }
            public string externalIP { get; set; }
            public string endIP { get; set; }
            public string internalIP { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public AddPhoneNumbersRangeArgs() { }
        }

        [System.Web.Http.FromBody]
        public class UpdatePhoneNumberArgs
        {
            public int addressId;
            public int serverId;
            public IPAddressPool pool { get; set; }
            public string externalIP { get; set; }
            public string internalIP { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public UpdatePhoneNumberArgs() { }
        }

        [System.Web.Http.FromBody]
        public class UpdatePhoneNumbersArgs
        {
            public int serverId;
            public int[] addresses { get; set; }
            public IPAddressPool pool { get; set; }
            public string subnetMask { get; set; }
            public string defaultGateway { get; set; }
            public string comments { get; set; }
            public UpdatePhoneNumbersArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetUnallottedIPAddressesArgs
        {
            public int packageId;
            [TalleRex.Core.DefaultFieldValue(0)]
            [TalleRex.Core.OptionalField]
            public int orgId;
            public string groupName { get; set; }
            public IPAddressPool pool { get; set; }
            public GetUnallottedIPAddressesArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetPackageIPAddressesArgs
        {
            public int packageId;
            public int orgId;
            public int startRow;
            public int maximumRows;
            public bool recursive;
            public IPAddressPool pool { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public GetPackageIPAddressesArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetLocationPackageIPAddressesArgs
        {
            public int packageId;
            public int orgId;
            public int locationId;
            public int startRow;
            public int maximumRows;
            public bool recursive;
            public IPAddressPool pool { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public GetLocationPackageIPAddressesArgs() { }
        }

        [System.Web.Http.FromBody]
        public class GetLocationPackageIPAddressesCountArgs
        {
            public int packageId;
            public int orgId;
            public int locationId;
            public IPAddressPool pool { get; set; }
            public GetLocationPackageIPAddressesCountArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AllocatePackageIPAddressesArgs
        {
            public int packageId;
            public int orgId;
            public bool allocateRandom;
            public int addressesNumber;
            public string groupName { get; set; }
            public IPAddressPool pool { get; set; }
            public int[] addressId { get; set; }
            public AllocatePackageIPAddressesArgs() { }
        }

        [System.Web.Http.FromBody]
        public class AllocateLocationPackageIPAddressesArgs
        {
            public int packageId;
            public int orgId;
            public int locationId;
            public string groupName { get; set; }
            public IPAddressPool pool { get; set; }
            public int[] addressId { get; set; }
            public AllocateLocationPackageIPAddressesArgs() { }
        }
    }
}
