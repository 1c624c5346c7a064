using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// A DEX event (BSOD, app crash, unexpected reboot, etc.) reported by a device.
    /// </summary>
    public class DeviceDexEvent
    {
        /// <summary>
        /// Server-side identifier of the stored event.
        /// </summary>
        public int Id { get; set; }

        public int DeviceId { get; set; }

        /// <summary>
        /// Human-readable category (e.g. "BSOD", "App Crash"). Free string so admins can
        /// rename or add categories.
        /// </summary>
        public string Category { get; set; }

        /// <summary>Severity assigned to the event.</summary>
        public DeviceDexEventSeverity Severity { get; set; }

        /// <summary>
        /// Collection source. It is copied from the report item.
        /// </summary>
        public DeviceDexEventSource Source { get; set; }

        public int? EventId { get; set; }

        /// <summary>
        /// Event-log RecordId, present only for event-log sources.
        /// </summary>
        public long? RecordId { get; set; }

        /// <summary>
        /// Event-log channel. Classification compares it case-insensitively with the rule Channel.
        /// </summary>
        public string Channel { get; set; }

        public string Summary { get; set; }

        public string Details { get; set; }

        /// <summary>Windows event severity: 1=Critical, 2=Error, 3=Warning, 4=Information, 5=Verbose.</summary>
        public DeviceDexEventLevel? Level { get; set; }

        /// <summary>When the event actually occurred on the device (system timestamp).</summary>
        public DateTime OccurredAt { get; set; }

        /// <summary>When the agent reported it to the server (server-side timestamp).</summary>
        public DateTime ReportedAt { get; set; }

        /// <summary>
        /// Name of the application that produced this event (e.g. "Microsoft Office",
        /// "Windows"), or <c>null</c> when not applicable.
        /// </summary>
        public string ApplicationName { get; set; }
    }
}
