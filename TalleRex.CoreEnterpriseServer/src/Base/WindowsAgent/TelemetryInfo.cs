/*
 * Plain data for one telemetry sample: a timestamp, per-CPU and per-network-interface arrays,
 * memory and paging-file totals, per-drive usage and a location. The class has no logic. DriveInfo
 * reuses the TotalMb and InUseMb of MemoryInfo and adds a drive name.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public class TelemetryInfo
    {
        public class CpuInfo
        {
            public string Name { get; set; }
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
        /// Inside TelemetryInfo this nested type is the one that DriveInfo names.
        /// </summary>
        public class DriveInfo : MemoryInfo
        {
            public string Name { get; set; }
        }

        public DateTime Date { get; set; }

        public CpuInfo[] Cpu { get; set; }

        public NetworkInfo[] Network { get; set; }

        public MemoryInfo Memory { get; set; }

        /// <summary>
        /// Reuses the MemoryInfo shape, so the paging file is reported as total and in-use
        /// megabytes.
        /// </summary>
        public MemoryInfo PagingFile { get; set; }

        public DriveInfo[] Drive { get; set; }

        public string Location { get; set; }
    }
}
