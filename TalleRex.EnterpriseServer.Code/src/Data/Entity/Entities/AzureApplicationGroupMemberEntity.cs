using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureApplicationGroupMember (Migration 4814): a catalog application in a group.
    /// </summary>
    public partial class AzureApplicationGroupMemberEntity
    {
        [Key]
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int ApplicationId { get; set; }

        [ForeignKey(nameof(GroupId))]
        public virtual AzureApplicationGroupEntity Group { get; set; }
        [ForeignKey(nameof(ApplicationId))]
        public virtual AzureApplicationCatalogEntity Application { get; set; }
    }
}
