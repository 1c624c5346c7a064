using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorStoragePosition: A connection's pooled storage as the last sync captured it.
    /// </summary>
    [Table("ConnectorStoragePosition")]
    public partial class ConnectorStoragePositionEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ConnectionId { get; set; }
        public long? TotalBytes { get; set; }
        public long? UsedBytes { get; set; }
        public int? UserCount { get; set; }
        public DateTime AsOf { get; set; }
        public DateTimeOffset CapturedAt { get; set; }
    }
}
