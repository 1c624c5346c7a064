using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorSyncState: The last sync of a connection: when, its status and error.
    /// </summary>
    [Table("ConnectorSyncState")]
    public partial class ConnectorSyncStateEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ConnectionId { get; set; }
        public DateTimeOffset? LastSyncAt { get; set; }
        public string Status { get; set; }
        public string ErrorMessage { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }
}
