/*
 * Builds per-device metric series from telemetry samples, fed one at a time through Add. Add
 * records the sample date, then hands the CPU, memory, drive and network parts to private helpers,
 * and handles paging, GPU, Wi-Fi, disk queue and send counters itself. Drives and network adapters
 * are keyed by name in ordinal dictionaries whose values are DriveEndpointSamples and
 * NetworkAdapterSeries objects, each updated in place. A metric gets a point only when the sample
 * carries that data, so the lists can differ in length. Samples may arrive in any date order,
 * because the latest memory total and the drive first and last values are chosen by sample date,
 * not by arrival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    /// <summary>
    /// Accumulates a device's telemetry samples into per-metric series (CPU, memory, paging,
    /// drives, network adapters, GPU, Wi-Fi signal, disk queue) plus telemetry send counters.
    /// </summary>
    public sealed class DeviceTelemetrySeries
    {
        /// <summary>
        /// Gets one entry per non-null sample, so it can be longer than any metric list, and index
        /// i here need not match index i in CpuPercent or the other series.
        /// </summary>
        public List<DateTime> SampleDates { get; } = new List<DateTime>();
        public List<double> CpuPercent { get; } = new List<double>();
        /// <summary>
        /// Keys are compared case-sensitively, so "CPU0" and "cpu0" form separate series, and a
        /// core missing from some samples ends up with a shorter list.
        /// </summary>
        public Dictionary<string, List<double>> CpuCorePercent { get; } = new Dictionary<string, List<double>>(StringComparer.Ordinal);
        public List<double> MemoryUsedPercent { get; } = new List<double>();
        /// <summary>
        /// Stays 0 until a sample with a positive memory total arrives, and then follows the sample
        /// with the latest date rather than the one added last.
        /// </summary>
        public double LatestMemoryTotalMb { get; private set; }
        public List<double> PagingUsagePercent { get; } = new List<double>();
        public Dictionary<string, DriveEndpointSamples> Drives { get; } = new Dictionary<string, DriveEndpointSamples>(StringComparer.Ordinal);
        public Dictionary<string, NetworkAdapterSeries> NetworkAdapters { get; } = new Dictionary<string, NetworkAdapterSeries>(StringComparer.Ordinal);
        public List<double> GpuPercent { get; } = new List<double>();
        public List<double> WifiSignalQuality { get; } = new List<double>();
        public List<double> DiskQueueLength { get; } = new List<double>();
        public int TelemetrySendAttempts { get; private set; }
        public int TelemetrySendFailures { get; private set; }

        public void Add(TelemetryInfo sample)
        {
            // A null sample is dropped entirely, so no date is recorded for it.
            if (sample == null)
            {
                return;
            }

            SampleDates.Add(sample.Date);
            AddCpu(sample);
            AddMemory(sample);
            AddDrives(sample);
            AddNetwork(sample);

            // The attempts and failures from a sample are summed only when it reports at least one
            // attempt, so failures sent with zero attempts are not counted.
            if (sample.TelemetrySendAttempts > 0)
            {
                TelemetrySendAttempts += sample.TelemetrySendAttempts;
                TelemetrySendFailures += sample.TelemetrySendFailures;
            }

            if (sample.PagingFile != null)
            {
                // A paging usage of zero is still recorded, unlike Wi-Fi below.
                PagingUsagePercent.Add((double)sample.PagingFile.UsagePercent);
            }

            if (sample.Gpu != null && sample.Gpu.Length > 0)
            {
                // All GPUs in a sample collapse into one point, so GPUs at 20 and 60 percent give
                // 40.
                GpuPercent.Add((double)sample.Gpu.Average(g => g.UsagePercent));
            }

            // A signal quality of zero or below is treated as no reading and adds no point.
            if (sample.WifiSignal != null && sample.WifiSignal.SignalQuality > 0)
            {
                WifiSignalQuality.Add(sample.WifiSignal.SignalQuality);
            }

            if (sample.DiskQueue != null && sample.DiskQueue.Length > 0)
            {
                // Averages the queue lengths of every disk in the sample, so 1.5 and 0.5 give 1.0.
                DiskQueueLength.Add((double)sample.DiskQueue.Average(q => q.AvgQueueLength));
            }
        }

        private void AddCpu(TelemetryInfo sample)
        {
            if (sample.Cpu == null)
            {
                return;
            }

            // The overall CPU point averages every non-null entry, including ones skipped below for a
            // missing name, so it can differ from the mean of the per-core series.
            if (sample.Cpu.Any(c => c != null))
            {
                // The Any check matters because Average throws InvalidOperationException on an
                // empty sequence, so an array of only nulls adds no point.
                CpuPercent.Add((double)sample.Cpu.Where(c => c != null).Average(c => c.PercentUssage));
            }

            foreach (var core in sample.Cpu)
            {
                if (core == null || string.IsNullOrEmpty(core.Name))
                {
                    continue;
                }

                // The first time a core name appears its list is created; later samples append to
                // it.
                if (!CpuCorePercent.TryGetValue(core.Name, out var values))
                {
                    values = new List<double>();
                    CpuCorePercent[core.Name] = values;
                }

                values.Add((double)core.PercentUssage);
            }
        }

        /// <summary>
        /// Starts at MinValue so that the first sample with usable memory always sets
        /// LatestMemoryTotalMb.
        /// </summary>
        private DateTime _latestMemoryDate = DateTime.MinValue;

        private void AddMemory(TelemetryInfo sample)
        {
            // Skipping a non-positive total avoids dividing by zero in the percentage below.
            if (sample.Memory == null || sample.Memory.TotalMb <= 0)
            {
                return;
            }

            // For example, 4096 MB in use of 16384 MB gives 25.
            MemoryUsedPercent.Add((double)sample.Memory.InUseMb / (double)sample.Memory.TotalMb * 100d);
            // Because the comparison is >=, a sample with the same date as the current latest
            // replaces it when it is added later.
            if (sample.Date >= _latestMemoryDate)
            {
                _latestMemoryDate = sample.Date;
                LatestMemoryTotalMb = (double)sample.Memory.TotalMb;
            }
        }

        private void AddDrives(TelemetryInfo sample)
        {
            if (sample.Drive == null)
            {
                return;
            }

            foreach (var drive in sample.Drive)
            {
                if (drive == null || string.IsNullOrEmpty(drive.Name))
                {
                    continue;
                }

                // The sample date is passed so that Observe can decide whether this reading
                // becomes the first value, the last value or neither.
                if (Drives.TryGetValue(drive.Name, out var existing))
                {
                    existing.Observe(sample.Date, drive);
                }
                else
                {
                    // A new entry starts with both its first and last values taken from this one
                    // reading.
                    Drives[drive.Name] = new DriveEndpointSamples(sample.Date, drive);
                }
            }
        }

        private void AddNetwork(TelemetryInfo sample)
        {
            if (sample.Network == null)
            {
                return;
            }

            foreach (var adapter in sample.Network)
            {
                if (adapter == null || string.IsNullOrEmpty(adapter.Name))
                {
                    continue;
                }

                if (!NetworkAdapters.TryGetValue(adapter.Name, out var existing))
                {
                    existing = new NetworkAdapterSeries();
                    NetworkAdapters[adapter.Name] = existing;
                }

                existing.Observe(adapter);
            }
        }
    }

    /// <summary>
    /// Per-device drive sample series. Keeps the drive's capacity and usage at its earliest
    /// and latest observation.
    /// </summary>
    public sealed class DriveEndpointSamples
    {
        /// <summary>
        /// The caller filters out null drives before constructing.
        /// </summary>
        public DriveEndpointSamples(DateTime date, TelemetryInfo.DriveInfo drive)
        {
            FirstDate = LastDate = date;
            FirstTotalMb = LastTotalMb = drive.TotalMb;
            FirstInUseMb = LastInUseMb = drive.InUseMb;
        }

        public DateTime FirstDate { get; private set; }
        public DateTime LastDate { get; private set; }
        public decimal FirstTotalMb { get; private set; }
        public decimal FirstInUseMb { get; private set; }
        public decimal LastTotalMb { get; private set; }
        public decimal LastInUseMb { get; private set; }

        public void Observe(DateTime date, TelemetryInfo.DriveInfo drive)
        {
            // Only a strictly earlier date replaces the first values, so on equal dates the
            // reading seen first is kept.
            if (date < FirstDate)
            {
                FirstDate = date;
                FirstTotalMb = drive.TotalMb;
                FirstInUseMb = drive.InUseMb;
            }

            // On equal dates the reading added later wins. For readings at 10:00, then 09:00, then
            // 10:00 again, first becomes 09:00 and last becomes the second 10:00 reading.
            if (date >= LastDate)
            {
                LastDate = date;
                LastTotalMb = drive.TotalMb;
                LastInUseMb = drive.InUseMb;
            }
        }
    }

    /// <summary>
    /// Per-device network adapter series. Collects each row's link utilization and sums
    /// each row's sent and received bytes/sec.
    /// </summary>
    public sealed class NetworkAdapterSeries
    {
        public List<double> PercentUsage { get; } = new List<double>();
        /// <summary>
        /// These are running sums with one addend per observation, so dividing by
        /// PercentUsage.Count gives the mean rate.
        /// </summary>
        public double SentBytesPerSecTotal { get; private set; }
        public double ReceivedBytesPerSecTotal { get; private set; }

        public void Observe(TelemetryInfo.NetworkInfo adapter)
        {
            // Adds one entry for each sample in which the adapter appears.
            PercentUsage.Add((double)adapter.PercentUssage);
            SentBytesPerSecTotal += (double)adapter.SentBytesPerSec;
            ReceivedBytesPerSecTotal += (double)adapter.ReceivedBytesPerSec;
        }
    }
}
