using System;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Provisioning;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using ServerBinding = TalleRex.Providers.ServerBinding;
using AgentSSLCertificate = TalleRex.Providers.Web.SSLCertificate;
using AgentWebSite = TalleRex.Providers.Web.WebSite;

namespace TalleRex.EnterpriseServer.Code.WebServers
{
    /// <summary>
    /// Web sites of hosting spaces: each site is a WebSite service item of the space's "Web" service, kept on the web
    /// server through the server agent's WebServer service, which knows a site by its name. The space's domains point
    /// at a site through their WebSiteId (the site's pointers); shared SSL folders are SharedSSLFolder items of the
    /// space, a virtual directory of a shared SSL site. The ResourceGroups table names this class as the Web group's
    /// import and backup controller.
    /// </summary>
    public class WebServerController : IWebServerController, IImportController, IBackupController
    {
        private const string GroupName = "Web";
        private const string TaskSource = "WEB_SITE";
        // The folder token of the web policy's folder patterns (TalleRex.EnterpriseServer.DataBase stores patterns such as "awstats.[DOMAIN_NAME].conf").
        private const string DomainNameToken = "[DOMAIN_NAME]";

        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly Defer<IBackgroundController> _backgroundController;
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IFilesController> _filesController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<ISystemController> _systemController;

        public WebServerController(SecurityContext securityContext, ITaskManager taskManager, IDataProvider dataProvider,
            ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController,
            Defer<IServerController> serverController, Defer<IFilesController> filesController,
            Defer<IUserController> userController, Defer<IOrganizationController> organizationController,
            Defer<IMailHelper> mailHelper, Defer<IBackgroundController> backgroundController,
            Defer<ISystemController> systemController = null)
        {
            _systemController = systemController;
            _securityContext = securityContext;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _apiEnviromentHelper = apiEnviromentHelper;
            _packageController = packageController;
            _serverController = serverController;
            _filesController = filesController;
            _userController = userController;
            _organizationController = organizationController;
            _mailHelper = mailHelper;
            _backgroundController = backgroundController;
        }

        private int ActorId => _securityContext.User.UserId;

        public WebServerProxy GetWebServer(int serviceId)
        {
            return ServiceProviderHelper.Setup(new WebServerProxy(), _apiEnviromentHelper, _serverController.Value, serviceId);
        }

        #region Web sites

        public DataSet GetRawWebSitesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(AgentWebSite), true,
                filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public List<WebSite> GetWebSites(int packageId, bool recursive)
        {
            return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(AgentWebSite), recursive)
                .OfType<WebSite>()
                .ToList();
        }

        /// <summary>The sites of the space itself (not of its sub-spaces).</summary>
        public int GetWebSitesCount(int packageId)
        {
            return GetWebSites(packageId, false).Count;
        }

        public WebSite GetWebSite(int packageId, string siteName)
        {
            var item = _packageController.Value.GetPackageItemByName(packageId, siteName, typeof(AgentWebSite));
            return item == null ? null : GetWebSite(item.Id);
        }

        /// <summary>
        /// The site as its web server holds it, with the item's id, name, space, service and stored folders; the stored
        /// item alone when the server no longer holds it; null when the item is no web site.
        /// </summary>
        public WebSite GetWebSite(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return null;

            var web = GetWebServer(item.ServiceId);
            if (!web.SiteExists(item.Name))
                return item;

            var site = web.GetSite(item.Name);
            if (site == null)
                return item;

            site.Id = item.Id;
            site.Name = item.Name;
            site.PackageId = item.PackageId;
            site.ServiceId = item.ServiceId;
            site.CreatedDate = item.CreatedDate;
            site.StorageSpaceId = item.StorageSpaceId;
            site.ContentPath ??= item.ContentPath;
            site.LogsPath ??= item.LogsPath;
            site.DataPath ??= item.DataPath;
            return site;
        }

        public int AddWebSite(int packageId, string hostName, int domainId, int ipAddressId)
        {
            return AddWebSite(packageId, hostName, domainId, ipAddressId, true, false);
        }

        /// <summary>
        /// Creates the site "hostName.domain" (the domain itself without a host name) on the space's web service, its
        /// content, logs and data folders laid out by the owner's web policy in the space's home folder, records it as
        /// an item of the space bound to the space's IP address (packageAddressId; 0 for the service's shared one),
        /// points the domain at it and adds its DNS records: the given ones, or else the service's global records
        /// unless ignoreGlobalDNSRecords; addInstantAlias points the domain's instant alias at the site too. Returns the
        /// new item's id or the negative code of a failed check.
        /// </summary>
        public int AddWebSite(int packageId, string hostName, int domainId, int packageAddressId, bool addInstantAlias, bool ignoreGlobalDNSRecords, List<DnsRecord> websiteDnsRecords = null)
        {
            var check = _securityContext.CheckAccountAndPackage(packageId);
            if (check < 0) return check;

            var domain = _serverController.Value.GetDomain(domainId);
            if (domain == null)
                throw new InvalidOperationException($"Domain {domainId} does not exist.");

            var siteName = string.IsNullOrEmpty(hostName) ? domain.DomainName : hostName + "." + domain.DomainName;
            if (_packageController.Value.CheckServiceItemExists(siteName, GroupName, typeof(AgentWebSite)))
                throw new InvalidOperationException($"Web site {siteName} already exists.");

            var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);
            if (serviceId == 0)
                throw new InvalidOperationException($"Hosting space {packageId} has no web service.");

