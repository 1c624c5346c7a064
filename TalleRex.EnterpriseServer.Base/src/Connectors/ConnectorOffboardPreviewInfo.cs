/*
 * Sums up what offboarding would affect across connections: licenses, recoverable monthly cost and
 * whether any account can be deleted.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorOffboardPreviewInfo
    {
        public bool HasConnections { get; set; }
        public int TotalLicenseCount { get; set; }
        public decimal? TotalMonthlyCostRecoverable { get; set; }
        /// <summary>
        /// Defaults to "USD"; TotalMonthlyCostRecoverable stays null when no cost figure is set.
        /// </summary>
        public string Currency { get; set; } = "USD";
        public bool AnyAccountDeletable { get; set; }
        public List<ConnectorOffboardPreviewItemInfo> Items { get; set; } = new List<ConnectorOffboardPreviewItemInfo>();
    }
}
