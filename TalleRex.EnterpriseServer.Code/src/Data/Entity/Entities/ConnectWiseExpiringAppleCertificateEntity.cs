using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseExpiringAppleCertificate (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ConnectWiseExpiringAppleCertificateEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public string ExpiringAppleCertificateId { get; set; }
        public bool IsTicketClosed { get; set; }
        public DateTime CreatedDate { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
    }
}
