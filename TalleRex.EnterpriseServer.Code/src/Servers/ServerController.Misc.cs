using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>
/// WHOIS lookups and domain registration data, the platform's provider list, counts for dashboards, and the
/// members that hand on to the e-mail security controller and the server agent's upgrade.
/// </summary>
public partial class ServerController
{
    private const string WhoisRootServer = "whois.iana.org";

    // No setting names the WHOIS connection: port 43 (RFC 3912), one retry, ten seconds per answer.
    private static readonly WhoisTimeoutSettings WhoisTimeouts = new WhoisTimeoutSettings { Port = 43, TimeoutMs = 10000, Retries = 1, DirectTcpTimeoutMs = 10000 };

    #region Whois

    /// <summary>Whether domain lookups go through the WhoisXmlApi service (user 1's domain policy).</summary>
    public bool GetUseWhoisXmlApiSettingValue()
    {
        UserSettings policy = _userController.Value.GetUserSettingsBehalfOfUserWithCache(1, UserSettings.DOMAIN_POLICY);
        return policy != null && policy.GetBool(UserSettings.DOMAIN_POLICY_USE_WHOIS_XML_API);
    }

    /// <summary>
    /// The WHOIS answer for an address or a domain: asked first of IANA, then of the registry IANA refers to. As HTML
    /// the text is encoded with line breaks; empty when no server answers.
    /// </summary>
    public string GetWhois(string ipOrDomain, bool isHtml)
    {
        if (string.IsNullOrWhiteSpace(ipOrDomain))
            return string.Empty;

        string query = ipOrDomain.Trim();
        string answer = QueryWhois(WhoisRootServer, query);
        string refer = answer?.Split('\n')
            .Select(line => line.Trim())
            .Where(line => line.StartsWith("refer:", StringComparison.OrdinalIgnoreCase) || line.StartsWith("whois:", StringComparison.OrdinalIgnoreCase))
            .Select(line => line.Substring(line.IndexOf(':') + 1).Trim())
            .FirstOrDefault(server => server.Length > 0);
        if (refer != null)
            answer = QueryWhois(refer, query) ?? answer;

        answer ??= string.Empty;
        return isHtml ? WebUtility.HtmlEncode(answer).Replace("\r\n", "\n").Replace("\n", "<br/>") : answer;
    }

    /// <summary>Stores the registration dates and registrar of the domain (refreshed now) and returns it with them.</summary>
    public DomainInfo UpdateDomainWhoisData(DomainInfo domain, DateTime? creationDate, DateTime? expirationDate, string registrarName)
    {
        DateTime refreshed = DateTime.Now;
        _dataProvider.UpdateWhoisDomainInfo(domain.DomainId, domain.DomainName, creationDate, expirationDate, refreshed, registrarName, refreshed);
        domain.CreationDate = creationDate;
        domain.ExpirationDate = expirationDate;
        domain.WhoisLastRefreshedDate = refreshed;
        domain.RegistrarName = registrarName;
        return domain;
    }

    private static string QueryWhois(string server, string query)
    {
        for (int attempt = 0; attempt <= WhoisTimeouts.Retries; attempt++)
        {
            try
            {
                using var client = new TcpClient();
                if (!client.ConnectAsync(server, WhoisTimeouts.Port).Wait(WhoisTimeouts.DirectTcpTimeoutMs))
                    continue;

                client.ReceiveTimeout = WhoisTimeouts.TimeoutMs;
                client.SendTimeout = WhoisTimeouts.TimeoutMs;
                using NetworkStream stream = client.GetStream();
                byte[] request = Encoding.ASCII.GetBytes(query + "\r\n");
                stream.Write(request, 0, request.Length);
                using var reader = new StreamReader(stream, Encoding.UTF8);
                return reader.ReadToEnd();
            }
            catch (Exception)
            {
                // the next attempt, or no answer from this server
            }
        }

        return null;
    }

    #endregion

    /// <summary>The provider names of the services on the platform's servers; menus are built from them.</summary>
    public List<string> GetSupportedProviders()
    {
        return ObjectUtils.CreateListFromDataSet<ServerInfo>(_dataProvider.GetAllServers(SecurityContext.AdminId))
            .SelectMany(server => _dataProvider.GetServicesByServerId(SecurityContext.AdminId, server.ServerId).CreateListFromDataReader<ServiceInfo>())
            .Select(service => service.ProviderName)
            .Where(name => !string.IsNullOrEmpty(name))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>The server's services of the group as the caller's account sees them (a peer through its owner).</summary>
    public List<ServiceInfo> GetServicesByServerIdGroupNameAsPeer(int serverId, string groupName)
        => _dataProvider.GetServicesByServerIdGroupName(_securityContext.User.EffectiveUserId, serverId, groupName).CreateListFromDataReader<ServiceInfo>();

    /// <summary>The number of addresses allocated to the user's spaces.</summary>
    public async Task<int> GetIPAddressesCountByUserId(int userId)
    {
        using var db = _dbContextFactory.Create();
        return await db.PackageIPAddresses.AsNoTracking()
            .Join(db.Packages.AsNoTracking(), address => address.PackageID, package => package.PackageID, (address, package) => package)
            .CountAsync(package => package.UserID == userId);
    }

    /// <summary>The space's domains marked for instant-alias host names.</summary>
    public List<DomainInfo> GetDomainsForInstantAlias(int packageId) => GetDomains(packageId).Where(d => d.IsUseForInstanceAliasHostnames).ToList();

    public bool IsDailyJournalEmailsSettingsEnabled(int packageId) => _emailSecurityController.Value.IsDailyJournalEmailsSettingsEnabled(packageId);

    public EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId)
        => _emailSecurityController.Value.GetDailyJournalEmailsSettingsFrequency(packageId);

    /// <summary>The shadow groups of the service's privileged access management.</summary>
    public List<ServicePAMShadowGroup> GetServicePAMShadowGroups(int serviceId)
        => _dataProvider.GetServicePAMShadowGroup(serviceId).CreateListFromDataReader<ServicePAMShadowGroup>();

    /// <summary>Makes the service's shadow groups the given ones: new ones (id 0) are added, known ones updated, the rest removed.</summary>
    public void UpdateServicePAMShadowGroups(int serviceId, List<ServicePAMShadowGroup> shadowGroups)
    {
        if (_securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin) < 0)
            return;

        shadowGroups ??= new List<ServicePAMShadowGroup>();
        var kept = new HashSet<int>(shadowGroups.Where(g => g.Id > 0).Select(g => g.Id));
        foreach (ServicePAMShadowGroup stored in GetServicePAMShadowGroups(serviceId).Where(g => !kept.Contains(g.Id)))
            _dataProvider.DeleteServicePAMShadowGroup(stored.Id);

        foreach (ServicePAMShadowGroup group in shadowGroups)
        {
            group.ServiceId = serviceId;
            if (group.Id > 0)
                _dataProvider.UpdateServicePAMShadowGroup(group);
            else
                group.Id = _dataProvider.AddServicePAMShadowGroup(group);
        }
    }

    /// <summary>Has the server agent upgrade itself (the agent restarts); 0 when the request was handed over.</summary>
    public int UpgradeServer(int serverId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
            return accountCheck;

        var proxy = new ServiceProviderProxy();
        ServiceProviderHelper.ServerInit(_apiEnviromentHelper, this, proxy, serverId);
        proxy.UpgradeServer();
        return 0;
    }
}
