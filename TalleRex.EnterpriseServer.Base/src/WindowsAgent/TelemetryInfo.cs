using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One telemetry snapshot taken at Date.
    /// </summary>
    public class TelemetryInfo
    {
        public class CpuInfo
        {
            public string Name { get; set; }
            /// <summary>
            /// Name as declared; renaming changes the serialized field name.
            /// </summary>
            public decimal PercentUssage { get; set; }
        }

        public class NetworkInfo
        {
            public string Name { get; set; }
            public decimal Bandwidth { get; set; }
            public decimal PercentUssage { get; set; }
            public decimal SentBytesPerSec { get; set; }
            public decimal ReceivedBytesPerSec { get; set; }
        }

        public class MemoryInfo
        {
            public decimal TotalMb { get; set; }
            public decimal InUseMb { get; set; }
        }

        /// <summary>
        /// A drive reports total and used size through the MemoryInfo fields, plus its name.
        /// </summary>
        public class DriveInfo : MemoryInfo
        {
            public string Name { get; set; }
        }

        public DateTime Date { get; set; }

        public CpuInfo[] Cpu { get; set; }

        public NetworkInfo[] Network { get; set; }

        public MemoryInfo Memory { get; set; }

        public PagingFileInfo PagingFile { get; set; }

        public DriveInfo[] Drive { get; set; }

        public string Location { get; set; }

        // Read by the server's device health roll-up (TalleRex.EnterpriseServer.Code DeviceEndpointRollup); an agent that does not measure
        // them leaves them null or zero.
        /// <summary>The paging file's size and use; UsagePercent is the share of it in use (0 when its size is unknown).</summary>
        public class PagingFileInfo : MemoryInfo
        {
            public decimal UsagePercent => TotalMb > 0 ? InUseMb * 100 / TotalMb : 0;
        }

        public class GpuInfo
        {
            public decimal UsagePercent { get; set; }
        }

        public class WifiSignalInfo
        {
            public int SignalQuality { get; set; }
        }

        public class DiskQueueInfo
        {
            public decimal AvgQueueLength { get; set; }
        }

        public GpuInfo[] Gpu { get; set; }

        public WifiSignalInfo WifiSignal { get; set; }

        public DiskQueueInfo[] DiskQueue { get; set; }

        public int TelemetrySendAttempts { get; set; }

        public int TelemetrySendFailures { get; set; }
    }
}
