using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseDomainNonCompliantDmarcRecords (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ConnectWiseDomainNonCompliantDmarcRecordsEntity
    {
        [Key]
        public int Id { get; set; }
        public int PackageId { get; set; }
        public int? TicketId { get; set; }
        public int DomainId { get; set; }
        public bool IsTicketClosed { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
