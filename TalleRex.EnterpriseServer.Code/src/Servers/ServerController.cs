using System.Collections.Specialized;
using System.Data;
using System.Xml;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Core.Web;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.AzureMapsApi;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DnsServers;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.IPGeolocationApi;
using TalleRex.EnterpriseServer.Code.IpBanApi;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;
using BoolResult = TalleRex.Providers.Base.ResultObjects.BoolResult;
using QuotaInfo = TalleRex.EnterpriseServer.Base.Packages.QuotaInfo;
using ServerInfoProxy = TalleRex.CoreEsToServerProxy.Proxy.ServerInfo;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>
/// Servers, their services and settings, providers and resource groups, IP addresses, global DNS records and
/// domains. Rows come from the data provider's stored procedures with the caller as actor; the work on a managed
/// server goes through the server agent's proxies (AutoDiscovery, ServiceProvider, ServerInfo), pointed at the
/// server by ServiceProviderHelper. Passwords and secret service settings are kept encrypted at rest.
/// </summary>
public partial class ServerController : IServerController
{
    private const string ServerConnectionInfoCacheKey = "ServerConnectionInfo_";

    private readonly ApiEnviromentHelper _apiEnviromentHelper;

    private readonly Defer<IAzureMapsApiClient> _azureMapsApiClient;

    private readonly Defer<IAzureMapsSasTokenProvider> _azureMapsSasTokenProvider;

    private readonly ICryptoController _cryptoController;

    private readonly IDataProvider _dataProvider;

    private readonly IDbContextFactory _dbContextFactory;

    private readonly Defer<IDnsServerController> _dnsServerController;

    private readonly Defer<IEmailSecurityController> _emailSecurityController;

    private readonly Defer<IIPAddressesReportLogic> _ipAddressesReportLogic;

    private readonly Defer<IIPGeolocationApiClient> _ipGeolocationApiClient;

    private readonly Defer<IIpBanService> _ipBanService;

    private readonly IMemoryCache _memoryCache;

    private readonly Defer<IPackageController> _packageController;

    private readonly SecurityContext _securityContext;

    private readonly Defer<ISystemController> _systemController;

    private readonly ITaskManager _taskManager;

    private readonly Defer<IUserController> _userController;

    private readonly Defer<IExternalDnsResolver> _externalDnsResolver;

    private readonly Defer<TalleRex.EnterpriseServer.Code.WebServers.IWebServerController> _webServerController;

    private readonly Defer<TalleRex.EnterpriseServer.Code.MailServers.IMailServerController> _mailServerController;

    public ServerController(ApiEnviromentHelper apiEnviromentHelper, Defer<IAzureMapsApiClient> azureMapsApiClient,
        Defer<IAzureMapsSasTokenProvider> azureMapsSasTokenProvider, ICryptoController cryptoController, IDataProvider dataProvider,
        IDbContextFactory dbContextFactory, Defer<IDnsServerController> dnsServerController, Defer<IEmailSecurityController> emailSecurityController,
        Defer<IIPAddressesReportLogic> ipAddressesReportLogic, Defer<IIPGeolocationApiClient> ipGeolocationApiClient,
        Defer<IIpBanService> ipBanService, IMemoryCache memoryCache,
        Defer<IPackageController> packageController, SecurityContext securityContext, Defer<ISystemController> systemController,
        ITaskManager taskManager, Defer<IUserController> userController, Defer<IExternalDnsResolver> externalDnsResolver,
        Defer<TalleRex.EnterpriseServer.Code.WebServers.IWebServerController> webServerController = null,
        Defer<TalleRex.EnterpriseServer.Code.MailServers.IMailServerController> mailServerController = null)
    {
        _apiEnviromentHelper = apiEnviromentHelper;
        _azureMapsApiClient = azureMapsApiClient;
        _azureMapsSasTokenProvider = azureMapsSasTokenProvider;
        _cryptoController = cryptoController;
        _dataProvider = dataProvider;
        _dbContextFactory = dbContextFactory;
        _dnsServerController = dnsServerController;
        _emailSecurityController = emailSecurityController;
        _ipAddressesReportLogic = ipAddressesReportLogic;
        _ipGeolocationApiClient = ipGeolocationApiClient;
        _ipBanService = ipBanService;
        _memoryCache = memoryCache;
        _packageController = packageController;
        _securityContext = securityContext;
        _systemController = systemController;
        _taskManager = taskManager;
        _userController = userController;
        _externalDnsResolver = externalDnsResolver;
        _webServerController = webServerController;
        _mailServerController = mailServerController;
    }

