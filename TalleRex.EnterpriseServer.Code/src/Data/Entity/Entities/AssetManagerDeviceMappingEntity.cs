using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerDeviceMapping: which asset type (AssetTypeId) an agent device type (DeviceType) maps to.
    /// </summary>
    public partial class AssetManagerDeviceMappingEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceType { get; set; }
        public int AssetTypeId { get; set; }

        public ICollection<AssetManagerDeviceMappingPropertyEntity> AssetManagerDeviceMappingProperty { get; set; } = new List<AssetManagerDeviceMappingPropertyEntity>();
    }
}
