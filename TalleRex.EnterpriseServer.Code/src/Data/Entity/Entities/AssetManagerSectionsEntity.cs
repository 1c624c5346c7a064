using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerSections: the top level of the asset tree.
    /// </summary>
    public partial class AssetManagerSectionsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Deleted { get; set; }
        public DateTime? Created { get; set; }
        public int? Cin7CategoryId { get; set; }

        public ICollection<AssetManagerCategoriesEntity> AssetManagerCategories { get; set; } = new List<AssetManagerCategoriesEntity>();
        /// <summary>The section's ticket-to-email items; no table of this layer holds them, so they stay unmapped.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public ICollection<object> TicketToEmailSectionItems { get; set; }
    }
}
