using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A managed device without its inventory: the fields that the enterprise server's MapDeviceInfoLite
    /// (TalleRex.EnterpriseServer.Code WindowsAgentController.DeviceLite.cs) takes from the Devices table, named and typed as in DeviceInfo.
    /// </summary>
    [Serializable]
    public class DeviceInfoLite
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public int ItemId { get; set; }
        public string Name { get; set; }
        public DeviceType DeviceType { get; set; }
        public string FriendlyName { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public int? OrganizationLocationId { get; set; }
        public int? SettingId { get; set; }
        public string IoTName { get; set; }
        public int? IpGeolocationDataId { get; set; }
        public bool IsRemoteAd { get; set; }
        public bool Deleted { get; set; }
        public bool IsApiKeySet { get; set; }
        public IntuneCompliantStatus IntuneCompliantStatus { get; set; }
        public bool DisableIpBasedLocation { get; set; }
        public CloudUpdateReadiness CloudUpdateReadiness { get; set; }
        public CloudUpdateReadinessReasons CloudUpdateReadinessReasons { get; set; }

        /// <summary>Enrolled in Intune: its compliance is known (Compliant or NotCompliant), as TalleRex.EnterpriseServer.Code's device filters read it.</summary>
        public bool IsJoinedToIntune => IntuneCompliantStatus == IntuneCompliantStatus.Compliant || IntuneCompliantStatus == IntuneCompliantStatus.NotCompliant;
    }

    /// <summary>The lite device with its decrypted API key (TalleRex.EnterpriseServer.Code's MapDeviceInfoLiteApiKey).</summary>
    [Serializable]
    public class DeviceInfoLiteApiKey : DeviceInfoLite
    {
        public string ApiKey { get; set; }
    }
}
