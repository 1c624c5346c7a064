using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// Lightweight DTO surfaced read-only on the device page. Only contains
    /// the fields the new Tickets widget needs -- subject, timing, status,
    /// attachment-delivery outcome (for callback-bundle tickets), and the
    /// portal URL when remote access is configured.
    ///
    /// Source-specific detail (Source) lets the UI render badges (e.g.
    /// "callback bundle"); when the underlying provider is not HaloPSA the
    /// security / notification / RUM cross-links are hidden since those
    /// events are HaloPSA-specific.
    /// </summary>
    public class DeviceTicketInfo
    {
        /// <summary>
        /// Ticket number as the provider assigns it; the widget shows it as is and builds no link
        /// from it.
        /// </summary>
        public int TicketId { get; set; }
        public DeviceTicketSource Source { get; set; }
        public string Summary { get; set; }
        public string StatusName { get; set; }
        public bool IsClosed { get; set; }
        /// <summary>
        /// Kept in UTC like the other timestamps so that ticket timing compares the same way
        /// whichever server produced it.
        /// </summary>
        public DateTime OpenedUtc { get; set; }
        public DateTime? LastUpdatedUtc { get; set; }
        /// <summary>
        /// Null while the ticket is open; read together with IsClosed rather than taken as the
        /// closed flag alone.
        /// </summary>
        public DateTime? ClosedUtc { get; set; }
        /// <summary>
        /// Null when no analysis is linked to the ticket.
        /// </summary>
        public int? FirstAnalysisId { get; set; }
        public int? LastAnalysisId { get; set; }

        /// <summary>
        /// Delivery outcome for the originating analysis's callback bundle:
        /// "Delivered", "DeliveredPartial", "PendingPath", or null when
        /// the source isn't a callback bundle.
        /// </summary>
        public string AttachmentOutcome { get; set; }

        /// <summary>URL to open the ticket (portal when remote access configured).</summary>
        public string TicketUrl { get; set; }

        // Live ConnectWise state ConnectWiseController.GetTicketStatusAndPriority (another version) fills.
        public string TicketState { get; set; }
        public string TicketPriority { get; set; }
        public DateTimeOffset? LastModificationDate { get; set; }
        public bool ModificationRequired { get; set; }
    }
}
