using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of the DeviceFull view (TalleRex.EnterpriseServer.DataBase's Migration5033): the Device row (D.*) with its current user and the
    /// DeviceInfo columns the device grids filter on.
    /// </summary>
    public partial class DeviceFullEntity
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
        public int HeartbeatCommandFlag { get; set; }
        public Guid? PrimaryUserObjectId { get; set; }
        public DateTime? PrimaryUserSyncedUtc { get; set; }
        public int? DeviceUserId { get; set; }
        public string DeviceUser { get; set; }
        public int? CurrentUserId { get; set; }
        public string CurrentUser { get; set; }
        public int? UserItemID { get; set; }
        public string AgentVersion { get; set; }
        public int? LowestDiskFreeSpace { get; set; }
        public bool IsFirewallOptimal { get; set; }
        public bool IsAntivirusOptimal { get; set; }
        public bool IsOperationSystemMeetSla { get; set; }
        public DateTime? CriticalUpdatesEarliestDate { get; set; }
        public bool? HasOptionalUpdate { get; set; }
        public bool HasFailedUpdates { get; set; }
        public bool HasWuHealthError { get; set; }
        public bool RebootPending { get; set; }
        public bool AzureAdJoined { get; set; }
        public string ExternalIp { get; set; }
        public string ExternalIpV6 { get; set; }
        public string OsCaption { get; set; }
        public string OsBuildNumber { get; set; }
        public string ScreenConnectId { get; set; }
        public byte? DexBand { get; set; }
        public int? DexScoreOverall { get; set; }
        public int? DexReasons { get; set; }
        public short? TopIssueFactor { get; set; }
        public string TopIssueText { get; set; }
        public byte? DexRollupIssue { get; set; }
        public DateTime? DateOfLastWindowsUpdate { get; set; }
        public int? ActualCloudUpdateMode { get; set; }
        public int? CloudUpdateTransitionStatus { get; set; }
        public string CloudUpdateTransitionError { get; set; }
        public byte? ConnectionType { get; set; }
    }
}
