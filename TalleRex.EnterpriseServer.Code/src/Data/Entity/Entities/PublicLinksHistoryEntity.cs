using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PublicLinksHistory: one visit of a public link (PublicLinkId): when and from which address.
    /// </summary>
    public partial class PublicLinksHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        public int PublicLinkId { get; set; }
        public DateTime VisitTime { get; set; }
        public string IpAddress { get; set; }
    }
}
