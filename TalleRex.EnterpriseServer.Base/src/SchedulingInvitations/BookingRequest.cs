/*
 * Carries a customer's booking choice for a scheduling invitation: ids, technician, chosen time,
 * phone, time zone and invitation token.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    public class BookingRequest
    {
        public int InvitationId { get; set; }
        public int TicketId { get; set; }
        public string TechnicianId { get; set; }
        public DateTime SelectedTime { get; set; }
        public string CustomerPhone { get; set; }
        public string TimeZone { get; set; }
        public string InvitationToken { get; set; }
    }
}
