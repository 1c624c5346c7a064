/*
 * Data model deriving from StatementModel for a hosting package summary. It gathers the user,
 * reseller, space and plan together with the package's web sites, domains, FTP and mail accounts,
 * DNS records, organizations and server addresses. The constructor fills Items with empty address
 * placeholders for each key in ItemKeys and sets every collection to an empty one. A new letter
 * therefore has no null lists or arrays until a caller replaces them.
 */
using System.Collections;
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.Ftp;
using TalleRex.Core.Common.Providers.Base.Mail;
using TalleRex.Core.Common.Providers.Base.Web;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class PackageSummaryLetter : StatementModel
    {
        public PackageSummaryLetter()
        {
            // Runs first so Items holds its placeholder entries before any other member is
            // touched.
            InitializeItems();
            NameServers = new string[] { };
            WebSites = new List<WebSite>();
            Domains = new List<DomainInfo>();
            FtpAccounts = new List<FtpAccount>();
            MailAccounts = new List<MailAccount>();
            MailRecords = new List<GlobalDnsRecord>();
            ExchangeOrganizations = new List<Organization>();
            SmtpServers = new string[] { };
        }

        /// <summary>
        /// Replaces Items with a new Hashtable and adds three empty-string entries per key,
        /// suffixed "Address", "ExternalAddress" and "InternalAddress". For example, "MySQL5"
        /// yields "MySQL5Address", "MySQL5ExternalAddress" and "MySQL5InternalAddress". With the 11
        /// keys that makes 33 entries.
        /// </summary>
        private void InitializeItems()
        {
            Items = new Hashtable();
            foreach (string itemKey in ItemKeys)
            {
                Items[itemKey + "Address"] = string.Empty;
                Items[itemKey + "ExternalAddress"] = string.Empty;
                Items[itemKey + "InternalAddress"] = string.Empty;
            }
        }

        /// <summary>
        /// Builds a new array on every read, so editing the returned array changes nothing. A key
        /// added here gets its placeholders on the next construction.
        /// </summary>
        public string[] ItemKeys
        {
            get
            {
                return new[]
                {
                    "MsSQL2000",
                    "MsSQL2005",
                    "MsSQL2008",
                    "MsSQL2012",
                    "MsSQL2014",
                    "MsSQL2016",
                    "MsSQL2017",
                    "MsSQL2019",
                    "MySQL4",
                    "MySQL5",
                    "MySQL8"
                };
            }
        }

        /// <summary>
        /// Assigning a new table drops the preset placeholders, so callers usually set values on
        /// the existing entries.
        /// </summary>
        public Hashtable Items { get; set; }

        public bool Signup { get; set; }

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

        public List<Organization> ExchangeOrganizations { get;set; }

        public string TempDomain { get; set; }

        public string AutodiscoverIP { get; set; }

        public string AutodiscoverDomain { get; set; }

        public string OwaUrl { get;set; }

        public string ActiveSyncServer { get; set; }

        public string[] SmtpServers { get; set; }

        public string PackageRootFolder { get; set; }
    }
}
