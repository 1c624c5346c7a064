/*
 * Static helpers for the storage report and its log lines. IsDataReceived decides whether the
 * service's figures count, GetReportItems picks and orders the rows, and GetExcelColumns turns
 * those rows into column value lists, using Format for every number. NormalizeEmails cleans a
 * comma-separated recipient list.
 */
using TalleRex.EnterpriseServer.Code.Reports;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor
{
    public static class SharePointOnlineStorageReport
    {
        public const string FileName = "SharePointOnlineStorageReport.xlsx";

        /// <summary>
        /// Excel rejects sheet names longer than 31 characters.
        /// </summary>
        public const string SheetName = "SharePointOnlineStorage";

        /// <summary>
        /// Both must be positive, e.g. a limit of 0 with 5 sites, or a limit of 1024 with no sites,
        /// counts as not received.
        /// </summary>
        public static bool IsDataReceived(double limitSizeGb, int sitesCount)
        {
            // the service answers with empty values when its calls fail
            return limitSizeGb > 0 && sitesCount > 0;
        }

        /// <summary>
        /// An open ticket keeps a tenant in even when data is unavailable or usage is below the
        /// threshold. Otherwise usage must be at or above notificationPercentage, e.g. 80.0 passes
        /// a threshold of 80. Rows are sorted case-insensitively by the joined names.
        /// </summary>
        public static List<SharePointOnlineStorageItem> GetReportItems(IEnumerable<SharePointOnlineStorageItem> items, int notificationPercentage)
        {
            return items
                .Where(x => x.HasOpenTicket || (x.DataAvailable && x.UsagePercent >= notificationPercentage))
                .OrderBy(x => x.OrganizationNames, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Two decimals with a dot separator regardless of server culture, e.g. 15.456 becomes
        /// "15.46".
        /// </summary>
        public static string Format(double value)
        {
            return value.ToString("F2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every column is built from the same items in the same order, so entry i of each column
        /// belongs to one row. Size figures are blank for tenants without data.
        /// </summary>
        public static List<ExcelSheetColumn> GetExcelColumns(IReadOnlyCollection<SharePointOnlineStorageItem> items)
        {
            return new List<ExcelSheetColumn>
            {
                Column("Organization Name", 50, items, x => x.OrganizationNames),
                Column("Limit Size, GB", 20, items, x => x.DataAvailable ? Format(x.LimitSizeGb) : ""),
                Column("Usage Size, GB", 20, items, x => x.DataAvailable ? Format(x.UsageSizeGb) : ""),
                Column("Usage Size, %", 20, items, x => x.DataAvailable ? Format(x.UsagePercent) : ""),
                Column("Opportunity ID", 20, items, x => x.OpportunityId?.ToString(CultureInfo.InvariantCulture)),
                Column("Opportunity Status", 30, items, x => x.OpportunityStatus),
                Column("Sales Rep", 20, items, x => x.OpportunitySalesRep),
                Column("CW Ticket", 20, items, x => x.CwTicketId?.ToString(CultureInfo.InvariantCulture)),
                Column("CW Ticket, Created Date", 25, items, x => x.CwTicketCreatedDate),
                Column("CW Ticket Status", 25, items, x => x.CwTicketStatus),
                Column("CW Ticket, Resolved Date", 25, items, x => x.CwTicketResolvedDate)
            };
        }

        /// <summary>
        /// Each value is prefixed with ExcelReportGenerator.Red for lost deals, and the list is
        /// evaluated at once via ToList.
        /// </summary>
        private static ExcelSheetColumn Column(string name, int width, IEnumerable<SharePointOnlineStorageItem> items, Func<SharePointOnlineStorageItem, string> value)
        {
            return new ExcelSheetColumn
            {
                Name = name,
                Width = width,
                // a lost deal turns the whole row red, like the Delinquent Organizations report
                Values = items.Select(x => (x.OpportunityIsLost ? ExcelReportGenerator.Red : "") + value(x)).ToList()
            };
        }

        public static string NormalizeEmails(string emails)
        {
            if (string.IsNullOrWhiteSpace(emails))
            {
                return string.Empty;
            }

            // Trims entries, drops empty ones and removes case-insensitive duplicates keeping the
            // first, e.g. " a, ,A,b " becomes "a,b".
            return string.Join(",", emails.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
        }
    }
}
