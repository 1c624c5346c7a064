using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseExpiringAppleVppToken (the columns EsMapper copies to and from ConnectWiseExpiringAppleVppToken).
    /// </summary>
    public partial class ConnectWiseExpiringAppleVppTokenEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public string AppleVppTokenId { get; set; }
        public bool IsTicketClosed { get; set; }
        public DateTime CreatedDate { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
    }
}
