/*
 * Turns a list of event rows into one DexStats. Aggregate treats a null list as empty and drops
 * null rows. It then counts events by severity, builds the three ranked name lists through
 * TopCounts, and selects the newest critical events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    /// <summary>
    /// Rolls a device's Windows-event rows up to the fields the DEX health view reads:
    /// severity counts, top categories, channels and applications, and the most recent
    /// critical events. Severity 4 counts critical, 3 high, 2 medium, 1 low.
    /// </summary>
    public static class DexAggregator
    {
        private const int TopNamedLimit = 5;
        private const int CriticalEventLimit = 50;

        public static DexStats Aggregate(IReadOnlyList<DeviceDexEventReportItem> events)
        {
            var data = (events ?? Array.Empty<DeviceDexEventReportItem>()).Where(e => e != null).ToList();

            // Newest events come first by OccurredAt. If there are more than 50 critical events
            // only the latest 50 are kept, although CriticalCount below still counts all of them.
            var critical = data
                .Where(e => e.Severity == DeviceDexEventSeverity.Critical)
                .OrderByDescending(e => e.OccurredAt)
                .Take(CriticalEventLimit)
                .Select(e => new DexCriticalEvent
                {
                    OccurredAt = e.OccurredAt,
                    ReportedAt = e.ReportedAt,
                    Category = e.Category,
                    Channel = e.Channel,
                    ApplicationName = e.ApplicationName,
                    Summary = e.Summary
                })
                .ToArray();

            return new DexStats
            {
                TotalEvents = data.Count,
                CriticalCount = data.Count(e => e.Severity == DeviceDexEventSeverity.Critical),
                HighCount = data.Count(e => e.Severity == DeviceDexEventSeverity.High),
                MediumCount = data.Count(e => e.Severity == DeviceDexEventSeverity.Medium),
                LowCount = data.Count(e => e.Severity == DeviceDexEventSeverity.Low),
                ByCategory = TopCounts(data, e => e.Category),
                ByChannel = TopCounts(data, e => e.Channel),
                TopNoisyApps = TopCounts(data, e => e.ApplicationName),
                CriticalEvents = critical
            };
        }

        /// <summary>
        /// Null and empty keys are ignored. Grouping is case-sensitive, but ties on count are
        /// ordered by name ignoring case. For example, Security 3, System 3 and Application 1 come
        /// out as Security, System, Application.
        /// </summary>
        private static DexNamedCount[] TopCounts(List<DeviceDexEventReportItem> data, Func<DeviceDexEventReportItem, string> keySelector)
        {
            return data
                .Select(keySelector)
                .Where(k => !string.IsNullOrEmpty(k))
                .GroupBy(k => k)
                .Select(g => new DexNamedCount { Name = g.Key, Count = g.Count() })
                .OrderByDescending(c => c.Count)
                .ThenBy(c => c.Name, StringComparer.OrdinalIgnoreCase)
                .Take(TopNamedLimit)
                .ToArray();
        }
    }
}
