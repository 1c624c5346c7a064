using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerDeviceMappingProperty: which asset type property (AssetTypePropertyId) a device property (DeviceInfoProperty) fills, for one device mapping (MappingId).
    /// </summary>
    public partial class AssetManagerDeviceMappingPropertyEntity
    {
        [Key]
        public int Id { get; set; }
        public int MappingId { get; set; }
        public string DeviceInfoProperty { get; set; }
        public int? AssetTypePropertyId { get; set; }

        public AssetManagerDeviceMappingEntity Mapping { get; set; }
        public AssetManagerAssetTypePropertiesEntity AssetTypeProperty { get; set; }
    }
}
