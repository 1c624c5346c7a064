namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Mapping rule from an incoming DEX event to a category + severity.
    /// Rules are evaluated in order; the first match wins. Match conditions
    /// are AND'd together within a single rule.
    /// </summary>
    public class DeviceDexEventRule
    {
        /// <summary>
        /// Category to assign when this rule matches. Category is a free
        /// string. Admins can rename existing categories or add new ones.
        /// </summary>
        public string Category { get; set; }

        /// <summary>Windows event log channel for event-log-sourced events (e.g., "Application").</summary>
        public string Channel { get; set; }

        /// <summary>Specific Windows event IDs. The rule matches if the event's EventId is in this list.</summary>
        public int[] EventIds { get; set; }

        /// <summary>
        /// Optional provider name filter (e.g., "Application Error"). Used to disambiguate
        /// rules that share the same EventId but different providers.
        /// </summary>
        public string[] ProviderNames { get; set; }

        /// <summary>Severity to assign when this rule matches.</summary>
        public DeviceDexEventSeverity Severity { get; set; }

        /// <summary>
        /// Optional minimum severity level filter (1=Critical, 2=Error, 3=Warning, 4=Information, 5=Verbose).
        /// Lets a rule only match events at least as serious as this level.
        /// </summary>
        public DeviceDexEventLevel? MinLevel { get; set; }

    }
}
