using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// Result of the DEX dashboard aggregate query: KPIs, factor counts,
    /// location ranking top-N, and location dropdown options. Per-device
    /// rows are returned separately by <c>GetDexDashboardAsync</c>.
    /// </summary>
    public class DexDashboardAggregates
    {
        public int Total { get; set; }
        public int Healthy { get; set; }
        public int Caution { get; set; }
        public int Degraded { get; set; }
        public int Critical { get; set; }
        public int NoScore { get; set; }
        public bool HasMultipleLocations { get; set; }
        /// <summary>
        /// Starts empty rather than null, so a dashboard with no flagged devices can be enumerated
        /// without a null check.
        /// </summary>
        public Dictionary<DexReason, int> FactorCounts { get; set; } = new Dictionary<DexReason, int>();
        /// <summary>
        /// Starts as an empty array, so the ranking table renders with no rows when nothing
        /// qualifies.
        /// </summary>
        public DexDashboardRankingRow[] Ranking { get; set; } = global::System.Array.Empty<DexDashboardRankingRow>();
        public string[] LocationOptions { get; set; } = new string[0];
    }

    /// <summary>
    /// One ranking row -- group name (computer-name prefix on multi-site,
    /// OrgName on single-site) and avg DEX score.
    /// </summary>
    public class DexDashboardRankingRow
    {
        /// <summary>
        /// For multi-site: the 5-char computer-name prefix
        /// or '--' (sentinel for row.InventoryDevice.ComputerName IS NULL).
        /// For single-site: the device's OrgName. Either case never null
        /// from the UI's perspective -- the ToUiData computed-column block
        /// coalesces ComputerName IS NULL to '--' (sentinel) and any
        /// OrgName IS NULL to ''. Renders as a clickable link unless the
        /// group is the ALL row.
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// Null when no device in the group has a score, which keeps such groups apart from a true
        /// average of zero.
        /// </summary>
        public double? AvgDexScoreOverall { get; set; }
        /// <summary>
        /// Number of devices in the group, which may include unscored ones that do not count toward
        /// the average.
        /// </summary>
        public int DeviceCount { get; set; }

        /// <summary>
        /// OrgItemID for the ALL vs filter decision in returnParams.
        /// OrgItem.Id = Int32.MinValue (-2147483648) triggers ALL.
        /// Single-site mode populates this from row.DeviceLocation.OrgItemID;
        /// multi-site mode sets it to Int32.MinValue so the ALL-row link
        /// clicks through to the unfiltered ALL view.
        /// </summary>
        public int OrgItemId { get; set; }
    }
}
