/*
 * Turns a Windows agent device's raw telemetry samples, DEX events and stored rollup data into
 * summaries for display. The DEX summary reduces each sample to per-metric percentages or queue
 * lengths, then averages them, takes a 95th percentile, counts events by severity, scores the
 * device and adds hardware details where they can be read. The stats and yearly lookups read
 * precomputed rollups keyed by the device Guid and log misses and failures under a task. The
 * aggregation path fetches telemetry once, then groups each requested metric into time buckets and
 * reduces each bucket to a single statistic.
 */
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using TalleRex.Providers.Base;
using TalleRex.Templates;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		#region Methods

		public DeviceDexSummary GetDeviceDexSummary(int deviceId, DateTime dateStart, DateTime dateEnd, DeviceDexEvent[] events)
        {
            var dev = GetDeviceLite(deviceId);
            // Access is checked against the organization that owns the device, which is found
            // through the device's ItemId.
            _securityContext.CheckDeviceOrganizationAccess(dev.ItemId);

            // A null telemetry result becomes an empty array, so the LINQ below and SampleCount
            // work without null checks.
            var telemetry = GetTelemetry(deviceId, dateStart, dateEnd) ?? Array.Empty<TelemetryInfo>();
            var dex = events ?? Array.Empty<DeviceDexEvent>();

            // A sample's CPU value is the mean of its CPU entries, e.g. entries of 20 and 60 give
            // 40. Samples without entries are skipped, so each metric list can hold fewer values
            // than SampleCount.
            var cpuValues = telemetry.Where(t => t.Cpu != null && t.Cpu.Length > 0)
                .Select(t => (double)t.Cpu!.Average(c => c.PercentUssage)).ToList();
            // Memory percent is InUseMb / TotalMb * 100, computed in double, e.g. 4096 of 16384 MB
            // gives 25. Samples with TotalMb of zero are skipped to avoid dividing by zero.
            var memValues = telemetry.Where(t => t.Memory != null && t.Memory.TotalMb > 0)
                .Select(t => (double)t.Memory!.InUseMb / (double)t.Memory.TotalMb * 100d).ToList();
            var pageValues = telemetry.Where(t => t.PagingFile != null)
                .Select(t => (double)t.PagingFile!.UsagePercent).ToList();
            var diskValues = telemetry.Where(t => t.DiskQueue != null && t.DiskQueue.Length > 0)
                .Select(t => (double)t.DiskQueue!.Average(q => q.AvgQueueLength)).ToList();
            // A SignalQuality of zero is treated as no reading and left out of the Wi-Fi average.
            var wifiValues = telemetry.Where(t => t.WifiSignal != null && t.WifiSignal.SignalQuality > 0)
                .Select(t => (double)t.WifiSignal!.SignalQuality).ToList();

            double avgCpu = Average(cpuValues);
            double avgMem = Average(memValues);
            double avgPage = Average(pageValues);
            double avgDisk = Average(diskValues);

            // All four severity counts are reported, but only critical, high and medium are passed
            // to the score.
            var criticalEvents = dex.Count(x => x.Severity == DeviceDexEventSeverity.Critical);
            var highEvents = dex.Count(x => x.Severity == DeviceDexEventSeverity.High);
            var mediumEvents = dex.Count(x => x.Severity == DeviceDexEventSeverity.Medium);
            var lowEvents = dex.Count(x => x.Severity == DeviceDexEventSeverity.Low);

            // Blank categories are dropped and the five largest are kept. OrderByDescending is
            // stable, so tied counts keep the order in which each category first appears.
            var categories = dex
                .Where(x => !string.IsNullOrWhiteSpace(x.Category))
                .GroupBy(x => x.Category)
                .Select(g => new DexCategoryCount { Category = g.Key, Count = g.Count() })
                .OrderByDescending(x => x.Count)
                .Take(5)
                .ToArray();

            var score = ComputeDexScore(avgCpu, avgMem, avgPage, avgDisk, criticalEvents, highEvents, mediumEvents);

            var summary = new DeviceDexSummary
            {
                DeviceId = dev.Id,
                DeviceName = dev.Name,
                From = dateStart,
                To = dateEnd,
                SampleCount = telemetry.Length,
                EventCount = dex.Length,
                AvgCpuPercent = Math.Round(avgCpu, 1),
                P95CpuPercent = Math.Round(Percentile(cpuValues, 95d), 1),
                AvgMemoryUsedPercent = Math.Round(avgMem, 1),
                P95MemoryUsedPercent = Math.Round(Percentile(memValues, 95d), 1),
                AvgPagingUsagePercent = Math.Round(avgPage, 1),
                AvgDiskQueueLength = Math.Round(avgDisk, 2),
                AvgWifiSignalQuality = Math.Round(Average(wifiValues), 1),
                CriticalEventCount = criticalEvents,
                HighEventCount = highEvents,
                MediumEventCount = mediumEvents,
                LowEventCount = lowEvents,
                TopCategories = categories,
                DexScore = score,
                DexStatus = score >= 80 ? "Good" : score >= 50 ? "Fair" : "Poor",
            };

            // Hardware details need a second, fuller device load. Any failure there is swallowed,
            // so the summary is still returned with those fields left unset.
            try
            {
                var liteFull = GetDevice(dev.Id, true, false);
                if (liteFull != null)
                {
                    var deviceSummary = MapToDeviceSummary(liteFull, GetDeviceOnlineDate());
                    summary.OsCaption = deviceSummary.OsCaption;
                    summary.Windows11Compatibility = deviceSummary.Windows11Compatibility;
                    summary.TpmPresent = deviceSummary.TpmPresent;
                    summary.TotalPhysicalMemoryGb = deviceSummary.TotalPhysicalMemoryGb;
                    summary.LowestFreeDiskGb = deviceSummary.LowestFreeDiskGb;
                }
            }
            catch
            {
                // Optional enrichments should not block DEX summary rendering.
            }

            return summary;
        }

        /// <summary>
        /// Returns the latest pre-computed stat-slice row for a device, or null when the device
        /// has no rows yet.
        /// </summary>
        public async Task<DeviceStatsRollup?> GetDeviceStats(int deviceId)
        {
            // GetDeviceLite checks access to the device's organization before any stats are read,
            // as the summary, rollup issue and aggregation methods check it.
            var device = GetDeviceLite(deviceId);
            try
            {
                // Rollups are stored by device Guid, not by the integer id the caller passes.
                var result = await _deviceStatsService.Value.GetLatestAsync(device.Guid);
                // A missing slice is only logged as a warning. The caller still receives null.
                if (result == null)
                {
                    using (_taskManager.StartTask("WINDOWS_AGENT", "GetDeviceStats"))
                    {
                        _taskManager.WriteWarning(
                            "No device-stats slice found for device {0} ({1}). The telemetry rollup task may not have run yet, or the storage container is empty/changed.",
                            deviceId.ToString(), device.Guid.ToString());
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // The error is written inside its own task scope and then rethrown with its
                // original stack.
                using (_taskManager.StartTask("WINDOWS_AGENT", "GetDeviceStats"))
                {
                    _taskManager.WriteError(ex,
                        "Failed to read device-stats for device {0} ({1}).",
                        deviceId.ToString(), device.Guid.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the physical issue the rollup job detected for <paramref name="deviceId"/>,
        /// or null if the device was healthy (or has never been rolled up).
        /// </summary>
        public DexRollupIssue? GetDeviceRollupIssue(int deviceId)
        {
            // Access is checked at device level here, and the device is not loaded. The projection
            // below reads only the issue column.
            _securityContext.CheckDeviceAccess(deviceId);

            using var db = _dbContextFactory.Create();
            var raw = db.DeviceInfo
                .Where(x => x.Id == deviceId)
                .Select(x => x.DexRollupIssue)
                .FirstOrDefault();

            // The stored integer is cast to the enum. A missing device row and a healthy device
            // both give null, so callers cannot tell them apart.
            return raw.HasValue ? (DexRollupIssue)raw.Value : (DexRollupIssue?)null;
        }

        /// <summary>
        /// Returns the rolling 12-month aggregate for a device.
        /// Null if no yearly summary exists for this device yet.
        /// </summary>
        public async Task<DeviceStatsYearlySummary?> GetDeviceStatsYearly(int deviceId)
        {
            // Same pattern as GetDeviceStats: resolve the Guid through GetDeviceLite, read the
            // rollup, warn on null and log then rethrow on failure.
            var device = GetDeviceLite(deviceId);
            try
            {
                var result = await _deviceStatsService.Value.GetYearlyAsync(device.Guid);
                if (result == null)
                {
                    using (_taskManager.StartTask("WINDOWS_AGENT", "GetDeviceStatsYearly"))
                    {
                        _taskManager.WriteWarning(
                            "No device-stats yearly summary found for device {0} ({1}). The telemetry rollup task may not have run yet, or the storage container is empty/changed.",
                            deviceId.ToString(), device.Guid.ToString());
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "GetDeviceStatsYearly"))
                {
                    _taskManager.WriteError(ex,
                        "Failed to read device-stats yearly summary for device {0} ({1}).",
                        deviceId.ToString(), device.Guid.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns one aggregation per recognised metric, in request order. Unrecognised names are
        /// dropped without an error.
        /// </summary>
        public TelemetryAggregation[] GetTelemetryAggregated(
            int deviceId,
            DateTime dateStart,
            DateTime dateEnd,
            string[] metrics,
            string bucket,
            string stat)
        {
            _securityContext.CheckDeviceAccess(deviceId);

            // Fetch once, slice in-memory per metric.
            var telemetry = GetTelemetry(deviceId, dateStart, dateEnd) ?? Array.Empty<TelemetryInfo>();

            // With no metrics supplied, all five are returned. Supplied names are trimmed and
            // lower-cased but not de-duplicated, so a repeated name gives a repeated series. A
            // list made only of blanks gives an empty result.
            var requestedMetrics = (metrics == null || metrics.Length == 0)
                ? new[] { "cpu", "memory", "paging", "diskqueue", "wifi" }
                : metrics.Where(m => !string.IsNullOrWhiteSpace(m))
                         .Select(m => m.Trim().ToLowerInvariant())
                         .ToArray();

            // Bucket defaults to hour and stat defaults to avg. Unknown values also end up as hour
            // and average in the helpers, but the requested text is echoed back in Bucket and
            // Stat.
            var bucketKind = string.IsNullOrWhiteSpace(bucket) ? "hour" : bucket.Trim().ToLowerInvariant();
            var statKind = string.IsNullOrWhiteSpace(stat) ? "avg" : stat.Trim().ToLowerInvariant();

            // Unknown metrics come back as null from the builder and are filtered out here.
            return requestedMetrics
                .Select(metric => BuildTelemetryAggregation(telemetry, metric, bucketKind, statKind))
                .Where(a => a != null)
                .ToArray();
        }

        /// <summary>
        /// Each selector uses the same per-sample formulas and skip rules as the DEX summary, so
        /// the two views agree for the same samples.
        /// </summary>
        private static TelemetryAggregation? BuildTelemetryAggregation(
            TelemetryInfo[] telemetry, string metric, string bucketKind, string statKind)
        {
            // Per-sample metric value extractor. Nulls are dropped downstream.
            Func<TelemetryInfo, double?> selector = metric switch
            {
                "cpu"       => t => t.Cpu is { Length: > 0 } cpu ? (double?)cpu.Average(c => c.PercentUssage) : null,
                "memory"    => t => t.Memory is { TotalMb: > 0 } m ? (double?)m.InUseMb / (double)m.TotalMb * 100 : null,
                "paging"    => t => t.PagingFile is { } p ? (double?)p.UsagePercent : null,
                "diskqueue" => t => t.DiskQueue is { Length: > 0 } dq ? (double?)dq.Average(q => q.AvgQueueLength) : null,
                "wifi"      => t => t.WifiSignal is { SignalQuality: > 0 } w ? (double?)w.SignalQuality : null,
                _           => t => (double?)null
            };

            // Unknown metrics return null here so the caller can drop them, rather than producing
            // a series with no points.
            if (metric != "cpu" && metric != "memory" && metric != "paging"
                && metric != "diskqueue" && metric != "wifi")
                return null;

            // Samples without a value are dropped, the rest are grouped by bucket start and sorted
            // by time, and each group is reduced and rounded to two decimals. For example, hourly
            // samples at 10:05 and 10:40 both fall into the 10:00 point.
            var points = telemetry
                .Select(t => new { Sample = t, Value = selector(t) })
                .Where(x => x.Value.HasValue)
                .GroupBy(x => TruncateToBucket(x.Sample.Date, bucketKind))
                .OrderBy(g => g.Key)
                .Select(g => new TelemetryAggregationPoint
                {
                    Start = g.Key,
                    Value = Math.Round(AggregateStat(g.Select(x => x.Value!.Value).ToList(), statKind), 2)
                })
                .ToArray();

            return new TelemetryAggregation
            {
                Metric = metric,
                Stat = statKind,
                Bucket = bucketKind,
                Points = points
            };
        }

        /// <summary>
        /// Cuts a timestamp down to the start of its bucket and keeps its Kind. For example,
        /// 10:47:33 becomes 10:47:00 for minute, 10:00:00 for hour and midnight for day.
        /// </summary>
        private static DateTime TruncateToBucket(DateTime d, string bucketKind)
        {
            // raw keeps the full timestamp, so only samples with identical times share a point.
            // Any unrecognised bucket name falls through to hourly truncation.
            return bucketKind switch
            {
                "raw"    => d,
                "minute" => new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0, d.Kind),
                "day"    => new DateTime(d.Year, d.Month, d.Day, 0, 0, 0, d.Kind),
                _        => new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0, d.Kind)
            };
        }

        private static double AggregateStat(List<double> values, string statKind)
        {
            // Buckets built from grouped samples always hold at least one value, so the zero
            // result only applies to direct calls with an empty or null list.
            if (values == null || values.Count == 0) return 0;
            // Only max and p95 are recognised. Any other stat text gives the mean.
            return statKind switch
            {
                "max" => values.Max(),
                "p95" => Percentile(values, 95d),
                _     => values.Average()
            };
        }

        #endregion
    }
}
