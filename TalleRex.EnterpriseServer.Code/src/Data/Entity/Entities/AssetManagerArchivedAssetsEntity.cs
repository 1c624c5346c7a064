using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerArchivedAssets: a deleted asset, kept with the names of its type, category and section, and its log.
    /// </summary>
    public partial class AssetManagerArchivedAssetsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int UserId { get; set; }
        public int AssetTypeId { get; set; }
        public string AssetTypeName { get; set; }
        public int AssetCategoryId { get; set; }
        public string AssetCategoryName { get; set; }
        public int AssetSectionId { get; set; }
        public string AssetSectionName { get; set; }
        public DateTime DeletedOn { get; set; }
        public int? DispositionStatus { get; set; }
        public int? DispositionSubStatus { get; set; }
        public string DispositionNotes { get; set; }

        public ICollection<AssetManagerArchivedAssetLogsEntity> AssetManagerArchivedAssetLogs { get; set; } = new List<AssetManagerArchivedAssetLogsEntity>();
        public ICollection<AssetManagerArchivedAssetTagsEntity> AssetManagerArchivedAssetTags { get; set; } = new List<AssetManagerArchivedAssetTagsEntity>();
        public ICollection<AssetManagerArchivedAssetPropertiesEntity> AssetManagerArchivedAssetProperties { get; set; } = new List<AssetManagerArchivedAssetPropertiesEntity>();
    }
}
