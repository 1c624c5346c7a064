/*
 * One recommendation about licensing on a connection, carrying its type, SKU and quantity, an
 * optional recoverable monthly cost with its currency, and detail text.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorRecommendationInfo
    {
        public string Type { get; set; } = string.Empty;
        public int ConnectionId { get; set; }
        public string ConnectorKey { get; set; } = string.Empty;
        public string ConnectionName { get; set; } = string.Empty;
        public string Sku { get; set; } = string.Empty;
        public string LicenseName { get; set; } = string.Empty;
        public int Quantity { get; set; }
        public decimal? MonthlyCostRecoverable { get; set; }
        public string Currency { get; set; } = "USD";
        public string Detail { get; set; } = string.Empty;
        /// <summary>
        /// Both of these stay null when the recommendation is not tied to a single user or account.
        /// </summary>
        public string UserEmail { get; set; }
        public int? CynedexAccountId { get; set; }
    }
}
