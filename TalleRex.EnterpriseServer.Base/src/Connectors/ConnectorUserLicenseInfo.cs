using System;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// A license that a connector connection reports as assigned to one external user.
    /// </summary>
    public class ConnectorUserLicenseInfo
    {
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; }
        public string ConnectorKey { get; set; }
        public string ExternalUserId { get; set; }
        public string Email { get; set; }
        public string Sku { get; set; }
        public DateTime? AssignedDate { get; set; }
        public DateTime? LastActivityDate { get; set; }
        public string Status { get; set; }
        public decimal? UnitCostMonthly { get; set; }

        /// <summary>
        /// "USD" when the license names no currency.
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// The panel account matched to the external user, if any.
        /// </summary>
        public int? CynedexAccountId { get; set; }
        public string Name { get; set; }
    }
}
