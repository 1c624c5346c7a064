/*
 * Holds a technician's available slots in one time zone; AvailableSlots starts as an empty array,
 * not null.
 */
namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    public class CalendarData
    {
        public string TimeZone { get; set; }
        public string TechnicianId { get; set; }
        public string TechnicianName { get; set; }
        public CalendarSlot[] AvailableSlots { get; set; } = global::System.Array.Empty<CalendarSlot>();
    }
}
