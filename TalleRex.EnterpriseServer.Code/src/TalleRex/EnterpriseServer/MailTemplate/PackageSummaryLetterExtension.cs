/*
 * Assembles the data for a hosting space summary letter. The package and its owner are looked up
 * first, and null comes back if either is missing. Plan, name servers, instant alias, sites,
 * domains, FTP, mail, database addresses, Exchange settings, home folder and reseller are then
 * read from their controllers into one PackageSummaryLetter. GetTemplateHashtableOverloaded
 * flattens that model for templates, including the loose Items entries written by
 * SetSqlServerExternalAddress.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class PackageSummaryLetterExtension
    {
        /// <summary>
        /// Starts from the letter's own template table and adds every Items entry under its own
        /// key, so templates can read values that have no typed property.
        /// </summary>
        public static TemplateHashtable GetTemplateHashtableOverloaded(this PackageSummaryLetter letter)
        {
            var hashtable = letter.GetTemplateHashtable();
            foreach (var key in letter.Items.Keys)
            {
                hashtable.Add(key, letter.Items[key]);
            }
            return hashtable;
        }

        public static PackageSummaryLetter GetModel(int packageId, bool signup, bool email)
        {
            PackageInfo package = PackageController.GetPackage(packageId);
            if (package == null)
            {
                return null;
            }

            // The package owner becomes the letter's user; a missing owner also yields null.
            UserInfoInternal user = UserController.GetUser(package.UserId);
            if (user == null)
            {
                return null;
            }

            var model = new PackageSummaryLetter
            {
                Signup = signup,
                Email = email,
                User = user,
                UserId = user.Id
            };

            model.Space = PackageController.GetPackageContext(packageId);
            model.Plan = PackageController.GetHostingPlan(package.PlanId);

            // property domain
            PackageSettings packageSettings = PackageController.GetPackageSettings(packageId, "NameServers");
            var nameServers = new string[] { };
            // A setting "a;b" gives two name servers; an empty setting leaves an empty array
            // rather than null.
            if (!string.IsNullOrEmpty(packageSettings["NameServers"]))
            {
                nameServers = packageSettings["NameServers"].Split(';');
            }
            model.NameServers = nameServers;

            string instantAlias = null;
            packageSettings = PackageController.GetPackageSettings(packageId, "InstantAlias");
            // InstantAlias stays null unless the setting holds text.
            if (!string.IsNullOrEmpty(packageSettings["InstantAlias"]))
            {
                instantAlias = packageSettings["InstantAlias"];
            }
            model.InstantAlias = instantAlias;

            model.WebSites = WebServerController.GetWebSites(packageId, false);
            model.Domains = ServerController.GetDomains(packageId, false);

            // ftp service
            int ftpServiceId = PackageController.GetPackageServiceId(packageId, "FTP");
            // A service id of zero or less means no FTP service, and FtpIP is then left unset.
            if (ftpServiceId > 0)
            {
                // get dns records for the service
                List<GlobalDnsRecord> ftpRecords = ServerController.GetDnsRecordsByService(ftpServiceId);
                if (ftpRecords.Count > 0)
                {
                    // Only the first DNS record counts: its ExternalIP is used, falling back to
                    // RecordData when that is empty.
                    GlobalDnsRecord record = ftpRecords[0];
                    string ip = record.ExternalIP;
                    if (string.IsNullOrEmpty(ip))
                    {
                        ip = record.RecordData;
                    }

                    model.FtpIP = ip;
                }
            }

            model.FtpAccounts = FtpServerController.GetFtpAccounts(packageId, false);

            // mail service
            model.MailAccounts = MailServerController.GetMailAccounts(packageId, false);

            // Starting with an empty list keeps MailRecords set even when the package has no mail
            // service.
            var mailRecords = new List<GlobalDnsRecord>();
            // get mail records
            int mailServiceId = PackageController.GetPackageServiceId(packageId, "Mail");
            if (mailServiceId > 0)
            {
                // get service settings
                StringDictionary mailSettings = ServerController.GetServiceSettings(mailServiceId);
                if (mailSettings != null)
                {
                    // ServerIPAddress is parsed as an id, with 0 as fallback, and that id is
                    // resolved to an external address.
                    model.MailIP = ServerController
                        .GetExternalIPAddress(Utils.ParseInt(mailSettings["ServerIPAddress"], 0));
                }
                mailRecords = ServerController.GetDnsRecordsByService(mailServiceId);
            }
            model.MailRecords = mailRecords;

            // sql servers
            foreach (var groupName in model.ItemKeys)
            {
                // Each item key is treated as a service group name whose addresses are written
                // back into Items.
                SetSqlServerExternalAddress(packageId, model.Items, groupName);
            }

            model.ExchangeOrganizations = ExchangeServerController.GetExchangeOrganizations(packageId, false);

            // exchange service
            StringDictionary exchangeSettings = ServerController.GetServiceSettings(
                PackageController.GetPackageServiceId(packageId, "Exchange"));

            // The Exchange fields are filled only when settings came back; otherwise they keep
            // their defaults.
            if (exchangeSettings != null)
            {
                model.TempDomain = exchangeSettings["TempDomain"];
                model.AutodiscoverIP = exchangeSettings["AutodiscoverIP"];
                model.AutodiscoverDomain = exchangeSettings["AutodiscoverDomain"];
                model.OwaUrl = exchangeSettings["OwaUrl"];
                model.ActiveSyncServer = exchangeSettings["ActiveSyncServer"];

                // SmtpServers comes from one newline-separated setting, one entry per line.
                model.SmtpServers = Utils.ParseDelimitedString(exchangeSettings["SmtpServers"], '\n');
            }

            var homeFolder = FilesController.GetHomeFolder(packageId);
            model.PackageRootFolder = homeFolder;

            UserInfoInternal reseller = UserController.GetUser(user.OwnerId);
            if (reseller != null)
            {
                // The reseller's password is blanked before the object is attached, so the letter
                // model does not carry it.
                reseller.Password = "";
                model.Reseller = reseller;
            }

            return model;
        }

        /// <summary>
        /// For a group named X this writes XAddress and XExternalAddress from ExternalAddress and
        /// XInternalAddress from InternalAddress; a service id of zero or less writes nothing.
        /// </summary>
        private static void SetSqlServerExternalAddress(int packageId, Hashtable items, string groupName)
        {
            int serviceId = PackageController.GetPackageServiceId(packageId, groupName);
            if (serviceId > 0)
            {
                StringDictionary settings = ServerController.GetServiceSettings(serviceId);
                items[groupName + "Address"] = settings["ExternalAddress"];
                items[groupName + "ExternalAddress"] = settings["ExternalAddress"];
                items[groupName + "InternalAddress"] = settings["InternalAddress"];
            }
        }
    }
}
