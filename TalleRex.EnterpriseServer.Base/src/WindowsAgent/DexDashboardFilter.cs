using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// Filter criteria for the DEX dashboard query. Populated from
    /// returnParams in <c>InventoryEnterpriseService.GetDexDashboardAsync()</c>.
    /// </summary>
    public class DexDashboardFilter
    {
        /// <summary>
        /// Passing null is not the same as asking for ALL; the ALL view comes from the
        /// Int32.MinValue org id carried on ranking rows.
        /// </summary>
        public int? OrgItemId { get; set; }       // null = EMPTY (parent only, no children)
        public int UserId { get; set; }
        /// <summary>
        /// Zero-based page number, counted in pages of PageSize rows.
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; } = 25;
        public string OrderBy { get; set; }       // null = default ORDER BY

        public string[] OsCaptionContainsAny { get; set; }
        public string[] LocationNamesIn { get; set; }
        public DexBand? FilterBand { get; set; }
        /// <summary>
        /// Multi-band variant of FilterBand; how the two combine is decided by the query.
        /// </summary>
        public DexBand[] FilterBands { get; set; }
        public bool FilterNoScore { get; set; }
        /// <summary>
        /// Bit mask over the DexReason values.
        /// </summary>
        public int? DexReasonsMask { get; set; }
        public NetworkAdapterConnectionTypeEnum? ConnectionType { get; set; }
    }
}
