/*
 * Timestamps and counters for scans and garbage removal; each DateTime is nullable, so a time that
 * was never set stays null.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class TimesAndStats
    {
        public DateTime? LastGarbageRemovalTime { get; set; }

        /// <summary>
        /// Sizes, durations and counts are ints with no unit stated, and they read 0 when not set,
        /// unlike the nullable times.
        /// </summary>
        public int LastGarbageRemovalSize { get; set; }

        public int TotalGarbageRemovalSize { get; set; }

        public DateTime? LastScan { get; set; }

        public int LastScanDuration { get; set; }

        public int LastScanCount { get; set; }

        public int ScanCount { get; set; }

        public int ThreatsRemoved { get; set; }

        public DateTime? LastQuickScan { get; set; }

        public int LastQuickScanDuration { get; set; }

        public DateTime? LastFullScan { get; set; }

        public int LastFullScanDuration { get; set; }

        public DateTime? LastCustomScan { get; set; }

        public int LastCustomScanDuration { get; set; }

        public DateTime? LastDeepScan { get; set; }

        public int LastDeepScanDuration { get; set; }
    }
}
