using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerAssets: an asset of a user (UserId), of a type (AssetTypeId), with its property values and log.
    /// </summary>
    public partial class AssetManagerAssetsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int UserId { get; set; }
        public int AssetTypeId { get; set; }
        public bool? IsActive { get; set; }
        public int? DispositionStatus { get; set; }
        public string QrCodeSerialNumber { get; set; }
        public bool IsPrivate { get; set; }
        public int? DispositionSubStatus { get; set; }
        public string DispositionNotes { get; set; }

        public AssetManagerAssetTypesEntity AssetType { get; set; }
        public UsersEntity User { get; set; }
        public ICollection<AssetManagerAssetPropertiesEntity> AssetManagerAssetProperties { get; set; } = new List<AssetManagerAssetPropertiesEntity>();
        public ICollection<AssetsLogEntity> AssetsLog { get; set; } = new List<AssetsLogEntity>();

        /// <summary>The agent devices linked to the asset (Device.AssetId).</summary>
        [ForeignKey(nameof(DeviceEntity.AssetId))]
        public ICollection<DeviceEntity> Device { get; set; } = new List<DeviceEntity>();
    }
}
