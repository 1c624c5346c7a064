/*
 * Builds a CSV report of organization statistics from the items of the base report. ToCSV writes a
 * header row, one row per item and a closing totals row. Title columns come from a fixed list, and
 * each counter becomes an Assigned and a Used column, except counters marked with '#', which get
 * only Used. Each registered Office 365 license adds another pair. _totalSumms is keyed by counter
 * header text and license description; it is reset at the start of every ToCSV call, increased per
 * item and written at the end. Licenses must be registered through AddOffice365LicenseHeader
 * before ToCSV so header, rows and totals carry the same license columns.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace TalleRex.Core.Common.HostedSolution
{
    public class OrganizationStatisticsReport : BaseReport<OrganizationStatisticsRepotItem>
    {
        /// <summary>
        /// Maps license name to description; keys select offers from each item, while values become
        /// column headers and total keys. Header, rows and totals all enumerate this same
        /// dictionary, so their columns line up only while it is left unchanged during ToCSV.
        /// </summary>
        public Dictionary<string, string> Office365LicensesHeaders = new Dictionary<string, string>();
        private string _aSuffix = " (Assigned)";
        private string _uSuffix = " (Used)";
        /// <summary>
        /// Running sums of used values, keyed by counter header text and license description; only
        /// Used values are totaled, Assigned values are not.
        /// </summary>
        readonly Dictionary<string, double> _totalSumms = new Dictionary<string, double>();
        /// <summary>
        /// Nine identifying columns, one CSV field each and not totaled; the totals row leaves them
        /// blank except for a Total: label in the last one.
        /// </summary>
        private readonly string[] _headersForTitles = {
                    "Top Reseller",
                    "Reseller",
                    "Customer",
                    "Customer Created",
                    "Hosting Space",
                    "Hosting Space Created",
                    "Organization Name",
                    "Organization Created",
                    "Organization ID" };

        /// <summary>
        /// Order matters: AddCountersValuesToReport writes values in this order and
        /// IncreaseTotalSumms indexes it by position 0 to 18. A leading '#' marks a counter that
        /// has only a Used column, so the nineteen counters give 16 x 2 + 3 = 35 columns.
        /// </summary>
        private readonly string[] _headersForCounters = {
                    "Total users",
                    "Total mailboxes",
                    "#User mailboxes",
                    "#Shared mailboxes",
                    "#Resource mailboxes",
                    "Total mailboxes size(Mb)",
                    "Total Public Folders size(Mb)",
                    "Total SharePoint site collections",
                    "Total SharePoint site collections size(Mb)",
                    "Total CRM users",
                    "Total Lync users",
                    "Total Lync EV users",
                    "Cloud Folders",
                    "Cloud Folders MB",
                    "RDS Servers",
                    "RDS Collections",
                    "RDS Users",
                    "Office 365 Domains",
                    "Office 365 Users"
        };

        /// <summary>
        /// Every data row and the totals row begin with a newline, so the header needs none and the
        /// output ends without a line break.
        /// </summary>
        public override string ToCSV()
        {
            var sb = new StringBuilder();

            AddCSVHeader(sb);

            // Must run before the loop: IncreaseTotalSumms uses the dictionary indexer with +=,
            // which throws KeyNotFoundException for a key not added here. With no items the totals
            // row still appears, all zeros.
            PrepareTotalSummsDictionary();

            foreach (var item in Items)
            {
                var mainBuilder = new StringBuilder();
                mainBuilder.Append("\n");
                mainBuilder.AppendFormat("{0},", ToCsvString(item.TopResellerName));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.ResellerName));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.CustomerName));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.CustomerCreated));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.HostingSpace));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.HostingSpaceCreated));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.OrganizationName));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.OrganizationCreated));
                mainBuilder.AppendFormat("{0},", ToCsvString(item.OrganizationID));
                AddCountersValuesToReport(mainBuilder, item);

                IncreaseTotalSumms(item);

                // Each value is written with a trailing comma, so the row's final one is trimmed
                // here.
                sb.Append(mainBuilder.ToString().TrimEnd(','));
            }

            AddTotalSummsToReport(sb);

            // Removes the totals row's trailing comma.
            return sb.ToString().TrimEnd(',');
        }

        private void AddCSVHeader(StringBuilder sb)
        {
            var headersBuilder = _headersForTitles.Aggregate("", (s, titleHeader) => s + titleHeader + ",");

            // For example, "Total users" yields "Total users (Assigned),Total users (Used)," while
            // "#User mailboxes" yields only "User mailboxes (Used)," with the '#' dropped.
            headersBuilder = _headersForCounters.Aggregate(headersBuilder, (s, counterHeader) =>
           {
               var res = s + counterHeader + _aSuffix + "," + counterHeader + _uSuffix + ",";
               if (counterHeader.StartsWith("#"))
               {
                   res = s + counterHeader.TrimStart('#') + _uSuffix + ",";
               }

               return res;
           });

            // Each license description becomes two columns wrapped in double quotes, so a comma
            // inside a description stays within one field.
            headersBuilder = Office365LicensesHeaders.Aggregate(headersBuilder, (s, licenseHeader) => s + "\"" + licenseHeader.Value + _aSuffix + "\",\"" + licenseHeader.Value + _uSuffix + "\",");

            sb.Append(headersBuilder.TrimEnd(','));
        }

        /// <summary>
        /// Adds every counter and every license description with zero. Dictionary.Add throws
        /// ArgumentException on a duplicate key, so license descriptions must differ from each
        /// other and from the counter headers.
        /// </summary>
        private void PrepareTotalSummsDictionary()
        {
            _totalSumms.Clear();

            foreach (var counterHeader in _headersForCounters)
            {
                _totalSumms.Add(counterHeader, 0);
            }

            foreach (var license in Office365LicensesHeaders)
            {
                _totalSumms.Add(license.Value, 0);
            }
        }

        /// <summary>
        /// Writes the 35 counter fields, then two per registered license, each followed by a comma;
        /// Assigned values pass through UnlimitedToCsvString and Used values through ToCsvString.
        /// </summary>
        private void AddCountersValuesToReport(StringBuilder sb, OrganizationStatisticsRepotItem item)
        {
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalUsersAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalUsers));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalMailboxesAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalMailboxes));
            sb.AppendFormat("{0},", ToCsvString(item.TotalMailboxesUser));
            sb.AppendFormat("{0},", ToCsvString(item.TotalMailboxesShared));
            sb.AppendFormat("{0},", ToCsvString(item.TotalMailboxesResource));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalMailboxesSizeAssigned));
            // Sizes are divided by 1024 twice to fit the (Mb) header, so 5242880 becomes 5; the
            // Assigned sizes beside them are written as stored.
            sb.AppendFormat("{0},", ToCsvString(item.TotalMailboxesSize / 1024d / 1024d));
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalPublicFoldersSizeAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalPublicFoldersSize / 1024d / 1024d));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalSharePointSiteCollectionsAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalSharePointSiteCollections));
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalSharePointSiteCollectionsSizeAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalSharePointSiteCollectionsSize / 1024d / 1024d));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalCRMUsersAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalCRMUsers));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalLyncUsersAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalLyncUsers));
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.TotalLyncEVUsersAssigned));
            sb.AppendFormat("{0},", ToCsvString(item.TotalLyncEVUsers));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.CloudFolders.Assigned));
            sb.AppendFormat("{0},", ToCsvString(item.CloudFolders.Used));
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.CloudFoldersMB.Assigned));
            sb.AppendFormat("{0},", ToCsvString(item.CloudFoldersMB.Used));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.RDSServers.Assigned));
            sb.AppendFormat("{0},", ToCsvString(item.RDSServers.Used));
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.RDSCollections.Assigned));
            sb.AppendFormat("{0},", ToCsvString(item.RDSCollections.Used));
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.RDSUsers.Assigned));
            sb.AppendFormat("{0},", ToCsvString(item.RDSUsers.Used));

            sb.AppendFormat("{0},", UnlimitedToCsvString(item.Office365Domains.Assigned));
            sb.AppendFormat("{0},", ToCsvString(item.Office365Domains.Used));
            sb.AppendFormat("{0},", UnlimitedToCsvString(item.Office365Users.Assigned));
            sb.AppendFormat("{0},", ToCsvString(item.Office365Users.Used));

            foreach (var license in Office365LicensesHeaders.Keys)
            {
                if (item.Office365LicenseOffers.ContainsKey(license))
                {
                    sb.AppendFormat("{0},", UnlimitedToCsvString(item.Office365LicenseOffers[license].Quota.Assigned));
                    sb.AppendFormat("{0},", ToCsvString(item.Office365LicenseOffers[license].Quota.Used));
                }
                else
                {
                    // An organization without this license still gets two zero fields, keeping
                    // later columns aligned with the header.
                    sb.Append("0,0,");
                }
            }
        }

        /// <summary>
        /// Adds each item's Used values into _totalSumms by header position, so these indices must
        /// follow the order of _headersForCounters.
        /// </summary>
        private void IncreaseTotalSumms(OrganizationStatisticsRepotItem item)
        {
            _totalSumms[_headersForCounters[0]] += item.TotalUsers;
            _totalSumms[_headersForCounters[1]] += item.TotalMailboxes;
            _totalSumms[_headersForCounters[2]] += item.TotalMailboxesUser;
            _totalSumms[_headersForCounters[3]] += item.TotalMailboxesShared;
            _totalSumms[_headersForCounters[4]] += item.TotalMailboxesResource;

            // Divided the same way as in AddCountersValuesToReport, so the total matches the sum
            // of the row values.
            _totalSumms[_headersForCounters[5]] += item.TotalMailboxesSize / 1024d / 1024d;
            _totalSumms[_headersForCounters[6]] += item.TotalPublicFoldersSize / 1024d / 1024d;

            _totalSumms[_headersForCounters[7]] += item.TotalSharePointSiteCollections;
            _totalSumms[_headersForCounters[8]] += item.TotalSharePointSiteCollectionsSize / 1024d / 1024d;

            _totalSumms[_headersForCounters[9]] += item.TotalCRMUsers;

            _totalSumms[_headersForCounters[10]] += item.TotalLyncUsers;
            _totalSumms[_headersForCounters[11]] += item.TotalLyncEVUsers;

            _totalSumms[_headersForCounters[12]] += item.CloudFolders.Used;
            _totalSumms[_headersForCounters[13]] += item.CloudFoldersMB.Used;

            _totalSumms[_headersForCounters[14]] += item.RDSServers.Used;
            _totalSumms[_headersForCounters[15]] += item.RDSCollections.Used;
            _totalSumms[_headersForCounters[16]] += item.RDSUsers.Used;

            _totalSumms[_headersForCounters[17]] += item.Office365Domains.Used;
            _totalSumms[_headersForCounters[18]] += item.Office365Users.Used;

            foreach (var license in Office365LicensesHeaders.Keys)
            {
                if (item.Office365LicenseOffers.ContainsKey(license))
                {
                    // The sum is keyed by the offer's Description, while the totals row reads it
                    // by the registered header description. The two must be equal, since += on a
                    // missing key throws KeyNotFoundException.
                    var licenseName = item.Office365LicenseOffers[license].Description;
                    _totalSumms[licenseName] += item.Office365LicenseOffers[license].Quota.Used;
                }
            }
        }

        /// <summary>
        /// Writes the totals row: eight leading commas and Total: put the label in the ninth
        /// column, under Organization ID. Each counter without '#' gets an empty field under its
        /// Assigned column before the sum, and each license likewise gets an empty field and then
        /// its sum.
        /// </summary>
        private void AddTotalSummsToReport(StringBuilder mainBuilder)
        {
            // Add report suumarize
            mainBuilder.Append("\n");

            for (var i = 0; i < _headersForTitles.Length - 1; i++)
            {
                mainBuilder.Append(",");
            }
            mainBuilder.Append("Total:,");

            foreach (var counter in _headersForCounters)
            {
                var value = _totalSumms[counter];
                if (!counter.StartsWith("#"))
                {
                    mainBuilder.AppendFormat(",");
                }
                mainBuilder.AppendFormat("{0},", ToCsvString(value));
            }

            foreach (var license in Office365LicensesHeaders.Keys)
            {
                var licenseName = Office365LicensesHeaders[license];
                mainBuilder.AppendFormat(",");
                mainBuilder.AppendFormat("{0},", ToCsvString(_totalSumms[licenseName]));
            }
        }

        /// <summary>
        /// A name already present is ignored, so the first description registered for a name is
        /// kept.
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
    /// Holds one organization's statistics as read by OrganizationStatisticsReport. The quota
    /// properties and Office365LicenseOffers are get-only over instances created with the item, so
    /// callers fill in Assigned and Used on the existing objects rather than replacing them.
    /// </summary>
    [Attributes.AutoDataContract]
    public class OrganizationStatisticsRepotItem : BaseStatistics
    {
        public int TotalUsers { get; set; }

        public int TotalUsersAssigned { get; set; }

        public int TotalMailboxes { get; set; }

        public int TotalMailboxesUser { get; set; }

        public int TotalMailboxesShared { get; set; }

        public int TotalMailboxesResource { get; set; }

        public int TotalMailboxesAssigned { get; set; }

        public long TotalMailboxesSize { get; set; }

        public double TotalMailboxesSizeAssigned { get; set; }

        public long TotalPublicFoldersSize { get; set; }

        public double TotalPublicFoldersSizeAssigned { get; set; }

        public int TotalSharePointSiteCollections { get; set; }

        public int TotalSharePointSiteCollectionsAssigned { get; set; }

        public long TotalSharePointSiteCollectionsSize { get; set; }

        public long TotalSharePointSiteCollectionsSizeAssigned { get; set; }

        public int TotalSharePointEnterpriseSiteCollections { get; set; }

        public int TotalSharePointEnterpriseSiteCollectionsAssigned { get; set; }

        public long TotalSharePointEnterpriseSiteCollectionsSize { get; set; }

        public double TotalSharePointEnterpriseSiteCollectionsSizeAssigned { get; set; }

        public int TotalCRMUsers { get; set; }

        public int TotalCRMUsersAssigned { get; set; }

        public int TotalLyncUsers { get; set; }

        public int TotalLyncUsersAssigned { get; set; }

        public int TotalLyncEVUsers { get; set; }

        public int TotalLyncEVUsersAssigned { get; set; }

        private readonly Quota _office365Domains = new Quota();

        public Quota Office365Domains
        {
            get { return _office365Domains; }
        }

        private readonly Quota _office365Users = new Quota();

        public Quota Office365Users
        {
            get { return _office365Users; }
        }

        private readonly Quota _cloudFolders = new Quota();

        public Quota CloudFolders
        {
            get { return _cloudFolders; }
        }

        private readonly Quota _cloudFoldersMB = new Quota();

        public Quota CloudFoldersMB
        {
            get { return _cloudFoldersMB; }
        }

        private readonly Quota _rdsServers = new Quota();

        public Quota RDSServers
        {
            get { return _rdsServers; }
        }

        private readonly Quota _rdsCollections = new Quota();

        public Quota RDSCollections
        {
            get { return _rdsCollections; }
        }

        private readonly Quota _rdsUsers = new Quota();

        public Quota RDSUsers
        {
            get { return _rdsUsers; }
        }

        /// <summary>
        /// Keyed by license name; the report looks up offers with the keys of its
        /// Office365LicensesHeaders, and an item missing a key gets zero fields.
        /// </summary>
        private readonly Dictionary<string, Office365LicenseOffer> _office365LicenseOffers = new Dictionary<string, Office365LicenseOffer>();

        public Dictionary<string, Office365LicenseOffer> Office365LicenseOffers
        {
            get { return _office365LicenseOffers; }
        }
    }
}
