using System.Web.Http;
using System;
using TalleRex.Core.Web;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using TalleRex.Core;
using TalleRex.Providers;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Common;
using System.Collections.Generic;
using TalleRex.Providers.Web;
using TalleRex.Providers.WebAppGallery;

namespace TalleRex.Providers.Web.WebServices
{
	[RoutePrefix("WebServer")]
	[System.ComponentModel.DesignerCategoryAttribute("")]
	[DebuggerStepThrough()]
	[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[ToolboxItem(false)]
	[SecurityPolicyAttribute("ServerPolicy")]
	public class WebServerController : ApiController
	{
		private WebServer _service = new WebServer();
		
		[FromBody()]
		public class CopySiteDirectoryArgs
		{
			public string source { get; set; }
			
			public string dest { get; set; }
		}
		
		[FromBody()]
		public class UpdateSiteBindingsArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.ServerBinding[] bindings { get; set; }
			public bool emptyBindingsAllowed;
		}
		
		[FromBody()]
		public class VirtualDirectoryExistsArgs
		{
			public string siteId { get; set; }
			
			public string directory { get; set; }
		}
		
		[FromBody()]
		public class GetVirtualDirectoryArgs
		{
			public string siteId { get; set; }
			
			public string directory { get; set; }
		}
		
		[FromBody()]
		public class CreateVirtualDirectoryArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.WebVirtualDirectory directory;
		}
		
