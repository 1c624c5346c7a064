namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// A license (SKU) that a connector connection reports, with its seat counts and price.
    /// </summary>
    public class ConnectorLicenseInfo
    {
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; }
        public string ConnectorKey { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Null when the vendor reports no seat limit; Available is then null too.
        /// </summary>
        public int? Total { get; set; }

        public int Assigned { get; set; }
        public int? Available { get; set; }
        public decimal? UnitCostMonthly { get; set; }
        public string Currency { get; set; }
    }
}