    private int ActorId => _securityContext.User.UserId;

    #region Servers

    public List<ServerInfo> GetAllServers() => ObjectUtils.CreateListFromDataSet<ServerInfo>(GetRawAllServers());

    public DataSet GetRawAllServers() => _dataProvider.GetAllServers(ActorId);

    public List<ServerInfo> GetServers() => ObjectUtils.CreateListFromDataSet<ServerInfo>(GetRawServers());

    /// <summary>Each server of the caller with its services (their provider names included).</summary>
    public List<ServerServicesInfo> GetServersWithServices()
    {
        return GetServers().Select(server => new ServerServicesInfo
        {
            ServerId = server.ServerId,
            ServerName = server.ServerName,
            ServiceInfos = GetServicesByServerId(server.ServerId)
        }).ToList();
    }

    public DataSet GetRawServers() => _dataProvider.GetServers(ActorId);

    /// <summary>The servers' rows with a "ServicesCount" and "Services" column: the count and names of each server's services.</summary>
    public DataSet GetRawServersWithInfo()
    {
        DataSet ds = GetRawServers();
        DataTable servers = ds.Tables[0];
        servers.Columns.Add("ServicesCount", typeof(int));
        servers.Columns.Add("Services", typeof(string));
        foreach (DataRow row in servers.Rows)
        {
            var services = GetServicesByServerId((int)row["ServerID"]);
            row["ServicesCount"] = services.Count;
            row["Services"] = string.Join(", ", services.Select(s => s.ServiceName));
        }

        return ds;
    }

    /// <summary>The server with its connection and directory passwords decrypted, for proxies; no actor check.</summary>
    public ServerInfo GetServerByIdInternal(int serverId)
    {
        ServerInfo server = _dataProvider.GetServerInternal(serverId).FillObjectFromDataReader<ServerInfo>();
        if (server == null)
            return null;

        server.Password = CryptoUtils.DecryptOrPlain(server.Password, _cryptoController);
        server.ADPassword = CryptoUtils.DecryptOrPlain(server.ADPassword, _cryptoController);
        return server;
    }

    public TimeSpan GetTimeout() => ConfigSettings.ServerRequestTimeout;

    public ServerInfo GetServerShortDetails(int serverId) => _dataProvider.GetServerShortDetails(serverId).FillObjectFromDataReader<ServerInfo>();

    public ServerInfo GetServerById(int serverId) => GetServerById(ActorId, serverId);

    public ServerInfo GetServerById(int userId, int serverId) => _dataProvider.GetServer(userId, serverId).FillObjectFromDataReader<ServerInfo>();

    public ServerInfo GetServerByName(string serverName) => _dataProvider.GetServerByName(ActorId, serverName).FillObjectFromDataReader<ServerInfo>();