		[FromBody()]
		public class CreateEnterpriseStorageVirtualDirectoryArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.WebVirtualDirectory directory;
		}
		
		[FromBody()]
		public class UpdateVirtualDirectoryArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.WebVirtualDirectory directory;
		}
		
		[FromBody()]
		public class DeleteVirtualDirectoryArgs
		{
			public string siteId { get; set; }
			
			public string directory { get; set; }
		}
		
		[FromBody()]
		public class InstallFrontPageArgs
		{
			public string siteId { get; set; }
			
			public string username { get; set; }
			
			public string password { get; set; }
		}
		
		[FromBody()]
		public class ChangeFrontPagePasswordArgs
		{
			public string username { get; set; }
			
			public string password { get; set; }
		}
		
		[FromBody()]
		public class GrantWebSiteAccessNTFSArgs
		{
			public string path { get; set; }
			
			public string siteId { get; set; }
			
			public TalleRex.Providers.Base.Common.NTFSPermission permission { get; set; }
		}
		
		[FromBody()]
		public class GrantWebSiteAccessUnixArgs
		{
			public string path { get; set; }
			
			public string siteId { get; set; }
			
			public TalleRex.Core.UnixPermission permission { get; set; }
		}
		
		[FromBody()]
		public class GetFolderArgs
		{
			public string siteId { get; set; }
			
			public string folderPath { get; set; }
		}
		
		[FromBody()]
		public class UpdateFolderArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.WebFolder folder;
		}
		
		[FromBody()]
		public class DeleteFolderArgs
		{
			public string siteId { get; set; }
			
			public string folderPath { get; set; }
		}
		
		[FromBody()]
		public class UpdateUserArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.WebUser user;
		}
		
		[FromBody()]
		public class UpdateGroupArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.WebGroup group;
		}
		
		[FromBody()]
		public class GetHeliconApeFolderArgs
		{
			public string siteId { get; set; }
			
			public string folderPath { get; set; }
		}
		
		[FromBody()]
		public class UpdateHeliconApeFolderArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.HtaccessFolder folder;
		}
		
		[FromBody()]
		public class DeleteHeliconApeFolderArgs
		{
			public string siteId { get; set; }
			
			public string folderPath { get; set; }
		}
		
		[FromBody()]
		public class UpdateHeliconApeUserArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.HtaccessUser user;
		}
		
		[FromBody()]
		public class UpdateHeliconApeGroupArgs
		{
			public string siteId { get; set; }
			public TalleRex.Providers.Web.WebGroup group;
		}
		
		[FromBody()]
		public class GrantWebDeployPublishingAccessArgs
		{
			public string siteId { get; set; }
			
			public string accountName { get; set; }
			
			public string accountPassword { get; set; }
		}
		
		[FromBody()]
		public class SetZooEnvironmentVariableArgs
		{
			public string siteId { get; set; }
			
			public string appName { get; set; }
			
			public string envName { get; set; }
			
			public string envValue { get; set; }
		}
		
		[FromBody()]
		public class InitFeedsArgs
		{
			public int UserId;
			public string[] feeds { get; set; }
		}
		
		[FromBody()]
		public class SetResourceLanguageArgs
		{
			public int UserId;
			public string resourceLanguage { get; set; }
		}
		
		[FromBody()]
		public class GetGalleryApplicationsFilteredArgs
		{
			public int UserId;
			public string pattern { get; set; }
		}
		
		[FromBody()]
		public class InstallGalleryApplicationArgs
		{
			public int UserId;
			public string id { get; set; }
			public System.Collections.Generic.List<TalleRex.Providers.WebAppGallery.DeploymentParameter> updatedValues { get; set; }
			public string languageId { get; set; }
		}
		
		[FromBody()]
		public class GrantWebManagementAccessArgs
		{
			public string siteId { get; set; }
			
			public string accountName { get; set; }
			
			public string accountPassword { get; set; }
		}
		
		[FromBody()]
		public class ChangeWebManagementAccessPasswordArgs
		{
			public string accountName { get; set; }
			
			public string accountPassword { get; set; }
		}
		
		[FromBody()]
		public class InstallCertificateArgs
		{
			public TalleRex.Providers.Web.SSLCertificate certificate;
			public TalleRex.Providers.Web.WebSite website;
		}
		
		[FromBody()]
		public class InstallPFXArgs
		{
			public byte[] certificate { get; set; }
			
			public string password { get; set; }
			public TalleRex.Providers.Web.WebSite website;
		}
		
		[FromBody()]
		public class ExportCertificateArgs
		{
			public string serialNumber { get; set; }
			
			public string password { get; set; }
		}
		
		[FromBody()]
		public class DeleteCertificateArgs
		{
			public TalleRex.Providers.Web.SSLCertificate certificate;
			public TalleRex.Providers.Web.WebSite website;
		}
		
		[FromBody()]
		public class InstallLetsEncryptCertificateArgs
		{
			public TalleRex.Providers.Web.WebSite webSite;
			
			public string hostName { get; set; }
			
			public string[] SANs { get; set; }
			
			public string vaultProfile { get; set; }
			
			public string email { get; set; }
		}
		
		[HttpGet()]
		[Route("Echo")]
		public void Echo()
		{
			_service.Echo();
		}
		
		[HttpPatch()]
		[Route("ChangeSiteState/{siteId}/{state}")]
		public void ChangeSiteState(string siteId, TalleRex.Providers.Base.FTP.ServerState state)
		{
			_service.ChangeSiteState(siteId, state);
		}
		
		[HttpGet()]
		[Route("GetSiteState/{siteId}")]
		public TalleRex.Providers.Base.FTP.ServerState GetSiteState(string siteId)
		{
			return _service.GetSiteState(siteId);
		}
		
		[HttpGet()]
		[Route("GetSiteId/{siteName}")]
		public string GetSiteId(string siteName)
		{
			return _service.GetSiteId(siteName);
		}
		
		[HttpPost()]
		[Route("GetSitesAccounts")]
		public string[] GetSitesAccounts([FromBody()] string[] siteIds)
		{
			return _service.GetSitesAccounts(siteIds);
		}
		
		[HttpGet()]
		[Route("SiteExists/{siteId}")]
		public bool SiteExists(string siteId)
		{
			return _service.SiteExists(siteId);
		}
		
		[HttpGet()]
		[Route("GetSites")]
		public string[] GetSites()
		{
			return _service.GetSites();
		}
		
		[HttpGet()]
		[Route("GetSite/{siteId}")]
		public TalleRex.Providers.Web.WebSite GetSite(string siteId)
		{
			return _service.GetSite(siteId);
		}
		
		[HttpGet()]
		[Route("GetSiteBindings/{siteId}")]
		public TalleRex.Providers.ServerBinding[] GetSiteBindings(string siteId)
		{
			return _service.GetSiteBindings(siteId);
		}
		
		[HttpPost()]
		[Route("CreateSite")]
		public string CreateSite([FromBody()] WebSite site)
		{
			return _service.CreateSite(site);
		}
		
		[HttpPost()]
		[Route("CloneSite")]
		public string CloneSite([FromBody()] WebSite site)
		{
			return _service.CloneSite(site);
		}
		
		[HttpPost()]
		[Route("CreateSiteDirectories")]
		public void CreateSiteDirectories([FromBody()] WebSite site)
		{
			_service.CreateSiteDirectories(site);
		}
		
		[HttpPost()]
		[Route("CopySiteDirectory")]
		public void CopySiteDirectory([FromBody()] CopySiteDirectoryArgs body)
		{
			_service.CopySiteDirectory(body.source, body.dest);
		}
		
		[HttpPost()]
		[Route("UpdateSite")]
		public void UpdateSite([FromBody()] WebSite site)
		{
			_service.UpdateSite(site);
		}
		
		[HttpPost()]
		[Route("UpdateSiteBindings")]
		public void UpdateSiteBindings([FromBody()] UpdateSiteBindingsArgs body)
		{
			_service.UpdateSiteBindings(body.siteId, body.bindings, body.emptyBindingsAllowed);
		}
		
		[HttpDelete()]
		[Route("DeleteSite/{siteId}")]
		public void DeleteSite(string siteId)
		{
			_service.DeleteSite(siteId);
		}
		
		[HttpPatch()]
		[Route("ChangeAppPoolState/{siteId}/{state}")]
		public void ChangeAppPoolState(string siteId, AppPoolState state)
		{
			_service.ChangeAppPoolState(siteId, state);
		}
		
		[HttpGet()]
		[Route("GetAppPoolState/{siteId}")]
		public AppPoolState GetAppPoolState(string siteId)
		{
			return _service.GetAppPoolState(siteId);
		}
		
		[HttpPost()]
		[Route("SetAppPoolCpuLimit")]
		public void SetAppPoolCpuLimit([FromBody()] WebSite site)
		{
			_service.SetAppPoolCpuLimit(site);
		}
		
		[HttpPost()]
		[Route("VirtualDirectoryExists")]
		public bool VirtualDirectoryExists([FromBody()] VirtualDirectoryExistsArgs body)
		{
			return _service.VirtualDirectoryExists(body.siteId, body.directory);
		}
		
		[HttpGet()]
		[Route("GetVirtualDirectories/{siteId}")]
		public WebVirtualDirectory[] GetVirtualDirectories(string siteId)
		{
			return _service.GetVirtualDirectories(siteId);
		}
		
		[HttpPost()]
		[Route("GetVirtualDirectory")]
		public WebVirtualDirectory GetVirtualDirectory([FromBody()] GetVirtualDirectoryArgs body)
		{
			return _service.GetVirtualDirectory(body.siteId, body.directory);
		}
		
		[HttpPost()]
		[Route("CreateVirtualDirectory")]
		public void CreateVirtualDirectory([FromBody()] CreateVirtualDirectoryArgs body)
		{
			_service.CreateVirtualDirectory(body.siteId, body.directory);
		}
		
		[HttpPost()]
		[Route("CreateEnterpriseStorageVirtualDirectory")]
		public void CreateEnterpriseStorageVirtualDirectory([FromBody()] CreateEnterpriseStorageVirtualDirectoryArgs body)
		{
			_service.CreateEnterpriseStorageVirtualDirectory(body.siteId, body.directory);
		}
		
		[HttpPost()]
		[Route("UpdateVirtualDirectory")]
		public void UpdateVirtualDirectory([FromBody()] UpdateVirtualDirectoryArgs body)
		{
			_service.UpdateVirtualDirectory(body.siteId, body.directory);
		}
		
		[HttpPost()]
		[Route("DeleteVirtualDirectory")]
		public void DeleteVirtualDirectory([FromBody()] DeleteVirtualDirectoryArgs body)
		{
			_service.DeleteVirtualDirectory(body.siteId, body.directory);
		}
		
		[HttpGet()]
		[Route("IsFrontPageSystemInstalled")]
		public bool IsFrontPageSystemInstalled()
		{
			return _service.IsFrontPageSystemInstalled();
		}
		
		[HttpGet()]
		[Route("IsFrontPageInstalled/{siteId}")]
		public bool IsFrontPageInstalled(string siteId)
		{
			return _service.IsFrontPageInstalled(siteId);
		}
		
		[HttpPost()]
		[Route("InstallFrontPage")]
		public bool InstallFrontPage([FromBody()] InstallFrontPageArgs body)
		{
			return _service.InstallFrontPage(body.siteId, body.username, body.password);
		}
		
		[HttpGet()]
		[Route("UninstallFrontPage/{siteId}/{username}")]
		public void UninstallFrontPage(string siteId, string username)
		{
			_service.UninstallFrontPage(siteId, username);
		}
		
		[HttpPost()]
		[Route("ChangeFrontPagePassword")]
		public void ChangeFrontPagePassword([FromBody()] ChangeFrontPagePasswordArgs body)
		{
			_service.ChangeFrontPagePassword(body.username, body.password);
		}
		
		[HttpGet()]
		[Route("IsColdFusionSystemInstalled")]
		public bool IsColdFusionSystemInstalled()
		{
			return _service.IsColdFusionSystemInstalled();
		}
		
		[HttpPost()]
		[Route("GrantWebSiteAccessNTFS")]
		public void GrantWebSiteAccessNTFS([FromBody()] GrantWebSiteAccessNTFSArgs body)
		{
			_service.GrantWebSiteAccessNTFS(body.path, body.siteId, body.permission);
		}
		
		[HttpPost()]
		[Route("GrantWebSiteAccessUnix")]
		public void GrantWebSiteAccessUnix([FromBody()] GrantWebSiteAccessUnixArgs body)
		{
			_service.GrantWebSiteAccessUnix(body.path, body.siteId, body.permission);
		}
		
		[HttpGet()]
		[Route("InstallSecuredFolders/{siteId}")]
		public void InstallSecuredFolders(string siteId)
		{
			_service.InstallSecuredFolders(siteId);
		}
		
		[HttpGet()]
		[Route("UninstallSecuredFolders/{siteId}")]
		public void UninstallSecuredFolders(string siteId)
		{
			_service.UninstallSecuredFolders(siteId);
		}
		
		[HttpGet()]
		[Route("GetFolders/{siteId}")]
		public System.Collections.Generic.List<WebFolder> GetFolders(string siteId)
		{
			return _service.GetFolders(siteId);
		}
		
		[HttpPost()]
		[Route("GetFolder")]
		public WebFolder GetFolder([FromBody()] GetFolderArgs body)
		{
			return _service.GetFolder(body.siteId, body.folderPath);
		}
		
		[HttpPost()]
		[Route("UpdateFolder")]
		public void UpdateFolder([FromBody()] UpdateFolderArgs body)
		{
			_service.UpdateFolder(body.siteId, body.folder);
		}
		
		[HttpPost()]
		[Route("DeleteFolder")]
		public void DeleteFolder([FromBody()] DeleteFolderArgs body)
		{
			_service.DeleteFolder(body.siteId, body.folderPath);
		}
		
		[HttpGet()]
		[Route("RestoreSiteContentFolder/{siteId}")]
		public string RestoreSiteContentFolder(string siteId)
		{
			return _service.RestoreSiteContentFolder(siteId);
		}
		
		[HttpGet()]
		[Route("GetUsers/{siteId}")]
		public System.Collections.Generic.List<WebUser> GetUsers(string siteId)
		{
			return _service.GetUsers(siteId);
		}
		
		[HttpGet()]
		[Route("GetUser/{siteId}/{userName}")]
		public WebUser GetUser(string siteId, string userName)
		{
			return _service.GetUser(siteId, userName);
		}
		
		[HttpPost()]
		[Route("UpdateUser")]
		public void UpdateUser([FromBody()] UpdateUserArgs body)
		{
			_service.UpdateUser(body.siteId, body.user);
		}
		
		[HttpDelete()]
		[Route("DeleteUser/{siteId}/{userName}")]
		public void DeleteUser(string siteId, string userName)
		{
			_service.DeleteUser(siteId, userName);
		}
		
		[HttpGet()]
		[Route("GetGroups/{siteId}")]
		public System.Collections.Generic.List<WebGroup> GetGroups(string siteId)
		{
			return _service.GetGroups(siteId);
		}
		
		[HttpGet()]
		[Route("GetGroup/{siteId}/{groupName}")]
		public WebGroup GetGroup(string siteId, string groupName)
		{
			return _service.GetGroup(siteId, groupName);
		}
		
		[HttpPost()]
		[Route("UpdateGroup")]
		public void UpdateGroup([FromBody()] UpdateGroupArgs body)
		{
			_service.UpdateGroup(body.siteId, body.group);
		}
		
		[HttpDelete()]
		[Route("DeleteGroup/{siteId}/{groupName}")]
		public void DeleteGroup(string siteId, string groupName)
		{
			_service.DeleteGroup(siteId, groupName);
		}
		
		[HttpGet()]
		[Route("GetHeliconApeStatus/{siteId}")]
		public HeliconApeStatus GetHeliconApeStatus(string siteId)
		{
			return _service.GetHeliconApeStatus(siteId);
		}
		
		[HttpGet()]
		[Route("InstallHeliconApe/{ServiceId}")]
		public void InstallHeliconApe(string ServiceId)
		{
			_service.InstallHeliconApe(ServiceId);
		}
		
		[HttpGet()]
		[Route("EnableHeliconApe/{siteId}")]
		public void EnableHeliconApe(string siteId)
		{
			_service.EnableHeliconApe(siteId);
		}
		
		[HttpGet()]
		[Route("DisableHeliconApe/{siteId}")]
		public void DisableHeliconApe(string siteId)
		{
			_service.DisableHeliconApe(siteId);
		}
		
		[HttpGet()]
		[Route("GetHeliconApeFolders/{siteId}")]
		public System.Collections.Generic.List<HtaccessFolder> GetHeliconApeFolders(string siteId)
		{
			return _service.GetHeliconApeFolders(siteId);
		}
		
		[HttpGet()]
		[Route("GetHeliconApeHttpdFolder")]
		public HtaccessFolder GetHeliconApeHttpdFolder()
		{
			return _service.GetHeliconApeHttpdFolder();
		}
		
		[HttpPost()]
		[Route("GetHeliconApeFolder")]
		public HtaccessFolder GetHeliconApeFolder([FromBody()] GetHeliconApeFolderArgs body)
		{
			return _service.GetHeliconApeFolder(body.siteId, body.folderPath);
		}
		
		[HttpPost()]
		[Route("UpdateHeliconApeFolder")]
		public void UpdateHeliconApeFolder([FromBody()] UpdateHeliconApeFolderArgs body)
		{
			_service.UpdateHeliconApeFolder(body.siteId, body.folder);
		}
		
		[HttpPost()]
		[Route("UpdateHeliconApeHttpdFolder")]
		public void UpdateHeliconApeHttpdFolder([FromBody()] HtaccessFolder folder)
		{
			_service.UpdateHeliconApeHttpdFolder(folder);
		}
		
		[HttpPost()]
		[Route("DeleteHeliconApeFolder")]
		public void DeleteHeliconApeFolder([FromBody()] DeleteHeliconApeFolderArgs body)
		{
			_service.DeleteHeliconApeFolder(body.siteId, body.folderPath);
		}
		
		[HttpGet()]
		[Route("GetHeliconApeUsers/{siteId}")]
		public System.Collections.Generic.List<HtaccessUser> GetHeliconApeUsers(string siteId)
		{
			return _service.GetHeliconApeUsers(siteId);
		}
		
		[HttpGet()]
		[Route("GetHeliconApeUser/{siteId}/{userName}")]
		public HtaccessUser GetHeliconApeUser(string siteId, string userName)
		{
			return _service.GetHeliconApeUser(siteId, userName);
		}
		
		[HttpPost()]
		[Route("UpdateHeliconApeUser")]
		public void UpdateHeliconApeUser([FromBody()] UpdateHeliconApeUserArgs body)
		{
			_service.UpdateHeliconApeUser(body.siteId, body.user);
		}
		
		[HttpDelete()]
		[Route("DeleteHeliconApeUser/{siteId}/{userName}")]
		public void DeleteHeliconApeUser(string siteId, string userName)
		{
			_service.DeleteHeliconApeUser(siteId, userName);
		}
		
		[HttpGet()]
		[Route("GetHeliconApeGroups/{siteId}")]
		public System.Collections.Generic.List<WebGroup> GetHeliconApeGroups(string siteId)
		{
			return _service.GetHeliconApeGroups(siteId);
		}
		
		[HttpGet()]
		[Route("GetHeliconApeGroup/{siteId}/{groupName}")]
		public WebGroup GetHeliconApeGroup(string siteId, string groupName)
		{
			return _service.GetHeliconApeGroup(siteId, groupName);
		}
		
		[HttpPost()]
		[Route("UpdateHeliconApeGroup")]
		public void UpdateHeliconApeGroup([FromBody()] UpdateHeliconApeGroupArgs body)
		{
			_service.UpdateHeliconApeGroup(body.siteId, body.group);
		}
		
		[HttpPost()]
		[Route("GrantWebDeployPublishingAccess")]
		public void GrantWebDeployPublishingAccess([FromBody()] GrantWebDeployPublishingAccessArgs body)
		{
			_service.GrantWebDeployPublishingAccess(body.siteId, body.accountName, body.accountPassword);
		}
		
		[HttpGet()]
		[Route("RevokeWebDeployPublishingAccess/{siteId}/{accountName}")]
		public void RevokeWebDeployPublishingAccess(string siteId, string accountName)
		{
			_service.RevokeWebDeployPublishingAccess(siteId, accountName);
		}
		
		[HttpDelete()]
		[Route("DeleteHeliconApeGroup/{siteId}/{groupName}")]
		public void DeleteHeliconApeGroup(string siteId, string groupName)
		{
			_service.DeleteHeliconApeGroup(siteId, groupName);
		}
		
		[HttpGet()]
		[Route("GetZooApplications/{siteId}")]
		public TalleRex.Providers.Web.WebVirtualDirectory[] GetZooApplications(string siteId)
		{
			return _service.GetZooApplications(siteId);
		}
		
		[HttpPost()]
		[Route("SetZooEnvironmentVariable")]
		public TalleRex.Providers.ResultObjects.StringResultObject SetZooEnvironmentVariable([FromBody()] SetZooEnvironmentVariableArgs body)
		{
			return _service.SetZooEnvironmentVariable(body.siteId, body.appName, body.envName, body.envValue);
		}
		
		[HttpPatch()]
		[Route("SetZooConsoleEnabled/{siteId}/{appName}")]
		public TalleRex.Providers.ResultObjects.StringResultObject SetZooConsoleEnabled(string siteId, string appName)
		{
			return _service.SetZooConsoleEnabled(siteId, appName);
		}
		
		[HttpPatch()]
		[Route("SetZooConsoleDisabled/{siteId}/{appName}")]
		public TalleRex.Providers.ResultObjects.StringResultObject SetZooConsoleDisabled(string siteId, string appName)
		{
			return _service.SetZooConsoleDisabled(siteId, appName);
		}
		
		[HttpGet()]
		[Route("CheckLoadUserProfile")]
		public bool CheckLoadUserProfile()
		{
			return _service.CheckLoadUserProfile();
		}
		
		[HttpGet()]
		[Route("EnableLoadUserProfile")]
		public void EnableLoadUserProfile()
		{
			_service.EnableLoadUserProfile();
		}
		
		[HttpPost()]
		[Route("InitFeeds")]
		public void InitFeeds([FromBody()] InitFeedsArgs body)
		{
			_service.InitFeeds(body.UserId, body.feeds);
		}
		
		[HttpPost()]
		[Route("SetResourceLanguage")]
		public void SetResourceLanguage([FromBody()] SetResourceLanguageArgs body)
		{
			_service.SetResourceLanguage(body.UserId, body.resourceLanguage);
		}
		
		[HttpGet()]
		[Route("GetGalleryLanguages/{UserId}")]
		public TalleRex.Providers.ResultObjects.GalleryLanguagesResult GetGalleryLanguages(int UserId)
		{
			return _service.GetGalleryLanguages(UserId);
		}
		
		[HttpGet()]
		[Route("GetGalleryCategories/{UserId}")]
		public TalleRex.Providers.ResultObjects.GalleryCategoriesResult GetGalleryCategories(int UserId)
		{
			return _service.GetGalleryCategories(UserId);
		}
		
		[HttpGet()]
		[Route("GetGalleryApplications/{UserId}/{categoryId}")]
		public TalleRex.Providers.ResultObjects.GalleryApplicationsResult GetGalleryApplications(int UserId, string categoryId)
		{
			return _service.GetGalleryApplications(UserId, categoryId);
		}
		
		[HttpPost()]
		[Route("GetGalleryApplicationsFiltered")]
		public TalleRex.Providers.ResultObjects.GalleryApplicationsResult GetGalleryApplicationsFiltered([FromBody()] GetGalleryApplicationsFilteredArgs body)
		{
			return _service.GetGalleryApplicationsFiltered(body.UserId, body.pattern);
		}
		
		[HttpGet()]
		[Route("IsMsDeployInstalled")]
		public bool IsMsDeployInstalled()
		{
			return _service.IsMsDeployInstalled();
		}
		
		[HttpGet()]
		[Route("GetGalleryApplication/{UserId}/{id}")]
		public TalleRex.Providers.ResultObjects.GalleryApplicationResult GetGalleryApplication(int UserId, string id)
		{
			return _service.GetGalleryApplication(UserId, id);
		}
		
		[HttpGet()]
		[Route("GetGalleryApplicationStatus/{UserId}/{id}")]
		public TalleRex.Providers.WebAppGallery.GalleryWebAppStatus GetGalleryApplicationStatus(int UserId, string id)
		{
			return _service.GetGalleryApplicationStatus(UserId, id);
		}
		
		[HttpGet()]
		[Route("DownloadGalleryApplication/{UserId}/{id}")]
		public TalleRex.Providers.WebAppGallery.GalleryWebAppStatus DownloadGalleryApplication(int UserId, string id)
		{
			return _service.DownloadGalleryApplication(UserId, id);
		}
		
		[HttpGet()]
		[Route("GetGalleryApplicationParameters/{UserId}/{id}")]
		public TalleRex.Providers.ResultObjects.DeploymentParametersResult GetGalleryApplicationParameters(int UserId, string id)
		{
			return _service.GetGalleryApplicationParameters(UserId, id);
		}
		
		[HttpPost()]
		[Route("InstallGalleryApplication")]
		public TalleRex.Providers.ResultObjects.StringResultObject InstallGalleryApplication([FromBody()] InstallGalleryApplicationArgs body)
		{
			return _service.InstallGalleryApplication(body.UserId, body.id, body.updatedValues, body.languageId);
		}
		
		[HttpGet()]
		[Route("CheckWebManagementAccountExists/{accountName}")]
		public bool CheckWebManagementAccountExists(string accountName)
		{
			return _service.CheckWebManagementAccountExists(accountName);
		}
		
		[HttpPost()]
		[Route("CheckWebManagementPasswordComplexity")]
		public TalleRex.Providers.Common.ResultObject CheckWebManagementPasswordComplexity([FromBody()] string accountPassword)
		{
			return _service.CheckWebManagementPasswordComplexity(accountPassword);
		}
		
		[HttpPost()]
		[Route("GrantWebManagementAccess")]
		public void GrantWebManagementAccess([FromBody()] GrantWebManagementAccessArgs body)
		{
			_service.GrantWebManagementAccess(body.siteId, body.accountName, body.accountPassword);
		}
		
		[HttpGet()]
		[Route("RevokeWebManagementAccess/{siteId}/{accountName}")]
		public void RevokeWebManagementAccess(string siteId, string accountName)
		{
			_service.RevokeWebManagementAccess(siteId, accountName);
		}
		
		[HttpPost()]
		[Route("ChangeWebManagementAccessPassword")]
		public void ChangeWebManagementAccessPassword([FromBody()] ChangeWebManagementAccessPasswordArgs body)
		{
			_service.ChangeWebManagementAccessPassword(body.accountName, body.accountPassword);
		}
		
		[HttpPost()]
		[Route("GenerateCSR")]
		public TalleRex.Providers.Web.SSLCertificate GenerateCSR([FromBody()] SSLCertificate certificate)
		{
			return _service.GenerateCSR(certificate);
		}
		
		[HttpPost()]
		[Route("GenerateRenewalCSR")]
		public TalleRex.Providers.Web.SSLCertificate GenerateRenewalCSR([FromBody()] SSLCertificate certificate)
		{
			return _service.GenerateRenewalCSR(certificate);
		}
		
		[HttpPost()]
		[Route("GetCertificate")]
		public TalleRex.Providers.Web.SSLCertificate GetCertificate([FromBody()] WebSite site)
		{
			return _service.GetCertificate(site);
		}
		
		[HttpPost()]
		[Route("InstallCertificate")]
		public TalleRex.Providers.Web.SSLCertificate InstallCertificate([FromBody()] InstallCertificateArgs body)
		{
			return _service.InstallCertificate(body.certificate, body.website);
		}
		
		[HttpPost()]
		[Route("InstallPFX")]
		public TalleRex.Providers.Web.SSLCertificate InstallPFX([FromBody()] InstallPFXArgs body)
		{
			return _service.InstallPFX(body.certificate, body.password, body.website);
		}
		
		[HttpPost()]
		[Route("ExportCertificate")]
		public byte[] ExportCertificate([FromBody()] ExportCertificateArgs body)
		{
			return _service.ExportCertificate(body.serialNumber, body.password);
		}
		
		[HttpGet()]
		[Route("GetServerCertificates")]
		public System.Collections.Generic.List<TalleRex.Providers.Web.SSLCertificate> GetServerCertificates()
		{
			return _service.GetServerCertificates();
		}
		
		[HttpPost()]
		[Route("DeleteCertificate")]
		public TalleRex.Providers.Common.ResultObject DeleteCertificate([FromBody()] DeleteCertificateArgs body)
		{
			return _service.DeleteCertificate(body.certificate, body.website);
		}
		
		[HttpPost()]
		[Route("ImportCertificate")]
		public TalleRex.Providers.Web.SSLCertificate ImportCertificate([FromBody()] WebSite website)
		{
			return _service.ImportCertificate(website);
		}
		
		[HttpPost()]
		[Route("CheckCertificate")]
		public bool CheckCertificate([FromBody()] WebSite webSite)
		{
			return _service.CheckCertificate(webSite);
		}
		
		[HttpPost()]
		[Route("InstallLetsEncryptCertificate")]
		public TalleRex.Providers.ResultObjects.LetsEncryptResult InstallLetsEncryptCertificate([FromBody()] InstallLetsEncryptCertificateArgs body)
		{
			return _service.InstallLetsEncryptCertificate(body.webSite, body.hostName, body.SANs, body.vaultProfile, body.email);
		}
		
		[HttpGet()]
		[Route("GetDirectoryBrowseEnabled/{siteId}")]
		public bool GetDirectoryBrowseEnabled(string siteId)
		{
			return _service.GetDirectoryBrowseEnabled(siteId);
		}
		
		[HttpPatch()]
		[Route("SetDirectoryBrowseEnabled/{siteId}/{enabled}")]
		public void SetDirectoryBrowseEnabled(string siteId, bool enabled)
		{
			_service.SetDirectoryBrowseEnabled(siteId, enabled);
		}
		
		[HttpPost()]
		[Route("IsClamDirectoryExists")]
		public bool IsClamDirectoryExists([FromBody()] string dir)
		{
			return _service.IsClamDirectoryExists(dir);
		}
		
		[HttpGet()]
		[Route("GetSignatureVer")]
		public string GetSignatureVer()
		{
			return _service.GetSignatureVer();
		}
		
		[HttpPatch()]
		[Route("UpdateSignature")]
		public void UpdateSignature()
		{
			_service.UpdateSignature();
		}
		
		[HttpGet()]
		[Route("GetClamAVSettings")]
		public TalleRex.Providers.Web.ClamAVSettings GetClamAVSettings()
		{
			return _service.GetClamAVSettings();
		}
		
		[HttpPost()]
		[Route("SetClamAVSettings")]
		public void SetClamAVSettings([FromBody()] ClamAVSettings settings)
		{
			_service.SetClamAVSettings(settings);
		}
		
		[HttpPost()]
		[Route("ScanSite")]
		public TalleRex.Providers.Web.ClamScanResult ScanSite([FromBody()] string sitePath)
		{
			return _service.ScanSite(sitePath);
		}
		
		[HttpGet()]
		[Route("IsUnixHost")]
		public bool IsUnixHost()
		{
			return _service.IsUnixHost();
		}
		
		[HttpGet()]
		[Route("IsWindowsHost")]
		public bool IsWindowsHost()
		{
			return _service.IsWindowsHost();
		}
		
		[HttpGet()]
		[Route("HostPlatform")]
		public TalleRex.Core.Platforms HostPlatform()
		{
			return _service.HostPlatform();
		}
		
		[HttpGet()]
		[Route("HostServer")]
		public TalleRex.Core.HttpServers HostServer()
		{
			return _service.HostServer();
		}
		
		[HttpGet()]
		[Route("HostVersion")]
		public System.Version HostVersion()
		{
			return _service.HostVersion();
		}
	}
}
