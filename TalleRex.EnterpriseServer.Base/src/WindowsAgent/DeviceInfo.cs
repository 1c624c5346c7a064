using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One managed device as the Devices table holds it (the enterprise server's mapper and its
    /// data readers fill it by these names); Info carries the device's reported inventory JSON
    /// when it was asked for.
    /// </summary>
    [Serializable]
    public class DeviceInfo : DeviceInfoBase
    {
        public string FriendlyName { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public bool Deleted { get; set; }
        public bool IsRemoteAd { get; set; }
        public string Settings { get; set; }
        public string IoTName { get; set; }
        public int? OrganizationLocationId { get; set; }
        public DeviceType DeviceType { get; set; }
        public int? SettingId { get; set; }
        public string SettingName { get; set; }
        public int? AssetId { get; set; }
        public string AssetName { get; set; }
        public IntuneCompliantStatus IntuneCompliantStatus { get; set; }
        public int? IpGeolocationDataId { get; set; }
        public bool UpdateInProcess { get; set; }
        public bool DisableIpBasedLocation { get; set; }
        public bool ExcludeFromIntuneCompliance { get; set; }
        public string ExclusionReason { get; set; }
        public string ExclusionReasonUpdatedBy { get; set; }
        public DateTime? ExclusionReasonUpdatedOn { get; set; }
        public AzureAdMigrationStatus AzureAdMigrationStatus { get; set; }
        public string AzureAdMigrationStatusDescription { get; set; }
        public string PrimaryUserPrincipalName { get; set; }
        public CloudUpdateReadiness CloudUpdateReadiness { get; set; }
        public CloudUpdateReadinessReasons CloudUpdateReadinessReasons { get; set; }
        public DateTime? CloudUpdateReadinessEvaluatedUtc { get; set; }
        public DateTime? IntuneLastSyncUtc { get; set; }
        // GetDevicesGridPaged returns SI.ItemName as OrganizationName; the location name is filled in by the reports.
        public string OrganizationName { get; set; }
        public string OrganizationLocationName { get; set; }
        // Columns of the device lists (U.Username, DeviceUser, DeviceInfo's transition and Defender columns) and the
        // uptime the IoT hub reports, as the device reports read them.
        public string UserName { get; set; }
        public string DeviceUser { get; set; }
        public TimeSpan? UpTime { get; set; }
        public CloudUpdateTransitionStatus? CloudUpdateTransitionStatus { get; set; }
        public string CloudUpdateTransitionError { get; set; }
        public Guid? MsDefenderId { get; set; }
        // DeviceFull's current-user and SLA columns and the cloud-update modes the devices grid shows (WindowsAgentController.DeviceSummariesAndSettingsStatus/.DeviceFacetsAndMaintenanceCommands).
        public string CurrentUser { get; set; }
        public bool IsJoinedToIntune { get; set; }
        public bool IsOperationSystemMeetSla { get; set; }
        public CloudUpdateModeEnum? IntendedCloudUpdateMode { get; set; }
        public CloudUpdateModeEnum? EffectiveCloudUpdateMode { get; set; }
        /// <summary>The signed-in user the agent reports, else the device's assigned user (the grids' user column).</summary>
        public string GetCurrentUserDisplayText() => !string.IsNullOrEmpty(CurrentUser) ? CurrentUser : DeviceUser;

        // What GetDevice(id, withInfo) adds for the device page (WindowsAgentController.DevicesAndHeartbeat): its applications, the local
        // users signed in now and before, its notification groups, and its settings (read from Settings when not set).
        public ApplicationInfo[] Applications { get; set; }
        public DeviceLoadedUserInfo[] LoadedUsers { get; set; }
        public DeviceLoadedUserInfo[] FormerUsers { get; set; }
        public int[] NotificationGroupsIds { get; set; }
        private DeviceSettings _deviceSettings;
        public DeviceSettings DeviceSettings
        {
            get
            {
                if (_deviceSettings == null && !string.IsNullOrEmpty(Settings))
                {
                    try { _deviceSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceSettings>(Settings); }
                    catch (Newtonsoft.Json.JsonException) { }
                }
                return _deviceSettings;
            }
            set => _deviceSettings = value;
        }
        // Whether the device's user is an Azure AD account (WindowsAgentController.DeviceStatusFilterAndCommands's report check).
        public bool DeviceUserIsAzureAd { get; set; }
        // The device grids' flags (TalleRex.Portal.Modules DevicesDataTable, DevicesGridDataTable, DeviceDetails), read from the device's settings
        // and its IoT hub registration (IoTName).
        public bool AdSyncEnabled => DeviceSettings?.AdEnabled == true;
        public bool VeeamEnabled => DeviceSettings?.VeeamEnabled == true;
        public bool? VeeamLastConnectResult => DeviceSettings?.VeeamLastConnectResult;
        public string VeeamLastConnectMessage => DeviceSettings?.VeeamLastConnectMessage;
        public bool IoTEnabled => !string.IsNullOrEmpty(IoTName);
    }
}
