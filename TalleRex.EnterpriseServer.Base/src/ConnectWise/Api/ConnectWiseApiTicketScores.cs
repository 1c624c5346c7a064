/*
 * Defines thirteen ticket score kinds, numbered 0 to 12, and gives each one alias names, so
 * callers can use their own wording for the same number. Because aliases share values, converting
 * a score to text may return any of its names.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Implicit values from 0; append only, or stored numbers shift.
    /// </summary>
    public enum ConnectWiseApiTicketScores
    {
        /// <summary>
        /// Net is 0 and each later score adds one: Resolved, the sixth, is 5.
        /// </summary>
        Net, AvgTPH, MaxLoad, Tickets, Created, Resolved, ResolvedUnassigned, Scheduled,
        Emergency, NotAssigned, HighPriority, EmergencyOver48h, HighPriorityOver48h,

        // Other names the callers use for the same scores (aliases: they add no numbers).
        UnclosedTickets = Net, STATUS_LAST_DAY = Net, CountNet = Net,
        TicketsResolutionTime = AvgTPH, AVERAGE_TIME_SPENT_EVERY_TICKET_LAST_WEEK = AvgTPH, AvgTicketsPerHoursLast24Hours = AvgTPH,
        TicketsAverage = MaxLoad, AVERAGE_TICKETS_BY_DAY_LAST_MONTH = MaxLoad, MaxLoadLast30Days = MaxLoad,
        TicketsToday = Tickets, STATUS_OPEN = Tickets, TicketsLast24Hours = Tickets,
        TicketsCreatedToday = Created, STATUS_CREATED = Created, CreatedLast24Hours = Created,
        TicketsResolvedToday = Resolved, STATUS_RESOLVED = Resolved, ResolvedLast24Hours = Resolved,
        /// <summary>
        /// ResolvedUnassigned has just this one alias, where the other scores have three.
        /// </summary>
        TicketsResolvedTodayUnassigned = ResolvedUnassigned,
        TicketsProjected = Scheduled, SHEDULED = Scheduled, ScheduledTicketsToday = Scheduled,
        TicketsEmergency = Emergency, STATUS_EMERGENCY = Emergency, CountEmergency = Emergency,
        TicketsUnassigned = NotAssigned, STATUS_NOT_ASSIGNED = NotAssigned, CountNotAssigned = NotAssigned,
        TicketsHigh = HighPriority, STATUS_PRIOTITY2_HIGH = HighPriority, CountHighPriority = HighPriority,
        /// <summary>
        /// The over-48-hour scores are numbers of their own (11 and 12), not aliases of Emergency
        /// (8) or HighPriority (10).
        /// </summary>
        TicketsEmergencyLastTwoDays = EmergencyOver48h, STATUS_EMERGENCY_TWO_DAYS = EmergencyOver48h, CountEmergencyOver48h = EmergencyOver48h,
        TicketsHighLastTwoDays = HighPriorityOver48h, STATUS_PRIOTITY2_HIGH_TWO_DAYS = HighPriorityOver48h, CountHighPriorityOver48h = HighPriorityOver48h,
    }
}