    /// <summary>0 when the server agent at the address answers with the password, else an error code.</summary>
    public int CheckServerAvailable(string serverUrl, string password)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        try
        {
            var proxy = Proxy.ForUrl<AutoDiscoveryProxy>(serverUrl, password);
            if (_apiEnviromentHelper != null)
                ((TalleRex.Base.BaseProxy.Base.ServiceProxy)proxy).EnviromentHelper = _apiEnviromentHelper;
            proxy.GetServerVersion();
            return 0;
        }
        catch
        {
            return BusinessErrorCodes.ERROR_CONFIGURATION_SERVER_NOT_AVAILABLE;
        }
    }

    /// <summary>Stores the server (passwords encrypted); with autoDiscovery its agent must answer first.</summary>
    public int AddServer(ServerInfo server, bool autoDiscovery)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        if (autoDiscovery)
        {
            int availability = CheckServerAvailable(server.ServerUrl, server.Password);
            if (availability < 0)
                return availability;
        }

        int serverId = _dataProvider.AddServer(server.ServerName, server.ServerUrl,
            CryptoUtils.Encrypt(server.Password, _cryptoController), server.Comments, server.VirtualServer, server.InstantDomainAlias,
            server.PrimaryGroupId, server.ADEnabled, server.ADRootDomain, server.ADDomainControllers, server.ADPrimaryDomainController,
            server.ADSslEnabled, server.ADUsername, CryptoUtils.Encrypt(server.ADPassword, _cryptoController), server.ADAuthenticationType);

        return serverId;
    }

    /// <summary>Updates the server's details; its connection and directory passwords are kept (they change by their own calls).</summary>
    public int UpdateServer(ServerInfo server)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        ServerInfo stored = _dataProvider.GetServerInternal(server.ServerId).FillObjectFromDataReader<ServerInfo>();
        if (stored == null)
            return BusinessErrorCodes.ERROR_SERVER_NOT_FOUND;

        _dataProvider.UpdateServer(server.ServerId, server.ServerName, server.ServerUrl, stored.Password, server.Comments,
            server.InstantDomainAlias, server.PrimaryGroupId, server.ADEnabled, server.ADRootDomain, server.ADDomainControllers,
            server.ADPrimaryDomainController, server.ADSslEnabled, server.ADUsername, stored.ADPassword, server.ADAuthenticationType);
        RefreshServerInfoCache(server.ServerId);
        return 0;
    }

    public int UpdateServerConnectionPassword(int serverId, string password)
    {
        return UpdateServerPasswords(serverId, server => server.Password = CryptoUtils.Encrypt(password, _cryptoController));
    }

    public int UpdateServerADPassword(int serverId, string adPassword)
    {
        return UpdateServerPasswords(serverId, server => server.ADPassword = CryptoUtils.Encrypt(adPassword, _cryptoController));
    }

    /// <summary>The data provider's result: a negative value when the server still has services or spaces.</summary>
    public int DeleteServer(int serverId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        int result = _dataProvider.DeleteServer(serverId);
        _memoryCache.Remove(ServerConnectionInfoCacheKey + serverId);
        return result;
    }

    private int UpdateServerPasswords(int serverId, Action<ServerInfo> setPassword)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        // the stored row keeps both passwords as they are at rest
        ServerInfo server = _dataProvider.GetServerInternal(serverId).FillObjectFromDataReader<ServerInfo>();
        if (server == null)
            return BusinessErrorCodes.ERROR_SERVER_NOT_FOUND;

        setPassword(server);
        _dataProvider.UpdateServer(serverId, server.ServerName, server.ServerUrl, server.Password, server.Comments,
            server.InstantDomainAlias, server.PrimaryGroupId, server.ADEnabled, server.ADRootDomain, server.ADDomainControllers,
            server.ADPrimaryDomainController, server.ADSslEnabled, server.ADUsername, server.ADPassword, server.ADAuthenticationType);
        return 0;
    }

    #endregion

    #region Virtual servers

    public DataSet GetVirtualServers() => _dataProvider.GetVirtualServers(ActorId);

    public List<ServerInfo> GetVirtualServersList() => ObjectUtils.CreateListFromDataSet<ServerInfo>(GetVirtualServers());

    public DataSet GetAvailableVirtualServices(int serverId) => _dataProvider.GetAvailableVirtualServices(ActorId, serverId);

    public DataSet GetVirtualServices(int serverId) => GetVirtualServices(ActorId, serverId);

    public DataSet GetVirtualServices(int userId, int serverId) => _dataProvider.GetVirtualServices(userId, serverId);

    public int AddVirtualServices(int serverId, int[] ids)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        _dataProvider.AddVirtualServices(serverId, PrepareIPsXML(ids));
        return 0;
    }

    public int DeleteVirtualServices(int serverId, int[] ids)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        _dataProvider.DeleteVirtualServices(serverId, PrepareIPsXML(ids));
        return 0;
    }

    /// <summary>Replaces the server's virtual groups: TalleRex.EnterpriseServer.DataBase's UpdateVirtualGroups reads /groups/group with its four attributes.</summary>
    public int UpdateVirtualGroups(int serverId, VirtualGroupInfo[] groups)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("groups");
        foreach (VirtualGroupInfo group in groups ?? Array.Empty<VirtualGroupInfo>())
        {
            XmlElement node = doc.CreateElement("group");
            node.SetAttribute("id", group.GroupId.ToString());
            node.SetAttribute("distributionType", group.DistributionType.ToString());
            node.SetAttribute("bindDistributionToPrimary", group.BindDistributionToPrimary ? "1" : "0");
            node.SetAttribute("isClusterGroup", group.IsClusterGroup ? "1" : "0");
            root.AppendChild(node);
        }

        _dataProvider.UpdateVirtualGroups(serverId, root.OuterXml);
        return 0;
    }

    #endregion

    #region Services

    public DataSet GetRawServicesByServerId(int serverId) => _dataProvider.GetRawServicesByServerId(ActorId, serverId);

    public List<ServiceInfo> GetServicesByServerId(int serverId) => _dataProvider.GetServicesByServerId(ActorId, serverId).CreateListFromDataReader<ServiceInfo>();

    public List<ServiceInfo> GetServicesByServerIdGroupName(int serverId, string groupName)
        => _dataProvider.GetServicesByServerIdGroupName(ActorId, serverId, groupName).CreateListFromDataReader<ServiceInfo>();

    public DataSet GetRawServicesByGroupId(int groupId) => _dataProvider.GetServicesByGroupId(ActorId, groupId);

    public DataSet GetRawServicesByGroupName(string groupName) => _dataProvider.GetServicesByGroupName(ActorId, groupName);

    public List<ServiceInfo> GetServicesByGroupName(string groupName) => ObjectUtils.CreateListFromDataSet<ServiceInfo>(GetRawServicesByGroupName(groupName));

    public bool CheckServiceExists(string groupName) => GetServicesByGroupName(groupName).Count > 0;

    /// <summary>The service for an administrator; null for anyone else.</summary>
    public ServiceInfo GetServiceInfoAdmin(int serviceId)
    {
        if (_securityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
            return null;

        return GetServiceInfo(serviceId);
    }

    public ServiceInfo GetServiceInfo(int serviceId) => _dataProvider.GetService(ActorId, serviceId).FillObjectFromDataReader<ServiceInfo>();

    /// <summary>Adds the service and distributes it to the server's spaces; the new id or an error code.</summary>
    public int AddService(ServiceInfo service)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        int serviceId = _dataProvider.AddService(service.ServerId, service.ProviderId, service.ServiceName, service.ServiceQuotaValue,
            service.ClusterId, service.Comments);
        if (serviceId > 0)
            _dataProvider.UpdateServerPackageServices(service.ServerId);

        return serviceId;
    }

    public int UpdateService(ServiceInfo service)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        _dataProvider.UpdateService(service.ServiceId, service.ServiceName, service.ServiceQuotaValue, service.ClusterId, service.Comments);
        return 0;
    }

    /// <summary>The data provider's result: a negative value when the service still holds items or spaces.</summary>
    public int DeleteService(int serviceId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        return _dataProvider.DeleteService(serviceId);
    }

    /// <summary>The stored settings for an administrator (secrets as stored); null for anyone else.</summary>
    public StringDictionary GetServiceSettingsAdmin(int serviceId)
    {
        if (_securityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
            return null;

        return GetServiceSettings(serviceId, false);
    }

    public StringDictionary GetServiceSettings(int serviceId) => GetServiceSettings(serviceId, true);

    /// <summary>The service's properties; with decryptPassword the values kept encrypted at rest are decrypted.</summary>
    public StringDictionary GetServiceSettings(int serviceId, bool decryptPassword)
    {
        var settings = new StringDictionary();
        using IDataReader reader = _dataProvider.GetServiceProperties(SecurityContext.SystemActorId, serviceId);
        while (reader.Read())
        {
            string name = (string)reader["PropertyName"];
            string value = reader["PropertyValue"] as string;
            if (decryptPassword && ServiceSettingSecretNames.IsEncryptedAtRest(name))
            {
                value = ServiceSettingSecretNames.IsEncryptedSince18056(name)
                    ? CryptoUtils.DecryptOrPlain(value, _cryptoController)
                    : CryptoUtils.Decrypt(value, _cryptoController);
            }

            settings[name] = value;
        }

        return settings;
    }

    /// <summary>
    /// Replaces the service's properties with the "name=value" pairs. A secret sent empty with its ".useexisting"
    /// companion (or as the mask) keeps the stored value, unless a connection setting of its group changes (-3951);
    /// secret values are encrypted at rest.
    /// </summary>
    public int UpdateServiceSettings(int serviceId, string[] settings)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        if (settings == null)
            return 0;

        var pairs = settings.Select(pair =>
        {
            int index = pair.IndexOf('=');
            return index < 0
                ? new KeyValuePair<string, string>(pair, null)
                : new KeyValuePair<string, string>(pair.Substring(0, index), pair.Substring(index + 1));
        }).ToList();

        HashSet<string> kept = ServiceSettingSecretNames.KeptSecretNames(pairs);
        StringDictionary stored = kept.Count > 0 ? GetServiceSettings(serviceId, false) : null;
        if (kept.Count > 0)
        {
            StringDictionary plain = GetServiceSettings(serviceId, true);
            if (ServiceSettingSecretNames.KeepsSecretOfAnotherTarget(pairs, kept, name => plain[name]))
                return -3951;
        }

        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("properties");
        foreach (var pair in pairs)
        {
            if (ServiceSettingSecretNames.IsUseExistingKey(pair.Key))
                continue;

            string value = kept.Contains(pair.Key)
                ? stored[pair.Key]
                : ServiceSettingSecretNames.IsEncryptedAtRest(pair.Key) ? CryptoUtils.Encrypt(pair.Value, _cryptoController) : pair.Value;

            XmlElement property = doc.CreateElement("property");
            property.SetAttribute("name", pair.Key);
            property.SetAttribute("value", value);
            root.AppendChild(property);
        }

        _dataProvider.UpdateServiceProperties(serviceId, root.OuterXml);
        return 0;
    }

    /// <summary>Has the server agent install the service's provider; the agent's messages.</summary>
    public string[] InstallService(int serviceId)
    {
        var proxy = new ServiceProviderProxy();
        ServiceProviderHelper.Init(_apiEnviromentHelper, this, proxy, serviceId);
        return proxy.Install();
    }

    #endregion

    #region Providers and resource groups

    public QuotaInfo GetProviderServiceQuota(int providerId) => _dataProvider.GetProviderServiceQuota(providerId).FillObjectFromDataReader<QuotaInfo>();

    public List<ProviderInfo> GetInstalledProviders(int groupId) => ObjectUtils.CreateListFromDataSet<ProviderInfo>(_dataProvider.GetGroupProviders(groupId));

    public List<ResourceGroupInfo> GetResourceGroups() => ObjectUtils.CreateListFromDataSet<ResourceGroupInfo>(_dataProvider.GetResourceGroups());

    public ResourceGroupInfo GetResourceGroup(int groupId) => _dataProvider.GetResourceGroup(groupId).FillObjectFromDataReader<ResourceGroupInfo>();

    public ResourceGroupInfo GetResourceGroupByName(string name) => _dataProvider.GetResourceGroupByName(name).FillObjectFromDataReader<ResourceGroupInfo>();

    public ProviderInfo GetProvider(int providerId) => _dataProvider.GetProvider(providerId).FillObjectFromDataReader<ProviderInfo>();

    public List<ProviderInfo> GetProviders() => ObjectUtils.CreateListFromDataSet<ProviderInfo>(_dataProvider.GetProviders());

    public List<ProviderInfo> GetProvidersByGroupID(int groupId) => GetInstalledProviders(groupId);

    /// <summary>The provider of the space's service of the group; null when the space has none.</summary>
    public ProviderInfo GetPackageServiceProvider(int packageId, string groupName)
    {
        int serviceId = _dataProvider.GetPackageServiceId(ActorId, packageId, groupName);
        if (serviceId <= 0)
            return null;

        return _dataProvider.GetProviderByServiceID(serviceId).FillObjectFromDataReader<ProviderInfo>();
    }

    /// <summary>Asks the server agent whether the provider's software is installed on the server.</summary>
    public BoolResult IsInstalled(int serverId, int providerId, bool withLog = true)
    {
        var result = new BoolResult();
        try
        {
            ProviderInfo provider = GetProvider(providerId);
            if (provider == null)
            {
                result.AddError("PROVIDER_NOT_FOUND");
                return result;
            }

            var proxy = new AutoDiscoveryProxy();
            ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, serverId);
            var installed = proxy.IsInstalled(provider.ProviderType);
            result.Value = installed.Value;
            result.IsSuccess = installed.IsSuccess;
            result.ErrorCodes.AddRange(installed.ErrorCodes);
        }
        catch (Exception ex)
        {
            result.AddError("AUTO_DISCOVERY_IS_INSTALLED", withLog ? ex : null);
        }

        return result;
    }

    public string GetServerVersion(int serverId)
    {
        var proxy = new AutoDiscoveryProxy();
        ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, serverId);
        return proxy.GetServerVersion();
    }

    public string GetServerSID(int serverId)
    {
        var proxy = new AutoDiscoveryProxy();
        ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, serverId);
        return proxy.GetServerSID();
    }

    public Guid? GetServerGuid(int serverId)
    {
        var proxy = new AutoDiscoveryProxy();
        ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, serverId);
        return proxy.GetServerGuid();
    }

    public bool IsAzure(int serverId)
    {
        var proxy = new AutoDiscoveryProxy();
        ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, serverId);
        return proxy.IsAzure();
    }

    /// <summary>The server agent's connection info (addresses, bindings, version), kept in the cache until refreshed.</summary>
    public ServerConnectionInfoInstance GetServerConnectionInfo(int serverId)
    {
        return _memoryCache.GetOrCreate(ServerConnectionInfoCacheKey + serverId, entry =>
        {
            var proxy = new ServerInfoProxy();
            ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, serverId);
            return proxy.GetServerInfo();
        });
    }

    public void ResetCache()
    {
        foreach (ServerInfo server in GetAllServers())
            _memoryCache.Remove(ServerConnectionInfoCacheKey + server.ServerId);
    }

    public void RefreshServerInfoCache(int serverId)
    {
        _memoryCache.Remove(ServerConnectionInfoCacheKey + serverId);
    }

    #endregion

    #region Clusters

    public List<ClusterInfo> GetClusters() => _dataProvider.GetClusters(ActorId).CreateListFromDataReader<ClusterInfo>();

    public int AddCluster(ClusterInfo cluster)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        return _dataProvider.AddCluster(cluster.ClusterName);
    }

    public int DeleteCluster(int clusterId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        _dataProvider.DeleteCluster(clusterId);
        return 0;
    }

    #endregion

    /// <summary>The ids as TalleRex.EnterpriseServer.DataBase's procedures read them: /items/item with an "id" attribute (Migration2199).</summary>
    public string PrepareIPsXML(int[] items)
    {
        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("items");
        foreach (int id in items ?? Array.Empty<int>())
        {
            XmlElement node = doc.CreateElement("item");
            node.SetAttribute("id", id.ToString());
            root.AppendChild(node);
        }

        return root.OuterXml;
    }
}
