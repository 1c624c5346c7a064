using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseOversizedMailbox: the help-desk ticket opened for an oversized mailbox of an
    /// organization (ItemId) and its account; IsOrphan marks rows whose ticket is no longer in the help desk.
    /// </summary>
    [Table("ConnectWiseOversizedMailbox")]
    public partial class ConnectWiseOversizedMailboxEntity
    {
        [Key]
        public int Id { get; set; }
        public int? ItemId { get; set; }
        public int TicketId { get; set; }
        public int? ExchangeAccountId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ResolvedDate { get; set; }
        public bool IsTicketClosed { get; set; }
        public bool IsOrphan { get; set; }
        // TalleRex.EnterpriseServer.DataBase Migration4279: IsO365Account BIT NOT NULL DEFAULT(1).
        public bool IsO365Account { get; set; }
    }
}
