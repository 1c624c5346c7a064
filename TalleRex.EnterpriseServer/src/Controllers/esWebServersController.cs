/*
 * Exposes web hosting operations as POST actions: sites and virtual directories, application
 * pools, PHP and WordPress, secured folders, publishing access, SSL certificates, HSTS and IP
 * restrictions. Each action forwards its arguments to the injected IWebServerController and
 * returns that result unchanged. Access rules are declared per action through attributes. Exactly
 * two actions, CheckSSLForWebsite and SetHSTSSettings, also call SecurityContext.HasPeerPerm at
 * run time. Async actions await the underlying task, and the void actions, including the
 * Background ones, send no result body back to the caller.
 */
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.WebServers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// [Authorize] on the class requires an authenticated caller for every action. The route
    /// template maps each public method to "esWebServers/{MethodName}", because ASP.NET Core drops
    /// the "Controller" suffix when it fills in the [controller] token.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esWebServersController : ControllerBase
    {
        /// <summary>
        /// All business work goes through this object. Apart from the two permission checks, the
        /// actions in this class add no validation or transformation of their own.
        /// </summary>
        private readonly IWebServerController _webServerController;
        /// <summary>
        /// Read only through HasPeerPerm, to test whether the caller holds P77 with YesModerOnly in
        /// the two actions that check per call.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly ISystemController _systemController;

        /// <summary>
        /// The framework constructs the controller and supplies all three dependencies. The fields
        /// are readonly and are assigned only here.
        /// </summary>
        public esWebServersController(
            IWebServerController webServerController,
            SecurityContext securityContext,
            ISystemController systemController)
        {
            _webServerController = webServerController;
            _securityContext = securityContext;
            _systemController = systemController;
        }

        /// <summary>
        /// Uses UnrestrictedAccess instead of the Access attribute found on the other actions. Its
        /// text states that the result is limited to options data for the given user id.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Secured by UserId and only options data is returned")]
        [AiExposed]
        public UserSettings GetWebPolicy([UserId] int userId)
        {
            return _webServerController.GetWebPolicy(userId);
        }

        /// <summary>
        /// Mirrors GetWebPolicy for the FTP policy. Both are looked up by userId alone, with no
        /// package or item id.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Secured by UserId and only options data is returned")]
        [AiExposed]
        public UserSettings GetFtpPolicy([UserId] int userId)
        {
            return _webServerController.GetFtpPolicy(userId);
        }

        /// <summary>
        /// The filter, sort and paging arguments are forwarded exactly as received. The result is
        /// an untyped DataSet, unlike GetWebSites, which returns typed WebSite objects.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public DataSet GetRawWebSitesPaged([PackageId(false)] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _webServerController.GetRawWebSitesPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// The recursive flag is forwarded unchanged. GetWebSitesCount below takes only the package
        /// id and has no recursive flag.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public List<WebSite> GetWebSites([PackageId(false)] int packageId, bool recursive)
        {
            return _webServerController.GetWebSites(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public int GetWebSitesCount([PackageId(false)] int packageId)
        {
            return _webServerController.GetWebSitesCount(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebSite GetWebSite([OrgItemId] int siteItemId)
        {
            return _webServerController.GetWebSite(siteItemId);
        }

        /// <summary>
        /// Application pool settings come back as key/value pairs. This lookup is by package, and
        /// the next action does the same lookup by site item id.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public KeyValue[] GetWebAppPoolSettings([PackageId(false)] int packageId)
        {
            return _webServerController.GetWebAppPoolSettings(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public KeyValue[] GetWebAppPoolSettingsBySite([OrgItemId] int siteItemId)
        {
            return _webServerController.GetWebAppPoolSettingsBySite(siteItemId);
        }

        /// <summary>
        /// The parameter is named siteId here but carries the same OrgItemId attribute as the
        /// siteItemId parameters elsewhere.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public string GetPublicHostname([OrgItemId] int siteId)
        {
            return _webServerController.GetPublicHostname(siteId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public ServerState GetSiteState([OrgItemId] int siteItemId)
        {
            return _webServerController.GetSiteState(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public List<WebVirtualDirectory> GetVirtualDirectories([OrgItemId] int siteItemId)
        {
            return _webServerController.GetVirtualDirectories(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebVirtualDirectory GetVirtualDirectory([OrgItemId] int siteItemId, string vdirName)
        {
            return _webServerController.GetVirtualDirectory(siteItemId, vdirName);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public List<TalleRex.EnterpriseServer.Base.Servers.DomainInfo> GetWebSitePointers([OrgItemId] int siteItemId)
        {
            return _webServerController.GetWebSitePointers(siteItemId);
        }

        /// <summary>
        /// Adding a pointer takes both a host name and a domain id. Deleting one, just below, takes
        /// only the site item id and the domain id.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public int AddWebSitePointer([OrgItemId] int siteItemId, string hostName, int domainId)
        {
            return _webServerController.AddWebSitePointer(siteItemId, hostName, domainId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public int DeleteWebSitePointer([OrgItemId] int siteItemId, int domainId)
        {
            return _webServerController.DeleteWebSitePointer(siteItemId, domainId);
        }

        /// <summary>
        /// Returns a ResultObject synchronously. AddWebSiteBackground below takes the same
        /// WebSiteAddSettings but returns nothing to the caller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public ResultObject AddWebSite(WebSiteAddSettings settings)
        {
            return _webServerController.AddWebSite(settings);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public void AddWebSiteBackground(WebSiteAddSettings settings)
        {
            _webServerController.AddWebSiteBackground(settings);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public int AddVirtualDirectory([OrgItemId] int siteItemId, string vdirName, string vdirPath, string aspNetVersion)
        {
            return _webServerController.AddVirtualDirectory(siteItemId, vdirName, vdirPath);
        }

        /// <summary>
        /// [FromBody] reads the whole WebSite from the request body. Unlike most update actions,
        /// this one has no separate OrgItemId-tagged parameter.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int UpdateWebSite([FromBody] WebSite site)
        {
            return _webServerController.UpdateWebSite(site);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public string RestoreSiteContentFolder([OrgItemId] int siteItemId)
        {
            return _webServerController.RestoreSiteContentFolder(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int RepairWebSite([OrgItemId] int siteItemId)
        {
            return _webServerController.RepairWebSite(siteItemId);
        }

        /// <summary>
        /// The target site arrives as its own OrgItemId-tagged argument, while the directory
        /// definition is bound from the request body.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int UpdateVirtualDirectory([OrgItemId] int siteItemId, [FromBody] WebVirtualDirectory vdir)
        {
            return _webServerController.UpdateVirtualDirectory(siteItemId, vdir);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public int DeleteWebSite([OrgItemId] int siteItemId)
        {
            return _webServerController.DeleteWebSite(siteItemId);
        }

        /// <summary>
        /// Passes a fixed true as the last argument. SwitchWebSiteToSharedIP below passes the same
        /// fixed true.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int SwitchWebSiteToDedicatedIP([OrgItemId] int siteItemId, int ipAddressId)
        {
            return _webServerController.SwitchWebSiteToDedicatedIP(siteItemId, ipAddressId, true);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int SwitchWebSiteToSharedIP([OrgItemId] int siteItemId)
        {
            return _webServerController.SwitchWebSiteToSharedIP(siteItemId, true);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public int DeleteVirtualDirectory([OrgItemId] int siteItemId, string vdirName)
        {
            return _webServerController.DeleteVirtualDirectory(siteItemId, vdirName);
        }

        /// <summary>
        /// The action name differs from the method it calls. It forwards to ChangeSiteStateByUser,
        /// not to a method named ChangeSiteState.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int ChangeSiteState([OrgItemId] int siteItemId, ServerState state)
        {
            return _webServerController.ChangeSiteStateByUser(siteItemId, state);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int ChangeAppPoolState([OrgItemId] int siteItemId, AppPoolState state)
        {
            return _webServerController.ChangeAppPoolState(siteItemId, state);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public AppPoolState GetAppPoolState([OrgItemId] int siteItemId)
        {
            return _webServerController.GetAppPoolState(siteItemId);
        }

        /// <summary>
        /// Takes no arguments and always passes the constant 1. Its Access attribute also sets
        /// AccountTypes to PeerPermContext.Account, as the portal actions at the end of the class
        /// do.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly, AccountTypes = PeerPermContext.Account)]
        public void ResetAppPoolCpuLimits()
        {
            _webServerController.ResetAppPoolCpuLimits(1);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public bool IsSiteInfected([OrgItemId] int siteId)
        {
            return _webServerController.IsSiteInfected(siteId);
        }

        /// <summary>
        /// Forwards to InstallWordpressBackground and returns void, so the caller receives no
        /// install result from this action.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public void InstallWordpress([OrgItemId] int siteId, WordpressInstallSettings settings)
        {
            _webServerController.InstallWordpressBackground(siteId, settings);
        }

        /// <summary>
        /// The three PHP lookups take different inputs: none here, a site item id in GetPhpExe, and
        /// a plain serverId in GetAllPhpExe.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public PhpVersion[] GetAllPhpVersions()
        {
            return _webServerController.GetAllPhpVersions();
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public PhpVersion[] GetPhpExe([OrgItemId] int siteId)
        {
            return _webServerController.GetPhpExe(siteId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public PhpVersion[] GetAllPhpExe(int serverId)
        {
            // serverId carries no parameter attribute, unlike the site-scoped PHP lookup above it.
            return _webServerController.GetAllPhpExe(serverId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public string[] GetWordpressInstallFolders([OrgItemId] int siteId)
        {
            return _webServerController.GetWordpressInstallFolders(siteId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public void SetActivePhpHandler([OrgItemId] int siteItemId, string phpPath)
        {
            _webServerController.SetActivePhpHandler(siteItemId, phpPath);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WordpressInfo GetWordpressInfo([OrgItemId] int siteId)
        {
            return _webServerController.GetWordpressInfo(siteId);
        }

        /// <summary>
        /// Takes a single plugin name but returns an array of WordpressUpdatePluginResult,
        /// forwarded as received.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public WordpressUpdatePluginResult[] UpdateWordpressPlugin([OrgItemId] int siteId, string pluginName)
        {
            return _webServerController.UpdateWordpressPlugin(siteId, pluginName);
        }

        /// <summary>
        /// The WordPress IP security actions are async and await the controller's task. The read
        /// declares Any, the add declares YesSecondaryOnly and the remove declares YesPrimaryOnly.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public async Task<WebIpSecurityAddress[]> GetIpSecurityForWordPress([OrgItemId] int websiteId)
        {
            return await _webServerController.GetIpSecurityForWordPress(websiteId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public async Task AddIpSecurityForWordPress([OrgItemId] int websiteId, WebIpSecurityAddress ipSecurityAddress)
        {
            await _webServerController.AddIpSecurityForWordPress(websiteId, ipSecurityAddress);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public async Task RemoveIpSecurityForWordPress([OrgItemId] int websiteId, WebIpSecurityAddress ipSecurityAddress)
        {
            await _webServerController.RemoveIpSecurityForWordPress(websiteId, ipSecurityAddress);
        }

        /// <summary>
        /// Checks a site name within a package and returns the boolean from the controller
        /// unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public bool WebsiteExists([PackageId(false)] int packageId, string websiteName)
        {
            return _webServerController.WebsiteExists(packageId, websiteName);
        }

        /// <summary>
        /// The shared SSL lookups and DeleteSharedSSLFolder declare permission P78.
        /// AddSharedSSLFolder and UpdateSharedSSLFolder declare P77.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P78, RoleAccessType.Any)]
        [AiExposed]
        public List<string> GetSharedSSLDomains([PackageId(false)] int packageId)
        {
            return _webServerController.GetSharedSSLDomains(packageId);
        }

        /// <summary>
        /// Uses the same pass-through paging arguments as GetRawWebSitesPaged and also returns a
        /// DataSet.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P78, RoleAccessType.Any)]
        public DataSet GetRawSSLFoldersPaged([PackageId(false)] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _webServerController.GetRawSSLFoldersPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.P78, RoleAccessType.Any)]
        [AiExposed]
        public List<SharedSSLFolder> GetSharedSSLFolders([PackageId(false)] int packageId, bool recursive)
        {
            return _webServerController.GetSharedSSLFolders(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.P78, RoleAccessType.Any)]
        [AiExposed]
        public SharedSSLFolder GetSharedSSLFolder([OrgItemId] int itemId)
        {
            return _webServerController.GetSharedSSLFolder(itemId);
        }

        /// <summary>
        /// Only packageId carries a parameter attribute. siteId is passed as a plain int alongside
        /// the SSL domain and the directory name and path.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public int AddSharedSSLFolder([PackageId(false)] int packageId, string sslDomain, int siteId, string vdirName, string vdirPath)
        {
            return _webServerController.AddSharedSSLFolder(packageId, sslDomain, siteId, vdirName, vdirPath);
        }

        /// <summary>
        /// The SharedSSLFolder is bound from the request body, with no separate item id argument.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int UpdateSharedSSLFolder([FromBody] SharedSSLFolder vdir)
        {
            return _webServerController.UpdateSharedSSLFolder(vdir);
        }

        [HttpPost]
        [Access(PeerPerm.P78, RoleAccessType.YesPrimaryOnly)]
        public int DeleteSharedSSLFolder([OrgItemId] int itemId)
        {
            return _webServerController.DeleteSharedSSLFolder(itemId);
        }

        /// <summary>
        /// InstallSecuredFolders and UninstallSecuredFolders form a pair on the same site item id,
        /// and both declare YesModerOnly.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int InstallSecuredFolders([OrgItemId] int siteItemId)
        {
            return _webServerController.InstallSecuredFolders(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int UninstallSecuredFolders([OrgItemId] int siteItemId)
        {
            return _webServerController.UninstallSecuredFolders(siteItemId);
        }

        /// <summary>
        /// The secured folder, user and group actions forward to controller methods without the
        /// "Secured" prefix: GetFolders, GetFolder, UpdateFolder, DeleteFolder, GetUsers and so on.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebFolder[] GetSecuredFolders([OrgItemId] int siteItemId)
        {
            return _webServerController.GetFolders(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebFolder GetSecuredFolder([OrgItemId] int siteItemId, string folderPath)
        {
            return _webServerController.GetFolder(siteItemId, folderPath);
        }

        /// <summary>
        /// The folder definition comes from the request body, and the site comes from the
        /// OrgItemId-tagged argument.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int UpdateSecuredFolder([OrgItemId] int siteItemId, [FromBody] WebFolder folder)
        {
            return _webServerController.UpdateFolder(siteItemId, folder);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public int DeleteSecuredFolder([OrgItemId] int siteItemId, string folderPath)
        {
            return _webServerController.DeleteFolder(siteItemId, folderPath);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebUser[] GetSecuredUsers([OrgItemId] int siteItemId)
        {
            return _webServerController.GetUsers(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebUser GetSecuredUser([OrgItemId] int siteItemId, string userName)
        {
            return _webServerController.GetUser(siteItemId, userName);
        }

        /// <summary>
        /// As with folders and groups, the update takes the whole WebUser from the body. The delete
        /// takes only the user name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int UpdateSecuredUser([OrgItemId] int siteItemId, [FromBody] WebUser user)
        {
            return _webServerController.UpdateUser(siteItemId, user);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public int DeleteSecuredUser([OrgItemId] int siteItemId, string userName)
        {
            return _webServerController.DeleteUser(siteItemId, userName);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebGroup[] GetSecuredGroups([OrgItemId] int siteItemId)
        {
            return _webServerController.GetGroups(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebGroup GetSecuredGroup([OrgItemId] int siteItemId, string groupName)
        {
            return _webServerController.GetGroup(siteItemId, groupName);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public int UpdateSecuredGroup([OrgItemId] int siteItemId, [FromBody] WebGroup group)
        {
            return _webServerController.UpdateGroup(siteItemId, group);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public int DeleteSecuredGroup([OrgItemId] int siteItemId, string groupName)
        {
            return _webServerController.DeleteGroup(siteItemId, groupName);
        }

        /// <summary>
        /// Web Deploy publishing access is granted with an account name and password. The password
        /// is forwarded as plain text to the controller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject GrantWebDeployPublishingAccess([OrgItemId] int siteItemId, string accountName, string accountPassword)
        {
            return _webServerController.GrantWebDeployPublishingAccess(siteItemId, accountName, accountPassword);
        }

        /// <summary>
        /// serviceItemIds is forwarded as an array, with no parameter attribute on its elements.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject SaveWebDeployPublishingProfile([OrgItemId] int siteItemId, int[] serviceItemIds)
        {
            return _webServerController.SaveWebDeployPublishingProfile(siteItemId, serviceItemIds);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public void RevokeWebDeployPublishingAccess([OrgItemId] int siteItemId)
        {
            _webServerController.RevokeWebDeployPublishingAccess(siteItemId);
        }

        /// <summary>
        /// Returns the profile as a BytesResult. Unlike most getters in this class, it declares
        /// YesModerOnly rather than Any.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public BytesResult GetWebDeployPublishingProfile([OrgItemId] int siteItemId)
        {
            return _webServerController.GetWebDeployPublishingProfile(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject ChangeWebDeployPublishingPassword([OrgItemId] int siteItemId, string newAccountPassword)
        {
            return _webServerController.ChangeWebDeployPublishingPassword(siteItemId, newAccountPassword);
        }

        /// <summary>
        /// Web management access follows the same pattern as Web Deploy: grant with credentials,
        /// revoke with void, and change password returning a ResultObject.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject GrantWebManagementAccess([OrgItemId] int siteItemId, string accountName, string accountPassword)
        {
            return _webServerController.GrantWebManagementAccess(siteItemId, accountName, accountPassword);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public void RevokeWebManagementAccess([OrgItemId] int siteItemId)
        {
            _webServerController.RevokeWebManagementAccess(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject ChangeWebManagementAccessPassword([OrgItemId] int siteItemId, string accountPassword)
        {
            return _webServerController.ChangeWebManagementAccessPassword(siteItemId, accountPassword);
        }

        /// <summary>
        /// The certificate object comes first and the site item id second, the reverse of the order
        /// used by most other site actions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public SSLCertificate CertificateRequest(SSLCertificate sslCertificate, [OrgItemId] int siteItemId)
        {
            return _webServerController.CertificateRequest(sslCertificate, siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject InstallCertificate(SSLCertificate sslCertificate, [OrgItemId] int siteItemId)
        {
            return _webServerController.InstallCertificate(sslCertificate, siteItemId);
        }

        /// <summary>
        /// Takes the raw PFX bytes and a password, and passes a fixed false as the last argument.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject InstallPfx(byte[] certificate, [OrgItemId] int siteItemId, string password)
        {
            return _webServerController.InstallPfx(certificate, siteItemId, password, false);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public List<SSLCertificate> GetPendingCertificates([OrgItemId] int siteItemId)
        {
            return _webServerController.GetPendingCertificates(siteItemId);
        }

        /// <summary>
        /// Id carries no parameter attribute, unlike the site-scoped certificate actions. The call
        /// goes to GetSslCertificateById, whose casing differs from the action name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public SSLCertificate GetSSLCertificateByID(int Id)
        {
            return _webServerController.GetSslCertificateById(Id);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public SSLCertificate GetSiteCert([OrgItemId] int siteID)
        {
            return _webServerController.GetSiteCert(siteID);
        }

        /// <summary>
        /// Calls CheckSSL with renewal fixed to false. This gives the same call as
        /// CheckSSLForWebsite with renewal=false, but it is marked AiExposed.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public int GetSSLStatusForWebsite([OrgItemId] int siteID)
        {
            return _webServerController.CheckSSL(siteID, false);
        }

        /// <summary>
        /// The attribute admits any P77 role, and the renewal path is guarded inside the method.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public int CheckSSLForWebsite([OrgItemId] int siteID, bool renewal)
        {
            // When renewal is true, the caller must also hold P77 with YesModerOnly. For example,
            // a caller with a weaker role who sends renewal=true gets error -52 and CheckSSL is
            // never reached. With renewal=false, the check is skipped.
            if (renewal && !_securityContext.HasPeerPerm(PeerPerm.P77, RoleAccessType.YesModerOnly))
            {
                // The message is built from the enum values and nameof, so it names the required
                // permission and this endpoint even if either is renamed.
                throw BusinessErrorCodes.Exception(-52, $"You don't have '{PeerPerm.P77}:{RoleAccessType.YesModerOnly}' peer role permission to renew the SSL certificate of '{nameof(CheckSSLForWebsite)}' endpoint.");
            }

            return _webServerController.CheckSSL(siteID, renewal);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public ResultObject CheckSSLForDomain(string domain, [OrgItemId] int siteID)
        {
            return _webServerController.CheckSSLForDomain(domain, siteID);
        }

        /// <summary>
        /// Selects a certificate by serialNumber and returns its export as a raw byte array. The
        /// password is forwarded unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public byte[] ExportCertificate([OrgItemId] int siteId, string serialNumber, string password)
        {
            return _webServerController.ExportCertificate(siteId, serialNumber, password);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        public List<SSLCertificate> GetCertificatesForSite([OrgItemId] int siteId)
        {
            return _webServerController.GetCertificatesForSite(siteId);
        }

        /// <summary>
        /// DeleteCertificate and DeleteCertificateRequest both declare YesPrimaryOnly. The first
        /// takes a certificate object, and the second takes a numeric request id.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public ResultObject DeleteCertificate([OrgItemId] int siteId, SSLCertificate sslCertificate)
        {
            return _webServerController.DeleteCertificate(siteId, sslCertificate);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject ImportCertificate([OrgItemId] int siteId)
        {
            return _webServerController.ImportCertificate(siteId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public ResultObject CheckCertificate([OrgItemId] int siteId)
        {
            return _webServerController.CheckCertificate(siteId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public ResultObject DeleteCertificateRequest([OrgItemId] int siteId, int csrID)
        {
            return _webServerController.DeleteCertificateRequest(siteId, csrID);
        }

        /// <summary>
        /// Takes a primary host name plus an array of subject alternative names. It returns a
        /// StringArrayResultObject rather than the plain ResultObject used by the renewal action.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public StringArrayResultObject InstallLetsEncryptCertificate([OrgItemId] int siteId, string hostName, string[] SANs)
        {
            return _webServerController.InstallLetsEncryptCertificate(siteId, hostName, SANs);
        }

        /// <summary>
        /// Renewal takes only the certificate object, with no OrgItemId-tagged site argument.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public ResultObject RenewLetsEncryptCertificate(SSLCertificate sslCertificate)
        {
            return _webServerController.RenewLetsEncryptCertificate(sslCertificate);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public WebSiteHSTSSetting GetHSTSSettings([OrgItemId] int siteItemId)
        {
            return _webServerController.GetHSTSSettings(siteItemId);
        }

        /// <summary>
        /// The attribute already declares YesModerOnly, and the method repeats the same permission
        /// test at run time.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesModerOnly)]
        public void SetHSTSSettings([OrgItemId] int siteItemId, WebSiteHSTSSetting settings)
        {
            // The check runs only when settings is non-null. For example, a null body skips the
            // test and is forwarded straight to SetHSTSSettings, while a non-null body from a
            // caller without YesModerOnly raises error -52.
            if (settings != null && !_securityContext.HasPeerPerm(PeerPerm.P77, RoleAccessType.YesModerOnly))
            {
                throw BusinessErrorCodes.Exception(-52, $"You don't have '{PeerPerm.P77}:{RoleAccessType.YesModerOnly}' peer role permission to change the HSTS settings of '{nameof(SetHSTSSettings)}' endpoint.");
            }

            _webServerController.SetHSTSSettings(siteItemId, settings);
        }

        /// <summary>
        /// The location-based IP security actions are async. The location string selects which path
        /// within the website the rules apply to.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public async Task<IpSecureFolder[]> GetAllIpSecureFolders([OrgItemId] int siteItemId)
        {
            return await _webServerController.GetAllIpSecureFolders(siteItemId);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.Any)]
        [AiExposed]
        public async Task<WebIpSecurityAddress[]> GetIpSecurityForLocation([OrgItemId] int websiteId, string location)
        {
            return await _webServerController.GetIpSecurityForLocation(websiteId, location);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public async Task AddIpSecurityForLocation([OrgItemId] int websiteId, string location, WebIpSecurityAddress ipSecurityAddress)
        {
            await _webServerController.AddIpSecurityForLocation(websiteId, location, ipSecurityAddress);
        }

        /// <summary>
        /// Accepts an array of addresses and forwards it in one call, rather than making one call
        /// per address.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesSecondaryOnly)]
        public async Task AddIpSecurityRangeForLocation([OrgItemId] int websiteId, string location, WebIpSecurityAddress[] ipSecurityAddresses)
        {
            await _webServerController.AddIpSecurityRangeForLocation(websiteId, location, ipSecurityAddresses);
        }

        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public async Task RemoveIpSecurityForLocation([OrgItemId] int websiteId, string location, WebIpSecurityAddress ipSecurityAddress)
        {
            await _webServerController.RemoveIpSecurityForLocation(websiteId, location, ipSecurityAddress);
        }

        /// <summary>
        /// Takes only the location and removes every entry there. Like the single remove, it
        /// declares YesPrimaryOnly.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P77, RoleAccessType.YesPrimaryOnly)]
        public async Task RemoveAllIpSecurityFromLocation([OrgItemId] int websiteId, string location)
        {
            await _webServerController.RemoveAllIpSecurityFromLocation(websiteId, location);
        }

        /// <summary>
        /// The portal actions declare P58 with AccountTypes set to Account. They identify targets
        /// by IIS site name and serviceId rather than by tagged site item ids.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P58, RoleAccessType.Any, AccountTypes = PeerPermContext.Account)]
        [AiExposed]
        public List<PortalDiscoveryResult> DiscoverPortalInstances(string iisSiteName)
        {
            return _webServerController.DiscoverPortalInstances(iisSiteName);
        }

        /// <summary>
        /// Synchronous install that returns a LetsEncryptResult. The host, SANs, email and HTTPS
        /// port are forwarded unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P58, RoleAccessType.YesModerOnly, AccountTypes = PeerPermContext.Account)]
        public LetsEncryptResult InstallPortalLetsEncrypt(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort)
        {
            return _webServerController.InstallPortalLetsEncrypt(serviceId, iisSiteName, primaryHost, sans, email, httpsPort);
        }

        /// <summary>
        /// Takes the same arguments as InstallPortalLetsEncrypt but returns nothing.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P58, RoleAccessType.YesModerOnly, AccountTypes = PeerPermContext.Account)]
        public void StartPortalLetsEncryptBackground(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort)
        {
            _webServerController.StartPortalLetsEncryptBackground(serviceId, iisSiteName, primaryHost, sans, email, httpsPort);
        }

        /// <summary>
        /// Keyed by the same serviceId and iisSiteName pair that the install actions take.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.P58, RoleAccessType.Any, AccountTypes = PeerPermContext.Account)]
        [AiExposed]
        public PortalLetsEncryptInstallStatus GetPortalLetsEncryptInstallStatus(int serviceId, string iisSiteName)
        {
            return _webServerController.GetPortalLetsEncryptInstallStatus(serviceId, iisSiteName);
        }
    }
}
