/*
 * One connection's share of an offboarding preview, with its license count, optional recoverable
 * cost and whether the account can be deleted.
 */
using TalleRex.EnterpriseServer.Base.Common;


namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorOffboardPreviewItemInfo
    {
        public int ConnectionId { get; set; }
        public string ConnectorKey { get; set; } = string.Empty;
        public string ConnectionName { get; set; } = string.Empty;
        public int LicenseCount { get; set; }
        public decimal? MonthlyCostRecoverable { get; set; }
        public string Currency { get; set; } = "USD";
        public bool CanDeleteAccount { get; set; }
        /// <summary>
        /// Holds text explaining why an account cannot be deleted; it has no default and stays null
        /// until set.
        /// </summary>
        public string CannotDeleteReason { get; set; }
    }
}
