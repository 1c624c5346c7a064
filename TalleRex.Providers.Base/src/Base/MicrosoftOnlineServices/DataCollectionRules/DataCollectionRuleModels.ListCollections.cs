/*
 * Describes a data collection rule in two shapes at once: a flattened summary
 * (PerformanceCounters, EventLogs) and the raw sources, data flows and Log Analytics destinations
 * that make up the rule. No member has a JsonProperty attribute, so Newtonsoft.Json binds by
 * property name and matches names case-insensitively when reading.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules
{
    public class DataCollectionRuleModel
    {
        /// <summary>ARM resource ID of the rule.</summary>
        public string Id { get; set; }

        /// <summary>ARM resource name of the rule.</summary>
        public string Name { get; set; }

        public PerformanceCountersModel PerformanceCounters { get; set; }

        public EventLogsModel EventLogs { get; set; }

        public string Type { get; set; }

        /// <summary>The rule's ARM location (e.g. "westus2").</summary>
        public string Location { get; set; }

        public string Description { get; set; }

        public string DataCollectionEndpointId { get; set; }

        /// <summary>
        /// When the input JSON omits these arrays they stay null rather than empty, so check them
        /// before iterating.
        /// </summary>
        public DataCollectionRuleWindowsEventLogSourceModel[] WindowsEventLogSources { get; set; }

        public DataCollectionRulePerformanceCounterSourceModel[] PerformanceCounterSources { get; set; }

        /// <summary>
        /// Each flow routes its Streams to the destinations it lists by name. In Azure Monitor
        /// rules those names refer to a destination entry's Name, such as one in
        /// LogAnalyticsDestinations.
        /// </summary>
        public DataCollectionRuleDataFlowModel[] DataFlows { get; set; }

        public DataCollectionRuleLogAnalyticsDestinationModel[] LogAnalyticsDestinations { get; set; }
    }

    public class DataCollectionRuleWindowsEventLogSourceModel
    {
        public string Name { get; set; }

        public string[] Streams { get; set; }

        public string[] XPathQueries { get; set; }
    }

    public class DataCollectionRulePerformanceCounterSourceModel
    {
        public string Name { get; set; }

        public string[] Streams { get; set; }

        public int SamplingFrequencyInSeconds { get; set; }

        public string[] CounterSpecifiers { get; set; }
    }

    public class DataCollectionRuleDataFlowModel
    {
        public string[] Streams { get; set; }

        public string[] Destinations { get; set; }

        public string TransformKql { get; set; }

        public string OutputStream { get; set; }
    }

    public class DataCollectionRuleLogAnalyticsDestinationModel
    {
        public string Name { get; set; }

        public string WorkspaceResourceId { get; set; }

        public string WorkspaceId { get; set; }
    }

    public class EventLogsModel
    {
        /// <summary>
        /// Levels are kept as plain integers exactly as given, and an absent list stays null.
        /// </summary>
        public int[] ApplicationEventsLogsLevels { get; set; }

        public int[] SystemEventsLogsLevels { get; set; }

        public bool IncludeSecurityEvents { get; set; }

        public bool UseEventTableForSecurityEvents { get; set; }

        public string[] Custom { get; set; }
    }

    public class PerformanceCountersModel
    {
        /// <summary>
        /// These are value types, so an absent frequency reads 0 and each absent Include flag reads
        /// false; a missing setting cannot be told apart from an explicit off.
        /// </summary>
        public int SamplingFrequencyInSeconds { get; set; }

        public bool IncludeCpuData { get; set; }

        public bool IncludeMemoryData { get; set; }

        public bool IncludeDiskData { get; set; }

        public bool IncludeNetworkData { get; set; }

        public bool IncludeSystemData { get; set; }

        public bool IncludeProcessData { get; set; }

        public string[] Custom { get; set; }
    }
}
