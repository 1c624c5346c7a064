using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorLicenses: One SKU of a connection's licence inventory as the last sync captured it.
    /// </summary>
    [Table("ConnectorLicenses")]
    public partial class ConnectorLicenseEntity
    {
        [Key]
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }
        public int? Total { get; set; }
        public int Assigned { get; set; }
        public decimal? UnitCostMonthly { get; set; }
        public string Currency { get; set; }
        public DateTimeOffset CapturedAt { get; set; }
    }
}
