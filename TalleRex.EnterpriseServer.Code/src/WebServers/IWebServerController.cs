/*
 * Declares the contract for hosted web site management, with operations keyed by integer ids for
 * packages, site items, services, users and domains. Many members take a siteItemId and report
 * status as an int, a ResultObject or a returned domain object. Several operations come as
 * overload families, with shorter forms beside fuller ones that add flags. Some also have a
 * Background variant that returns void beside one that returns a result. The IP security members
 * return Task and must be awaited; the rest are synchronous.
 */
using System.Collections.Generic;
using System.Data;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using System;
using System.Xml;

using System.Threading.Tasks;
namespace TalleRex.EnterpriseServer.Code.WebServers
{
    public interface IWebServerController
    {
        /// <summary>
        /// Returns the WebServerProxy for a service id; UpdateSitePermissions takes such a proxy as
        /// a parameter, so a caller can fetch it here first.
        /// </summary>
        WebServerProxy GetWebServer(int serviceId);
        /// <summary>
        /// Paging is by a startRow offset and a maximumRows count. Filter and sort are given as
        /// column names and a value, and the rows come back untyped in a DataSet.
        /// </summary>
        DataSet GetRawWebSitesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<WebSite> GetWebSites(int packageId, bool recursive);
        int GetWebSitesCount(int packageId);
        /// <summary>
        /// There are two lookups: this one by package and site name, and the next by site item id.
        /// </summary>
        WebSite GetWebSite(int packageId, string siteName);
        WebSite GetWebSite(int siteItemId);
        KeyValue[] GetWebAppPoolSettings(int packageId);
        KeyValue[] GetWebAppPoolSettingsBySite(int siteItemId);
        string GetPublicHostname(int siteId);
        /// <summary>
        /// AddWebSite has three forms: this one returns an int, the settings form returns a
        /// ResultObject, and the fullest adds alias and DNS flags plus an optional record list.
        /// </summary>
        int AddWebSite(int packageId, string hostName, int domainId, int ipAddressId);
        string RestoreSiteContentFolder(int siteItemId);
        /// <summary>
        /// Takes the same WebSiteAddSettings as the ResultObject form of AddWebSite but returns
        /// void, so a caller gets no result back from it.
        /// </summary>
        void AddWebSiteBackground(WebSiteAddSettings settings);
        ResultObject AddWebSite(WebSiteAddSettings settings);
        /// <summary>
        /// websiteDnsRecords defaults to null, so callers may omit it.
        /// </summary>
        int AddWebSite(int packageId, string hostName, int domainId, int packageAddressId, bool addInstantAlias, bool ignoreGlobalDNSRecords, List<DnsRecord> websiteDnsRecords = null);
        void UpdateSitePermissions(StorageSpaceFolder webSpaceFolder, WebServerProxy web, string siteId, int siteItemId);
        /// <summary>
        /// Takes and returns UserSettings, and GetRandDomainName takes the same policy type, so the
        /// returned policy can be passed on to it.
        /// </summary>
        UserSettings CorrectWebPathPolicy(UserSettings webPolicy);
        string GetRandDomainName(string siteName, UserSettings webPolicy);
        int UpdateWebSite(WebSite site);
        int RepairWebSite(int siteItemId);
        ServerState GetSiteState(int siteItemId);
        int ChangeSiteState(int siteItemId, ServerState state);
        int ChangeSiteStateByUser(int siteItemId, ServerState state);
        int ChangeAppPoolState(int siteItemId, AppPoolState state);
        AppPoolState GetAppPoolState(int siteItemId);
        string GetAppPoolUsername(string appPoolName);
        void ResetAppPoolCpuLimits(int userId);
        int DeleteWebSite(int siteItemId);
        /// <summary>
        /// changeDns defaults to true here and in SwitchWebSiteToSharedIP; the dedicated form also
        /// needs an ipAddressId, while the shared form does not.
        /// </summary>
        int SwitchWebSiteToDedicatedIP(int siteItemId, int ipAddressId, bool changeDns = true);
        int SwitchWebSiteToSharedIP(int siteItemId, bool changeDns = true);
        /// <summary>
        /// isStorageSpace is a nullable bool, so callers can pass null as well as true or false;
        /// the overload below takes a UNC path instead of a package id.
        /// </summary>
        string GetWebFolder(int packageId, string pattern, string domainName, bool? isStorageSpace);
        string GetWebFolder(string webUncPath, string pattern, string domainName);
        string GetWebUsersOU(int packageId);
        bool WebsiteExists(int packageId, string websiteName);
        List<DomainInfo> GetWebSitePointers(int siteItemId);
        /// <summary>
        /// There are three forms: site, host and domain; then the same plus updateWebSite; then
        /// DNS, rebuild and change flags with an optional record list that defaults to null.
        /// </summary>
        int AddWebSitePointer(int siteItemId, string hostName, int domainId);
        int AddWebSitePointer(int siteItemId, string hostName, int domainId, bool updateWebSite);
        int AddWebSitePointer(int siteItemId, string hostName, int domainId, bool updateWebSite, bool ignoreGlobalDNSRecords, bool rebuild, bool changeDns, List<DnsRecord> websiteDnsRecords = null);
        /// <summary>
        /// The short form takes only site and domain ids, and the long form adds four flags.
        /// </summary>
        int DeleteWebSitePointer(int siteItemId, int domainId);
        int DeleteWebSitePointer(int siteItemId, int domainId, bool updateWebSite, bool ignoreGlobalDNSRecords, bool deleteDomainsRecord, bool changeDns);
        List<WebVirtualDirectory> GetVirtualDirectories(int siteItemId);
        WebVirtualDirectory GetVirtualDirectory(int siteItemId, string vdirName);
        int AddVirtualDirectory(int siteItemId, string vdirName, string vdirPath);
        int UpdateVirtualDirectory(int siteItemId, WebVirtualDirectory vdir);
        int DeleteVirtualDirectory(int siteItemId, string vdirName);
        /// <summary>
        /// The secured folders pair comes first. Folders, users and groups below each follow one
        /// pattern keyed by siteItemId: list as an array, get one by path or name, update with an
        /// object and delete by path or name, with each write returning an int.
        /// </summary>
        int InstallSecuredFolders(int siteItemId);
        int UninstallSecuredFolders(int siteItemId);
        WebFolder[] GetFolders(int siteItemId);
        WebFolder GetFolder(int siteItemId, string folderPath);
        int UpdateFolder(int siteItemId, WebFolder folder);
        int DeleteFolder(int siteItemId, string folderPath);
        WebUser[] GetUsers(int siteItemId);
        WebUser GetUser(int siteItemId, string userName);
        int UpdateUser(int siteItemId, WebUser user);
        int DeleteUser(int siteItemId, string userName);
        WebGroup[] GetGroups(int siteItemId);
        WebGroup GetGroup(int siteItemId, string groupName);
        int UpdateGroup(int siteItemId, WebGroup group);
        int DeleteGroup(int siteItemId, string groupName);
        List<string> GetSharedSSLDomains(int packageId);
        DataSet GetRawSSLFoldersPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<SharedSSLFolder> GetSharedSSLFolders(int packageId, bool recursive);
        SharedSSLFolder GetSharedSSLFolder(int itemId);
        int AddSharedSSLFolder(int packageId, string sslDomain, int webSiteId, string vdirName, string vdirPath);
        int UpdateSharedSSLFolder(SharedSSLFolder vdir);
        int DeleteSharedSSLFolder(int itemId);

