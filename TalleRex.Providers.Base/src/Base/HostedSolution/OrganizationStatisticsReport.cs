/*
 * Data for an organization statistics report. The report holds rows of figures and adds
 * report-wide service flags plus a map of Microsoft 365 license headers. Each row carries counts
 * and sizes for users, mailboxes, public folders and SharePoint, the same service flags at row
 * level, license offers keyed by string, and several Quota objects. Callers fill in every value.
 * The only logic here keeps the first description registered for each license name.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// Organization statistics report.
    /// </summary>
    public class OrganizationStatisticsReport: BaseReport<OrganizationStatisticsRepotItem>
    {
        /// <summary>
        /// Has on prem Exchange organization.
        /// </summary>
        public bool HasOnPremExchange { get; set; }

        /// <summary>
        /// Has on prem SharePoint organization.
        /// </summary>
        public bool HasOnPremSharePoint { get; set; }

        /// <summary>
        /// Has Exchange Online organization.
        /// </summary>
        public bool HasExchangeOnline { get; set; }

        /// <summary>
        /// Has SharePoint Online organization.
        /// </summary>
        public bool HasSharePointOnline { get; set; }

        /// <summary>
        /// Has sensitivity labels.
        /// </summary>
        public bool HasSensitivityLabels { get; set; }

        /// <summary>
        /// A public field rather than a property. It starts empty, so it is never null unless
        /// someone reassigns it.
        /// </summary>
        public Dictionary<string, string> Office365LicensesHeaders = new Dictionary<string, string>();
        
        /// <summary>
        /// Adding a name a second time does nothing, so the first description wins. For example,
        /// adding ("E3", "first") and then ("E3", "second") leaves "first". A null name throws from
        /// ContainsKey.
        /// </summary>
        public void AddOffice365LicenseHeader(string name, string description)
        {
            if (!Office365LicensesHeaders.ContainsKey(name))
            {
                Office365LicensesHeaders.Add(name, description);
            }
        }
    }

    /// <summary>
    /// Organization statistics report item.
    /// </summary>
    public class OrganizationStatisticsRepotItem: BaseStatistics
    {
        public int TotalUsers { get; set; }
        public int TotalUsersAssigned { get; set; }
        public int TotalMailboxes { get; set; }
        public int TotalMailboxesUser { get;set; }
        public int TotalMailboxesShared { get;set; }
        public int TotalMailboxesResource { get;set; }
        public int TotalMailboxesAssigned { get; set; }
        public long TotalMailboxesSize { get; set; }
        /// <summary>
        /// Assigned sizes are double while the raw sizes are long, so a value computed from one
        /// needs a conversion to go into the other.
        /// </summary>
        public double TotalMailboxesSizeAssigned { get; set; }

        public long TotalPublicFoldersSize { get; set; }
        public double TotalPublicFoldersSizeAssigned { get; set; }

        public int TotalSharePointSiteCollections { get; set; }
        public int TotalSharePointSiteCollectionsAssigned { get; set; }
        public long TotalSharePointSiteCollectionsSize { get; set; }
        public long TotalSharePointSiteCollectionsSizeAssigned { get; set; }
        public int TotalExchangeOnlineMailboxes { get; set; }
        public long TotalExchangeOnlineMailboxesSize { get; set; }
        public int TotalSharePointOnlineSiteCollections { get; set; }
        public long TotalSharePointOnlineSiteCollectionsSize { get; set; }
        
        /// <summary>
        /// Has on prem Exchange organization.
        /// </summary>
        public bool HasOnPremExchange { get; set; }

        /// <summary>
        /// Has on prem SharePoint organization.
        /// </summary>
        public bool HasOnPremSharePoint { get; set; }

        /// <summary>
        /// Has Exchange Online organization.
        /// </summary>
        public bool HasExchangeOnline { get; set; }

        /// <summary>
        /// Has SharePoint Online organization.
        /// </summary>
        public bool HasSharePointOnline { get; set; }

        /// <summary>
        /// Get-only and created with the row, so it is never null. Callers add entries to it and
        /// cannot swap in another dictionary.
        /// </summary>
        public Dictionary<string, Office365LicenseOffer> Office365LicenseOffers { get; } =
            new Dictionary<string, Office365LicenseOffer>();

        /// <summary>
        /// Each row creates its own Quota instances. Because these properties are get-only, callers
        /// update the quotas in place.
        /// </summary>
        public Quota Office365Domains { get; } = new Quota();
        public Quota Office365Users { get; } = new Quota();
        public Quota CloudFolders { get; } = new Quota();
        public Quota CloudFoldersMB { get; } = new Quota();
        public Quota RDSServers { get; } = new Quota();
        public Quota RDSCollections { get; } = new Quota();
        public Quota RDSUsers { get; } = new Quota();

        /// <summary>
        /// Defaults to an empty string rather than null, so readers can use these values without a
        /// null check unless one is assigned explicitly.
        /// </summary>
        public string SensitivityLabelsStatus { get; set; } = string.Empty;
        public string SensitivityLabels { get; set; } = string.Empty;
    }
}
