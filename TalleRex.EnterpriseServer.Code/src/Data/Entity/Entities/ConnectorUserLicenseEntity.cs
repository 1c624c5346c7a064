using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorUserLicenses: One SKU assigned to one vendor user of a connection; CynedexAccountId is the panel account it matched.
    /// </summary>
    [Table("ConnectorUserLicenses")]
    public partial class ConnectorUserLicenseEntity
    {
        [Key]
        public int Id { get; set; }
        public int ConnectionId { get; set; }
        public string ExternalUserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Sku { get; set; }
        public DateTime? AssignedDate { get; set; }
        public DateTime? LastActivityDate { get; set; }
        public string Status { get; set; }
        public int? CynedexAccountId { get; set; }
    }
}
