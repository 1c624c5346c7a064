/*
 * Gathers what a hosting space summary letter shows: the user, reseller, space and plan, plus web
 * sites, domains, FTP and mail accounts, DNS records, Exchange organizations and server addresses.
 * The constructor gives every collection an empty instance, so a template meets no null list
 * unless a caller assigns one. It also seeds Items with a blank entry for each database address
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Mail;
using TalleRex.Providers.Base.Web;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PackageSummaryLetter : StatementModel
{
    public PackageSummaryLetter()
    {
        InitializeItems();
        NameServers = new string[0];
        WebSites = new List<WebSite>();
        Domains = new List<DomainInfo>();
        FtpAccounts = new List<FtpAccount>();
        MailAccounts = new List<MailAccount>();
        MailRecords = new List<GlobalDnsRecord>();
        ExchangeOrganizations = new List<Organization>();
        SmtpServers = new string[0];
    }

    /// <summary>
    /// Built anew on each read, so changing the returned array does not affect later reads or
    /// Items.
    /// </summary>
    public string[] ItemKeys => new[]
    {
        "MsSqlServer",
        "MsSqlServerLinux",
        "MySQL",
        "MySQLLinux",
    };

    public Hashtable Items { get; set; }

    public bool Signup { get; set; }

    /// <summary>
    /// Email and UserId are marked IgnoreStatement, unlike Signup.
    /// </summary>
    [IgnoreStatement]
    public bool Email { get; set; }

    [IgnoreStatement]
    public int UserId { get; set; }

    [Statement(PropertyName = "user")]
    public UserInfoInternal User { get; set; }

    [Statement(PropertyName = "reseller")]
    public UserInfo Reseller { get; set; }

    [Statement(PropertyName = "space")]
    public PackageContext Space { get; set; }

    [Statement(PropertyName = "plan")]
    public HostingPlanInfo Plan { get; set; }


    public string[] NameServers { get; set; }
    public string InstantAlias { get; set; }

    public List<WebSite> WebSites { get; set; }
    public List<DomainInfo> Domains { get; set; }
    public string FtpIP { get; set; }
    public List<FtpAccount> FtpAccounts { get; set; }
    public List<MailAccount> MailAccounts { get; set; }
    public string MailIP { get; set; }
    public List<GlobalDnsRecord> MailRecords { get; set; }

    // exchange
    public List<Organization> ExchangeOrganizations { get; set; }

    public string TempDomain { get; set; }

    public string AutodiscoverIP { get; set; }

    public string AutodiscoverDomain { get; set; }

    public string OwaUrl { get; set; }

    public string ActiveSyncServer { get; set; }

    public string[] SmtpServers { get; set; }
    public string PackageRootFolder { get; set; }

    /// <summary>
    /// Adds three keys for each entry of ItemKeys, twelve in all, and sets each to an empty string.
    /// For example, MySQL yields "MySQLAddress", "MySQLExternalAddress" and "MySQLInternalAddress".
    /// The Hashtable indexer overwrites an existing key rather than throwing.
    /// </summary>
    private void InitializeItems()
    {
        Items = new Hashtable();

        foreach (var key in ItemKeys)
        {
            Items[key + "Address"] = string.Empty;
            Items[key + "ExternalAddress"] = string.Empty;
            Items[key + "InternalAddress"] = string.Empty;
        }
    }
}
