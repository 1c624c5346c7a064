using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SharePointOnlineStorageOpportunities: the sales opportunity opened for a tenant whose
    /// SharePoint Online storage ran low; IsEpisodeEnded closes the episode it was opened for.
    /// </summary>
    [Table("SharePointOnlineStorageOpportunities")]
    public partial class SharePointOnlineStorageOpportunityEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid TenantId { get; set; }
        public string OrgItemIds { get; set; }
        public string OrganizationNames { get; set; }
        public int OpportunityId { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsEpisodeEnded { get; set; }
    }
}
