using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerAssetPredecessors: an earlier version of an asset (AssetId), kept when the asset is replaced.
    /// </summary>
    public partial class AssetManagerAssetPredecessorsEntity
    {
        [Key]
        public int Id { get; set; }
        public int AssetId { get; set; }
        public int AssetTypeId { get; set; }
        public string Name { get; set; }
        public int UserId { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsActive { get; set; }
        public bool IsPrivate { get; set; }

        public ICollection<AssetManagerAssetPredecessorPropertiesEntity> AssetManagerAssetPredecessorProperties { get; set; } = new List<AssetManagerAssetPredecessorPropertiesEntity>();
        /// <summary>The devices linked to the predecessor; EsMapper leaves them out of a snapshot, and no table of this layer holds them.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public ICollection<DeviceEntity> AssetManagerAssetPredecessorDevices { get; set; }
    }
}
