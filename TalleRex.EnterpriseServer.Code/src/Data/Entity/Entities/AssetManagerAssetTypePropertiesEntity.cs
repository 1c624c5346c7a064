using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerAssetTypeProperties: a property that the assets of a type (AssetTypeId) fill in.
    /// </summary>
    public partial class AssetManagerAssetTypePropertiesEntity
    {
        [Key]
        public int Id { get; set; }
        public int AssetTypeId { get; set; }
        public string Name { get; set; }

        public AssetManagerAssetTypesEntity AssetType { get; set; }
        public int Type { get; set; }
        public string MetaData { get; set; }
        public int Order { get; set; }
        public bool IsRequired { get; set; }
        public string Tooltip { get; set; }
    }
}
