using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Web;
using System.Xml.Serialization;

using TalleRex.Providers.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers;
using TalleRex.Providers.ResultObjects;

using TalleRex.EnterpriseServer;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
    [SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    [System.Diagnostics.DebuggerStepThrough()]
    [DesignerCategory("")]
    [RoutePrefix("esWebServers")]

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public class esWebServersController : ApiController
    {
    
        esWebServers _service = new esWebServers();
        
        [System.Web.Http.RouteAttribute("CheckSSLForWebsite/{siteID}/{renewal}")]
        [System.Web.Http.HttpGetAttribute()]
        public int CheckSSLForWebsite(int siteID, bool renewal) 
        {
         return  _service.CheckSSLForWebsite(siteID, renewal);
        }
          
        [System.Web.Http.RouteAttribute("CheckSSLForDomain/{siteID}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Common.ResultObject CheckSSLForDomain([FromBody] System.String domain, int siteID) 
        {
         return  _service.CheckSSLForDomain(domain, siteID);
        }
          
        [System.Web.Http.RouteAttribute("ExportCertificate")]
        [System.Web.Http.HttpPostAttribute()]
        public System.Byte[] ExportCertificate([FromBody]ExportCertificateArgs body)
        {
         return  _service.ExportCertificate(body.siteId, body.serialNumber, body.password);
        }
          
        [System.Web.Http.RouteAttribute("GetCertificatesForSite/{siteId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.SSLCertificate> GetCertificatesForSite(int siteId) 
        {
         return  _service.GetCertificatesForSite(siteId);
        }
          
        [System.Web.Http.RouteAttribute("DeleteCertificate/{siteId}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public TalleRex.Providers.Common.ResultObject DeleteCertificate(int siteId, [FromBody] TalleRex.Providers.Web.SSLCertificate certificate) 
        {
         return  _service.DeleteCertificate(siteId, certificate);
        }
          
        [System.Web.Http.RouteAttribute("ImportCertificate/{siteId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Common.ResultObject ImportCertificate(int siteId) 
        {
         return  _service.ImportCertificate(siteId);
        }
          
        [System.Web.Http.RouteAttribute("CheckCertificate/{siteId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Common.ResultObject CheckCertificate(int siteId) 
        {
         return  _service.CheckCertificate(siteId);
        }
          
        [System.Web.Http.RouteAttribute("DeleteCertificateRequest/{siteId}/{csrID}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public TalleRex.Providers.Common.ResultObject DeleteCertificateRequest(int siteId, int csrID) 
        {
         return  _service.DeleteCertificateRequest(siteId, csrID);
        }
          
        [System.Web.Http.RouteAttribute("InstallLetsEncryptCertificate/{siteId}/{hostName}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.ResultObjects.StringArrayResultObject InstallLetsEncryptCertificate(int siteId, System.String hostName, [FromBody] string[] SANs) 
        {
         return  _service.InstallLetsEncryptCertificate(siteId, hostName, SANs);
        }
          
        [System.Web.Http.RouteAttribute("RenewLetsEncryptCertificate")]
        [System.Web.Http.HttpPatchAttribute()]
        public TalleRex.Providers.Common.ResultObject RenewLetsEncryptCertificate([FromBody] TalleRex.Providers.Web.SSLCertificate certificate) 
        {
         return  _service.RenewLetsEncryptCertificate(certificate);
        }
          
        [System.Web.Http.RouteAttribute("ScanWebSite/{packageId}/{siteID}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.ClamScanResult> ScanWebSite(int packageId, int siteID) 
        {
         return  _service.ScanWebSite(packageId, siteID);
        }
          
        [System.Web.Http.RouteAttribute("GetInfectedFiles/{siteID}/{ScanId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.ClamScanInfectedFile> GetInfectedFiles(int siteID, int ScanId) 
        {
         return  _service.GetInfectedFiles(siteID, ScanId);
        }
          
        [System.Web.Http.RouteAttribute("IsSiteInfected/{siteId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Boolean IsSiteInfected(int siteId) 
        {
         return  _service.IsSiteInfected(siteId);
        }
          
        [System.Web.Http.RouteAttribute("IsClamAVEnabled/{packageId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Boolean IsClamAVEnabled(int packageId) 
        {
         return  _service.IsClamAVEnabled(packageId);
        }
          
        [System.Web.Http.RouteAttribute("GetSignatureVer/{ServiceId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.String GetSignatureVer(int ServiceId) 
        {
         return  _service.GetSignatureVer(ServiceId);
        }
          
        [System.Web.Http.RouteAttribute("UpdateSignature/{ServiceId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public void UpdateSignature(int ServiceId) 
        {
          _service.UpdateSignature(ServiceId);
        }
          
        [System.Web.Http.RouteAttribute("IsClamDirectoryExists/{ServiceId}")]
        [System.Web.Http.HttpPostAttribute()]
        public System.Boolean IsClamDirectoryExists([FromBody] System.String dir, int ServiceId) 
        {
         return  _service.IsClamDirectoryExists(dir, ServiceId);
        }
          
        [System.Web.Http.RouteAttribute("GetClamAVSettings/{ServiceId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.ClamAVSettings GetClamAVSettings(int ServiceId) 
        {
         return  _service.GetClamAVSettings(ServiceId);
        }
          
        [System.Web.Http.RouteAttribute("SetClamAVSettings/{ServiceId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public void SetClamAVSettings(int ServiceId, [FromBody] TalleRex.Providers.Web.ClamAVSettings settings) 
        {
          _service.SetClamAVSettings(ServiceId, settings);
        }
          
        [System.Web.Http.RouteAttribute("GetAntiVirusScanHistory/{siteId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.ClamScanResult> GetAntiVirusScanHistory(int siteId) 
        {
         return  _service.GetAntiVirusScanHistory(siteId);
        }
          
        [System.Web.Http.RouteAttribute("GetRawWebSitesPaged")]
        [System.Web.Http.HttpPostAttribute()]
        public System.Data.DataSet GetRawWebSitesPaged([FromBody]GetRawWebSitesPagedArgs body)
        {
         return  _service.GetRawWebSitesPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }
          
        [System.Web.Http.RouteAttribute("GetWebSites/{packageId}/{recursive}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.WebSite> GetWebSites(int packageId, bool recursive) 
        {
         return  _service.GetWebSites(packageId, recursive);
        }
          
        [System.Web.Http.RouteAttribute("GetWebSite/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.ReadOnly)]
        public TalleRex.Providers.Web.WebSite GetWebSite(int siteItemId) 
        {
         return  _service.GetWebSite(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetSiteState/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.ServerState GetSiteState(int siteItemId) 
        {
         return  _service.GetSiteState(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetVirtualDirectories/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.WebVirtualDirectory> GetVirtualDirectories(int siteItemId) 
        {
         return  _service.GetVirtualDirectories(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetVirtualDirectory/{siteItemId}/{vdirName}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebVirtualDirectory GetVirtualDirectory(int siteItemId, System.String vdirName) 
        {
         return  _service.GetVirtualDirectory(siteItemId, vdirName);
        }
          
        [System.Web.Http.RouteAttribute("GetWebSitePointers/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.EnterpriseServer.DomainInfo> GetWebSitePointers(int siteItemId) 
        {
         return  _service.GetWebSitePointers(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("AddWebSitePointer/{siteItemId}/{hostName}/{domainId}")]
        [System.Web.Http.HttpPostAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.ResellerFull | RoleAccessType.Admin)]
        public int AddWebSitePointer(int siteItemId, System.String hostName, int domainId) 
        {
         return  _service.AddWebSitePointer(siteItemId, hostName, domainId);
        }
          
        [System.Web.Http.RouteAttribute("DeleteWebSitePointer/{siteItemId}/{domainId}")]
        [System.Web.Http.HttpDeleteAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int DeleteWebSitePointer(int siteItemId, int domainId) 
        {
         return  _service.DeleteWebSitePointer(siteItemId, domainId);
        }
          
        [System.Web.Http.RouteAttribute("AddWebSite")]
        [System.Web.Http.HttpPostAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.ResellerFull | RoleAccessType.Admin)]
        public int AddWebSite([FromBody]AddWebSiteArgs body)
        {
         return  _service.AddWebSite(body.packageId, body.hostName, body.domainId, body.ipAddressId, body.ignoreGlobalDNSZone);
        }
          
        [System.Web.Http.RouteAttribute("AddVirtualDirectory")]
        [System.Web.Http.HttpPostAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.ResellerFull | RoleAccessType.Admin)]
        public int AddVirtualDirectory([FromBody]AddVirtualDirectoryArgs body)
        {
         return  _service.AddVirtualDirectory(body.siteItemId, body.vdirName, body.vdirPath, body.aspNetVersion);
        }
          
        [System.Web.Http.RouteAttribute("UpdateWebSite")]
        [System.Web.Http.HttpPatchAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int UpdateWebSite([FromBody] TalleRex.Providers.Web.WebSite site) 
        {
         return  _service.UpdateWebSite(site);
        }
          
        [System.Web.Http.RouteAttribute("RestoreSiteContentFolder/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public System.String RestoreSiteContentFolder(int siteItemId) 
        {
         return  _service.RestoreSiteContentFolder(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("InstallFrontPage/{siteItemId}/{username}")]
        [System.Web.Http.HttpPostAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int InstallFrontPage(int siteItemId, System.String username, [FromBody] string password) 
        {
         return  _service.InstallFrontPage(siteItemId, username, password);
        }
          
        [System.Web.Http.RouteAttribute("UninstallFrontPage/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int UninstallFrontPage(int siteItemId) 
        {
         return  _service.UninstallFrontPage(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("ChangeFrontPagePassword/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int ChangeFrontPagePassword(int siteItemId, [FromBody] string password) 
        {
         return  _service.ChangeFrontPagePassword(siteItemId, password);
        }
          
        [System.Web.Http.RouteAttribute("RepairWebSite/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int RepairWebSite(int siteItemId) 
        {
         return  _service.RepairWebSite(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("UpdateVirtualDirectory/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int UpdateVirtualDirectory(int siteItemId, [FromBody] TalleRex.Providers.Web.WebVirtualDirectory vdir) 
        {
         return  _service.UpdateVirtualDirectory(siteItemId, vdir);
        }
          
        [System.Web.Http.RouteAttribute("DeleteWebSite/{siteItemId}/{deleteWebsiteDirectory}")]
        [System.Web.Http.HttpDeleteAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.SpaceBackupDeleteRestore)]
        public int DeleteWebSite(int siteItemId, bool deleteWebsiteDirectory) 
        {
         return  _service.DeleteWebSite(siteItemId, deleteWebsiteDirectory);
        }
          
        [System.Web.Http.RouteAttribute("SwitchWebSiteToDedicatedIP/{siteItemId}/{ipAddressId}")]
        [System.Web.Http.HttpGetAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int SwitchWebSiteToDedicatedIP(int siteItemId, int ipAddressId) 
        {
         return  _service.SwitchWebSiteToDedicatedIP(siteItemId, ipAddressId);
        }
          
        [System.Web.Http.RouteAttribute("SwitchWebSiteToSharedIP/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int SwitchWebSiteToSharedIP(int siteItemId) 
        {
         return  _service.SwitchWebSiteToSharedIP(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("DeleteVirtualDirectory/{siteItemId}/{vdirName}")]
        [System.Web.Http.HttpDeleteAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int DeleteVirtualDirectory(int siteItemId, System.String vdirName) 
        {
         return  _service.DeleteVirtualDirectory(siteItemId, vdirName);
        }
          
        [System.Web.Http.RouteAttribute("ChangeSiteState/{siteItemId}/{state}")]
        [System.Web.Http.HttpPatchAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int ChangeSiteState(int siteItemId, TalleRex.Providers.ServerState state) 
        {
         return  _service.ChangeSiteState(siteItemId, state);
        }
          
        [System.Web.Http.RouteAttribute("ChangeAppPoolState/{siteItemId}/{state}")]
        [System.Web.Http.HttpPatchAttribute()]
        [MethodAccess("SpaceWebSites", RoleAccessType.Full)]
        public int ChangeAppPoolState(int siteItemId, TalleRex.Providers.AppPoolState state) 
        {
         return  _service.ChangeAppPoolState(siteItemId, state);
        }
          
        [System.Web.Http.RouteAttribute("GetAppPoolState/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.AppPoolState GetAppPoolState(int siteItemId) 
        {
         return  _service.GetAppPoolState(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("ResetAppPoolCpuLimits")]
        [System.Web.Http.HttpGetAttribute()]
        public void ResetAppPoolCpuLimits() 
        {
          _service.ResetAppPoolCpuLimits();
        }
          
        [System.Web.Http.RouteAttribute("GetSharedSSLDomains/{packageId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<System.String> GetSharedSSLDomains(int packageId) 
        {
         return  _service.GetSharedSSLDomains(packageId);
        }
          
        [System.Web.Http.RouteAttribute("GetRawSSLFoldersPaged")]
        [System.Web.Http.HttpPostAttribute()]
        public System.Data.DataSet GetRawSSLFoldersPaged([FromBody]GetRawSSLFoldersPagedArgs body)
        {
         return  _service.GetRawSSLFoldersPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }
          
        [System.Web.Http.RouteAttribute("GetSharedSSLFolders/{packageId}/{recursive}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.SharedSSLFolder> GetSharedSSLFolders(int packageId, bool recursive) 
        {
         return  _service.GetSharedSSLFolders(packageId, recursive);
        }
          
        [System.Web.Http.RouteAttribute("GetSharedSSLFolder/{itemId}")]
        [System.Web.Http.HttpGetAttribute()]
        [MethodAccess("SpaceSharedSSL", RoleAccessType.ReadOnly)]
        public TalleRex.Providers.Web.SharedSSLFolder GetSharedSSLFolder(int itemId) 
        {
         return  _service.GetSharedSSLFolder(itemId);
        }
          
        [System.Web.Http.RouteAttribute("AddSharedSSLFolder")]
        [System.Web.Http.HttpPostAttribute()]
        [MethodAccess("SpaceSharedSSL", RoleAccessType.Full)]
        public int AddSharedSSLFolder([FromBody]AddSharedSSLFolderArgs body)
        {
         return  _service.AddSharedSSLFolder(body.packageId, body.sslDomain, body.siteId, body.vdirName, body.vdirPath);
        }
          
        [System.Web.Http.RouteAttribute("UpdateSharedSSLFolder")]
        [System.Web.Http.HttpPatchAttribute()]
        [MethodAccess("SpaceSharedSSL", RoleAccessType.Full)]
        public int UpdateSharedSSLFolder([FromBody] TalleRex.Providers.Web.SharedSSLFolder vdir) 
        {
         return  _service.UpdateSharedSSLFolder(vdir);
        }
          
        [System.Web.Http.RouteAttribute("DeleteSharedSSLFolder/{itemId}")]
        [System.Web.Http.HttpDeleteAttribute()]
        [MethodAccess("SpaceSharedSSL", RoleAccessType.SpaceBackupDeleteRestore)]
        public int DeleteSharedSSLFolder(int itemId) 
        {
         return  _service.DeleteSharedSSLFolder(itemId);
        }
          
        [System.Web.Http.RouteAttribute("InstallSecuredFolders/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public int InstallSecuredFolders(int siteItemId) 
        {
         return  _service.InstallSecuredFolders(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("UninstallSecuredFolders/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public int UninstallSecuredFolders(int siteItemId) 
        {
         return  _service.UninstallSecuredFolders(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetSecuredFolders/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebFolder[] GetSecuredFolders(int siteItemId) 
        {
         return  _service.GetSecuredFolders(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetSecuredFolder/{siteItemId}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Web.WebFolder GetSecuredFolder(int siteItemId, [FromBody] string folderPath) 
        {
         return  _service.GetSecuredFolder(siteItemId, folderPath);
        }
          
        [System.Web.Http.RouteAttribute("UpdateSecuredFolder/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public int UpdateSecuredFolder(int siteItemId, [FromBody] TalleRex.Providers.Web.WebFolder folder) 
        {
         return  _service.UpdateSecuredFolder(siteItemId, folder);
        }
          
        [System.Web.Http.RouteAttribute("DeleteSecuredFolder/{siteItemId}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public int DeleteSecuredFolder(int siteItemId, [FromBody] string folderPath) 
        {
         return  _service.DeleteSecuredFolder(siteItemId, folderPath);
        }
          
        [System.Web.Http.RouteAttribute("GetSecuredUsers/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebUser[] GetSecuredUsers(int siteItemId) 
        {
         return  _service.GetSecuredUsers(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetSecuredUser/{siteItemId}/{userName}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebUser GetSecuredUser(int siteItemId, System.String userName) 
        {
         return  _service.GetSecuredUser(siteItemId, userName);
        }
          
        [System.Web.Http.RouteAttribute("UpdateSecuredUser/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public int UpdateSecuredUser(int siteItemId, [FromBody] TalleRex.Providers.Web.WebUser user) 
        {
         return  _service.UpdateSecuredUser(siteItemId, user);
        }
          
        [System.Web.Http.RouteAttribute("DeleteSecuredUser/{siteItemId}/{userName}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public int DeleteSecuredUser(int siteItemId, System.String userName) 
        {
         return  _service.DeleteSecuredUser(siteItemId, userName);
        }
          
        [System.Web.Http.RouteAttribute("GetSecuredGroups/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebGroup[] GetSecuredGroups(int siteItemId) 
        {
         return  _service.GetSecuredGroups(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetSecuredGroup/{siteItemId}/{groupName}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebGroup GetSecuredGroup(int siteItemId, System.String groupName) 
        {
         return  _service.GetSecuredGroup(siteItemId, groupName);
        }
          
        [System.Web.Http.RouteAttribute("UpdateSecuredGroup/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public int UpdateSecuredGroup(int siteItemId, [FromBody] TalleRex.Providers.Web.WebGroup group) 
        {
         return  _service.UpdateSecuredGroup(siteItemId, group);
        }
          
        [System.Web.Http.RouteAttribute("DeleteSecuredGroup/{siteItemId}/{groupName}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public int DeleteSecuredGroup(int siteItemId, System.String groupName) 
        {
         return  _service.DeleteSecuredGroup(siteItemId, groupName);
        }
          
        [System.Web.Http.RouteAttribute("GrantWebDeployPublishingAccess/{siteItemId}/{accountName}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Common.ResultObject GrantWebDeployPublishingAccess(int siteItemId, System.String accountName, [FromBody] string accountPassword) 
        {
         return  _service.GrantWebDeployPublishingAccess(siteItemId, accountName, accountPassword);
        }
          
        [System.Web.Http.RouteAttribute("SaveWebDeployPublishingProfile/{siteItemId}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Common.ResultObject SaveWebDeployPublishingProfile(int siteItemId, [FromBody] System.Int32[] serviceItemIds) 
        {
         return  _service.SaveWebDeployPublishingProfile(siteItemId, serviceItemIds);
        }
          
        [System.Web.Http.RouteAttribute("RevokeWebDeployPublishingAccess/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public void RevokeWebDeployPublishingAccess(int siteItemId) 
        {
          _service.RevokeWebDeployPublishingAccess(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetWebDeployPublishingProfile/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.ResultObjects.BytesResult GetWebDeployPublishingProfile(int siteItemId) 
        {
         return  _service.GetWebDeployPublishingProfile(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("ChangeWebDeployPublishingPassword/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public TalleRex.Providers.Common.ResultObject ChangeWebDeployPublishingPassword(int siteItemId, [FromBody] string newAccountPassword) 
        {
         return  _service.ChangeWebDeployPublishingPassword(siteItemId, newAccountPassword);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeStatus/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.ResultObjects.HeliconApeStatus GetHeliconApeStatus(int siteItemId) 
        {
         return  _service.GetHeliconApeStatus(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("InstallHeliconApe/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public void InstallHeliconApe(int siteItemId) 
        {
          _service.InstallHeliconApe(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("EnableHeliconApe/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public int EnableHeliconApe(int siteItemId) 
        {
         return  _service.EnableHeliconApe(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("DisableHeliconApe/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public int DisableHeliconApe(int siteItemId) 
        {
         return  _service.DisableHeliconApe(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("EnableHeliconApeGlobally/{serviceId}")]
        [System.Web.Http.HttpGetAttribute()]
        public int EnableHeliconApeGlobally(int serviceId) 
        {
         return  _service.EnableHeliconApeGlobally(serviceId);
        }
          
        [System.Web.Http.RouteAttribute("DisableHeliconApeGlobally/{serviceId}")]
        [System.Web.Http.HttpGetAttribute()]
        public int DisableHeliconApeGlobally(int serviceId) 
        {
         return  _service.DisableHeliconApeGlobally(serviceId);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeFolders/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.HtaccessFolder[] GetHeliconApeFolders(int siteItemId) 
        {
         return  _service.GetHeliconApeFolders(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeHttpdFolder/{serviceId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.HtaccessFolder GetHeliconApeHttpdFolder(int serviceId) 
        {
         return  _service.GetHeliconApeHttpdFolder(serviceId);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeFolder/{siteItemId}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Web.HtaccessFolder GetHeliconApeFolder(int siteItemId, [FromBody] string folderPath) 
        {
         return  _service.GetHeliconApeFolder(siteItemId, folderPath);
        }
          
        [System.Web.Http.RouteAttribute("UpdateHeliconApeFolder/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public int UpdateHeliconApeFolder(int siteItemId, [FromBody] TalleRex.Providers.Web.HtaccessFolder folder) 
        {
         return  _service.UpdateHeliconApeFolder(siteItemId, folder);
        }
          
        [System.Web.Http.RouteAttribute("UpdateHeliconApeHttpdFolder/{serviceId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public int UpdateHeliconApeHttpdFolder(int serviceId, [FromBody] TalleRex.Providers.Web.HtaccessFolder folder) 
        {
         return  _service.UpdateHeliconApeHttpdFolder(serviceId, folder);
        }
          
        [System.Web.Http.RouteAttribute("DeleteHeliconApeFolder/{siteItemId}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public int DeleteHeliconApeFolder(int siteItemId, [FromBody] string folderPath) 
        {
         return  _service.DeleteHeliconApeFolder(siteItemId, folderPath);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeUsers/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.HtaccessUser[] GetHeliconApeUsers(int siteItemId) 
        {
         return  _service.GetHeliconApeUsers(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeUser/{siteItemId}/{userName}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.HtaccessUser GetHeliconApeUser(int siteItemId, System.String userName) 
        {
         return  _service.GetHeliconApeUser(siteItemId, userName);
        }
          
        [System.Web.Http.RouteAttribute("UpdateHeliconApeUser/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public int UpdateHeliconApeUser(int siteItemId, [FromBody] TalleRex.Providers.Web.HtaccessUser user) 
        {
         return  _service.UpdateHeliconApeUser(siteItemId, user);
        }
          
        [System.Web.Http.RouteAttribute("DeleteHeliconApeUser/{siteItemId}/{userName}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public int DeleteHeliconApeUser(int siteItemId, System.String userName) 
        {
         return  _service.DeleteHeliconApeUser(siteItemId, userName);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeGroups/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebGroup[] GetHeliconApeGroups(int siteItemId) 
        {
         return  _service.GetHeliconApeGroups(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetHeliconApeGroup/{siteItemId}/{groupName}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.WebGroup GetHeliconApeGroup(int siteItemId, System.String groupName) 
        {
         return  _service.GetHeliconApeGroup(siteItemId, groupName);
        }
          
        [System.Web.Http.RouteAttribute("UpdateHeliconApeGroup/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public int UpdateHeliconApeGroup(int siteItemId, [FromBody] TalleRex.Providers.Web.WebGroup group) 
        {
         return  _service.UpdateHeliconApeGroup(siteItemId, group);
        }
          
        [System.Web.Http.RouteAttribute("DeleteHeliconApeGroup/{siteItemId}/{groupName}")]
        [System.Web.Http.HttpDeleteAttribute()]
        public int DeleteHeliconApeGroup(int siteItemId, System.String groupName) 
        {
         return  _service.DeleteHeliconApeGroup(siteItemId, groupName);
        }
          
        [System.Web.Http.RouteAttribute("GetZooApplications/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.WebVirtualDirectory> GetZooApplications(int siteItemId) 
        {
         return  _service.GetZooApplications(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("SetZooEnvironmentVariable")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.ResultObjects.StringResultObject SetZooEnvironmentVariable([FromBody]SetZooEnvironmentVariableArgs body)
        {
         return  _service.SetZooEnvironmentVariable(body.siteItemId, body.appName, body.envName, body.envValue);
        }
          
        [System.Web.Http.RouteAttribute("SetZooConsoleEnabled/{siteItemId}/{appName}")]
        [System.Web.Http.HttpPatchAttribute()]
        public TalleRex.Providers.ResultObjects.StringResultObject SetZooConsoleEnabled(int siteItemId, System.String appName) 
        {
         return  _service.SetZooConsoleEnabled(siteItemId, appName);
        }
          
        [System.Web.Http.RouteAttribute("SetZooConsoleDisabled/{siteItemId}/{appName}")]
        [System.Web.Http.HttpPatchAttribute()]
        public TalleRex.Providers.ResultObjects.StringResultObject SetZooConsoleDisabled(int siteItemId, System.String appName) 
        {
         return  _service.SetZooConsoleDisabled(siteItemId, appName);
        }
          
        [System.Web.Http.RouteAttribute("GrantWebManagementAccess/{siteItemId}/{accountName}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Common.ResultObject GrantWebManagementAccess(int siteItemId, System.String accountName, [FromBody] string accountPassword) 
        {
         return  _service.GrantWebManagementAccess(siteItemId, accountName, accountPassword);
        }
          
        [System.Web.Http.RouteAttribute("RevokeWebManagementAccess/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public void RevokeWebManagementAccess(int siteItemId) 
        {
          _service.RevokeWebManagementAccess(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("ChangeWebManagementAccessPassword/{siteItemId}")]
        [System.Web.Http.HttpPatchAttribute()]
        public TalleRex.Providers.Common.ResultObject ChangeWebManagementAccessPassword(int siteItemId, [FromBody] string accountPassword) 
        {
         return  _service.ChangeWebManagementAccessPassword(siteItemId, accountPassword);
        }
          
        [System.Web.Http.RouteAttribute("CertificateRequest/{siteItemId}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Web.SSLCertificate CertificateRequest([FromBody] TalleRex.Providers.Web.SSLCertificate certificate, int siteItemId) 
        {
         return  _service.CertificateRequest(certificate, siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("InstallCertificate/{siteItemId}")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Common.ResultObject InstallCertificate([FromBody] TalleRex.Providers.Web.SSLCertificate certificate, int siteItemId) 
        {
         return  _service.InstallCertificate(certificate, siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("InstallPfx")]
        [System.Web.Http.HttpPostAttribute()]
        public TalleRex.Providers.Common.ResultObject InstallPfx([FromBody]InstallPfxArgs body)
        {
         return  _service.InstallPfx(body.certificate, body.siteItemId, body.password);
        }
          
        [System.Web.Http.RouteAttribute("GetPendingCertificates/{siteItemId}")]
        [System.Web.Http.HttpGetAttribute()]
        public System.Collections.Generic.List<TalleRex.Providers.Web.SSLCertificate> GetPendingCertificates(int siteItemId) 
        {
         return  _service.GetPendingCertificates(siteItemId);
        }
          
        [System.Web.Http.RouteAttribute("GetSSLCertificateByID/{Id}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.SSLCertificate GetSSLCertificateByID(int Id) 
        {
         return  _service.GetSSLCertificateByID(Id);
        }
          
        [System.Web.Http.RouteAttribute("GetSiteCert/{siteID}")]
        [System.Web.Http.HttpGetAttribute()]
        public TalleRex.Providers.Web.SSLCertificate GetSiteCert(int siteID) 
        {
         return  _service.GetSiteCert(siteID);
        }

        [FromBody]
        public class ExportCertificateArgs
        {
            public int siteId;
            public System.String serialNumber { get; set; }
            public System.String password { get; set; }
        }

        [FromBody]
        public class GetRawWebSitesPagedArgs
        {
            public int packageId;
            public int startRow;
            public int maximumRows;
            public System.String filterColumn { get; set; }
            public System.String filterValue { get; set; }
            public System.String sortColumn { get; set; }
        }

        [FromBody]
        public class AddWebSiteArgs
        {
            public int packageId;
            public int domainId;
            public int ipAddressId;
            public bool ignoreGlobalDNSZone;
            public System.String hostName { get; set; }
        }

        [FromBody]
        public class AddVirtualDirectoryArgs
        {
            public int siteItemId;
            public System.String vdirName { get; set; }
            public System.String vdirPath { get; set; }
            public System.String aspNetVersion { get; set; }
        }

        [FromBody]
        public class GetRawSSLFoldersPagedArgs
        {
            public int packageId;
            public int startRow;
            public int maximumRows;
            public System.String filterColumn { get; set; }
            public System.String filterValue { get; set; }
            public System.String sortColumn { get; set; }
        }

        [FromBody]
        public class AddSharedSSLFolderArgs
        {
            public int packageId;
            public int siteId;
            public System.String sslDomain { get; set; }
            public System.String vdirName { get; set; }
            public System.String vdirPath { get; set; }
        }

        [FromBody]
        public class SetZooEnvironmentVariableArgs
        {
            public int siteItemId;
            public System.String appName { get; set; }
            public System.String envName { get; set; }
            public System.String envValue { get; set; }
        }

        [FromBody]
        public class InstallPfxArgs
        {
            public int siteItemId;
            public System.Byte[] certificate { get; set; }
            public System.String password { get; set; }
        }
    }
}
