/*
 * Forwards scheduling-invitation operations to enterprise server endpoints as HTTP POST requests
 * and hands back the data from each reply. Each operation comes twice: a blocking form that passes
 * the request task to AsyncHelpers.RunSync, and an awaitable form that awaits the same request.
 * Both forms of an operation post to the same path under esSchedulingInvitations, pass
 * appendApiKey as true, and unwrap ApiResponse the same way. A failed response turns into the
 * exception from GetException, and a successful one yields Data. The methods keep no state of
 * their own, so calls can be made in any order.
 */
using System.Threading.Tasks;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.SchedulingInvitations;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Every public method is a thin wrapper over ServiceProxy's SendPostRequestAsync. Each sync
    /// method and its async twin must be changed together, because they repeat the endpoint string
    /// and the body shape separately.
    /// </summary>
    public class esSchedulingInvitations : ServiceProxy
    {
        #region Sync

        /// <summary>
        /// Posts userId itself as the request body rather than wrapping it in an anonymous object,
        /// so the server gets a bare number. Switching to new { userId } would change the body
        /// shape the endpoint has to accept.
        /// </summary>
        public SchedulingInvitation[] GetSchedulingInvitations(int userId)
        {
            // RunSync takes a delegate that produces the request task and returns the finished
            // ApiResponse, so the calling thread waits out the whole round trip.
            var response = AsyncHelpers.RunSync<ApiResponse<SchedulingInvitation[]>>(
                () => SendPostRequestAsync<SchedulingInvitation[], object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/GetSchedulingInvitations"),
                    userId,
                    appendApiKey: true));

            // Data is read only when IsSuccess is true. Otherwise the exception built by
            // GetException is thrown, and the caller never sees a partial result.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The four arguments travel as one anonymous object whose member names are taken from the
        /// parameter names. Renaming a parameter here therefore renames the field in the request
        /// body.
        /// </summary>
        public SchedulingInvitation TriggerAutoScheduling(int userId, int ticketId,
            bool useSkillsetOverride, bool scheduleExecute)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SchedulingInvitation>>(
                () => SendPostRequestAsync<SchedulingInvitation, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/TriggerAutoScheduling"),
                    new { userId, ticketId, useSkillsetOverride, scheduleExecute },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync and a plain ApiResponse, which carries no
        /// Data. Success shows only as the method returning without an exception.
        /// </summary>
        public void CancelSchedulingInvitation(int userId, int invitationId)
        {
            var response = AsyncHelpers.RunSync<ApiResponse>(
                () => SendPostRequestAsync(
                    EnviromentHelper.GetUri("esSchedulingInvitations/CancelSchedulingInvitation"),
                    new { userId, invitationId },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sends the caller's invitation object as the whole body, not nested under a member name.
        /// It returns the invitation taken from the response, not the instance that was passed in.
        /// </summary>
        public SchedulingInvitation AddOrUpdateAppointment(SchedulingInvitation invitation)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SchedulingInvitation>>(
                () => SendPostRequestAsync<SchedulingInvitation, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/AddOrUpdateAppointment"),
                    invitation,
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// timeZone defaults to null, but the anonymous object still has a timeZone member. A
        /// caller who omits it therefore sends that member with a null value rather than leaving it
        /// out of the body.
        /// </summary>
        public CalendarData GetInvitationCalendarData(string invitationToken, string technicianId, string ipAddress, string timeZone = null)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<CalendarData>>(
                () => SendPostRequestAsync<CalendarData, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/GetInvitationCalendarData"),
                    new { invitationToken, technicianId, ipAddress, timeZone },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The booking request is nested under a bookingRequest member next to ipAddress. This
        /// differs from AddOrUpdateAppointment, where the object itself is the top-level body.
        /// </summary>
        public SchedulingInvitation AddOrUpdateCalendarAppointment(BookingRequest bookingRequest, string ipAddress)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SchedulingInvitation>>(
                () => SendPostRequestAsync<SchedulingInvitation, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/AddOrUpdateCalendarAppointment"),
                    new { bookingRequest, ipAddress },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Builds exactly the same body as ValidateAndGetInvitation; only the endpoint path tells
        /// the two calls apart.
        /// </summary>
        public SchedulingInvitation GetInvitationByToken(string invitationToken, string ipAddress)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SchedulingInvitation>>(
                () => SendPostRequestAsync<SchedulingInvitation, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/GetInvitationByToken"),
                    new { invitationToken, ipAddress },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Sends the same token and IP pair as GetInvitationByToken but to its own endpoint path. A
        /// failure reported by the server surfaces here as the thrown exception, not as a null
        /// result.
        /// </summary>
        public SchedulingInvitation ValidateAndGetInvitation(string invitationToken, string ipAddress)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SchedulingInvitation>>(
                () => SendPostRequestAsync<SchedulingInvitation, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/ValidateAndGetInvitation"),
                    new { invitationToken, ipAddress },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Because a failed response throws, a false return means the server answered successfully
        /// and set false as its data.
        /// </summary>
        public bool EscalateByInvitationToken(string invitationToken, string reason, string urgency, string ipAddress)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<bool>>(
                () => SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/EscalateByInvitationToken"),
                    new { invitationToken, reason, urgency, ipAddress },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Takes the same five identifying values as CloseCustomerInvitations, packed in the same
        /// order and under the same member names. It returns the string from the response's Data.
        /// </summary>
        public string GetCustomerRescheduleLink(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<string>>(
                () => SendPostRequestAsync<string, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/GetCustomerRescheduleLink"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// As with EscalateByInvitationToken, false is a successful reply carrying false, since any
        /// failed response has already thrown.
        /// </summary>
        public bool CloseCustomerInvitations(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<bool>>(
                () => SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esSchedulingInvitations/CloseCustomerInvitations"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail },
                    appendApiKey: true));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        #endregion

        #region Async

        /// <summary>
        /// Each async method awaits SendPostRequestAsync directly instead of going through RunSync.
        /// The path, body and error handling are the same as in its sync counterpart.
        /// </summary>
        public async Task<SchedulingInvitation[]> GetSchedulingInvitationsAsync(int userId)
        {
            // As in the sync version, userId is posted bare rather than inside an anonymous
            // object.
            var response = await SendPostRequestAsync<SchedulingInvitation[], object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/GetSchedulingInvitations"),
                userId,
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Builds the same four-member body as TriggerAutoScheduling. The member names must match
        /// that method's, or the two forms would send different fields.
        /// </summary>
        public async Task<SchedulingInvitation> TriggerAutoSchedulingAsync(int userId, int ticketId,
            bool useSkillsetOverride, bool scheduleExecute)
        {
            var response = await SendPostRequestAsync<SchedulingInvitation, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/TriggerAutoScheduling"),
                new { userId, ticketId, useSkillsetOverride, scheduleExecute },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns a plain Task. Awaiting it either completes or rethrows the exception from
        /// GetException, and there is no value to read.
        /// </summary>
        public async Task CancelSchedulingInvitationAsync(int userId, int invitationId)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esSchedulingInvitations/CancelSchedulingInvitation"),
                new { userId, invitationId },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The invitation is posted as the whole body, and the result comes from the response, as
        /// in the blocking form.
        /// </summary>
        public async Task<SchedulingInvitation> AddOrUpdateAppointmentAsync(SchedulingInvitation invitation)
        {
            var response = await SendPostRequestAsync<SchedulingInvitation, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/AddOrUpdateAppointment"),
                invitation,
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// A caller who leaves out timeZone still sends a timeZone member set to null, matching the
        /// sync method.
        /// </summary>
        public async Task<CalendarData> GetInvitationCalendarDataAsync(string invitationToken, string technicianId, string ipAddress, string timeZone = null)
        {
            var response = await SendPostRequestAsync<CalendarData, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/GetInvitationCalendarData"),
                new { invitationToken, technicianId, ipAddress, timeZone },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The booking request stays nested under bookingRequest alongside ipAddress, as in the
        /// blocking form.
        /// </summary>
        public async Task<SchedulingInvitation> AddOrUpdateCalendarAppointmentAsync(BookingRequest bookingRequest, string ipAddress)
        {
            var response = await SendPostRequestAsync<SchedulingInvitation, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/AddOrUpdateCalendarAppointment"),
                new { bookingRequest, ipAddress },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<SchedulingInvitation> GetInvitationByTokenAsync(string invitationToken, string ipAddress)
        {
            var response = await SendPostRequestAsync<SchedulingInvitation, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/GetInvitationByToken"),
                new { invitationToken, ipAddress },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Same body as GetInvitationByTokenAsync; only the endpoint path differs.
        /// </summary>
        public async Task<SchedulingInvitation> ValidateAndGetInvitationAsync(string invitationToken, string ipAddress)
        {
            var response = await SendPostRequestAsync<SchedulingInvitation, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/ValidateAndGetInvitation"),
                new { invitationToken, ipAddress },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// A false result is a successful reply carrying false, because failed responses throw
        /// before Data is read.
        /// </summary>
        public async Task<bool> EscalateByInvitationTokenAsync(string invitationToken, string reason, string urgency, string ipAddress)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/EscalateByInvitationToken"),
                new { invitationToken, reason, urgency, ipAddress },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Sends the same five-member body as CloseCustomerInvitationsAsync and returns the string
        /// from Data.
        /// </summary>
        public async Task<string> GetCustomerRescheduleLinkAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            var response = await SendPostRequestAsync<string, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/GetCustomerRescheduleLink"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Mirrors CloseCustomerInvitations. An exception means the request failed, while true or
        /// false is the value the server sent back.
        /// </summary>
        public async Task<bool> CloseCustomerInvitationsAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esSchedulingInvitations/CloseCustomerInvitations"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail },
                appendApiKey: true);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        #endregion
    }
}
