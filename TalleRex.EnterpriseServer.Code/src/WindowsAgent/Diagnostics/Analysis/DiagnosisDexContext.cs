/*
 * Builds a snapshot of a device's digital experience monitoring history for the days before a
 * diagnosis, or returns null when it cannot be read. The reader takes the device's events for the
 * window, asks the controller for a summary of those same events, copies the counts and score into
 * the context, and then derives a ranked category list and a capped list of notable events from
 * the raw events. The summary's statistics are copied only when it reports samples. When the read
 * fails, the fixed wording from UnavailableGap stands in for the history.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// What digital experience monitoring already knew about the device in the week before the
    /// problem, computed once when the diagnosis is opened.
    ///
    /// DEX is the device's own record of itself over time - resource pressure, disk queueing,
    /// wireless signal, and the categorised events the agent reports - and it is the source that can
    /// answer "has this happened before".
    ///
    /// DEX is optional: when the lookup fails, no context is returned and the diagnosis proceeds
    /// without it.
    /// </summary>
    public sealed class DiagnosisDexContext
    {
        public DiagnosisDexContext(DateTime fromUtc, DateTime toUtc)
        {
            FromUtc = fromUtc;
            ToUtc = toUtc;
            // Both lists start empty and are filled only by DiagnosisDexContextReader, so a
            // context that is built directly keeps them empty.
            Categories = new List<DiagnosisDexCategory>();
            Notable = new List<DiagnosisDexEvent>();
        }

        public DateTime FromUtc { get; }
        public DateTime ToUtc { get; }

        public int EventCount { get; set; }
        public int CriticalCount { get; set; }
        public int HighCount { get; set; }
        public int MediumCount { get; set; }
        public int LowCount { get; set; }

        /// <summary>Null when the device submitted no usage samples in the window.</summary>
        public int? Score { get; set; }
        /// <summary>
        /// Taken from the summary as given, and null when there is no summary.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Summary statistics rather than the raw series.
        /// </summary>
        public double? P95CpuPercent { get; set; }
        public double? P95MemoryPercent { get; set; }
        public double? AvgPagingPercent { get; set; }
        public double? AvgDiskQueueLength { get; set; }
        public double? AvgWifiSignalQuality { get; set; }
        /// <summary>
        /// Decides whether the five statistics above are copied at all. With zero samples they stay
        /// null even if the summary carries values.
        /// </summary>
        public int SampleCount { get; set; }

        public List<DiagnosisDexCategory> Categories { get; }
        public List<DiagnosisDexEvent> Notable { get; }

        /// <summary>
        /// True only when there were no events and no usage samples, which is different from a null
        /// context, where the read itself failed.
        /// </summary>
        public bool IsEmpty => EventCount == 0 && SampleCount == 0;
    }

    /// <summary>
    /// One row per event category, with the worst severity kept as the enum's name so that it can
    /// be shown as text.
    /// </summary>
    public sealed class DiagnosisDexCategory
    {
        public DiagnosisDexCategory(string category, int count, string worstSeverity,
            DateTime? firstSeenUtc, DateTime? lastSeenUtc)
        {
            Category = category;
            Count = count;
            WorstSeverity = worstSeverity;
            FirstSeenUtc = firstSeenUtc;
            LastSeenUtc = lastSeenUtc;
        }

        public string Category { get; }
        public int Count { get; }
        public string WorstSeverity { get; }
        public DateTime? FirstSeenUtc { get; }
        public DateTime? LastSeenUtc { get; }
    }

    public sealed class DiagnosisDexEvent
    {
        public DiagnosisDexEvent(string category, string severity, string summary, string channel,
            int? eventId, string applicationName, DateTime occurredAtUtc)
        {
            Category = category;
            Severity = severity;
            Summary = summary;
            Channel = channel;
            EventId = eventId;
            ApplicationName = applicationName;
            OccurredAtUtc = occurredAtUtc;
        }

        public string Category { get; }
        public string Severity { get; }
        public string Summary { get; }
        public string Channel { get; }
        public int? EventId { get; }
        public string ApplicationName { get; }
        public DateTime OccurredAtUtc { get; }
    }

    /// <summary>
    /// Stateless apart from the deferred controller, so one instance can serve any number of
    /// devices.
    /// </summary>
    public sealed class DiagnosisDexContextReader : IDiagnosisDexContextReader
    {
        /// <summary>
        /// Seven days rather than everything stored: a tenant's question is "has this been going
        /// on", answered over the last week.
        /// </summary>
        public const int WindowDays = 7;

        /// <summary>
        /// These caps keep the context small: at most 12 categories and 25 individual events,
        /// however many events the week holds.
        /// </summary>
        private const int MaxNotableEvents = 25;
        private const int MaxCategories = 12;

        private readonly Defer<IWindowsAgentController> _windowsAgentController;

        public DiagnosisDexContextReader(Defer<IWindowsAgentController> windowsAgentController)
            => _windowsAgentController = windowsAgentController;

        /// <summary>
        /// The caller owns windowEndUtc. The window runs from seven days before it up to it, and
        /// the same bounds are used for both queries.
        /// </summary>
        public DiagnosisDexContext Read(int deviceId, DateTime windowEndUtc)
        {
            DateTime from = windowEndUtc.AddDays(-WindowDays);

            try
            {
                IWindowsAgentController controller = _windowsAgentController.Value;

                // Asks for the first page with an unlimited size, so that all events come back in
                // one call. A null page or null data becomes an empty array, so the steps below
                // never see null.
                DeviceDexEvent[] events = controller
                    .GetDeviceDexEvents(deviceId, from, windowEndUtc, null, null, null, 0, int.MaxValue)?.Data
                    ?? Array.Empty<DeviceDexEvent>();

                // The events already fetched are passed in, so the summary and the lists describe
                // the same set.
                DeviceDexSummary summary = controller
                    .GetDeviceDexSummary(deviceId, from, windowEndUtc, events);

                // Without a summary, EventCount falls back to the raw event count and every other
                // count becomes 0. For example, 4 events with a null summary give EventCount 4 and
                // SampleCount 0.
                DiagnosisDexContext context = new DiagnosisDexContext(from, windowEndUtc)
                {
                    EventCount    = summary?.EventCount ?? events.Length,
                    CriticalCount = summary?.CriticalEventCount ?? 0,
                    HighCount     = summary?.HighEventCount ?? 0,
                    MediumCount   = summary?.MediumEventCount ?? 0,
                    LowCount      = summary?.LowEventCount ?? 0,
                    SampleCount   = summary?.SampleCount ?? 0,
                    Score         = summary?.DexScore,
                    Status        = summary?.DexStatus
                };

                // A non-zero SampleCount can only come from a non-null summary, so summary cannot
                // be null inside this block.
                if (context.SampleCount > 0)
                {
                    context.P95CpuPercent        = summary.P95CpuPercent;
                    context.P95MemoryPercent     = summary.P95MemoryUsedPercent;
                    context.AvgPagingPercent     = summary.AvgPagingUsagePercent;
                    context.AvgDiskQueueLength   = summary.AvgDiskQueueLength;
                    context.AvgWifiSignalQuality = summary.AvgWifiSignalQuality;
                }

                AddCategories(context, events);
                AddNotable(context, events);

                return context;
            }
            catch (Exception)
            {
                // Every failure, including in the ranking steps, gives null rather than a partial
                // context, so callers must treat null as "history unknown".
                return null;
            }
        }

        private static void AddCategories(DiagnosisDexContext context, IEnumerable<DeviceDexEvent> events)
        {
            // Events with blank categories are left out. "Disk" and "disk" fall into one group,
            // whose key is the first spelling seen. Groups are ordered by their worst severity's
            // rank and then by count. For example, a category with 2 events and a higher-ranked
            // worst severity comes before a category with 9 events.
            var groups = events
                .Where(e => !string.IsNullOrWhiteSpace(e.Category))
                .GroupBy(e => e.Category, StringComparer.OrdinalIgnoreCase)
                .Select(g => new DiagnosisDexCategory(
                    category: g.Key,
                    count: g.Count(),
                    worstSeverity: g.Max(e => e.Severity).ToString(),
                    firstSeenUtc: g.Min(e => DeviceDayBuckets.ToUtc(e.OccurredAt)),
                    lastSeenUtc: g.Max(e => DeviceDayBuckets.ToUtc(e.OccurredAt))))
                .OrderByDescending(c => SeverityRank(c.WorstSeverity))
                .ThenByDescending(c => c.Count)
                .Take(MaxCategories);

            context.Categories.AddRange(groups);
        }

        private static void AddNotable(DiagnosisDexContext context, IEnumerable<DeviceDexEvent> events)
        {
            // Ranks by the severity's numeric value and then by the most recent event, before
            // taking 25. Unlike the category list, events with blank categories are kept here and
            // labelled "Uncategorised".
            var notable = events
                .OrderByDescending(e => (int)e.Severity)
                .ThenByDescending(e => e.OccurredAt)
                .Take(MaxNotableEvents)
                .Select(e => new DiagnosisDexEvent(
                    category: string.IsNullOrWhiteSpace(e.Category) ? "Uncategorised" : e.Category,
                    severity: e.Severity.ToString(),
                    summary: e.Summary,
                    channel: e.Channel,
                    eventId: e.EventId,
                    applicationName: e.ApplicationName,
                    occurredAtUtc: DeviceDayBuckets.ToUtc(e.OccurredAt)));

            context.Notable.AddRange(notable);
        }

        /// <summary>
        /// Turns the stored severity name back into the enum's rank. Blank or unparseable names
        /// rank 0, which places them after every named severity with a positive value.
        /// </summary>
        private static int SeverityRank(string severity)
            => string.IsNullOrWhiteSpace(severity)
               || !Enum.TryParse(severity, ignoreCase: true, out DeviceDexEventSeverity parsed)
                    ? 0 : (int)parsed;

        /// <summary>
        /// The note shown in place of the history when it cannot be read.
        ///
        /// Without this, "no history" and "could not ask for the history" render identically.
        /// </summary>
        public static string UnavailableGap(int windowDays)
            => string.Format(CultureInfo.InvariantCulture,
               "The device's DEX monitoring history for the {0} days before this collection " +
               "could not be read, so whether these symptoms have happened before is UNKNOWN. Do not " +
               "read this as the device having no prior problems.", windowDays);
    }
}
