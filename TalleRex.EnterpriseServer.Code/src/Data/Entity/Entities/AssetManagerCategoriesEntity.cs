using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerCategories: a group of asset types within a section.
    /// </summary>
    public partial class AssetManagerCategoriesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int SectionId { get; set; }
        public bool RequireDocumentationUpload { get; set; }

        public AssetManagerSectionsEntity Section { get; set; }
        public ICollection<AssetManagerAssetTypesEntity> AssetManagerAssetTypes { get; set; } = new List<AssetManagerAssetTypesEntity>();
    }
}
