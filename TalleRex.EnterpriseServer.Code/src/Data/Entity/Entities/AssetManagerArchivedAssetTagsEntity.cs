using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerArchivedAssetTags: a tag an archived asset (ArchivedAssetId) carried when it was deleted.
    /// </summary>
    public partial class AssetManagerArchivedAssetTagsEntity
    {
        [Key]
        public int Id { get; set; }
        public int ArchivedAssetId { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }

        [ForeignKey(nameof(ArchivedAssetId))]
        public AssetManagerArchivedAssetsEntity Asset { get; set; }
    }
}
