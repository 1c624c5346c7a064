using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SecurityComplianceBaselinePolicySettingState (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class SecurityComplianceBaselinePolicySettingStateEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public byte SettingId { get; set; }
        public bool IsMatch { get; set; }
        public bool IsAutoRemediation { get; set; }
        public DateTime? LastResolveDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public string CurrentValue { get; set; }
        public string ExpectedValue { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(ItemId))] public ServiceItemsEntity Item { get; set; }
        /// <summary>The setting's own row; no table of this layer holds it, so it stays unmapped.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public object Setting { get; set; }
    }
}
