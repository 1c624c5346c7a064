/*
 * Scan scheduling settings; ScheduledScanTime is kept as a string and ScheduledScanFrequency as a
 * plain int with no unit given.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class Scheduling
    {
        public bool ScheduledScansEnabled { get; set; }

        public int ScheduledScanFrequency { get; set; }

        public string ScheduledScanTime { get; set; }

        public bool ScanWhenIdle { get; set; }

        public bool ScanOnBootup { get; set; }

        public int ActiveScans { get; set; }
    }
}
