using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TicketBoardRouting: a user's help-desk routing rule: tickets on the source boards (comma-separated ids) whose request matches go to the destination board.
    /// </summary>
    [Table("TicketBoardRouting")]
    public partial class TicketBoardRoutingEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserID { get; set; }
        public string Request { get; set; }
        public int? DestinationBoardId { get; set; }
        public string CompanyIdentifier { get; set; }
        public string Validation { get; set; }
        public string SourceBoardIds { get; set; }
        public bool SendToSocProcessor { get; set; }
    }
}
