using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ManageEngineSdpConnectWiseTicketNote (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ManageEngineSdpConnectWiseTicketNoteEntity
    {
        [Key]
        public int Id { get; set; }
        public int ManageEngineSdpConnectWiseTicketId { get; set; }
        public int TicketNoteId { get; set; }
        public long RequestNoteId { get; set; }
        public DateTime MostRecentUpdateDateUtc { get; set; }
        public bool IsTimeEntryNote { get; set; }
    }
}
