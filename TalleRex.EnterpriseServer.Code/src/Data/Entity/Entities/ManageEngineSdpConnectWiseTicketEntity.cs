using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ManageEngineSdpConnectWiseTicket (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ManageEngineSdpConnectWiseTicketEntity
    {
        [Key]
        public int Id { get; set; }
        public long RequestId { get; set; }
        public int TicketId { get; set; }
        public DateTime MostRecentUpdateDateUtc { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int? ItemId { get; set; }
        public bool IsTicketClosed { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(ManageEngineSdpConnectWiseTicketNoteEntity.ManageEngineSdpConnectWiseTicketId))] public List<ManageEngineSdpConnectWiseTicketNoteEntity> ManageEngineSdpConnectWiseTicketNotes { get; set; }
    }
}
