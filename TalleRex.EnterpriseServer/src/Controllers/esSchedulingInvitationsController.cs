/*
 * Exposes scheduling-invitation operations as HTTP POST actions. Most of them forward to the
 * injected ISchedulingInvitationsController, but TriggerAutoScheduling goes through IBotController
 * instead. The signed-in actions carry an Access attribute for either the Appointment or the
 * CustomerAccess permission. The token-based calendar actions add [AllowAnonymous], which lifts
 * the class-level [Authorize] so that callers without a login can reach them using an invitation
 * token. The two injected services are the only state, so the actions can be called in any order.
 */
using System;
using TalleRex.EnterpriseServer.Base.SchedulingInvitations;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.SchedulingInvitations;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public class esSchedulingInvitationsController : ControllerBase
    {
        /// <summary>
        /// The constructor sets this once, and every invitation action below uses it.
        /// </summary>
        private readonly ISchedulingInvitationsController _schedulingInvitationsController;
        /// <summary>
        /// Only TriggerAutoScheduling uses this.
        /// </summary>
        private readonly IBotController _botController;

        public esSchedulingInvitationsController(
            ISchedulingInvitationsController schedulingInvitationsController,
            IBotController botController)
        {
            _schedulingInvitationsController = schedulingInvitationsController;
            _botController = botController;
        }

        [HttpPost]
        [Access(PeerPerm.Appointment, Base.Users.PeerRoles.RoleAccessType.Write)]
        [AiExposed]
        public SchedulingInvitation[] GetSchedulingInvitations([UserId] int userId)
        {
            // ToArray materializes whatever sequence the service returns, so the response carries
            // a fixed array.
            return _schedulingInvitationsController.GetSchedulingInvitations(userId).ToArray();
        }

        /// <summary>
        /// Force an immediate auto-scheduling run for a single ticket and
        /// return the resulting invitation.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Appointment, Base.Users.PeerRoles.RoleAccessType.Write)]
        public async Task<SchedulingInvitation> TriggerAutoScheduling(
            [UserId] int userId,
            int ticketId,
            bool useSkillsetOverride,
            bool scheduleExecute)
        {
            // Both flags are passed by name to the bot controller, and the invitation it produces
            // is returned unchanged.
            var invitation = await _botController.TriggerAutoSchedulingForTicket(
                userId,
                ticketId,
                useSkillsetOverride: useSkillsetOverride,
                scheduleExecute: scheduleExecute
            );
            return invitation;
        }

        [HttpPost]
        [Access(PeerPerm.Appointment, Base.Users.PeerRoles.RoleAccessType.Write)]
        public async Task CancelSchedulingInvitation([UserId] int userId, int invitationId)
        {
            await _schedulingInvitationsController.CancelSchedulingInvitation(userId, invitationId);
        }

        [HttpPost]
        [Access(PeerPerm.Appointment, Base.Users.PeerRoles.RoleAccessType.Write)]
        public async Task<SchedulingInvitation> AddOrUpdateAppointment([UserId] SchedulingInvitation invitation)
        {
            return await _schedulingInvitationsController.AddOrUpdateSchedulingInvitation(invitation);
        }

        [HttpPost]
        [AnonymousAccess]
        [AllowAnonymous]
        [AiExposed]
        public async Task<CalendarData> GetInvitationCalendarData(string invitationToken, string technicianId, string ipAddress, string timeZone = null)
        {
            // When timeZone is omitted it defaults to null, and it is handed on as is together
            // with the caller-supplied ipAddress.
            return await _schedulingInvitationsController.GetInvitationCalendarData(invitationToken, technicianId, ipAddress, timeZone);
        }

        [HttpPost]
        [AnonymousAccess]
        [AllowAnonymous]
        public async Task<SchedulingInvitation> AddOrUpdateCalendarAppointment(BookingRequest bookingRequest, string ipAddress)
        {
            // The null-conditional check treats a missing bookingRequest the same as a null or
            // empty token. Both throw UnauthorizedAccessException before the service is called, so
            // the service only ever receives a request with a non-empty token.
            if (string.IsNullOrEmpty(bookingRequest?.InvitationToken))
            {
                throw new UnauthorizedAccessException("An invitation token is required.");
            }

            return await _schedulingInvitationsController.AddOrUpdateAppointment(bookingRequest, ipAddress);
        }

        [HttpPost]
        [AnonymousAccess]
        [AllowAnonymous]
        [AiExposed]
        public SchedulingInvitation GetInvitationByToken(string invitationToken, string ipAddress)
        {
            // This is a synchronous lookup; invitationToken and ipAddress reach the service
            // untouched.
            return _schedulingInvitationsController.GetInvitationByToken(invitationToken, ipAddress);
        }

        [HttpPost]
        [AnonymousAccess]
        [AllowAnonymous]
        [AiExposed]
        public async Task<SchedulingInvitation> ValidateAndGetInvitation(string invitationToken, string ipAddress)
        {
            return await _schedulingInvitationsController.ValidateAndGetInvitation(invitationToken, ipAddress);
        }

        [HttpPost]
        [Access(PeerPerm.CustomerAccess, Base.Users.PeerRoles.RoleAccessType.Read)]
        public async Task<bool> EscalateByInvitationToken(string invitationToken, string reason, string urgency, string ipAddress)
        {
            // The action returns true once the service call completes. Any exception from the
            // service propagates instead, so false is never returned.
            await _schedulingInvitationsController.EscalateByInvitationToken(invitationToken, reason, urgency, ipAddress);
            return true;
        }

        [HttpPost]
        [Access(PeerPerm.CustomerAccess, Base.Users.PeerRoles.RoleAccessType.Read)]
        public async Task<string> GetCustomerRescheduleLink(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            // companyIdentifier and contactEmail are passed by name, and the link string is
            // returned exactly as the service produces it.
            var result = await _schedulingInvitationsController.GetCustomerRescheduleLink(
                ticketId,
                companyId,
                contactId,
                companyIdentifier: companyIdentifier,
                contactEmail: contactEmail);
            return result;
        }

        [HttpPost]
        [Access(PeerPerm.CustomerAccess, Base.Users.PeerRoles.RoleAccessType.Read)]
        public async Task<bool> CloseCustomerInvitations(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            // As with EscalateByInvitationToken, the result is a constant true once the awaited
            // call finishes without throwing.
            await _schedulingInvitationsController.CloseCustomerInvitations(ticketId, companyId, contactId, companyIdentifier, contactEmail);
            return true;
        }
    }
}
