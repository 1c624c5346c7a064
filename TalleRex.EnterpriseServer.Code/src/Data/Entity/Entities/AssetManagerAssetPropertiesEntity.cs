using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerAssetProperties: the value an asset (AssetId) holds for one property (PropertyId) of its type.
    /// </summary>
    public partial class AssetManagerAssetPropertiesEntity
    {
        [Key]
        public int Id { get; set; }
        public int AssetId { get; set; }
        public int PropertyId { get; set; }
        public string Value { get; set; }

        public AssetManagerAssetsEntity Asset { get; set; }
        public AssetManagerAssetTypePropertiesEntity Property { get; set; }
    }
}
