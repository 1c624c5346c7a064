using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorSharedStorage: One shared storage area of a connection as the last sync captured it.
    /// </summary>
    [Table("ConnectorSharedStorage")]
    public partial class ConnectorSharedStorageEntity
    {
        [Key]
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string AdministratorEmails { get; set; }
        public int? MemberCount { get; set; }
        public int? ActiveMemberCount { get; set; }
        public long? SizeBytes { get; set; }
        public bool IsOrphaned { get; set; }
        public DateTimeOffset CapturedAt { get; set; }
    }
}
