using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AssetManagerAssetPredecessorProperties: a property value (PropertyId) of an earlier version of an asset,
    /// the predecessor row AssetId names.
    /// </summary>
    public partial class AssetManagerAssetPredecessorPropertiesEntity
    {
        [Key]
        public int Id { get; set; }
        public int AssetId { get; set; }
        public int PropertyId { get; set; }
        public string Value { get; set; }

        [ForeignKey(nameof(AssetId))]
        public AssetManagerAssetPredecessorsEntity Asset { get; set; }
    }
}