            using (_taskManager.StartTask(TaskSource, "ADD", siteName))
            {
                try
                {
                    var package = _packageController.Value.GetPackage(packageId);
                    var webPolicy = _userController.Value.GetUserSettings(package.UserId, UserSettings.WEB_POLICY);

                    var site = new AgentWebSite
                    {
                        Name = siteName,
                        PackageId = packageId,
                        ServiceId = serviceId,
                        ContentPath = GetPolicyFolder(packageId, webPolicy, UserSettings.WEB_POLICY_FOLDERS_ROOT, siteName),
                        LogsPath = GetPolicyFolder(packageId, webPolicy, UserSettings.WEB_POLICY_FOLDERS_LOGS, siteName),
                        DataPath = GetPolicyFolder(packageId, webPolicy, UserSettings.WEB_POLICY_FOLDERS_DATA, siteName)
                    };

                    var web = GetWebServer(serviceId);
                    web.CreateSiteDirectories(site);
                    web.CreateSite(site);

                    var itemId = _packageController.Value.AddPackageItem(site);
                    site.Id = itemId;
                    _taskManager.ItemId = itemId;

                    string siteIp = null;
                    if (packageAddressId > 0)
                    {
                        _serverController.Value.AddItemIPAddress(itemId, packageAddressId);
                        siteIp = _serverController.Value.GetPackageIPAddress(packageAddressId)?.ExternalIP;
                    }

                    PointDomain(domain, itemId, packageId, siteIp, ignoreGlobalDNSRecords, true, websiteDnsRecords);

                    if (addInstantAlias)
                    {
                        var alias = _serverController.Value.GetDomainAlias(packageId, domain.DomainName);
                        var aliasDomain = string.IsNullOrEmpty(alias) ? null : _serverController.Value.GetDomain(alias);
                        if (aliasDomain != null && aliasDomain.DomainId != domain.DomainId)
                            PointDomain(aliasDomain, itemId, packageId, siteIp, ignoreGlobalDNSRecords, true, null);
                    }

                    UpdateSiteBindings(site);

                    return itemId;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// AddWebSite with the settings' arguments; success with no error codes, or the failed check's code (or the
        /// exception) as an error.
        /// </summary>
        public ResultObject AddWebSite(WebSiteAddSettings settings)
        {
            var result = new ResultObject { IsSuccess = false };
            try
            {
                var itemId = AddWebSite(settings.PackageId, settings.HostName, settings.DomainId, settings.PackageAddressId,
                    settings.AddInstantAlias, settings.IgnoreGlobalDNSRecords, settings.WebsiteDnsRecords);
                if (itemId < 0)
                    result.AddError(itemId.ToString());
                else
                    result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.AddError("WEB_SITE_ADD", ex);
            }

            return result;
        }

        /// <summary>AddWebSite(settings) run off the request; the site's task records its outcome.</summary>
        public void AddWebSiteBackground(WebSiteAddSettings settings)
        {
            _backgroundController.Value.Start<IWebServerController>(controller => controller.AddWebSite(settings));
        }

        /// <summary>
        /// Grants the site's identity modify access to its storage space folder and records the folder's storage space
        /// on the site.
        /// </summary>
        public void UpdateSitePermissions(StorageSpaceFolder webSpaceFolder, WebServerProxy web, string siteId, int siteItemId)
        {
            web.GrantWebSiteAccessNTFS(string.IsNullOrEmpty(webSpaceFolder.UncPath) ? webSpaceFolder.Path : webSpaceFolder.UncPath,
                siteId, NTFSPermission.Modify);

            if (GetSiteItem(siteItemId) is { } item && item.StorageSpaceId != webSpaceFolder.StorageSpaceId)
            {
                item.StorageSpaceId = webSpaceFolder.StorageSpaceId;
                _packageController.Value.UpdatePackageItem(item);
            }
        }

        public string RestoreSiteContentFolder(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return null;

            return GetWebServer(item.ServiceId).RestoreSiteContentFolder(item.Name);
        }

        /// <summary>
        /// Updates the site on its web server and its stored folders; the site keeps its name, space and service.
        /// Returns 0, a negative check code, or -1 when the item is no web site.
        /// </summary>
        public int UpdateWebSite(WebSite site)
        {
            if (GetSiteItem(site.Id) is not { } origItem)
                return -1;

            var check = _securityContext.CheckAccountAndPackage(origItem.PackageId);
            if (check < 0) return check;

            using (_taskManager.StartTask(TaskSource, "UPDATE", origItem.Name, site.Id))
            {
                try
                {
                    site.Name = origItem.Name;
                    site.PackageId = origItem.PackageId;
                    site.ServiceId = origItem.ServiceId;

                    GetWebServer(origItem.ServiceId).UpdateSite(ToAgent(site));

                    origItem.ContentPath = site.ContentPath ?? origItem.ContentPath;
                    origItem.LogsPath = site.LogsPath ?? origItem.LogsPath;
                    origItem.DataPath = site.DataPath ?? origItem.DataPath;
                    _packageController.Value.UpdatePackageItem(origItem);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Creates the site again, with its folders, on its web server when the server no longer holds it. Returns 0,
        /// a negative check code, or -1 when the item is no web site.
        /// </summary>
        public int RepairWebSite(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            var check = _securityContext.CheckAccountAndPackage(item.PackageId);
            if (check < 0) return check;

            using (_taskManager.StartTask(TaskSource, "REPAIR", item.Name, siteItemId))
            {
                try
                {
                    var web = GetWebServer(item.ServiceId);
                    if (!web.SiteExists(item.Name))
                    {
                        var site = ToAgent(item);
                        web.CreateSiteDirectories(site);
                        web.CreateSite(site);
                    }

                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public ServerState GetSiteState(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return default;

            return GetWebServer(item.ServiceId).GetSiteState(item.Name);
        }

        public int ChangeSiteState(int siteItemId, ServerState state)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            return ChangeSiteStateChecked(siteItemId, state, false);
        }

        /// <summary>ChangeSiteState for the site owner's own call: the site's space must be active too.</summary>
        public int ChangeSiteStateByUser(int siteItemId, ServerState state)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0) return accountCheck;

            return ChangeSiteStateChecked(siteItemId, state, true);
        }

        public int ChangeAppPoolState(int siteItemId, AppPoolState state)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            using (_taskManager.StartTask(TaskSource, "CHANGE_APP_POOL_STATE", item.Name, siteItemId))
            {
                try
                {
                    GetWebServer(item.ServiceId).ChangeAppPoolState(item.Name, state);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public AppPoolState GetAppPoolState(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return AppPoolState.Unknown;

            return GetWebServer(item.ServiceId).GetAppPoolState(item.Name);
        }

        /// <summary>
        /// Deletes the site from its web server, frees the domains pointing at it (their web DNS records go, sub-domain
        /// pointers are deleted) and its IP addresses, and deletes
        /// the item. Returns 0, a negative check code, or -1 when the item is no web site.
        /// </summary>
        public int DeleteWebSite(int siteItemId)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            using (_taskManager.StartTask(TaskSource, "DELETE", item.Name, siteItemId))
            {
                try
                {
                    var siteIp = GetSiteIP(siteItemId);
                    foreach (var pointer in GetWebSitePointers(siteItemId))
                        UnpointDomain(pointer, item.PackageId, siteIp, true, true);

                    var web = GetWebServer(item.ServiceId);
                    if (web.SiteExists(item.Name))
                        web.DeleteSite(item.Name);

                    _serverController.Value.DeleteItemIPAddresses(siteItemId);
                    _packageController.Value.DeletePackageItem(siteItemId);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Moves the site onto the space's dedicated IP address ipAddressId (a package address id): the site's
        /// addresses and bindings change and, with changeDns, the web records of the domains pointing at it follow.
        /// Returns 0, a negative check code, or -1 when the item is no web site.
        /// </summary>
        public int SwitchWebSiteToDedicatedIP(int siteItemId, int ipAddressId, bool changeDns = true)
        {
            return SwitchWebSiteIP(siteItemId, ipAddressId, changeDns);
        }

        /// <summary>SwitchWebSiteToDedicatedIP onto the web service's shared address (the site keeps no address of its own).</summary>
        public int SwitchWebSiteToSharedIP(int siteItemId, bool changeDns = true)
        {
            return SwitchWebSiteIP(siteItemId, 0, changeDns);
        }

        /// <summary>
        /// The folder the pattern names for the domain in the space's home folder (web site, storage space or, when
        /// isStorageSpace is null, as the space decides); a pattern's [DOMAIN_NAME] token takes the domain name.
        /// </summary>
        public string GetWebFolder(int packageId, string pattern, string domainName, bool? isStorageSpace)
        {
            return _filesController.Value.GetFullPackagePath(packageId, isStorageSpace, FillPattern(pattern, domainName));
        }

        /// <summary>The pattern's folder for the domain under the given UNC (or local) web root.</summary>
        public string GetWebFolder(string webUncPath, string pattern, string domainName)
        {
            return Path.Combine(webUncPath ?? string.Empty, FillPattern(pattern, domainName).TrimStart('\\', '/'));
        }

        public bool WebsiteExists(int packageId, string websiteName)
        {
            return _packageController.Value.GetPackageItemByName(packageId, websiteName, typeof(AgentWebSite)) != null;
        }

        #endregion

        #region Pointers

        /// <summary>The domains of the site's space that point at the site.</summary>
        public List<DomainInfo> GetWebSitePointers(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return new List<DomainInfo>();

            return (_serverController.Value.GetDomains(item.PackageId) ?? new List<DomainInfo>())
                .Where(d => d.WebSiteId == siteItemId)
                .ToList();
        }

        public int AddWebSitePointer(int siteItemId, string hostName, int domainId)
        {
            return AddWebSitePointer(siteItemId, hostName, domainId, true);
        }

        public int AddWebSitePointer(int siteItemId, string hostName, int domainId, bool updateWebSite)
        {
            return AddWebSitePointer(siteItemId, hostName, domainId, updateWebSite, false, false, true);
        }

        /// <summary>
        /// Points the domain at the site. A host name stands for the sub-domain "hostName.domain" of the space, added
        /// when the space lacks it. With changeDns the domain's zone gets the site's records: the given ones, or else
        /// the web service's global records unless ignoreGlobalDNSRecords; rebuild first takes out the records the
        /// service's global records would add. updateWebSite sets the site's bindings on its web server anew. Returns 0, a
        /// negative check code, or -1 when the item is no web site.
        /// </summary>
        public int AddWebSitePointer(int siteItemId, string hostName, int domainId, bool updateWebSite, bool ignoreGlobalDNSRecords, bool rebuild, bool changeDns, List<DnsRecord> websiteDnsRecords = null)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            var domain = _serverController.Value.GetDomain(domainId);
            if (domain == null)
                return -1;

            using (_taskManager.StartTask(TaskSource, "ADD_POINTER", item.Name, siteItemId))
            {
                try
                {
                    if (!string.IsNullOrEmpty(hostName))
                    {
                        var subDomainName = hostName + "." + domain.DomainName;
                        var subDomain = _serverController.Value.GetDomain(subDomainName);
                        if (subDomain == null)
                        {
                            var subDomainId = _serverController.Value.AddDomain(new DomainInfo
                            {
                                PackageId = item.PackageId,
                                DomainName = subDomainName,
                                ZoneItemId = domain.ZoneItemId,
                                HostingAllowed = false,
                                IsSubDomain = true,
                                IsDomainPointer = true
                            });
                            if (subDomainId < 0) return subDomainId;
                            subDomain = _serverController.Value.GetDomain(subDomainId);
                        }

                        domain = subDomain;
                    }

                    var siteIp = GetSiteIP(siteItemId);
                    if (changeDns && rebuild)
                        _serverController.Value.RemoveServiceDNSRecords(item.PackageId, GroupName, domain, siteIp, false);

                    PointDomain(domain, siteItemId, item.PackageId, siteIp, ignoreGlobalDNSRecords, changeDns, websiteDnsRecords);

                    if (updateWebSite)
                        UpdateSiteBindings(item);

                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public int DeleteWebSitePointer(int siteItemId, int domainId)
        {
            return DeleteWebSitePointer(siteItemId, domainId, true, false, true, true);
        }

        /// <summary>
        /// Takes the domain off the site: with changeDns its zone loses the web service's records, with
        /// deleteDomainsRecord a sub-domain pointer's domain record goes too; updateWebSite sets the site's bindings on
        /// its web server anew. Returns 0, a negative check code, or -1 when the item is no web site or the domain does not
        /// point at it.
        /// </summary>
        public int DeleteWebSitePointer(int siteItemId, int domainId, bool updateWebSite, bool ignoreGlobalDNSRecords, bool deleteDomainsRecord, bool changeDns)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            var domain = _serverController.Value.GetDomain(domainId);
            if (domain == null || domain.WebSiteId != siteItemId)
                return -1;

            using (_taskManager.StartTask(TaskSource, "DELETE_POINTER", item.Name, siteItemId))
            {
                try
                {
                    UnpointDomain(domain, item.PackageId, GetSiteIP(siteItemId), !ignoreGlobalDNSRecords && changeDns, deleteDomainsRecord);

                    if (updateWebSite)
                        UpdateSiteBindings(item);

                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion

        #region Virtual directories

        public List<WebVirtualDirectory> GetVirtualDirectories(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return new List<WebVirtualDirectory>();

            return (GetWebServer(item.ServiceId).GetVirtualDirectories(item.Name) ?? new WebVirtualDirectory[0]).ToList();
        }

        public WebVirtualDirectory GetVirtualDirectory(int siteItemId, string vdirName)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return null;

            return GetWebServer(item.ServiceId).GetVirtualDirectory(item.Name, vdirName);
        }

        /// <summary>
        /// Creates the virtual directory on the site, its content folder (vdirPath) taken in the space's home folder.
        /// Returns 0, a negative check code, or -1 when the item is no web site or the site already has the directory.
        /// </summary>
        public int AddVirtualDirectory(int siteItemId, string vdirName, string vdirPath)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            var check = _securityContext.CheckAccountAndPackage(item.PackageId);
            if (check < 0) return check;

            var web = GetWebServer(item.ServiceId);
            if (web.VirtualDirectoryExists(item.Name, vdirName))
                return -1;

            using (_taskManager.StartTask(TaskSource, "ADD_VDIR", vdirName, siteItemId))
            {
                try
                {
                    web.CreateVirtualDirectory(item.Name, new WebVirtualDirectory
                    {
                        Name = vdirName,
                        ContentPath = _filesController.Value.GetFullPackagePath(item.PackageId, vdirPath ?? string.Empty)
                    });
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public int UpdateVirtualDirectory(int siteItemId, WebVirtualDirectory vdir)
        {
            return SiteCall(siteItemId, "UPDATE_VDIR", vdir?.Name, (web, siteId) => web.UpdateVirtualDirectory(siteId, vdir));
        }

        public int DeleteVirtualDirectory(int siteItemId, string vdirName)
        {
            return SiteCall(siteItemId, "DELETE_VDIR", vdirName, (web, siteId) => web.DeleteVirtualDirectory(siteId, vdirName));
        }

        #endregion

        #region Secured folders

        public int InstallSecuredFolders(int siteItemId)
        {
            return SiteCall(siteItemId, "INSTALL_SECURED_FOLDERS", null, (web, siteId) => web.InstallSecuredFolders(siteId));
        }

        public int UninstallSecuredFolders(int siteItemId)
        {
            return SiteCall(siteItemId, "UNINSTALL_SECURED_FOLDERS", null, (web, siteId) => web.UninstallSecuredFolders(siteId));
        }

        public WebFolder[] GetFolders(int siteItemId)
        {
            return SiteRead(siteItemId, (web, siteId) => web.GetFolders(siteId)) ?? new WebFolder[0];
        }

        public WebFolder GetFolder(int siteItemId, string folderPath)
        {
            return SiteRead(siteItemId, (web, siteId) => web.GetFolder(siteId, folderPath));
        }

        public int UpdateFolder(int siteItemId, WebFolder folder)
        {
            return SiteCall(siteItemId, "UPDATE_SECURED_FOLDER", null, (web, siteId) => web.UpdateFolder(siteId, folder));
        }

        public int DeleteFolder(int siteItemId, string folderPath)
        {
            return SiteCall(siteItemId, "DELETE_SECURED_FOLDER", folderPath, (web, siteId) => web.DeleteFolder(siteId, folderPath));
        }

        public WebUser[] GetUsers(int siteItemId)
        {
            return SiteRead(siteItemId, (web, siteId) => web.GetUsers(siteId)) ?? new WebUser[0];
        }

        public WebUser GetUser(int siteItemId, string userName)
        {
            return SiteRead(siteItemId, (web, siteId) => web.GetUser(siteId, userName));
        }

        public int UpdateUser(int siteItemId, WebUser user)
        {
            return SiteCall(siteItemId, "UPDATE_SECURED_USER", null, (web, siteId) => web.UpdateUser(siteId, user));
        }

        public int DeleteUser(int siteItemId, string userName)
        {
            return SiteCall(siteItemId, "DELETE_SECURED_USER", userName, (web, siteId) => web.DeleteUser(siteId, userName));
        }

        public WebGroup[] GetGroups(int siteItemId)
        {
            return SiteRead(siteItemId, (web, siteId) => web.GetGroups(siteId)) ?? new WebGroup[0];
        }

        public WebGroup GetGroup(int siteItemId, string groupName)
        {
            return SiteRead(siteItemId, (web, siteId) => web.GetGroup(siteId, groupName));
        }

        public int UpdateGroup(int siteItemId, WebGroup group)
        {
            return SiteCall(siteItemId, "UPDATE_SECURED_GROUP", null, (web, siteId) => web.UpdateGroup(siteId, group));
        }

        public int DeleteGroup(int siteItemId, string groupName)
        {
            return SiteCall(siteItemId, "DELETE_SECURED_GROUP", groupName, (web, siteId) => web.DeleteGroup(siteId, groupName));
        }

        #endregion

        #region Shared SSL folders

        public DataSet GetRawSSLFoldersPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(SharedSSLFolder), true,
                filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public List<SharedSSLFolder> GetSharedSSLFolders(int packageId, bool recursive)
        {
            return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(SharedSSLFolder), recursive)
                .OfType<SharedSSLFolder>()
                .ToList();
        }

        public SharedSSLFolder GetSharedSSLFolder(int itemId)
        {
            return _packageController.Value.GetPackageItem(itemId) as SharedSSLFolder;
        }

        /// <summary>
        /// Creates the virtual directory vdirName on the shared SSL site sslDomain of the space's web service, its
        /// content folder (vdirPath) in the space's home folder, and records it as the space's item
        /// "sslDomain/vdirName". Returns the new item's id or the negative code of a failed check.
        /// </summary>
        public int AddSharedSSLFolder(int packageId, string sslDomain, int webSiteId, string vdirName, string vdirPath)
        {
            var check = _securityContext.CheckAccountAndPackage(packageId);
            if (check < 0) return check;

            var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);
            if (serviceId == 0)
                throw new InvalidOperationException($"Hosting space {packageId} has no web service.");

            var itemName = sslDomain + "/" + vdirName;
            using (_taskManager.StartTask(TaskSource, "ADD_SSL_FOLDER", itemName))
            {
                try
                {
                    var web = GetWebServer(serviceId);
                    var sslSiteId = web.GetSiteId(sslDomain);
                    web.CreateVirtualDirectory(sslSiteId, new WebVirtualDirectory
                    {
                        Name = vdirName,
                        ContentPath = _filesController.Value.GetFullPackagePath(packageId, vdirPath ?? string.Empty)
                    });

                    var itemId = _packageController.Value.AddPackageItem(new SharedSSLFolder
                    {
                        Name = itemName,
                        PackageId = packageId,
                        ServiceId = serviceId,
                        ContentPath = vdirPath
                    });
                    _taskManager.ItemId = itemId;
                    return itemId;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Points the folder's virtual directory on its shared SSL site at the given folder of the space. Returns 0, a
        /// negative check code, or -1 when the item is no shared SSL folder.
        /// </summary>
        public int UpdateSharedSSLFolder(SharedSSLFolder vdir)
        {
            if (GetSharedSSLFolder(vdir.Id) is not { } item)
                return -1;

            var check = _securityContext.CheckAccountAndPackage(item.PackageId);
            if (check < 0) return check;

            using (_taskManager.StartTask(TaskSource, "UPDATE_SSL_FOLDER", item.Name, item.Id))
            {
                try
                {
                    var separator = item.Name.IndexOf('/');
                    if (separator > 0)
                    {
                        var web = GetWebServer(item.ServiceId);
                        web.UpdateVirtualDirectory(web.GetSiteId(item.Name.Substring(0, separator)), new WebVirtualDirectory
                        {
                            Name = item.Name.Substring(separator + 1),
                            ContentPath = _filesController.Value.GetFullPackagePath(item.PackageId, vdir.ContentPath ?? string.Empty)
                        });
                    }

                    item.ContentPath = vdir.ContentPath;
                    _packageController.Value.UpdatePackageItem(item);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Deletes the folder's virtual directory from its shared SSL site and the item. Returns 0, a negative check
        /// code, or -1 when the item is no shared SSL folder.
        /// </summary>
        public int DeleteSharedSSLFolder(int itemId)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (GetSharedSSLFolder(itemId) is not { } item)
                return -1;

            using (_taskManager.StartTask(TaskSource, "DELETE_SSL_FOLDER", item.Name, itemId))
            {
                try
                {
                    var separator = item.Name.IndexOf('/');
                    if (separator > 0)
                    {
                        var web = GetWebServer(item.ServiceId);
                        var sslSiteId = web.GetSiteId(item.Name.Substring(0, separator));
                        var vdirName = item.Name.Substring(separator + 1);
                        if (web.VirtualDirectoryExists(sslSiteId, vdirName))
                            web.DeleteVirtualDirectory(sslSiteId, vdirName);
                    }

                    _packageController.Value.DeletePackageItem(itemId);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion

        #region Web Management and Web Deploy access

        /// <summary>
        /// Gives the account Web Management (remote IIS Manager) access to the site, the password first checked against
        /// the web server's complexity rules, and keeps the account on the site.
        /// </summary>
        public ResultObject GrantWebManagementAccess(int siteItemId, string accountName, string accountPassword)
        {
            return AccountCall(siteItemId, "GRANT_WEB_MANAGEMENT_ACCESS", accountPassword, (web, item) =>
            {
                web.GrantWebManagementAccess(item.Name, accountName, accountPassword);
                item.WebManagementAccessAccount = accountName;
                _packageController.Value.UpdatePackageItem(item);
            });
        }

        public void RevokeWebManagementAccess(int siteItemId)
        {
            AccountCall(siteItemId, "REVOKE_WEB_MANAGEMENT_ACCESS", null, (web, item) =>
            {
                if (string.IsNullOrEmpty(item.WebManagementAccessAccount))
                    return;

                web.RevokeWebManagementAccess(item.Name, item.WebManagementAccessAccount);
                item.WebManagementAccessAccount = null;
                _packageController.Value.UpdatePackageItem(item);
            });
        }

        public ResultObject ChangeWebManagementAccessPassword(int siteItemId, string accountPassword)
        {
            return AccountCall(siteItemId, "CHANGE_WEB_MANAGEMENT_ACCESS_PASSWORD", accountPassword, (web, item) =>
            {
                if (string.IsNullOrEmpty(item.WebManagementAccessAccount))
                    throw new InvalidOperationException($"Web site {item.Name} has no Web Management account.");

                web.ChangeWebManagementAccessPassword(item.WebManagementAccessAccount, accountPassword);
            });
        }

        /// <summary>
        /// Gives the account Web Deploy publishing access to the site, the password first checked against the web
        /// server's complexity rules, and keeps the account on the site.
        /// </summary>
        public ResultObject GrantWebDeployPublishingAccess(int siteItemId, string accountName, string accountPassword)
        {
            return AccountCall(siteItemId, "GRANT_WEB_DEPLOY_PUBLISHING_ACCESS", accountPassword, (web, item) =>
            {
                web.GrantWebDeployPublishingAccess(item.Name, accountName, accountPassword);
                item.WebDeployPublishingAccount = accountName;
                _packageController.Value.UpdatePackageItem(item);
            });
        }

        public void RevokeWebDeployPublishingAccess(int siteItemId)
        {
            AccountCall(siteItemId, "REVOKE_WEB_DEPLOY_PUBLISHING_ACCESS", null, (web, item) =>
            {
                if (string.IsNullOrEmpty(item.WebDeployPublishingAccount))
                    return;

                web.RevokeWebDeployPublishingAccess(item.Name, item.WebDeployPublishingAccount);
                item.WebDeployPublishingAccount = null;
                _packageController.Value.UpdatePackageItem(item);
            });
        }

        /// <summary>The publishing account is a Web Management user of the web server; its password changes there.</summary>
        public ResultObject ChangeWebDeployPublishingPassword(int siteItemId, string newAccountPassword)
        {
            return AccountCall(siteItemId, "CHANGE_WEB_DEPLOY_PUBLISHING_PASSWORD", newAccountPassword, (web, item) =>
            {
                if (string.IsNullOrEmpty(item.WebDeployPublishingAccount))
                    throw new InvalidOperationException($"Web site {item.Name} has no Web Deploy publishing account.");

                web.ChangeWebManagementAccessPassword(item.WebDeployPublishingAccount, newAccountPassword);
            });
        }

        #endregion

        #region Notifications

        /// <summary>The site's letter (templateName) to the calling user.</summary>
        public void SendCustomerNotification(string siteName, List<string> errorMessages, List<string> infoMessages, string taskName, string templateName)
        {
            SendNotification(_securityContext.User.UserId, siteName, errorMessages, infoMessages, taskName, templateName);
        }

        /// <summary>The site's letter (templateName) to the platform administrator.</summary>
        public void SendAdminNotification(string siteName, List<string> errorMessages, List<string> infoMessages, string taskName, string templateName)
        {
            SendNotification(SecurityContext.AdminId, siteName, errorMessages, infoMessages, taskName, templateName);
        }

        /// <summary>
        /// Sends the user's mail template templateName, when enabled, filled with the site's name, errors and
        /// information lines, to each of the user's addresses, as the user's task taskName.
        /// </summary>
        public void SendNotification(int userId, string siteName, List<string> errorMessages, List<string> infoMessages, string taskName, string templateName)
        {
            using (_taskManager.StartTask(TaskSource, taskName, siteName))
            {
                try
                {
                    var user = _userController.Value.GetUserInternally(userId);
                    if (user == null || string.IsNullOrEmpty(user.Email))
                        return;

                    var template = _userController.Value.GetMailTemplate(userId, templateName);
                    if (template == null || !template.Enable)
                        return;

                    var separator = user.HtmlMail ? "<br/>" : Environment.NewLine;
                    var letter = new WebSiteNotificationLetter
                    {
                        SiteName = siteName,
                        ErrorResult = string.Join(separator, errorMessages ?? new List<string>()),
                        Info = string.Join(separator, infoMessages ?? new List<string>())
                    };
                    var items = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                    var subject = _packageController.Value.EvaluateTemplate(template.Subject, items);
                    var body = _packageController.Value.EvaluateTemplate(user.HtmlMail ? template.HtmlBody : template.TextBody, items);
                    var css = _userController.Value.GetUserGlobalMailCSSSettings(userId);

                    foreach (var to in user.Email.Split(';').Select(m => m.Trim()).Where(m => m.Length > 0))
                    {
                        _taskManager.WriteParameter("to", to);
                        _mailHelper.Value.SendMessage(template.From, to, template.CC, subject, body, css, template.Priority, user.HtmlMail);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        #endregion

        #region Import/backup

        /// <summary>Sites on the space's web service that no web site item of that service holds.</summary>
        public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);
            if (serviceId == 0 || itemType != typeof(AgentWebSite))
                return new List<string>();

            return (GetWebServer(serviceId).GetSites() ?? new string[0])
                .Where(name => !_packageController.Value.CheckServiceItemExists(serviceId, name, typeof(AgentWebSite)))
                .ToList();
        }

        /// <summary>Records a site that the space's web service already holds as an item of the space.</summary>
        public void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);
            if (serviceId == 0 || itemType != typeof(AgentWebSite))
                return;

            var web = GetWebServer(serviceId);
            if (!web.SiteExists(itemName))
                return;

            var site = web.GetSite(itemName) ?? new AgentWebSite();
            site.Name = itemName;
            site.PackageId = packageId;
            site.ServiceId = serviceId;
            _packageController.Value.AddPackageItem(site);
        }

        /// <summary>Writes the site as its web server holds it (the stored item when it does not) into the backup.</summary>
        public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group)
        {
            if (item is WebSite site)
            {
                var web = GetWebServer(item.ServiceId);
                var serverSite = web.SiteExists(item.Name) ? web.GetSite(item.Name) : null;
                ServiceItemBackup.Write(writer, serverSite ?? ToAgent(site));
            }
            else if (item is SharedSSLFolder)
            {
                ServiceItemBackup.Write(writer, item);
            }

            return 0;
        }

        /// <summary>
        /// Creates a site from its backup on the web service when the service lacks it, and the space's item when the
        /// space has none of that name.
        /// </summary>
        public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
        {
            if (itemType == typeof(AgentWebSite) && ServiceItemBackup.Read<AgentWebSite>(itemNode) is { } site)
            {
                site.Name = itemName;
                site.PackageId = packageId;
                site.ServiceId = serviceId;

                var web = GetWebServer(serviceId);
                if (!web.SiteExists(itemName))
                {
                    web.CreateSiteDirectories(site);
                    web.CreateSite(site);
                }

                if (_packageController.Value.GetPackageItemByName(packageId, itemName, typeof(AgentWebSite)) == null)
                    _packageController.Value.AddPackageItem(site);
            }
            else if (itemType == typeof(SharedSSLFolder) && ServiceItemBackup.Read<SharedSSLFolder>(itemNode) is { } folder
                && _packageController.Value.GetPackageItemByName(packageId, itemName, typeof(SharedSSLFolder)) == null)
            {
                folder.Name = itemName;
                folder.PackageId = packageId;
                folder.ServiceId = serviceId;
                _packageController.Value.AddPackageItem(folder);
            }

            return 0;
        }

        #endregion

        #region SSL certificates

        public List<SSLCertificate> GetPendingCertificates(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return new List<SSLCertificate>();

            return ObjectUtils.CreateListFromDataSet<SSLCertificate>(_dataProvider.GetPendingCertificates(ActorId, item.PackageId, siteItemId, false));
        }

        public SSLCertificate GetSslCertificateById(int iD)
        {
            using var reader = _dataProvider.GetSSLCertificateByID(ActorId, iD);
            return reader.FillObjectFromDataReader<SSLCertificate>();
        }

        public int CheckSSL(int siteID, bool renewal)
        {
            return _dataProvider.CheckSSL(siteID, renewal);
        }

        public SSLCertificate GetSiteCert(int siteid)
        {
            using var reader = _dataProvider.GetSiteCert(ActorId, siteid);
            return reader.FillObjectFromDataReader<SSLCertificate>();
        }

        public List<SSLCertificate> GetCertificatesForSite(int siteId)
        {
            if (GetSiteItem(siteId) is not { } item)
                return new List<SSLCertificate>();

            return ObjectUtils.CreateListFromDataSet<SSLCertificate>(_dataProvider.GetCertificatesForSite(ActorId, item.PackageId, siteId));
        }

        /// <summary>The certificate of the site's web server with that serial number, as a password-protected pfx.</summary>
        public byte[] ExportCertificate(int siteId, string serialNumber, string password)
        {
            if (GetSiteItem(siteId) is not { } item)
                return null;

            return GetWebServer(item.ServiceId).ExportCertificate(serialNumber, password);
        }

        /// <summary>Success when the site's web server has a certificate bound to the site.</summary>
        public ResultObject CheckCertificate(int siteId)
        {
            var result = new ResultObject { IsSuccess = false };
            if (GetSiteItem(siteId) is not { } item)
                return result;

            result.IsSuccess = GetWebServer(item.ServiceId).CheckCertificate(ToAgent(item));
            return result;
        }

        /// <summary>Deletes the site's pending certificate request (csrID) from the space's certificates.</summary>
        public ResultObject DeleteCertificateRequest(int siteId, int csrID)
        {
            var result = new ResultObject { IsSuccess = false };
            if (GetSiteItem(siteId) is not { } item)
                return result;

            _dataProvider.DeleteCertificate(ActorId, item.PackageId, csrID);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// Has the site's web server make the certificate signing request (a renewal one for a renewal) and records
        /// the pending request for the site; the certificate comes back with its CSR and the request's id.
        /// </summary>
        public SSLCertificate CertificateRequest(SSLCertificate certificate, int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return null;

            var web = GetWebServer(item.ServiceId);
            var agentCertificate = ToAgent(certificate);
            agentCertificate.SiteID = siteItemId;
            var request = certificate.IsRenewal ? web.GenerateRenewalCSR(agentCertificate) : web.GenerateCSR(agentCertificate);

            request.Id = _dataProvider.AddSSLRequest(ActorId, item.PackageId, siteItemId, GetOwnerId(item), request.FriendlyName,
                request.Hostname, request.CSR, request.CSRLength, request.DistinguishedName, request.IsRenewal, request.PreviousId);
            return request;
        }

        /// <summary>
        /// Installs the issued certificate of a pending request on the site and completes the request with the
        /// installed certificate's fields.
        /// </summary>
        public ResultObject InstallCertificate(SSLCertificate certificate, int siteItemId)
        {
            var result = new ResultObject { IsSuccess = false };
            if (GetSiteItem(siteItemId) is not { } item)
                return result;

            var installed = GetWebServer(item.ServiceId).InstallCertificate(ToAgent(certificate), ToAgent(item));
            if (installed == null)
                return result;

            _dataProvider.CompleteSSLRequest(ActorId, item.PackageId, certificate.Id, installed.Certificate, installed.DistinguishedName,
                installed.SerialNumber, installed.Hash, installed.ValidFrom, installed.ExpiryDate);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>Installs the pfx on the site and records its certificate for the site.</summary>
        public ResultObject InstallPfx(byte[] pfx, int siteItemId, string password, bool isLetsEncryptCertificate = false)
        {
            var result = new ResultObject { IsSuccess = false };
            if (GetSiteItem(siteItemId) is not { } item)
                return result;

            var installed = GetWebServer(item.ServiceId).InstallPFX(pfx, password, ToAgent(item));
            if (installed == null)
                return result;

            AddInstalledCertificate(item, installed, isLetsEncryptCertificate);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>Records for the site the certificate its web server has bound to it.</summary>
        public ResultObject ImportCertificate(int siteId)
        {
            var result = new ResultObject { IsSuccess = false };
            if (GetSiteItem(siteId) is not { } item)
                return result;

            var imported = GetWebServer(item.ServiceId).ImportCertificate(ToAgent(item));
            if (imported == null)
                return result;

            AddInstalledCertificate(item, imported, false);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>Removes the certificate from the site's web server and, when that succeeds, from the site's certificates.</summary>
        public ResultObject DeleteCertificate(int siteId, SSLCertificate certificate)
        {
            var result = new ResultObject { IsSuccess = false };
            if (GetSiteItem(siteId) is not { } item)
                return result;

            var serverResult = GetWebServer(item.ServiceId).DeleteCertificate(ToAgent(certificate), ToAgent(item));
            result.IsSuccess = serverResult != null && serverResult.IsSuccess;
            if (serverResult?.ErrorCodes != null)
                result.ErrorCodes.AddRange(serverResult.ErrorCodes);

            if (result.IsSuccess)
                _dataProvider.DeleteCertificate(ActorId, item.PackageId, certificate.Id);
            return result;
        }

        /// <summary>True when the virus scan of the site's content folder finds a virus.</summary>
        public bool IsSiteInfected(int siteId)
        {
            if (GetSiteItem(siteId) is not { } item)
                return false;

            var web = GetWebServer(item.ServiceId);
            var contentPath = item.ContentPath ?? web.GetSite(item.Name)?.ContentPath;
            if (string.IsNullOrEmpty(contentPath))
                return false;

            return web.ScanSite(contentPath)?.Result == TalleRex.Providers.Web.ClamScanResults.VirusDetected;
        }

        #endregion

        #region Policies

        public UserSettings GetFtpPolicy(int userId)
        {
            return _userController.Value.GetUserSettings(userId, UserSettings.FTP_POLICY);
        }

        public UserSettings GetWebPolicy(int userId)
        {
            return _userController.Value.GetUserSettings(userId, UserSettings.WEB_POLICY);
        }

        /// <summary>The major version of the web server (IIS) the service runs on.</summary>
        public int GetInstalledIisVersion(int serviceId)
        {
            return GetWebServer(serviceId).HostVersion()?.Major ?? 0;
        }

        #endregion

        #region Members the server agent or the models give nothing for

        // The server agent's WebServer service (TalleRex.CoreEsToServerProxy proxy, TalleRex.Providers.WebServices/TalleRex.Server) has no call for IP security, WordPress,
        // PHP versions/handlers, HSTS, certificate revocation, portal (IIS site) discovery or provider migration, and
        // their models (WebIpSecurityAddress, IpSecureFolder, WordpressInstallSettings, PhpVersion, WebSiteHSTSSetting,
        // PortalLetsEncryptInstallStatus) hold no members: these members throw.
        private static NotSupportedException NoAgentCall(string what)
        {
            return new NotSupportedException($"The web server's agent service has no {what} call.");
        }

        private static ResultObject NoAgentCallResult(string what)
        {
            var result = new ResultObject { IsSuccess = false };
            result.AddError($"The web server's agent service has no {what} call.");
            return result;
        }

        public global::System.Threading.Tasks.Task<WebIpSecurityAddress[]> GetIpSecurityForWordPress(int websiteId) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task AddIpSecurityForWordPress(int websiteId, WebIpSecurityAddress ipSecurityAddress) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task RemoveIpSecurityForWordPress(int websiteId, WebIpSecurityAddress ipSecurityAddress) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task<IpSecureFolder[]> GetAllIpSecureFolders(int siteItemId) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task<WebIpSecurityAddress[]> GetIpSecurityForLocation(int websiteId, string location) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task AddIpSecurityForLocation(int websiteId, string location, WebIpSecurityAddress ipSecurityAddress) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task AddIpSecurityRangeForLocation(int websiteId, string location, WebIpSecurityAddress[] ipSecurityAddresses) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task RemoveIpSecurityForLocation(int websiteId, string location, WebIpSecurityAddress ipSecurityAddress) => throw NoAgentCall("IP security");

        public global::System.Threading.Tasks.Task RemoveAllIpSecurityFromLocation(int websiteId, string location) => throw NoAgentCall("IP security");

        public ResultObject InstallWordpress(int siteItemId, WordpressInstallSettings settings) => NoAgentCallResult("WordPress");

        public void InstallWordpressBackground(int siteItemId, WordpressInstallSettings settings) => throw NoAgentCall("WordPress");

        public WordpressInfo GetWordpressInfo(int siteItemId) => throw NoAgentCall("WordPress");

        public WordpressUpdatePluginResult[] UpdateWordpressPlugin(int siteItemId, string pluginName) => throw NoAgentCall("WordPress");

        /// <summary>
        /// The folders below the site's content folder that hold a wp-config.php (a WordPress install), relative to the
        /// content folder ("" for the content folder itself), found through the space's OS service (WordPress keeps its
        /// configuration in wp-config.php at its install folder).
        /// </summary>
        public string[] GetWordpressInstallFolders(int siteItemId)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return new string[0];

            var contentPath = item.ContentPath ?? GetWebServer(item.ServiceId).GetSite(item.Name)?.ContentPath;
            if (string.IsNullOrEmpty(contentPath))
                return new string[0];

            var os = ServiceProviderHelper.Setup(new OperatingSystemProxy(), _apiEnviromentHelper, _serverController.Value,
                _packageController.Value.GetPackageServiceId(item.PackageId, "OS"));
            return (os.GetFilesRecursiveByPattern(contentPath, string.Empty, "wp-config.php") ?? new TalleRex.Providers.Base.OS.SystemFile[0])
                .Where(f => !f.IsDirectory && !string.IsNullOrEmpty(f.Name))
                .Select(f =>
                {
                    var name = f.Name.Replace('/', '\\');
                    var index = name.LastIndexOf('\\');
                    return index < 0 ? string.Empty : name.Substring(0, index);
                })
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        public PhpVersion[] GetAllPhpVersions() => throw NoAgentCall("PHP version");

        public PhpVersion[] GetPhpExe(int siteItemId) => throw NoAgentCall("PHP version");

        public PhpVersion[] GetAllPhpExe(int serverId) => throw NoAgentCall("PHP version");

        public void SetActivePhpHandler(int siteItemId, string phpPath) => throw NoAgentCall("PHP handler");

        public WebSiteHSTSSetting GetHSTSSettings(int siteItemId) => throw NoAgentCall("HSTS");

        public void SetHSTSSettings(int siteItemId, WebSiteHSTSSetting settings) => throw NoAgentCall("HSTS");

        public void SetDestinationServiceHSTSSettings(int siteId, int destinationServiceId) => throw NoAgentCall("HSTS");

        public ResultObject RevokeLetsEncryptCertificate(SSLCertificate certificate) => NoAgentCallResult("certificate revocation");

        public ResultObject MigrateWebServerProvider(int serviceId) => NoAgentCallResult("provider migration");

        public List<TalleRex.EnterpriseServer.Base.Common.PortalDiscoveryResult> DiscoverPortalInstances(string iisSiteName) => throw NoAgentCall("portal discovery");

        public LetsEncryptResult InstallPortalLetsEncrypt(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort) => throw NoAgentCall("portal certificate");

        public void StartPortalLetsEncryptBackground(int serviceId, string iisSiteName, string primaryHost, string[] sans, string email, int httpsPort) => throw NoAgentCall("portal certificate");

        public PortalLetsEncryptInstallStatus GetPortalLetsEncryptInstallStatus(int serviceId, string iisSiteName) => throw NoAgentCall("portal certificate");

        public ResultObject SaveWebDeployPublishingProfile(int siteItemId, int[] serviceItemIds) => NoAgentCallResult("publishing profile");

        public BytesResult GetWebDeployPublishingProfile(int siteItemId)
        {
            var result = new BytesResult { IsSuccess = false };
            result.AddError("The web server's agent service has no publishing profile call.");
            return result;
        }

        public KeyValue[] GetWebAppPoolSettings(int packageId) => throw NoAgentCall("application pool settings");

        public KeyValue[] GetWebAppPoolSettingsBySite(int siteItemId) => throw NoAgentCall("application pool settings");

        public string GetAppPoolUsername(string appPoolName) => throw NoAgentCall("application pool account");

        public void ResetAppPoolCpuLimits(int userId) => throw new NotSupportedException("Application pool CPU limits cannot be reset: WebSite carries no CPU limit for the agent to apply.");

        /// <summary>The domains shared SSL folders can be made under: the system setting WebServerSettings/SharedSSLDomains (separated by commas or semicolons).</summary>
        public List<string> GetSharedSSLDomains(int packageId)
            => (_systemController.Value.GetSystemSettings(SystemSettings.WEB_SERVER_SETTINGS)?[SystemSettings.WEB_SERVER_SHARED_SSL_DOMAINS] ?? string.Empty)
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

        public string GetWebUsersOU(int packageId) => throw new NotSupportedException("No setting names the web users' OU.");

        public UserSettings CorrectWebPathPolicy(UserSettings webPolicy) => throw new NotSupportedException("No rule says how the web folder policy is corrected.");

        #endregion

        #region Let's Encrypt, host names

        /// <summary>
        /// Installs a Let's Encrypt certificate for the host name (and SANs) on the site through its web server, with the
        /// space owner's e-mail and no vault profile (nothing names one), then records the certificate the server has
        /// bound to the site as a Let's Encrypt one. The value lists the names certified.
        /// </summary>
        public StringArrayResultObject InstallLetsEncryptCertificate(int siteId, string hostName, string[] SANs)
        {
            var result = new StringArrayResultObject { IsSuccess = false };
            if (GetSiteItem(siteId) is not { } item)
                return result;

            var web = GetWebServer(item.ServiceId);
            var email = _userController.Value.GetUser(GetOwnerId(item))?.Email;
            var serverResult = web.InstallLetsEncryptCertificate(ToAgent(item), hostName, SANs ?? new string[0], null, email);
            if (serverResult?.ErrorCodes != null)
                result.ErrorCodes.AddRange(serverResult.ErrorCodes);
            if (serverResult == null || !serverResult.IsSuccess)
                return result;

            if (web.ImportCertificate(ToAgent(item)) is { } installed)
                AddInstalledCertificate(item, installed, true);

            result.IsSuccess = true;
            result.Value = new[] { hostName }.Concat(SANs ?? new string[0]).ToArray();
            return result;
        }

        /// <summary>A new Let's Encrypt certificate for the certificate's site, host name and SANs (its SAN, comma separated).</summary>
        public StringArrayResultObject RenewLetsEncryptCertificate(SSLCertificate certificate)
        {
            var sans = (certificate.SAN ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => n.Trim())
                .Where(n => n.Length > 0 && !string.Equals(n, certificate.Hostname, StringComparison.OrdinalIgnoreCase))
                .ToArray();
            return InstallLetsEncryptCertificate(certificate.SiteID, certificate.Hostname, sans);
        }

        /// <summary>As above, unless the site's application pool is not started (then nothing is renewed).</summary>
        public StringArrayResultObject RenewLetsEncryptCertificate(SSLCertificate certificate, out bool siteNotStarted)
        {
            siteNotStarted = GetAppPoolState(certificate.SiteID) != AppPoolState.Started;
            if (siteNotStarted)
                return new StringArrayResultObject { IsSuccess = false };

            return RenewLetsEncryptCertificate(certificate);
        }

        /// <summary>
        /// Success when one of the site's certificates is for the domain (its host name or a SAN) and the site's web
        /// server has a certificate bound to the site.
        /// </summary>
        public ResultObject CheckSSLForDomain(string domain, int siteID)
        {
            var hasCertificate = GetCertificatesForSite(siteID).Any(c => string.Equals(c.Hostname, domain, StringComparison.OrdinalIgnoreCase)
                || (c.SAN ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Any(n => string.Equals(n.Trim(), domain, StringComparison.OrdinalIgnoreCase)));
            if (!hasCertificate)
                return new ResultObject { IsSuccess = false };

            return CheckCertificate(siteID);
        }

        /// <summary>The site's public host name: the domain it is named by.</summary>
        public string GetPublicHostname(int siteId)
        {
            return GetSiteItem(siteId)?.Name;
        }

        /// <summary>
        /// The site name, followed (when the web policy's AddRandomDomainString is set) by a random string of eight
        /// lower-case letters and digits, so the name stays a valid host label.
        /// </summary>
        public string GetRandDomainName(string siteName, UserSettings webPolicy)
        {
            if (!bool.TryParse(webPolicy?["AddRandomDomainString"], out var addRandom) || !addRandom)
                return siteName;

            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            var random = new string(Enumerable.Range(0, 8).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
            return siteName + "-" + random;
        }

        /// <summary>
        /// Makes the host names the site's web server binds, and that are no pointer of the site yet, pointers of the
        /// site: a domain of the space by that name, else a host of a domain of the space (the sub-domain is added).
        /// DNS is left as it is (the names already resolve). Returns 0, or the first failing code.
        /// </summary>
        public int ImporHostHeader(int userId, int packageId, int siteId)
        {
            if (GetSiteItem(siteId) is not { } item)
                return -1;

            var pointers = new HashSet<string>(GetWebSitePointers(siteId).Select(d => d.DomainName), StringComparer.OrdinalIgnoreCase);
            var domains = _serverController.Value.GetDomains(packageId) ?? new List<DomainInfo>();
            var hosts = (GetWebServer(item.ServiceId).GetSiteBindings(item.Name) ?? new ServerBinding[0])
                .Select(b => b.Host)
                .Where(h => !string.IsNullOrEmpty(h) && !pointers.Contains(h))
                .Distinct(StringComparer.OrdinalIgnoreCase);

            foreach (var host in hosts)
            {
                var result = 0;
                if (domains.FirstOrDefault(d => string.Equals(d.DomainName, host, StringComparison.OrdinalIgnoreCase)) is { } domain)
                {
                    result = AddWebSitePointer(siteId, null, domain.DomainId, false, true, false, false);
                }
                else if (domains.Where(d => host.EndsWith("." + d.DomainName, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(d => d.DomainName.Length).FirstOrDefault() is { } parent)
                {
                    result = AddWebSitePointer(siteId, host.Substring(0, host.Length - parent.DomainName.Length - 1), parent.DomainId, false, true, false, false);
                }

                if (result < 0)
                    return result;
            }

            return 0;
        }

        #endregion

        #region Helpers

        private WebSite GetSiteItem(int siteItemId)
        {
            return _packageController.Value.GetPackageItem(siteItemId) as WebSite;
        }

        // The site under the agent's type, which the web server's calls take.
        private static AgentWebSite ToAgent(WebSite site)
        {
            if (site is AgentWebSite agentSite)
                return agentSite;

            return new AgentWebSite
            {
                Id = site.Id,
                Name = site.Name,
                PackageId = site.PackageId,
                ServiceId = site.ServiceId,
                CreatedDate = site.CreatedDate,
                StorageSpaceId = site.StorageSpaceId,
                ContentPath = site.ContentPath,
                LogsPath = site.LogsPath,
                DataPath = site.DataPath,
                WebManagementAccessAccount = site.WebManagementAccessAccount,
                WebDeployPublishingAccount = site.WebDeployPublishingAccount
            };
        }

        // The certificate under the agent's type, which the web server's certificate calls take.
        private static AgentSSLCertificate ToAgent(SSLCertificate certificate)
        {
            if (certificate is AgentSSLCertificate agentCertificate)
                return agentCertificate;

            var copy = new AgentSSLCertificate();
            foreach (var property in typeof(SSLCertificate).GetProperties().Where(p => p.CanRead && p.CanWrite))
                property.SetValue(copy, property.GetValue(certificate));
            return copy;
        }

        private int GetOwnerId(WebSite item)
        {
            return _packageController.Value.GetPackage(item.PackageId)?.UserId ?? 0;
        }

        private void AddInstalledCertificate(WebSite item, SSLCertificate certificate, bool isLetsEncryptCertificate)
        {
            _dataProvider.AddPFX(ActorId, item.PackageId, item.Id, GetOwnerId(item), certificate.Hostname, certificate.FriendlyName,
                certificate.DistinguishedName, certificate.CSRLength, certificate.SerialNumber, certificate.ValidFrom, certificate.ExpiryDate,
                isLetsEncryptCertificate, certificate.SAN, certificate.Hash);
        }

        // The site's bindings on its web server: one per domain pointing at it, on the site's address (all unassigned
        // addresses on the shared one), port 80.
        private void UpdateSiteBindings(WebSite item)
        {
            var siteIp = GetSiteIP(item.Id);
            var bindings = GetWebSitePointers(item.Id)
                .Select(d => new ServerBinding { IP = siteIp ?? string.Empty, Port = "80", Host = d.DomainName })
                .ToArray();
            GetWebServer(item.ServiceId).UpdateSiteBindings(item.Name, bindings, false);
        }

        private int SwitchWebSiteIP(int siteItemId, int packageAddressId, bool changeDns)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            var check = _securityContext.CheckAccountAndPackage(item.PackageId);
            if (check < 0) return check;

            using (_taskManager.StartTask(TaskSource, packageAddressId > 0 ? "SWITCH_TO_DEDICATED_IP" : "SWITCH_TO_SHARED_IP", item.Name, siteItemId))
            {
                try
                {
                    var pointers = GetWebSitePointers(siteItemId);
                    var oldIp = GetSiteIP(siteItemId);
                    if (changeDns)
                        foreach (var pointer in pointers)
                            _serverController.Value.RemoveServiceDNSRecords(item.PackageId, GroupName, pointer, oldIp, false);

                    _serverController.Value.DeleteItemIPAddresses(siteItemId);
                    if (packageAddressId > 0)
                    {
                        _serverController.Value.AddItemIPAddress(siteItemId, packageAddressId);
                        _serverController.Value.SetItemPrimaryIPAddress(siteItemId, packageAddressId);
                    }

                    UpdateSiteBindings(item);

                    var newIp = GetSiteIP(siteItemId);
                    if (changeDns)
                        foreach (var pointer in pointers)
                            _serverController.Value.AddServiceDNSRecords(item.PackageId, GroupName, pointer, newIp);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        // A change of the site's access accounts on its web server under the account and space checks, a new password
        // (when given) first checked against the web server's complexity rules.
        private ResultObject AccountCall(int siteItemId, string taskName, string password, Action<WebServerProxy, WebSite> call)
        {
            var result = new ResultObject { IsSuccess = false };
            if (GetSiteItem(siteItemId) is not { } item)
                return result;

            var check = _securityContext.CheckAccountAndPackage(item.PackageId);
            if (check < 0)
            {
                result.AddError(check.ToString());
                return result;
            }

            var web = GetWebServer(item.ServiceId);
            if (password != null)
            {
                var complexity = web.CheckWebManagementPasswordComplexity(password);
                if (complexity != null && !complexity.IsSuccess)
                {
                    result.ErrorCodes.AddRange(complexity.ErrorCodes ?? new List<string>());
                    return result;
                }
            }

            using (_taskManager.StartTask(TaskSource, taskName, item.Name, siteItemId))
            {
                try
                {
                    call(web, item);
                    result.IsSuccess = true;
                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        private static string FillPattern(string pattern, string domainName)
        {
            return (pattern ?? string.Empty).Replace(DomainNameToken, domainName ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        // The folder a web policy setting names for the site in the space's home folder; null when the policy holds none.
        private string GetPolicyFolder(int packageId, UserSettings webPolicy, string settingName, string siteName)
        {
            var pattern = webPolicy?[settingName];
            return string.IsNullOrEmpty(pattern) ? null : GetWebFolder(packageId, pattern, siteName, null);
        }

        // The external address of the site's primary (else first) IP address; null on the service's shared address.
        private string GetSiteIP(int siteItemId)
        {
            var addresses = _serverController.Value.GetItemIPAddresses(siteItemId, IPAddressPool.WebSites) ?? new List<TalleRex.EnterpriseServer.Base.Virtualization.PackageIPAddress>();
            return (addresses.FirstOrDefault(a => a.IsPrimary) ?? addresses.FirstOrDefault())?.ExternalIP;
        }

        private void PointDomain(DomainInfo domain, int siteItemId, int packageId, string siteIp, bool ignoreGlobalDNSRecords, bool changeDns, List<DnsRecord> websiteDnsRecords)
        {
            domain.WebSiteId = siteItemId;
            _serverController.Value.UpdateDomain(domain);

            if (!changeDns)
                return;

            if (websiteDnsRecords != null && websiteDnsRecords.Count > 0)
            {
                foreach (var record in websiteDnsRecords)
                    _serverController.Value.AddDnsZoneRecord(domain.DomainId, record.RecordName, record.RecordType, record.RecordData,
                        record.MxPriority, record.SrvPriority, record.SrvWeight, record.SrvPort, record.CaaFlags, record.CaaTag);
            }
            else if (!ignoreGlobalDNSRecords)
            {
                _serverController.Value.AddServiceDNSRecords(packageId, GroupName, domain, siteIp);
            }
        }

        private void UnpointDomain(DomainInfo domain, int packageId, string siteIp, bool changeDns, bool deleteDomainsRecord)
        {
            if (changeDns)
                _serverController.Value.RemoveServiceDNSRecords(packageId, GroupName, domain, siteIp, false);

            if (deleteDomainsRecord && domain.IsSubDomain && domain.IsDomainPointer)
            {
                _serverController.Value.DeleteDomain(domain.DomainId);
                return;
            }

            domain.WebSiteId = 0;
            _serverController.Value.UpdateDomain(domain);
        }

        private int ChangeSiteStateChecked(int siteItemId, ServerState state, bool checkPackage)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            if (checkPackage)
            {
                var packageCheck = _securityContext.CheckPackage(item.PackageId, DemandPackage.IsActive);
                if (packageCheck < 0) return packageCheck;
            }

            using (_taskManager.StartTask(TaskSource, "CHANGE_STATE", item.Name, siteItemId))
            {
                try
                {
                    GetWebServer(item.ServiceId).ChangeSiteState(item.Name, state);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        // A read of the site's web server; the type's default when the item is no web site.
        private T SiteRead<T>(int siteItemId, Func<WebServerProxy, string, T> read)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return default;

            return read(GetWebServer(item.ServiceId), item.Name);
        }

        // A change on the site's web server under the account and space checks, as a task of the site. Returns 0, a
        // negative check code, or -1 when the item is no web site.
        private int SiteCall(int siteItemId, string taskName, string itemName, Action<WebServerProxy, string> call)
        {
            if (GetSiteItem(siteItemId) is not { } item)
                return -1;

            var check = _securityContext.CheckAccountAndPackage(item.PackageId);
            if (check < 0) return check;

            using (_taskManager.StartTask(TaskSource, taskName, itemName ?? item.Name, siteItemId))
            {
                try
                {
                    call(GetWebServer(item.ServiceId), item.Name);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion
    }
}
