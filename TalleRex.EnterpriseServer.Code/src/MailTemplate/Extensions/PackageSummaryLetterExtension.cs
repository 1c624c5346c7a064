/*
 * Builds the package summary letter by pulling a package's hosting context from many controllers,
 * and exposes it as a template hashtable. GetModel first resolves the package and its owning user
 * and returns null if either is missing. It then fills space, plan, name servers, alias, web, DNS,
 * FTP, mail, per-group addresses, Exchange settings, home folder and reseller in sequence.
 * SetSqlServerExternalAddress writes the per-group addresses into the letter's Items hashtable.
 * GetTemplateHashtableOverloaded appends Items to the base statement accessors, so those keys
 * reach templates only for a letter that GetModel has filled.
 */
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailServers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WebServers;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.Servers;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

public static class PackageSummaryLetterExtension
{
    /// <summary>
    /// Starts from the accessors that StatementModelExtension builds for the letter and adds every
    /// Items entry by key on top of them.
    /// </summary>
    public static TemplateHashtable GetTemplateHashtableOverloaded(this PackageSummaryLetter letter, IUserController userController, IOrganizationController organizationController)
    {
        var oldAccessors = StatementModelExtension.GetTemplateHashtable(letter, userController, organizationController);

        foreach (var accessorKey in letter.Items.Keys)
        {
            oldAccessors.Add(accessorKey, letter.Items[accessorKey]);
        }

        return oldAccessors;
    }

    public static PackageSummaryLetter GetModel(int packageId, bool signup, bool email, Defer<IPackageController> packageController, Defer<IUserController> userController,
        Defer<IWebServerController> webServerController, Defer<IServerController> serverController, Defer<IFtpServerController> ftpServerController, Defer<IMailServerController> mailServerController,
        Defer<IExchangeServerController> exchangeServerController, Defer<IFilesController> filesController)
    {
        var package = packageController.Value.GetPackage(packageId);
        if (package == null)
        {
            return null;
        }

        var user = userController.Value.GetUser(package.UserId);
        if (user == null)
        {
            return null;
        }

        var letter = new PackageSummaryLetter { Signup = signup, Email = email, User = user, UserId = user.Id };

        // space
        letter.Space = packageController.Value.GetPackageContext(packageId, false);
        letter.Plan = packageController.Value.GetHostingPlan(package.PlanId);

        // name servers
        var packageSettings = packageController.Value.GetPackageSettings(packageId, "NameServers");
        // Name servers are stored as one semicolon-separated setting: "ns1;ns2" becomes two
        // entries, and an empty or null value leaves an empty array rather than null.
        var nameServers = new string[0];
        if (!string.IsNullOrEmpty(packageSettings["NameServers"]))
        {
            nameServers = packageSettings["NameServers"].Split(';');
        }

        letter.NameServers = nameServers;

        // InstantAlias
        string instantAlias = null;
        // An empty alias setting is normalised to null, not an empty string.
        packageSettings = packageController.Value.GetPackageSettings(packageId, "InstantAlias");
        if (!string.IsNullOrEmpty(packageSettings["InstantAlias"]))
        {
            instantAlias = packageSettings["InstantAlias"];
        }

        letter.InstantAlias = instantAlias;

        // web
        letter.WebSites = webServerController.Value.GetWebSites(packageId, false);

        // dns
        letter.Domains = serverController.Value.GetDomains(packageId, false);

        // FTP
        int ftpServiceId = packageController.Value.GetPackageServiceId(packageId, "FTP");
        // Only the first DNS record of the FTP service is used. Its ExternalIP is preferred, with
        // RecordData as the fallback when ExternalIP is empty. With no FTP service or no records,
        // FtpIP stays unset.
        if (ftpServiceId > 0)
        {
            List<GlobalDnsRecord> records = serverController.Value.GetDnsRecordsByService(ftpServiceId);
            if (records.Count > 0)
            {
                GlobalDnsRecord ftpRecord = records[0];
                string ip = ftpRecord.ExternalIP;
                if (string.IsNullOrEmpty(ip))
                {
                    ip = ftpRecord.RecordData;
                }

                letter.FtpIP = ip;
            }
        }

        letter.FtpAccounts = ftpServerController.Value.GetFtpAccounts(packageId, false);

        // mail
        letter.MailAccounts = mailServerController.Value.GetMailAccounts(packageId, false);
        var mailRecords = new List<GlobalDnsRecord>();
        int mailServiceId = packageController.Value.GetPackageServiceId(packageId, "Mail");
        // ServerIPAddress is read through ParseInt with a default of 0 and then looked up as an
        // external IP address. MailRecords is an empty list, not null, when the package has no
        // mail service.
        if (mailServiceId > 0)
        {
            StringDictionary settings = serverController.Value.GetServiceSettings(mailServiceId);
            if (settings != null)
            {
                letter.MailIP = serverController.Value.GetExternalIPAddress(EsCodeCommonUtils.ParseInt(settings["ServerIPAddress"], 0));
            }

            mailRecords = serverController.Value.GetDnsRecordsByService(mailServiceId);
        }

        letter.MailRecords = mailRecords;

        // SQL
        foreach (string groupName in letter.ItemKeys)
        {
            SetSqlServerExternalAddress(packageId, letter.Items, groupName, packageController, serverController);
        }

        // Exchange
        letter.ExchangeOrganizations = exchangeServerController.Value.GetExchangeOrganizations(packageId, false);
        int exchangeServiceId = packageController.Value.GetPackageServiceId(packageId, "Exchange");
        // Exchange fields are filled only when the settings come back non-null. SmtpServers is
        // split on newlines, one server per line.
        StringDictionary exchangeSettings = serverController.Value.GetServiceSettings(exchangeServiceId);
        if (exchangeSettings != null)
        {
            letter.TempDomain = exchangeSettings["TempDomain"];
            letter.AutodiscoverIP = exchangeSettings["AutodiscoverIP"];
            letter.AutodiscoverDomain = exchangeSettings["AutodiscoverDomain"];
            letter.OwaUrl = exchangeSettings["OwaUrl"];
            letter.ActiveSyncServer = exchangeSettings["ActiveSyncServer"];
            letter.SmtpServers = EsCodeCommonUtils.ParseDelimitedString(exchangeSettings["SmtpServers"], [ '\n' ]);
        }

        // files
        letter.PackageRootFolder = filesController.Value.GetHomeFolder(packageId, null);

        // reseller
        var reseller = userController.Value.GetUser(user.OwnerId);
        if (reseller != null)
        {
            reseller.Password = "";
            letter.Reseller = reseller;
        }

        return letter;
    }

    /// <summary>
    /// For a group "X" that has a service in the package, this writes XAddress and
    /// XExternalAddress, both from the ExternalAddress setting, and XInternalAddress from
    /// InternalAddress, overwriting any existing keys through the indexer. Nothing is written when
    /// the package has no service for the group.
    /// </summary>
    private static void SetSqlServerExternalAddress(int packageId, Hashtable items, string groupName,
        Defer<IPackageController> packageController, Defer<IServerController> serverController)
    {
        int sqlServerServiceId = packageController.Value.GetPackageServiceId(packageId, groupName);
        if (sqlServerServiceId > 0)
        {
            StringDictionary settings = serverController.Value.GetServiceSettings(sqlServerServiceId);
            items[$"{groupName}Address"] = settings["ExternalAddress"];
            items[$"{groupName}ExternalAddress"] = settings["ExternalAddress"];
            items[$"{groupName}InternalAddress"] = settings["InternalAddress"];
        }
    }

}
