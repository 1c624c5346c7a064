using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorSuspendedLicenses: A SKU taken from an account when it was suspended, to give back on restore.
    /// </summary>
    [Table("ConnectorSuspendedLicenses")]
    public partial class ConnectorSuspendedLicenseEntity
    {
        [Key]
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public int AccountId { get; set; }
        public string ExternalUserId { get; set; }
        public string Sku { get; set; }
        public DateTimeOffset SuspendedAt { get; set; }
    }
}
