using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseRiskyUser (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ConnectWiseRiskyUserEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public Guid RiskyUserId { get; set; }
        public DateTime CreatedDate { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
    }
}
