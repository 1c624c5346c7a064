using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor
{
    /// <summary>
    /// Pure decision logic of the SharePoint Online storage ticket: the ticket is opened on reaching
    /// <see cref="TicketThresholdPercent"/> and auto-closed once usage drops below the auto-close
    /// threshold.
    /// </summary>
    public static class SharePointOnlineStorageTicketRules
    {
        public const double TicketThresholdPercent = 100;
        public const string SummaryPrefix = "SharePoint Online Storage Limit";
        public const string OrganizationGoneReason = "organization no longer has SharePoint Online";

        /// <summary>
        /// Zero is valid and means usage never counts as dropped. Values from 100 up are rejected,
        /// as the ticket itself opens at 100.
        /// </summary>
        public static bool IsAutoCloseThresholdValid(int autoCloseThreshold)
        {
            // Must stay strictly below the opening threshold; a value of 100 would close a ticket
            // on the same reading that opens it.
            return autoCloseThreshold >= 0 && autoCloseThreshold < TicketThresholdPercent;
        }

        public static bool ReachedLimit(bool dataAvailable, double usagePercent)
        {
            // Needs usage at or above 100 percent, so exactly reaching the quota already counts.
            return dataAvailable && usagePercent >= TicketThresholdPercent;
        }

        public static bool DroppedBelowAutoCloseThreshold(bool dataAvailable, double usagePercent, int autoCloseThreshold)
        {
            // Strict less-than, so a threshold of 0 never fires, since usage can't be negative.
            // Missing data never closes a ticket.
            return dataAvailable && usagePercent < autoCloseThreshold;
        }

        /// <summary>
        /// Whether an open record falls into this run's scope: the selected organization when one
        /// is given, the run's packages otherwise.
        /// </summary>
        public static bool IsInRunScope(IEnumerable<int> recordOrgItemIds, int recordPackageId, int selectedOrgItemId, ISet<int> runPackageIds)
        {
            // A selected organization matches if it is any of the record's organizations, so a
            // record for a shared tenant stays in scope through any member.
            return selectedOrgItemId > 0
                ? recordOrgItemIds.Contains(selectedOrgItemId)
                : runPackageIds.Contains(recordPackageId);
        }

        /// <summary>
        /// Example: "SharePoint Online Storage Limit A, B"; the fixed prefix lets existing tickets
        /// be found by their summary.
        /// </summary>
        public static string GetSummary(string organizationNames)
        {
            return $"{SummaryPrefix} {organizationNames}";
        }

        public static string GetDescription(SharePointOnlineStorageItem item, DateTime checkedAt)
        {
            global::System.Text.StringBuilder description = new();
            description.AppendLine("SharePoint Online Storage Information:");
            // Hours and minutes use a dash, as in "03.07.2025 14-05"; MM is the month and mm the
            // minutes.
            description.AppendLine($"Date: {checkedAt.ToString("MM.dd.yyyy HH-mm", CultureInfo.InvariantCulture)}");
            description.AppendLine($"Limit Size, GB:{SharePointOnlineStorageReport.Format(item.LimitSizeGb)}");
            description.AppendLine($"Usage Size, GB:{SharePointOnlineStorageReport.Format(item.UsageSizeGb)}");
            description.AppendLine($"Usage Size, %:{SharePointOnlineStorageReport.Format(item.UsagePercent)}");
            return description.ToString();
        }

        public static string GetAutoCloseNote(string autoCloseReason)
        {
            return "Auto-Close Reason: " + autoCloseReason;
        }

        public static string GetUsageDroppedReason(int autoCloseThreshold)
        {
            return "usage dropped below " + autoCloseThreshold.ToString(CultureInfo.InvariantCulture) + "%";
        }
    }
}
