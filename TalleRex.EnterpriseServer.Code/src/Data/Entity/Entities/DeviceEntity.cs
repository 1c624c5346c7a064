using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Device: a machine running the agent, under an organization's service item.
    /// </summary>
    public partial class DeviceEntity
    {
        [Key]
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public int? ItemID { get; set; }
        public bool Deleted { get; set; }
        public string Name { get; set; }
        public int? AssetId { get; set; }
        public string Settings { get; set; }
        public string FriendlyName { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public bool IsRemoteAd { get; set; }
        public string IoTName { get; set; }
        public int? OrganizationLocationId { get; set; }
        public int DeviceType { get; set; }
        public int? SettingId { get; set; }
        public int IntuneCompliantStatus { get; set; }
        public int? IpGeolocationDataId { get; set; }
        public bool UpdateInProcess { get; set; }
        public bool DisableIpBasedLocation { get; set; }
        public bool ExcludeFromIntuneCompliance { get; set; }
        public string ExclusionReason { get; set; }
        public string ExclusionReasonUpdatedBy { get; set; }
        public DateTime? ExclusionReasonUpdatedOn { get; set; }
        public int AzureAdMigrationStatus { get; set; }
        public string AzureAdMigrationStatusDescription { get; set; }
        public string PrimaryUserPrincipalName { get; set; }
        public int CloudUpdateReadiness { get; set; }
        public int CloudUpdateReadinessReasons { get; set; }
        public DateTime? CloudUpdateReadinessEvaluatedUtc { get; set; }
        public DateTime? IntuneLastSyncUtc { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.InverseProperty(nameof(AssetManagerAssetsEntity.Device))] public AssetManagerAssetsEntity Asset { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(SettingId))] public WinAgentSettingsEntity Setting { get; set; }
    }
}
