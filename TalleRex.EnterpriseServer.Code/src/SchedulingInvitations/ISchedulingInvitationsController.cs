/*
 * Declares the scheduling-invitation contract in three groups: invitations managed by user id and
 * invitation id; a token-addressed side that takes the caller's IP address for lookup, calendar
 * data, booking and escalation; and ticket-level operations for one customer contact.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.SchedulingInvitations;

namespace TalleRex.EnterpriseServer.Code.SchedulingInvitations
{
    public interface ISchedulingInvitationsController
    {
        List<SchedulingInvitation> GetSchedulingInvitations(int userId);
        SchedulingInvitation GetSchedulingInvitation(int userId, int invitationId);
        Task<SchedulingInvitation> AddOrUpdateSchedulingInvitation(SchedulingInvitation invitation);
        Task CancelSchedulingInvitation(int userId, int invitationId);
        Task DeleteSchedulingInvitation(int userId, int invitationId);

        /// <summary>
        /// The time zone is optional and defaults to null when omitted.
        /// </summary>
        Task<CalendarData> GetInvitationCalendarData(string invitationToken, string technicianId, string ipAddress, string timeZone = null);
        Task<SchedulingInvitation> AddOrUpdateAppointment(BookingRequest bookingRequest, string ipAddress);
        SchedulingInvitation GetInvitationByToken(string invitationToken, string ipAddress);

        // Secure token methods
        string GenerateSecureInvitationToken();
        Task<SchedulingInvitation> ValidateAndGetInvitation(string invitationToken, string ipAddress);

        // Escalation method
        Task EscalateByInvitationToken(string invitationToken, string reason, string urgency, string ipAddress);

        Task<string> GetCustomerRescheduleLink(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail);

        /// <summary>
        /// Takes the same ticket, company and contact parameters as GetCustomerRescheduleLink.
        /// </summary>
        Task CloseCustomerInvitations(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail);
        /// <summary>
        /// The attempt count is passed in by the caller alongside the invitation id.
        /// </summary>
        Task AttachTeamsMeetingAsync(int invitationId, int attempt);
    }
}
