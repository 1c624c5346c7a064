using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A device's digital-experience (DEX) summary over a period, as TalleRex.EnterpriseServer.Code's GetDeviceDexSummary builds it from the
    /// device's telemetry and DEX events: load averages, event counts by severity, the five most frequent event
    /// categories, the score with its status (Good from 80, Fair from 50, else Poor), and some hardware and OS facts.
    /// </summary>
    [Serializable]
    public class DeviceDexSummary
    {
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int SampleCount { get; set; }
        public int EventCount { get; set; }
        public double AvgCpuPercent { get; set; }
        public double P95CpuPercent { get; set; }
        public double AvgMemoryUsedPercent { get; set; }
        public double P95MemoryUsedPercent { get; set; }
        public double AvgPagingUsagePercent { get; set; }
        public double AvgDiskQueueLength { get; set; }
        public double AvgWifiSignalQuality { get; set; }
        public int CriticalEventCount { get; set; }
        public int HighEventCount { get; set; }
        public int MediumEventCount { get; set; }
        public int LowEventCount { get; set; }
        public DexCategoryCount[] TopCategories { get; set; }
        public int DexScore { get; set; }
        public string DexStatus { get; set; }
        public string OsCaption { get; set; }
        public string Windows11Compatibility { get; set; }
        public bool? TpmPresent { get; set; }
        public double? TotalPhysicalMemoryGb { get; set; }
        public int? LowestFreeDiskGb { get; set; }
    }

    /// <summary>How many DEX events of a period fall in one category.</summary>
    [Serializable]
    public class DexCategoryCount
    {
        public string Category { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// An open Defender vulnerability of a device (the DeviceDefenderVulnerability table of TalleRex.EnterpriseServer.DataBase's Migration4320, as
    /// TalleRex.EnterpriseServer.Code's GetDeviceDefenderVulnerabilities selects it).
    /// </summary>
    [Serializable]
    public class DeviceDefenderVulnerability
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Severity { get; set; }
        public string CvssV3 { get; set; }
        public long ExposedMachines { get; set; }
        public DateTime PublishedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        public bool PublicExploit { get; set; }
        public bool ExploitVerified { get; set; }
        public bool ExploitInKit { get; set; }
    }
}
