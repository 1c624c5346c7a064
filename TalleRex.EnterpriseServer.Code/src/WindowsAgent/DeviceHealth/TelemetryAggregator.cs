/*
 * Reduces a device's raw telemetry series for a reporting window into summary statistics per
 * subsystem. Aggregate first sorts the sample timestamps, then derives the span in days from first
 * to last sample, which drive fill rates need. It then calls one helper per metric group. Most
 * helpers take average, percentiles and peak through PercentileHelper and round to one to three
 * decimals. Keyed collections (CPU cores, drives, network adapters) are ordered case-insensitively
 * by name, so output order is stable. The sample helper compares received samples against the
 * count implied by the window length and expected interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;

public static class TelemetryAggregator
{
    public static TelemetryAggregates Aggregate(DeviceTelemetrySeries series, DateTime windowStartUtc, DateTime windowEndUtc, double expectedIntervalMinutes)
    {
        // A null series is replaced by a default instance so every helper below still runs.
        series ??= new DeviceTelemetrySeries();

        // Sorts the caller's list in place. This must happen before WindowDays and
        // AggregateSamples, which read the first and last entries and consecutive gaps.
        series.SampleDates.Sort();

        var windowDays = WindowDays(series.SampleDates);

        return new TelemetryAggregates
        {
            Cpu = AggregateCpu(series),
            Memory = AggregateMemory(series),
            Paging = AggregatePaging(series),
            Drives = AggregateDrives(series, windowDays),
            Network = AggregateNetwork(series, expectedIntervalMinutes),
            Gpu = AggregateGpu(series),
            Wifi = AggregateWifi(series),
            DiskQueue = AggregateDiskQueue(series),
            Samples = AggregateSamples(series, windowStartUtc, windowEndUtc, expectedIntervalMinutes)
        };
    }

    private static CpuStats AggregateCpu(DeviceTelemetrySeries series)
    {
        var total = series.CpuPercent;

        var cores = series.CpuCorePercent
            .OrderBy(core => core.Key, StringComparer.OrdinalIgnoreCase)
            .Select(core => new CpuCoreStats
            {
                Name = core.Key,
                AvgPercent = Round1(PercentileHelper.Average(core.Value)),
                P95Percent = Round1(PercentileHelper.Percentile(core.Value, 95))
            })
            .ToArray();

        // Fraction of overall CPU samples strictly above 80 percent. For example, 3 of 12 samples
        // gives 0.25; an empty series gives 0.
        var above80 = total.Count == 0
            ? 0
            : (double)total.Count(v => v > 80) / total.Count;

        return new CpuStats
        {
            AvgPercent = Round1(PercentileHelper.Average(total)),
            P50Percent = Round1(PercentileHelper.Percentile(total, 50)),
            P95Percent = Round1(PercentileHelper.Percentile(total, 95)),
            P99Percent = Round1(PercentileHelper.Percentile(total, 99)),
            PeakPercent = Round1(PercentileHelper.Max(total)),
            TimeAbove80PctRatio = Round3(above80),
            PerCore = cores
        };
    }

    private static MemoryStats AggregateMemory(DeviceTelemetrySeries series)
    {
        var percentUsed = series.MemoryUsedPercent;

        return new MemoryStats
        {
            TotalMb = Round1(series.LatestMemoryTotalMb),
            AvgUsedPercent = Round1(PercentileHelper.Average(percentUsed)),
            P95UsedPercent = Round1(PercentileHelper.Percentile(percentUsed, 95)),
            PeakUsedPercent = Round1(PercentileHelper.Max(percentUsed))
        };
    }

    private static PagingStats AggregatePaging(DeviceTelemetrySeries series)
    {
        var usage = series.PagingUsagePercent;

        return new PagingStats
        {
            AvgUsagePercent = Round1(PercentileHelper.Average(usage)),
            P95UsagePercent = Round1(PercentileHelper.Percentile(usage, 95)),
            PeakUsagePercent = Round1(PercentileHelper.Max(usage))
        };
    }

    /// <summary>
    /// For each drive, free space is total minus in-use. Fill rate is the drop in free MB from the
    /// first to the last sample, divided by the window days. Example: 50,000 MB free at start and
    /// 48,000 at end over 4 days gives 500 MB/day, and DaysUntilFull is 48,000 / 500 = 96.
    /// </summary>
    private static DriveStats[] AggregateDrives(DeviceTelemetrySeries series, double windowDays)
    {
        return series.Drives
            .OrderBy(drive => drive.Key, StringComparer.OrdinalIgnoreCase)
            .Select(drive =>
            {
                var last = drive.Value;
                var totalMb = (double)last.LastTotalMb;
                var freeMb = (double)(last.LastTotalMb - last.LastInUseMb);
                var freePercent = totalMb > 0 ? freeMb / totalMb * 100 : 0;

                var consumedSinceStart = (double)(last.FirstTotalMb - last.FirstInUseMb);
                var consumedSinceEnd = (double)(last.LastTotalMb - last.LastInUseMb);
                // With a zero window the rate is 0. If free space grew, the rate is negative and
                // reported as such.
                var fillRateMbPerDay = windowDays > 0
                    ? (consumedSinceStart - consumedSinceEnd) / windowDays
                    : 0;

                // Only a positive fill rate yields a projection; otherwise DaysUntilFull stays
                // null.
                double? daysUntilFull = fillRateMbPerDay > 0
                    ? consumedSinceEnd / fillRateMbPerDay
                    : (double?)null;

                return new DriveStats
                {
                    Name = drive.Key,
                    TotalMb = Round1(totalMb),
                    FreeMb = Round1(freeMb),
                    FreePercent = Round1(freePercent),
                    FillRateMbPerDay = Round1(fillRateMbPerDay),
                    DaysUntilFull = daysUntilFull.HasValue ? Round1(daysUntilFull.Value) : null
                };
            })
            .ToArray();
    }

    private static NetworkStats[] AggregateNetwork(DeviceTelemetrySeries series, double expectedIntervalMinutes)
    {
        // Interval length in seconds, floored at 1 second; for example, 5 minutes gives 300. Byte
        // totals multiply each adapter's accumulated per-second rate by this, treating each sample
        // as covering one interval.
        var intervalSeconds = Math.Max(1, expectedIntervalMinutes * 60);
        return series.NetworkAdapters
            .OrderBy(adapter => adapter.Key, StringComparer.OrdinalIgnoreCase)
            .Select(adapter =>
            {
                var stats = adapter.Value;
                return new NetworkStats
                {
                    Name = adapter.Key,
                    AvgPercentUsage = Round1(PercentileHelper.Average(stats.PercentUsage)),
                    P95PercentUsage = Round1(PercentileHelper.Percentile(stats.PercentUsage, 95)),
                    TotalSentBytes = Round1(stats.SentBytesPerSecTotal * intervalSeconds),
                    TotalReceivedBytes = Round1(stats.ReceivedBytesPerSecTotal * intervalSeconds)
                };
            })
            .ToArray();
    }

    private static GpuStats AggregateGpu(DeviceTelemetrySeries series)
    {
        var gpu = series.GpuPercent;
        return new GpuStats
        {
            AvgPercent = Round1(PercentileHelper.Average(gpu)),
            P95Percent = Round1(PercentileHelper.Percentile(gpu, 95)),
            PeakPercent = Round1(PercentileHelper.Max(gpu))
        };
    }

    private static WifiStats AggregateWifi(DeviceTelemetrySeries series)
    {
        var values = series.WifiSignalQuality;
        return new WifiStats
        {
            AvgSignalQuality = Round1(PercentileHelper.Average(values)),
            MinSignalQuality = values.Count > 0 ? (int)values.Min() : 0
        };
    }

    private static DiskQueueStats AggregateDiskQueue(DeviceTelemetrySeries series)
    {
        var values = series.DiskQueueLength;
        return new DiskQueueStats
        {
            AvgLength = Round2(PercentileHelper.Average(values)),
            P95Length = Round2(PercentileHelper.Percentile(values, 95)),
            PeakLength = Round2(PercentileHelper.Max(values))
        };
    }

    private static SampleStats AggregateSamples(DeviceTelemetrySeries series, DateTime windowStartUtc, DateTime windowEndUtc, double expectedIntervalMinutes)
    {
        var received = series.SampleDates;
        var receivedCount = received.Count;

        const double minEffectiveIntervalMinutes = 0.1;
        // The 0.1-minute floor keeps the division below away from zero or negative intervals.
        var effectiveIntervalMinutes = Math.Max(minEffectiveIntervalMinutes, expectedIntervalMinutes);

        // A window whose end precedes its start counts as zero minutes.
        var windowMinutes = Math.Max(0, (windowEndUtc - windowStartUtc).TotalMinutes);
        // Expected count is window minutes divided by interval, rounded, then raised to the
        // received count so the gap ratio never goes negative. Example: a 60-minute window at 5
        // minutes expects 12; 9 received gives a gap ratio of 0.25.
        var expected = (int)Math.Round(windowMinutes / effectiveIntervalMinutes);
        if (expected < receivedCount)
        {
            expected = receivedCount;
        }

        var gapRatio = expected > 0
            ? Math.Max(0, 1 - (double)receivedCount / expected)
            : 0;

        double longestGapMinutes = 0;
        // Longest gap is the largest spacing between consecutive sorted samples. A single sample
        // leaves it at 0. Time between the window edges and the first or last sample is not
        // counted.
        if (receivedCount >= 2)
        {
            for (var i = 1; i < received.Count; i++)
            {
                var gap = (received[i] - received[i - 1]).TotalMinutes;
                if (gap > longestGapMinutes)
                {
                    longestGapMinutes = gap;
                }
            }
        }
        else if (receivedCount == 0)
        {
            // With no samples at all, the whole window counts as one gap.
            longestGapMinutes = windowMinutes;
        }

        return new SampleStats
        {
            Expected = expected,
            Received = receivedCount,
            GapRatio = Round3(gapRatio),
            LongestGapMinutes = Round1(longestGapMinutes),
            TelemetrySendAttempts = series.TelemetrySendAttempts,
            TelemetrySendFailures = series.TelemetrySendFailures
        };
    }

    /// <summary>
    /// Returns the span between the earliest and latest sorted sample in days, or 0 for fewer than
    /// two samples or a non-positive span.
    /// </summary>
    private static double WindowDays(List<DateTime> sampleDates)
    {
        if (sampleDates.Count < 2)
        {
            return 0;
        }

        var spanDays = (sampleDates[^1] - sampleDates[0]).TotalDays;
        return spanDays > 0 ? spanDays : 0;
    }

    private static double Round1(double v) => Math.Round(v, 1);
    private static double Round2(double v) => Math.Round(v, 2);
    private static double Round3(double v) => Math.Round(v, 3);
}

/// <summary>
/// Result container filled by TelemetryAggregator.Aggregate, with one entry or array per metric
/// group.
/// </summary>
public class TelemetryAggregates
{
    public CpuStats Cpu { get; set; }
    public MemoryStats Memory { get; set; }
    public PagingStats Paging { get; set; }
    public DriveStats[] Drives { get; set; }
    public NetworkStats[] Network { get; set; }
    public GpuStats Gpu { get; set; }
    public WifiStats Wifi { get; set; }
    public DiskQueueStats DiskQueue { get; set; }
    public SampleStats Samples { get; set; }
}