        /// <summary>
        /// Web Deploy and Web Management access each pair a Grant that takes an account name and
        /// password, a void Revoke, and a password change that returns a ResultObject.
        /// </summary>
        ResultObject SaveWebDeployPublishingProfile(int siteItemId, int[] serviceItemIds);
        ResultObject GrantWebDeployPublishingAccess(int siteItemId, string accountName, string accountPassword);
        void RevokeWebDeployPublishingAccess(int siteItemId);
        ResultObject ChangeWebDeployPublishingPassword(int siteItemId, string newAccountPassword);
        /// <summary>
        /// The profile comes back as a BytesResult rather than as text.
        /// </summary>
        BytesResult GetWebDeployPublishingProfile(int siteItemId);
        ResultObject GrantWebManagementAccess(int siteItemId, string accountName, string accountPassword);
        void RevokeWebManagementAccess(int siteItemId);
        ResultObject ChangeWebManagementAccessPassword(int siteItemId, string accountPassword);
        /// <summary>
        /// Returns names as strings; ImportItem takes the same package, type and group arguments
        /// plus one itemName.
        /// </summary>
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
        int ImporHostHeader(int userId, int packageId, int siteId);

        /// <summary>
        /// BackupItem writes through an XmlWriter and RestoreItem reads from an XmlNode, and both
        /// take a tempFolder.
        /// </summary>
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);

        SSLCertificate CertificateRequest(SSLCertificate certificate, int siteItemId);
        ResultObject InstallCertificate(SSLCertificate certificate, int siteItemId);
        /// <summary>
        /// isLetsEncryptCertificate defaults to false, and the pfx bytes are passed together with
        /// their password.
        /// </summary>
        ResultObject InstallPfx(byte[] pfx, int siteItemId, string password, bool isLetsEncryptCertificate = false);
        List<SSLCertificate> GetPendingCertificates(int siteItemId);
        SSLCertificate GetSslCertificateById(int iD);
        int CheckSSL(int siteID, bool renewal);
        ResultObject CheckSSLForDomain(string domain, int siteID);
        SSLCertificate GetSiteCert(int siteid);
        List<SSLCertificate> GetCertificatesForSite(int siteId);
        byte[] ExportCertificate(int siteId, string serialNumber, string password);
        ResultObject DeleteCertificate(int siteId, SSLCertificate certificate);
        ResultObject ImportCertificate(int siteId);
        ResultObject CheckCertificate(int siteId);
        ResultObject DeleteCertificateRequest(int siteId, int csrID);
        StringArrayResultObject InstallLetsEncryptCertificate(int siteId, string hostName, string[] SANs); 

