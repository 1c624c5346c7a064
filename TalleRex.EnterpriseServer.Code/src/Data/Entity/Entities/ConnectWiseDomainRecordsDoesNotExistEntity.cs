using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseDomainRecordsDoesNotExist (the columns EsMapper copies to and from ConnectWiseDomainRecordsDoesNotExist).
    /// </summary>
    public partial class ConnectWiseDomainRecordsDoesNotExistEntity
    {
        [Key]
        public int Id { get; set; }
        public int PackageId { get; set; }
        public byte TypeId { get; set; }
        public int? TicketId { get; set; }
        public int DomainId { get; set; }
        public bool IsTicketClosed { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
