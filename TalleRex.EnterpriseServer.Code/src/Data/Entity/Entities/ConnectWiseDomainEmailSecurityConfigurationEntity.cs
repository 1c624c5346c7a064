using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseDomainEmailSecurityConfiguration (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ConnectWiseDomainEmailSecurityConfigurationEntity
    {
        [Key]
        public int Id { get; set; }
        public int PackageId { get; set; }
        public int DomainId { get; set; }
        public int TypeId { get; set; }
        public int? TicketId { get; set; }
        public bool IsTicketClosed { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
