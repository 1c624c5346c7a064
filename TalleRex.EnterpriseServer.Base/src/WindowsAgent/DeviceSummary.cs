using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A device's short description for the AI channel and lists, as TalleRex.EnterpriseServer.Code's MapToDeviceSummary builds it from the
    /// device's columns and its agent's Info blob (OS, hardware, TPM, disks, patch state).
    /// </summary>
    [Serializable]
    public class DeviceSummary
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public int OrgItemId { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationLocationName { get; set; }
        public string AssignedUser { get; set; }
        public string DeviceType { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public bool Online { get; set; }
        public bool IsMdmEnrolled { get; set; }
        public string IntuneCompliantStatus { get; set; }
        public bool MeetsSla { get; set; }
        public string OsCaption { get; set; }
        public string OsBuild { get; set; }
        public string FeatureVersion { get; set; }
        public string Windows11Compatibility { get; set; }
        public bool AzureAdJoined { get; set; }
        public double? TotalPhysicalMemoryGb { get; set; }
        public bool? TpmPresent { get; set; }
        public string TpmVersion { get; set; }
        public int? LowestFreeDiskGb { get; set; }
        public bool PendingReboot { get; set; }
        /// <summary>"WuError", "Missing" or "Ok".</summary>
        public string UpdateStatus { get; set; }
        public string AgentVersion { get; set; }
    }

    /// <summary>One page of device summaries; Count counts the filtered devices of every page.</summary>
    [Serializable]
    public class DeviceSummariesPaged
    {
        public int Count { get; set; }
        public DeviceSummary[] Items { get; set; }
    }

    /// <summary>One page of devices, each reduced to the fields asked for (field name to value).</summary>
    [Serializable]
    public class DeviceProjectionsPaged
    {
        public int Count { get; set; }
        public Dictionary<string, object>[] Items { get; set; }
    }

    /// <summary>How many devices match a filter, and per requested facet how many carry each value.</summary>
    [Serializable]
    public class DeviceFacets
    {
        public int Total { get; set; }
        public DeviceFacetBucket[] OperatingSystem { get; set; }
        public DeviceFacetBucket[] OsBuild { get; set; }
        public DeviceFacetBucket[] DeviceType { get; set; }
        public DeviceFacetBucket[] AgentVersion { get; set; }
        public DeviceFacetBucket[] AzureAdJoined { get; set; }
        public DeviceFacetBucket[] IntuneEnrolled { get; set; }
        public DeviceFacetBucket[] Status { get; set; }
        public DeviceFacetBucket[] AzureAdMigrationStatus { get; set; }
    }

    /// <summary>One value of a facet and the number of devices that have it.</summary>
    [Serializable]
    public class DeviceFacetBucket
    {
        public string Value { get; set; }
        public int Count { get; set; }
    }

    /// <summary>A device placed on the map, with its last reported location, climate readings and disk space.</summary>
    [Serializable]
    public class DeviceMapInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string[] Plugins { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string Username { get; set; }
        public string FullName { get; set; }
        public string Location { get; set; }
        public string IpAddress { get; set; }
        public DateTime? LastSeen { get; set; }
        public string Platform { get; set; }
        public bool IsOnline { get; set; }
        public double? TemperatureC { get; set; }
        public double? HeatIndexC { get; set; }
        public double? DewPointC { get; set; }
        public double? HumidityPercent { get; set; }
        public long? FreeDriveSpace { get; set; }
        public long? TotalDriveSpace { get; set; }
        public DateTime? DeviceTime { get; set; }
        public string OrgAssetTag { get; set; }
        public string CompanyAssetTag { get; set; }
    }

    /// <summary>A local group of a device with the member (by SID or name) that GetDeviceLocalGroupsForUserByItemId returns.</summary>
    [Serializable]
    public class DeviceLocalGroupWithUser : DeviceLocalGroup
    {
        public string UserSID { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>The lite device with its ScreenConnect session id (TalleRex.EnterpriseServer.Code's GetDevicesByRemoteAccessAccountId).</summary>
    [Serializable]
    public class DeviceInfoLiteExt : DeviceInfoLite
    {
        public string ScreenConnectId { get; set; }
    }

    /// <summary>One metric of a device's telemetry aggregated per time bucket with one statistic.</summary>
    [Serializable]
    public class TelemetryAggregation
    {
        /// <summary>"cpu", "memory", "paging", "diskqueue" or "wifi".</summary>
        public string Metric { get; set; }
        public string Stat { get; set; }
        public string Bucket { get; set; }
        public TelemetryAggregationPoint[] Points { get; set; }
    }

    /// <summary>The start of a bucket and the statistic of the samples in it, rounded to two decimals.</summary>
    [Serializable]
    public class TelemetryAggregationPoint
    {
        public DateTime Start { get; set; }
        public double Value { get; set; }
    }

    /// <summary>The result of the Windows update dashboard: the devices of a page and the count of every page.</summary>
    [Serializable]
    public class DeviceUpdateDiagnosticsResult
    {
        public int Count { get; set; }
        public List<DeviceUpdateDiagnostic> Items { get; set; }
    }

    /// <summary>A device's DEX event counts over a period (GetDeviceDexEventCounts), counted by the group its GroupBy names.</summary>
    [Serializable]
    public class DexEventCounts
    {
        public int DeviceId { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string GroupBy { get; set; }
        public int Total { get; set; }
        public DexCategoryCount[] Groups { get; set; }
    }

    /// <summary>An organization's settings for deploying the agent through Intune.</summary>
    [Serializable]
    public class WindowsAgentIntuneDeploySettingsView
    {
        // WindowsAgentIntuneDeploySettings without the userless key itself.
        public string UserlessDomain { get; set; }
        public DateTime? UserlessCreatedUtc { get; set; }
        public DateTime? UserlessExpirationUtc { get; set; }
        public bool IsUserlessExpired { get; set; }
        public bool AssignRequiredAllDevices { get; set; }
        public bool AssignRequiredAllUsers { get; set; }
        public bool LinkToEsp { get; set; }
    }
}
