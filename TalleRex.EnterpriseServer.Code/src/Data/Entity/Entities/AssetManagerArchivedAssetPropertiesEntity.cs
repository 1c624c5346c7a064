using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerArchivedAssetProperties: a property value an archived asset (ArchivedAssetId) held when it was deleted.
    /// </summary>
    public partial class AssetManagerArchivedAssetPropertiesEntity
    {
        [Key]
        public int Id { get; set; }
        public int ArchivedAssetId { get; set; }
        public int AssetTypeId { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int Order { get; set; }
        public string MetaData { get; set; }
        public string Tooltip { get; set; }
        public string Value { get; set; }

        [ForeignKey(nameof(ArchivedAssetId))]
        public AssetManagerArchivedAssetsEntity Asset { get; set; }
    }
}
