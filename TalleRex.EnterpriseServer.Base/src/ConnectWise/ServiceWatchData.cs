namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// Service Watch result: a summary of totals together with per-technician metrics, both
    /// initialized so that neither is null by default.
    /// </summary>
    public sealed class ServiceWatchData
    {
        public ServiceWatchSummary Summary { get; set; } = new();

        /// <summary>
        /// Starts as an empty List exposed read-only.
        /// </summary>
        public IReadOnlyList<ServiceWatchTechnicianMetrics> Technicians { get; set; } = new List<ServiceWatchTechnicianMetrics>();
    }

    /// <summary>
    /// Company-level totals for missed items, follow-ups and escalations, the technicians who
    /// exceeded follow-ups, and counts of current, crossed and backlog old tickets.
    /// </summary>
    public sealed class ServiceWatchSummary
    {
        public int MissedTotal { get; set; }

        public int FollowUpsTotal { get; set; }

        public int EscalationsTotal { get; set; }

        public IReadOnlyList<MemberCountMetric> FollowUpExceededTechs { get; set; } = new List<MemberCountMetric>();

        public int OldTicketsCurrent { get; set; }

        public int OldTicketsCrossed { get; set; }

        public int OldTicketsBacklog { get; set; }
    }

    /// <summary>
    /// Per-technician counters. Identifier, name and user id are nullable, so a row may lack any of
    /// them.
    /// </summary>
    public sealed class ServiceWatchTechnicianMetrics
    {
        public string? MemberIdentifier { get; set; }

        public string? MemberName { get; set; }

        public int? UserId { get; set; }

        public int Missed { get; set; }

        public int FollowUps { get; set; }

        public int OldCurrent { get; set; }

        public int OldCrossed { get; set; }

        public int TouchPoints { get; set; }

        public int DistinctTickets { get; set; }

        /// <summary>
        /// Stored as given; this type does not compute it from TouchPoints and DistinctTickets.
        /// </summary>
        public double AvgTouchpoints { get; set; }

        public int Escalations { get; set; }
    }
}
