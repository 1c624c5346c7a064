using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerAssetTypes: a kind of asset within a category, with the properties its assets fill in.
    /// </summary>
    public partial class AssetManagerAssetTypesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int? CategoryId { get; set; }
        public bool RequireDocumentationUpload { get; set; }

        public AssetManagerCategoriesEntity Category { get; set; }
        public ICollection<AssetManagerAssetTypePropertiesEntity> AssetManagerAssetTypeProperties { get; set; } = new List<AssetManagerAssetTypePropertiesEntity>();
        public ICollection<AssetManagerAssetsEntity> AssetManagerAssets { get; set; } = new List<AssetManagerAssetsEntity>();
    }
}
