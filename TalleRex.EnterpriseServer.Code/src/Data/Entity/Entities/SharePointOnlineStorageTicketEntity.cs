using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SharePointOnlineStorageTickets: the help-desk ticket opened for a tenant whose SharePoint
    /// Online storage reached its limit; OrgItemIds and OrganizationNames list the tenant's organizations.
    /// </summary>
    [Table("SharePointOnlineStorageTickets")]
    public partial class SharePointOnlineStorageTicketEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid TenantId { get; set; }
        public string OrgItemIds { get; set; }
        public string OrganizationNames { get; set; }
        public int PackageId { get; set; }
        public int TicketId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ResolvedDate { get; set; }
        public bool IsTicketClosed { get; set; }
    }
}
