/*
 * Describes one calendar slot from StartTime to EndTime, with availability and booking flags,
 * technician, ticket and invitation ids, and a BookingType.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    public class CalendarSlot
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsBooked { get; set; }
        public string TechnicianId { get; set; }
        public string TechnicianName { get; set; }
        public int TicketId { get; set; }
        public int InvitationId { get; set; }
        public BookingType BookingType { get; set; }
    }
}
