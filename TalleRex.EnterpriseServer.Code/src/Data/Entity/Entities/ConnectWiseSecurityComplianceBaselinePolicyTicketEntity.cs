using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseSecurityComplianceBaselinePolicyTicket (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ConnectWiseSecurityComplianceBaselinePolicyTicketEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public byte SettingId { get; set; }
        public bool IsTicketClosed { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        /// <summary>The setting's row and the ConnectWise configuration; no table of this layer holds them, so they stay unmapped.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public object Setting { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public object ConnectWiseConfiguration { get; set; }
    }
}