        /// <summary>
        /// There are two renew overloads: this one, and one that also reports siteNotStarted
        /// through an out parameter.
        /// </summary>
        StringArrayResultObject RenewLetsEncryptCertificate(SSLCertificate certificate);
        ResultObject RevokeLetsEncryptCertificate(SSLCertificate certificate);
        bool IsSiteInfected(int siteId);
        StringArrayResultObject RenewLetsEncryptCertificate(SSLCertificate certificate, out bool siteNotStarted);

        WebSiteHSTSSetting GetHSTSSettings(int siteItemId);
        void SetHSTSSettings(int siteItemId, WebSiteHSTSSetting settings);
        void SetDestinationServiceHSTSSettings(int siteId, int destinationServiceId);

        //Install scripting environment
        ResultObject InstallWordpress(int siteItemId, WordpressInstallSettings settings);
        /// <summary>
        /// Returns void, unlike InstallWordpress, which takes the same arguments and returns a
        /// ResultObject.
        /// </summary>
        void InstallWordpressBackground(int siteItemId, WordpressInstallSettings settings);
        //Get Wordpress Info
        WordpressInfo GetWordpressInfo(int siteItemId);
        //Update Wordpress Plugin
        WordpressUpdatePluginResult[] UpdateWordpressPlugin(int siteItemId, string pluginName);

        //Ip Security Restriction For Wordpress Admin Folder
        Task<WebIpSecurityAddress[]> GetIpSecurityForWordPress(int websiteId);
        /// <summary>
        /// Add and remove take a single WebIpSecurityAddress and return Task, so callers await
        /// them.
        /// </summary>
        Task AddIpSecurityForWordPress(int websiteId, Providers.Base.Web.WebIpSecurityAddress ipSecurityAddress);
        Task RemoveIpSecurityForWordPress(int websiteId, Providers.Base.Web.WebIpSecurityAddress ipSecurityAddress);

        //Messaging for website installations, etc.
        void SendCustomerNotification(string siteName,List<string> errorMessages, List<string> infoMessages, string taskName, string templateName);
        void SendAdminNotification(string siteName, List<string> errorMessages, List<string> infoMessages, string taskName, string templateName);
        /// <summary>
        /// Unlike the customer and admin forms, this one takes a userId. All three share siteName,
        /// the error and info message lists, a task name and a template name.
        /// </summary>
        void SendNotification(int userId, string siteName, List<string> errorMessages, List<string> infoMessages, string taskName, string templateName);

        //PHP Versions
        PhpVersion[] GetAllPhpVersions();
        PhpVersion[] GetPhpExe(int siteItemId);
        PhpVersion[] GetAllPhpExe(int serverId);
        string[] GetWordpressInstallFolders(int siteItemId);
        void SetActivePhpHandler(int siteItemId, string phpPath);

        //Ip Security Restriction For Secure IP Security Folders
        Task<IpSecureFolder[]> GetAllIpSecureFolders(int siteItemId);
        /// <summary>
        /// Location-scoped IP security takes a location string beside the website id. The range
        /// form adds an array in one call, and RemoveAllIpSecurityFromLocation takes only the id
        /// and location.
        /// </summary>
        Task<WebIpSecurityAddress[]> GetIpSecurityForLocation(int websiteId, string location);
        Task AddIpSecurityForLocation(int websiteId, string location, Providers.Base.Web.WebIpSecurityAddress ipSecurityAddress);
        Task AddIpSecurityRangeForLocation(int websiteId, string location, Providers.Base.Web.WebIpSecurityAddress[] ipSecurityAddresses);
        Task RemoveIpSecurityForLocation(int websiteId, string location, Providers.Base.Web.WebIpSecurityAddress ipSecurityAddress);
        Task RemoveAllIpSecurityFromLocation(int websiteId, string location);

        //For Website Overview UI
        UserSettings GetFtpPolicy(int userId);
        UserSettings GetWebPolicy(int userId);
        int GetInstalledIisVersion(int serviceId);

        //Portal availability migration and Let's Encrypt auto conversion
        ResultObject MigrateWebServerProvider(int serviceId);
        List<EnterpriseServer.Base.Common.PortalDiscoveryResult> DiscoverPortalInstances(string iisSiteName);
        LetsEncryptResult InstallPortalLetsEncrypt(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort);
        /// <summary>
        /// Takes the same arguments as InstallPortalLetsEncrypt but returns void.
        /// GetPortalLetsEncryptInstallStatus takes the serviceId and iisSiteName pair, so status
        /// can be read afterward with those two values.
        /// </summary>
        void StartPortalLetsEncryptBackground(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort);
        PortalLetsEncryptInstallStatus GetPortalLetsEncryptInstallStatus(int serviceId, string iisSiteName);
    }
}
