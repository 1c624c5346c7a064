using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Batch of DEX events sent by an agent in one report.
    /// </summary>
    public class DeviceDexEventReport
    {
        /// <summary>
        /// May be null or empty when the agent has nothing to report.
        /// </summary>
        public DeviceDexEventReportItem[] Events { get; set; }
    }

    /// <summary>
    /// A single event as sent by the agent, before it is stored as a DeviceDexEvent.
    /// </summary>
    public class DeviceDexEventReportItem
    {
        // Agent may send a pre-resolved category, or leave null.
        public string Category { get; set; }

        /// <summary>
        /// Severity hint from the agent.
        /// </summary>
        public DeviceDexEventSeverity Severity { get; set; }

        /// <summary>Where the event was collected from.</summary>
        public DeviceDexEventSource Source { get; set; }

        /// <summary>Windows event ID, omitted for non-event-log sources.</summary>
        public int? EventId { get; set; }

        /// <summary>Windows-assigned RecordId for Event Log events.</summary>
        public long? RecordId { get; set; }

        /// <summary>
        /// Event-log channel matched against DeviceDexEventRule.Channel.
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// Short human-readable summary of the event.
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// Long-form event details (FaultingApplication, ExceptionCode, full message body, etc.).
        /// </summary>
        public string Details { get; set; }

        /// <summary>Windows event severity: 1=Critical, 2=Error, 3=Warning, 4=Information, 5=Verbose.</summary>
        public DeviceDexEventLevel? Level { get; set; }

        /// <summary>
        /// Device-side occurrence time.
        /// </summary>
        public DateTime OccurredAt { get; set; }

        // Agent may omit ReportedAt.
        public DateTime? ReportedAt { get; set; }

        /// <summary>
        /// Name of the application that produced this event (e.g. "Microsoft Outlook",
        /// "Adobe Acrobat Reader"), or empty when the agent did not supply it.
        /// </summary>
        public string ApplicationName { get; set; }
    }
}
