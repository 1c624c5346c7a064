using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Text.Json.Serialization;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Code.Cloudflare;
using TalleRex.Providers.Base.Core;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using ServerInfoProxy = TalleRex.CoreEsToServerProxy.Proxy.ServerInfo;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>
/// The rest of ServerController: domains with their instant aliases and provisioning, the domain's zone, mail
/// authentication and Cloudflare state, location addresses, server bindings, and the privileged access pages.
/// </summary>
public partial class ServerController
{
    private const string DomainTaskSource = "DOMAIN";

    #region Servers

    // Null (unknown): no server agent call reports free disk space.
    public int? GetServerFreeSpacePercents(int serverId) => null;

    /// <summary>
    /// Sends the bindings to the agent of every server (ServerInfo.SetServerBindings) when types names agent servers
    /// (ServerTypes.Server); the enterprise server knows no other kind of server to reach. runtime is not stored per
    /// server, so it selects nothing.
    /// </summary>
    public void SetServerBindings(ServerTypes types, Runtimes? runtime, Bindings? bindings = null, int? HttpPort = null,
        int? HttpsPort = null, int? NetTcpPort = null, X509Certificate httpsCertificate = null, X509Certificate tcpCertificate = null,
        bool? allowUnsafeCertificates = null)
    {
        if ((types & ServerTypes.Server) == 0)
            return;

        // A virtual server has no agent of its own.
        foreach (ServerInfo server in GetAllServers().Where(s => !s.VirtualServer))
        {
            var proxy = new ServerInfoProxy();
            ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, server.ServerId);
            proxy.SetServerBindings(bindings, HttpPort, HttpsPort, NetTcpPort, httpsCertificate, tcpCertificate, allowUnsafeCertificates);
            RefreshServerInfoCache(server.ServerId);
        }
    }

    /// <summary>The service's settings whose names speak of its application pool ("AppPool" in the name).</summary>
    public StringDictionary GetAppPoolSettings(int serviceId)
    {
        var result = new StringDictionary();
        StringDictionary settings = GetServiceSettings(serviceId);
        if (settings == null)
            return result;

        foreach (string key in settings.Keys)
        {
            if (key.Contains("AppPool", StringComparison.OrdinalIgnoreCase))
                result[key] = settings[key];
        }

        return result;
    }

    #endregion

    #region IP addresses

    // The other overload; includeGeolocationData adds each address's stored geolocation (GetIpGeolocationDataFromDb).
    public PackageIPAddressesPaged GetAllLocationsIPAddresses(int packageId, int orgId, IPAddressPool pool, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId, bool includeGeolocationData)
    {
        var result = GetAllLocationsIPAddresses(packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive, locationId);
        if (includeGeolocationData)
        {
            foreach (var ip in result.Items.Where(i => !string.IsNullOrWhiteSpace(i.ExternalIP)))
            {
                ip.GeolocationData = GetIpGeolocationDataFromDb(ip.ExternalIP);
            }
        }
        return result;
    }

    /// <summary>
    /// Allocates to the space as many of the group's unallotted addresses as its quota "&lt;group&gt;.ExternalIPAddressesNumber"
    /// still allows (all of them when the space has no such quota or it is unlimited).
    /// </summary>
    public ResultObject AllocateMaximumPackageIPAddresses(int packageId, string groupName, IPAddressPool pool)
    {
        List<IPAddressInfo> free = GetUnallottedIPAddresses(packageId, groupName, pool, 0);
        int number = free.Count;

        var quota = _packageController.Value.GetPackageQuota(packageId, groupName + ".ExternalIPAddressesNumber");
        if (quota != null && quota.QuotaAllocatedValue >= 0)
            number = Math.Min(number, Math.Max(0, quota.QuotaAllocatedValue - quota.QuotaUsedValue));

        if (number == 0)
            return new ResultObject { IsSuccess = true };

        return AllocatePackageIPAddresses(packageId, 0, groupName, pool, true, number, null, null);
    }

    #endregion

    #region Domains

    /// <summary>Adds the domain, then with createZone its DNS zone and with createInstantAlias its instant alias.</summary>
    public int AddDomain(DomainInfo domain, bool createInstantAlias, bool createZone)
    {
        int domainId = AddDomain(domain);
        if (domainId < 0)
            return domainId;

        if (createZone)
        {
            int result = EnableDomainDns(domainId);
            if (result < 0)
                return result;
        }

        // Without an instant-alias domain in the space there is nothing to form the alias with; the domain stands.
        if (createInstantAlias && GetDomainsForInstantAlias(domain.PackageId).Count > 0)
        {
            int result = CreateDomainInstantAlias(string.Empty, domainId);
            if (result < 0)
                return result;
        }

        return domainId;
    }

    /// <summary>
    /// What a new domain is provisioned with besides its zone: a web site of the host name on it (with a Let's Encrypt
    /// certificate when asked), or the domain pointed at an existing web site; and pointed at an existing mail domain.
    /// </summary>
    private int ProvisionSiteAndMail(int packageId, int domainId, string domainName, string hostName, bool createWebSite, bool enableSsl,
        int pointWebSiteId, int pointMailDomainId)
    {
        if (createWebSite)
        {
            int siteId = _webServerController.Value.AddWebSite(packageId, hostName ?? string.Empty, domainId, 0);
            if (siteId < 0)
                return siteId;
            if (enableSsl)
            {
                var host = string.IsNullOrEmpty(hostName) ? domainName : hostName + "." + domainName;
                var certificate = _webServerController.Value.InstallLetsEncryptCertificate(siteId, host, null);
                if (certificate?.IsSuccess == false)
                    _taskManager.WriteWarning("The certificate of " + host + " was not installed: " + string.Join(", ", certificate.ErrorCodes ?? new List<string>()));
            }
        }
        else if (pointWebSiteId > 0)
        {
            int result = _webServerController.Value.AddWebSitePointer(pointWebSiteId, hostName ?? string.Empty, domainId);
            if (result < 0)
                return result;
        }

        return pointMailDomainId > 0 ? Math.Min(0, _mailServerController.Value.AddMailDomainPointer(pointMailDomainId, domainId)) : 0;
    }

    public int AddDomainWithProvisioning(int packageId, string domainName, DomainType domainType, bool createWebSite,
        int pointWebSiteId, int pointMailDomainId, bool createDnsZone, bool createInstantAlias, bool allowSubDomains, string hostName, bool isAutoRenew = false)
    {
        var domain = NewDomain(packageId, domainName, domainType, allowSubDomains);
        int domainId = AddDomain(domain, false, createDnsZone);
        if (domainId < 0)
            return domainId;

        int result = ProvisionSiteAndMail(packageId, domainId, domainName, hostName, createWebSite, false, pointWebSiteId, pointMailDomainId);
        if (result < 0 || !createInstantAlias || GetDomainsForInstantAlias(packageId).Count == 0)
            return result < 0 ? result : domainId;

        result = CreateDomainInstantAlias(hostName, domainId);
        return result < 0 ? result : domainId;
    }

    public int AddDomainWithProvisioning(int packageId, string domainName, DomainType domainType, bool createWebSite, bool enableSSLForWebSite,
        int pointWebSiteId, int pointMailDomainId, bool createDnsZone, bool allowSubDomains, string hostName,
        bool isAutoRenew, bool isUseForInstanceAliasHostnames, bool allowHypervHostnames, bool allowHypervForAllCustomers,
        bool excludeDomainFromDmarcAutoCorrection, bool cwDisableTicketCreationDkimDnsMissing, bool cwDisableTicketCreationSpfDnsMissing,
        bool cwDisableTicketCreationDmarcDnsMissing, bool cwDisableTicketCreationDkimSignatureNotConfigured, bool cwDisableTicketCreationDmarcRecordIsNonCompliant)
    {
        var domain = NewDomain(packageId, domainName, domainType, allowSubDomains);
        domain.IsUseForInstanceAliasHostnames = isUseForInstanceAliasHostnames;
        domain.AllowHypervHostnames = allowHypervHostnames;
        domain.AllowHypervForAllCustomers = allowHypervForAllCustomers;
        domain.ExcludeDomainFromDmarcAutoCorrection = excludeDomainFromDmarcAutoCorrection;
        domain.CwDisableTicketCreationDkimDnsMissing = cwDisableTicketCreationDkimDnsMissing;
        domain.CwDisableTicketCreationSpfDnsMissing = cwDisableTicketCreationSpfDnsMissing;
        domain.CwDisableTicketCreationDmarcDnsMissing = cwDisableTicketCreationDmarcDnsMissing;
        domain.CwDisableTicketCreationDkimSignatureNotConfigured = cwDisableTicketCreationDkimSignatureNotConfigured;
        domain.CwDisableTicketCreationDmarcRecordIsNonCompliant = cwDisableTicketCreationDmarcRecordIsNonCompliant;

        int domainId = AddDomain(domain, false, createDnsZone);
        if (domainId < 0)
            return domainId;
        int result = ProvisionSiteAndMail(packageId, domainId, domainName, hostName, createWebSite, enableSSLForWebSite, pointWebSiteId, pointMailDomainId);
        return result < 0 ? result : domainId;
    }

    // The model carries the same values as the long overload, which runs here inside a task.
    public int AddDomainWithBackgroundProvisioning(int packageId, AddDomainWithProvisioningModel addDomain)
    {
        using (_taskManager.StartTask(DomainTaskSource, "ADD", addDomain.DomainName))
        {
            try
            {
                return AddDomainWithProvisioning(packageId, addDomain.DomainName, addDomain.DomainType, addDomain.CreateWebSite,
                    addDomain.EnableSSLForWebSite, addDomain.PointWebSiteId, addDomain.PointMailDomainId, addDomain.CreateDnsZone,
                    addDomain.AllowSubDomains, addDomain.HostName, addDomain.IsAutoRenew, addDomain.IsUseForInstanceAliasHostnames,
                    addDomain.AllowHypervHostnames, addDomain.AllowHypervForAllCustomers, addDomain.ExcludeDomainFromDmarcAutoCorrection,
                    addDomain.CwDisableTicketCreationDkimDnsMissing, addDomain.CwDisableTicketCreationSpfDnsMissing,
                    addDomain.CwDisableTicketCreationDmarcDnsMissing, addDomain.CwDisableTicketCreationDkimSignatureNotConfigured,
                    addDomain.CwDisableTicketCreationDmarcRecordIsNonCompliant);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    private static DomainInfo NewDomain(int packageId, string domainName, DomainType domainType, bool allowSubDomains)
    {
        return new DomainInfo
        {
            PackageId = packageId,
            DomainName = domainName?.Trim().ToLowerInvariant(),
            HostingAllowed = allowSubDomains,
            IsSubDomain = domainType == DomainType.SubDomain,
            IsDomainPointer = domainType == DomainType.DomainPointer
        };
    }

    /// <summary>
    /// The instant alias of domainName in the space: "&lt;domainName&gt;.&lt;alias domain&gt;" with the space's first
    /// domain marked for instant-alias host names; null when the space has none.
    /// </summary>
    public string GetDomainAlias(int packageId, string domainName)
    {
        DomainInfo aliasDomain = GetDomainsForInstantAlias(packageId).FirstOrDefault();
        return aliasDomain == null || string.IsNullOrEmpty(domainName) ? null : domainName + "." + aliasDomain.DomainName;
    }

    /// <summary>
    /// Adds the instant alias "&lt;hostName or the domain's name&gt;.&lt;alias domain&gt;" of the domain with the space's
    /// first instant-alias domain; -1 when the domain or an alias domain is missing.
    /// </summary>
    public int CreateDomainInstantAlias(string hostName, int domainId)
    {
        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return -1;

        DomainInfo aliasDomain = GetDomainsForInstantAlias(domain.PackageId).FirstOrDefault();
        return aliasDomain == null ? -1 : AddInstantAlias(domain, string.IsNullOrEmpty(hostName) ? domain.DomainName : hostName, aliasDomain);
    }

    /// <summary>As CreateDomainInstantAlias(hostName, domainId), with the alias domain chosen by the caller.</summary>
    public int CreateDomainInstantAlias(int domainIdForInstantAlias, int domainId)
    {
        DomainInfo domain = GetDomainItem(domainId);
        DomainInfo aliasDomain = GetDomainItem(domainIdForInstantAlias);
        if (domain == null || aliasDomain == null)
            return -1;

        return AddInstantAlias(domain, domain.DomainName, aliasDomain);
    }

    private int AddInstantAlias(DomainInfo domain, string hostName, DomainInfo aliasDomain)
    {
        return AddDomain(new DomainInfo
        {
            PackageId = domain.PackageId,
            DomainName = hostName.Trim().ToLowerInvariant() + "." + aliasDomain.DomainName,
            IsInstantAlias = true,
            IsDomainPointer = true,
            WebSiteId = domain.WebSiteId,
            MailDomainId = domain.MailDomainId
        });
    }

    /// <summary>Deletes the domain's instant aliases: the space's instant-alias domains named "&lt;domain&gt;.…".</summary>
    public int DeleteDomainInstantAlias(int domainId)
    {
        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null)
            return 0;

        foreach (DomainInfo alias in GetDomains(domain.PackageId, false)
            .Where(d => d.IsInstantAlias && d.DomainName.StartsWith(domain.DomainName + ".", StringComparison.OrdinalIgnoreCase)))
        {
            int result = DeleteDomain(alias.DomainId);
            if (result < 0)
                return result;
        }

        return 0;
    }

    /// <summary>Removes the domain's record but, unlike DeleteDomain, leaves its DNS zone where it is.</summary>
    public int DetachDomain(int domainId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
        if (accountCheck < 0)
            return accountCheck;

        if (GetDomainItem(domainId) == null)
            return 0;

        _dataProvider.DeleteDomain(ActorId, domainId);
        return 0;
    }

    /// <summary>Active while the domain has its DNS zone, Pending without one; null for an unknown domain.</summary>
    public Task<DomainStatus?> GetDomainStatus(int domainId)
    {
        DomainInfo domain = GetDomainItem(domainId);
        DomainStatus? status = domain == null ? null : domain.ZoneItemId > 0 ? DomainStatus.Active : DomainStatus.Pending;
        return Task.FromResult(status);
    }

    /// <summary>The number of the user's own spaces' domains that are active (GetDomainStatus).</summary>
    public Task<int> GetActiveDomainsCountByUserId(int userId)
    {
        int count = _packageController.Value.GetMyPackages(userId)
            .Sum(p => GetDomains(p.PackageId, false).Count(d => d.ZoneItemId > 0));
        return Task.FromResult(count);
    }

    // DomainsWidgetInfo holds no members to fill.
    public DomainsWidgetInfo GetDomainsWidgetInfo(int packageId) => new DomainsWidgetInfo();

    /// <summary>The space's domains that allow Hyper-V host names (AllowHypervHostnames or AllowHypervForAllCustomers).</summary>
    public List<DomainInfo> GetDomainsForHyperV(int packageId)
        => GetDomains(packageId).Where(d => d.AllowHypervHostnames || d.AllowHypervForAllCustomers).ToList();

    /// <summary>Stores the expiration date, keeping the stored creation date and registrar. DomainInfo holds no auto-renew
    /// flag, so ignoreResetAutoRenew has nothing to reset.</summary>
    public DomainInfo UpdateDomainWhoisData(DomainInfo domain, DateTime? expires, bool ignoreResetAutoRenew = false)
        => UpdateDomainWhoisData(domain, domain.CreationDate, expires, domain.RegistrarName);

    #endregion

    #region Domain DNS

    /// <summary>Deletes every record of the domain's zone but its SOA and NS records, which keep the zone working.</summary>
    public int DeleteAllDomainDnsZoneRecords(int domainId)
    {
        List<DnsRecord> records = GetDnsZoneRecords(domainId)
            .Where(r => r.RecordType != DnsRecordType.SOA && r.RecordType != DnsRecordType.NS)
            .ToList();
        return records.Count == 0 ? 0 : DeleteDnsZoneRecords(domainId, records);
    }

    /// <summary>The records of a file that ExportDnsRecords' answer was saved to (the JSON array of records).</summary>
    public List<DnsRecord> GetDnsRecordsFromFile(byte[] fileData)
    {
        if (fileData == null || fileData.Length == 0)
            return new List<DnsRecord>();

        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        options.Converters.Add(new JsonStringEnumConverter());
        return (JsonSerializer.Deserialize<List<ExportDnsRecord>>(fileData, options) ?? new List<ExportDnsRecord>())
            .Cast<DnsRecord>().ToList();
    }

    /// <summary>
    /// How the DNS provider's API sees the domain's zone: Cloudflare when the zone's DNS service has an API token
    /// (as CloudflareZoneActivationCheckTask reads it), accessible when that token sees the zone.
    /// </summary>
    public CloudflareZoneInfo GetCloudflareZoneInfo(int domainId)
    {
        var info = new CloudflareZoneInfo();
        DomainInfo domain = GetDomainItem(domainId);
        if (domain == null || domain.ZoneItemId <= 0)
            return info;

        var zoneItem = _packageController.Value.GetPackageItem(domain.ZoneItemId);
        string apiToken = zoneItem == null ? null : GetServiceSettings(zoneItem.ServiceId)?["ApiToken"];
        if (string.IsNullOrWhiteSpace(apiToken))
            return info;

        info.IsCloudflare = true;
        try
        {
            CloudflareZoneLite zone = new CloudflareApiClientLite(apiToken).GetZoneAsync(domain.DomainName).GetAwaiter().GetResult();
            if (zone != null)
            {
                info.IsAccessible = true;
                info.Status = zone.Status;
                info.NameServers = zone.NameServers?.ToArray();
            }
        }
        catch (Exception)
        {
            info.IsAccessible = false;
        }

        return info;
    }

    /// <summary>
    /// The domain's SPF (v=spf1 at the apex), DMARC (v=DMARC1 at _dmarc) and DKIM (TXT or CNAME under _domainkey)
    /// records: published means the hosted zone holds one, resolving means the external resolvers answer one.
    /// PublishedNotVerified is not given (no ownership rule says when it applies).
    /// </summary>
    public DomainTxtRecords GetDomainTxtRecords(int packageId, int domainId, string domainName)
    {
        DomainInfo domain = domainId > 0 ? GetDomainItem(domainId) : null;
        string name = domain?.DomainName ?? domainName;
        var result = new DomainTxtRecords();
        if (string.IsNullOrEmpty(name))
            return result;

        DnsRecord[] zone = domain == null ? Array.Empty<DnsRecord>() : GetDnsZoneRecords(domain.DomainId);
        string Relative(string recordName) => (recordName ?? string.Empty).TrimEnd('.').Equals(name, StringComparison.OrdinalIgnoreCase)
            ? string.Empty : (recordName ?? string.Empty).TrimEnd('.').Replace("." + name, string.Empty, StringComparison.OrdinalIgnoreCase);

        List<string> Resolve(string host, DnsRecordType type)
        {
            try
            {
                var answer = _externalDnsResolver.Value.Resolve(host, type);
                return answer?.Success == true ? answer.Records.Select(r => r.RecordData).Where(d => d != null).ToList() : new List<string>();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        List<string> spfZone = zone.Where(r => r.RecordType == DnsRecordType.TXT && Relative(r.RecordName) == string.Empty && IsTag(r.RecordData, "v=spf1")).Select(r => r.RecordData).ToList();
        List<string> spfLive = Resolve(name, DnsRecordType.TXT).Where(d => IsTag(d, "v=spf1")).ToList();
        result.SpfRecords = spfLive.Union(spfZone).ToList();
        result.SpfState = StateOf(spfZone.Count > 0, spfLive.Count > 0);

        List<string> dmarcZone = zone.Where(r => r.RecordType == DnsRecordType.TXT && Relative(r.RecordName).Equals("_dmarc", StringComparison.OrdinalIgnoreCase) && IsTag(r.RecordData, "v=DMARC1")).Select(r => r.RecordData).ToList();
        List<string> dmarcLive = Resolve("_dmarc." + name, DnsRecordType.TXT).Where(d => IsTag(d, "v=DMARC1")).ToList();
        result.DmarcRecords = dmarcLive.Union(dmarcZone).ToList();
        result.DmarcState = StateOf(dmarcZone.Count > 0, dmarcLive.Count > 0);

        List<DnsRecord> dkimZone = zone.Where(r => Relative(r.RecordName).EndsWith("._domainkey", StringComparison.OrdinalIgnoreCase)
            && (r.RecordType == DnsRecordType.TXT || r.RecordType == DnsRecordType.CNAME)).ToList();
        bool dkimLive = false;
        foreach (DnsRecord record in dkimZone)
        {
            string host = Relative(record.RecordName) + "." + name;
            List<string> live = Resolve(host, record.RecordType);
            dkimLive |= live.Count > 0;
            (record.RecordType == DnsRecordType.CNAME ? result.CnameDkimRecords : result.DkimRecords).Add(record.RecordData);
        }

        result.DkimState = StateOf(dkimZone.Count > 0, dkimLive);
        return result;
    }

    private static bool IsTag(string data, string tag) => data != null && data.Trim('"', ' ').StartsWith(tag, StringComparison.OrdinalIgnoreCase);

    private static MailAuthRecordState StateOf(bool published, bool resolving) =>
        published ? (resolving ? MailAuthRecordState.Resolving : MailAuthRecordState.PublishedNotResolving)
            : (resolving ? MailAuthRecordState.ResolvingNotPublished : MailAuthRecordState.Missing);

    #endregion

    #region Privileged access pages

    /// <summary>A page of the privileged access requests of the users under the caller (TalleRex.EnterpriseServer.DataBase's GetPAMRequestsPaged).</summary>
    public PAMRequestsPaged GetPAMRequestsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
        int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId)
    {
        var items = ReadPage<PrivilegedAccessManagementRequest>(_dataProvider.GetPAMRequestsPaged(ActorId, filterColumn, filterValue, sortColumn,
            startRow, maximumRows, userId, accessStatusId, currentAccessStatusId, dateFrom, dateTo, customerId), out int count);
        return new PAMRequestsPaged { Count = count, Items = items };
    }

    /// <summary>A page of the privileged access and documentation access requests together (TalleRex.EnterpriseServer.DataBase's GetAccessRequestsPaged).</summary>
    public AccessRequestsPaged GetAccessRequestsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
        int userId, int accessStatusId, int currentAccessStatusId, DateTime? dateFrom, DateTime? dateTo, int customerId, int requestType)
    {
        var items = ReadPage<AccessRequest>(_dataProvider.GetAccessRequestsPaged(ActorId, filterColumn, filterValue, sortColumn, startRow,
            maximumRows, userId, accessStatusId, currentAccessStatusId, dateFrom, dateTo, customerId, requestType), out int count);
        return new AccessRequestsPaged { Count = count, Items = items };
    }

    /// <summary>A page of the actions taken on users' privileged access (TalleRex.EnterpriseServer.DataBase's GetPAMAccessUserActionsHistoryPaged).</summary>
    public PAMUserActionsHistoryPaged GetPAMAccessUserActionsHistoryPaged(string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows, int userId, int actionId)
    {
        var items = ReadPage<PAMUserActionHistoryItem>(_dataProvider.GetPAMAccessUserActionsHistoryPaged(ActorId, filterColumn, filterValue,
            sortColumn, startRow, maximumRows, userId, actionId), out int count);
        return new PAMUserActionsHistoryPaged { Count = count, Items = items };
    }

    /// <summary>
    /// The service of the hosted organization that holds the domain, with its privileged access shadow groups; null when
    /// no organization holds it.
    /// </summary>
    public PAMServiceModel FindHostedOrgPAMServiceWithGroups(string domainName)
    {
        var domain = ObjectUtils.FillObjectFromDataReader<TalleRex.Providers.Base.HostedSolution.OrganizationDomainName>(_dataProvider.GetExchangeOrganizationDomainByDomain(domainName));
        var organization = domain == null ? null : _packageController.Value.GetPackageItem(domain.ItemId);
        return organization == null ? null : new PAMServiceModel { ServiceId = organization.ServiceId, ShadowGroups = GetServicePAMShadowGroups(organization.ServiceId) };
    }

    /// <summary>
    /// A domain expiration letter's link: a DomainsAccessTokens row (AddDomainAccessToken) under a new guid, living the
    /// hours that the DomainExpirationSettings system setting gives its kind (else 24), pressed at the portal's
    /// api/DomainExpiration (DomainExpirationController).
    /// </summary>
    public string GenerateDomainAccessTokenLink(string webPortalUrl, int ownerUserId, int customerId, int domainId, DomainAccessTypeEnum accessType)
    {
        string lifeSpanSetting = accessType switch
        {
            DomainAccessTypeEnum.DomainIsOnAutoRenew => SystemSettings.LINK_DOMAIN_IS_ON_AUTO_RENEW_LIFE_SPAN,
            DomainAccessTypeEnum.NoLongerAutoRenewLetItExpire => SystemSettings.LINK_NO_LONGER_AUTO_RENEW_LET_IT_EXPIRE_LIFE_SPAN,
            _ => null
        };
        int hours = lifeSpanSetting == null ? 0 : _systemController.Value.GetSystemSettings(SystemSettings.DOMAIN_EXPIRATION_SETTINGS)?.GetValueOrDefault(lifeSpanSetting, 0) ?? 0;
        var token = new DomainAccessToken
        {
            OwnerUserID = ownerUserId,
            CustomerID = customerId,
            DomainID = domainId,
            AccessTokenGuid = Guid.NewGuid(),
            ExpirationDate = DateTime.Now.AddHours(hours > 0 ? hours : 24),
            TokenType = accessType
        };
        _dataProvider.AddDomainAccessToken(token);
        return (webPortalUrl ?? string.Empty).TrimEnd('/') + "/api/DomainExpiration?id=" + token.AccessTokenGuid;
    }

    /// <summary>
    /// The page a pressed domain link answers. A link of the auto-renew or let-it-expire kind turns the domain's
    /// expiration notifications off and answers its owner's thank-you text (DomainExpirationSettings); a summary or
    /// billing link answers the domain's name, expiration date and registrar; an unknown or expired link the owner's
    /// LinkExpiredMessage.
    /// </summary>
    public byte[] PressDomainAccessTokenLink(Guid accessTokenGuid)
    {
        var token = _dataProvider.GetDomainAccessTokenByGuid(accessTokenGuid);
        var domain = token == null ? null : _dataProvider.GetDomain(token.OwnerUserID, token.DomainID).FillObjectFromDataReader<DomainInfo>();
        var settings = token == null ? null : _userController.Value.GetUserSettings(token.OwnerUserID, UserSettings.DOMAIN_EXPIRATION_SETTINGS);
        string Text(string name, string otherwise) => string.IsNullOrEmpty(settings?[name]) ? otherwise : settings[name];

        string[] lines;
        if (domain == null || token.ExpirationDate < DateTime.Now)
            lines = new[] { Text(UserSettings.LINK_EXPIRED_THANK_YOU_MESSAGE, "This link has expired.") };
        else if (token.TokenType == DomainAccessTypeEnum.DomainIsOnAutoRenew || token.TokenType == DomainAccessTypeEnum.NoLongerAutoRenewLetItExpire)
        {
            domain.IsDisableExpirationNotifications = true;
            _dataProvider.UpdateDomain(token.OwnerUserID, domain);
            lines = new[] { Text(token.TokenType == DomainAccessTypeEnum.DomainIsOnAutoRenew
                    ? UserSettings.LINK_DOMAIN_IS_ON_AUTO_RENEW_THANK_YOU_MESSAGE : UserSettings.LINK_NO_LONGER_AUTO_RENEW_LET_IT_EXPIRE_THANK_YOU_MESSAGE,
                "Thank you! You will no longer get Expiration Notifications for this domain until Next Expiration Period.") };
        }
        else
            lines = new[] { domain.DomainName, "Expiration date: " + domain.ExpirationDate?.ToString("d"), "Registrar: " + domain.RegistrarName };
        return Encoding.UTF8.GetBytes("<html><body><p>" + string.Join("<br/>", lines.Select(global::System.Net.WebUtility.HtmlEncode)) + "</p></body></html>");
    }

    /// <summary>As PressDomainAccessTokenLink, for the link as the portal shows it (the token is its guid); the caller's address goes to the log.</summary>
    public string PressDomainAccessLink(string publicLink, string ipAddress)
    {
        var guid = Regex.Match(publicLink ?? string.Empty, @"[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}");
        _taskManager.Write("Domain link pressed from " + ipAddress);
        return Encoding.UTF8.GetString(PressDomainAccessTokenLink(guid.Success ? Guid.Parse(guid.Value) : Guid.Empty));
    }

    #endregion
}
