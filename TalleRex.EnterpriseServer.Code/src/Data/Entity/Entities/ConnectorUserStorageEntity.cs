using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorUserStorage: One vendor user's storage use as the last sync captured it.
    /// </summary>
    [Table("ConnectorUserStorage")]
    public partial class ConnectorUserStorageEntity
    {
        [Key]
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public string ExternalUserId { get; set; }
        public string Email { get; set; }
        public long? TotalBytes { get; set; }
        public long? FilesBytes { get; set; }
        public long? MailBytes { get; set; }
        public long? PhotosBytes { get; set; }
        public DateTime AsOf { get; set; }
        public int? CynedexAccountId { get; set; }
        public DateTimeOffset CapturedAt { get; set; }
    }
}
