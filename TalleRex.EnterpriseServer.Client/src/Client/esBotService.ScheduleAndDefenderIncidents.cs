/*
 * Exposes server operations as typed client methods, each posting one payload to a fixed path
 * under esBotService, resolved through base.EnviromentHelper.GetUri and sent with the inherited
 * SendPostRequestAsync. The operations cover ConnectWise companies and schedule entries, automatic
 * scheduling for a ticket, and Defender incidents, alerts and risky sign-ins looked up per item
 * id. Most operations come as a pair: a blocking method that wraps the request in
 * AsyncHelpers.RunSync, and an async twin that awaits it. Both forms check IsSuccess on the
 * returned ApiResponse, throw the exception it supplies on failure and otherwise return its Data.
 * No fields are declared here, so on the client side the calls need no particular order.
 */
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using System;
using System.Net.Http.Json;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Client
{
        public partial class esBotService : TalleRex.Base.BaseProxy.Base.ServiceProxy
        {

                /// <summary>
                /// Only an async form of this call appears here. All seven arguments are packed
                /// into one object, so a caller that omits the optional ones still sends the
                /// signature defaults, for example count 20, maxDaysToSchedule 14 and
                /// bufferTimeBetweenAppointments 120. Nothing is checked or clamped on the client,
                /// so zero, negative or very large values reach the server unchanged.
                /// </summary>
                public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry>> GetNextFreeScheduleIntervalsAsync(string userIdentidfier, int bufferTimeBetweenAppointments = 120, int sizeOfAppointmentSlots = 15, int maxDaysToSchedule = 14, int count = 20, int maxAppointmentsPerDayPercent = 0, int blockLengthMinutes = 0)
                {
                        // The anonymous object takes its property names from the parameter names,
                        // including the spelling userIdentidfier. Renaming a parameter therefore
                        // also renames the property in the payload object. The trailing true is
                        // passed through unchanged, as in every request in this class.
                        ApiResponse<System.Collections.Generic.IEnumerable<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry>> result = await base.SendPostRequestAsync<System.Collections.Generic.IEnumerable<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry>, object>(base.EnviromentHelper.GetUri("esBotService/GetNextFreeScheduleIntervals"), new { userIdentidfier, bufferTimeBetweenAppointments, sizeOfAppointmentSlots, maxDaysToSchedule, count, maxAppointmentsPerDayPercent, blockLengthMinutes }, true);
                        // A failed response never reaches the caller as a value; this check turns
                        // it into an exception. Because the method is async, the exception is
                        // stored in the returned task and thrown where that task is awaited.
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        // Data is handed back exactly as the response holds it; the client does
                        // not filter, sort or trim the sequence to count.
                        return result.Data;
                }


                /// <summary>
                /// Blocking counterpart of GetConnectWiseCompanyAsync, posting to the same
                /// GetConnectWiseCompany path with the same body.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany GetConnectWiseCompany(string companyIdentidfier)
                {

                        // The identifier is posted as a bare string rather than wrapped in an
                        // object, unlike the multi-argument calls further down. RunSync receives a
                        // lambda, so the request starts inside the helper, and the caller gets the
                        // ApiResponse back directly instead of a task.
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany, object>(base.EnviromentHelper.GetUri("esBotService/GetConnectWiseCompany"), companyIdentidfier, true));
                        if (!result.IsSuccess)
                        {
                                // In the blocking form the exception from GetException is thrown
                                // straight on the calling thread, because there is no task to
                                // carry it.
                                throw result.GetException();
                        }

                        return result.Data;
                }

              





                /// <summary>
                /// Async form of the company lookup. It sends the same request as the blocking
                /// method, and errors surface at the caller's await.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany> GetConnectWiseCompanyAsync(string companyIdentidfier)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany, object>(base.EnviromentHelper.GetUri("esBotService/GetConnectWiseCompany"), companyIdentidfier, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Fetches ConnectWise company references. The call takes no arguments, so every
                /// call sends the same request.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseCompanyReference[] GetConnectWiseCompanies()
                {

                        // An empty anonymous object is posted as the body, so the request still
                        // carries a payload even though there is nothing to filter by.
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseCompanyReference[]> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseCompanyReference[]>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseCompanyReference[], object>(base.EnviromentHelper.GetUri("esBotService/GetConnectWiseCompanies"), new { }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

         





                /// <summary>
                /// Async twin of GetConnectWiseCompanies, with an identical path and empty body.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseCompanyReference[]> GetConnectWiseCompaniesAsync()
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseCompanyReference[]> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseCompanyReference[], object>(base.EnviromentHelper.GetUri("esBotService/GetConnectWiseCompanies"), new { }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Asks for a single next free schedule entry for one user identifier. Compare
                /// GetNextFreeScheduleIntervalsAsync, which takes tuning parameters and returns a
                /// sequence of entries.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry GetNextFreeSchedule(string userIdentidfier)
                {

                        // The user identifier is sent as the raw string body, so there is no
                        // property name around it, unlike the intervals call, which wraps the same
                        // value in an object.
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry, object>(base.EnviromentHelper.GetUri("esBotService/GetNextFreeSchedule"), userIdentidfier, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of the single next-free lookup, using the same path and body shape.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry> GetNextFreeScheduleAsync(string userIdentidfier)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry, object>(base.EnviromentHelper.GetUri("esBotService/GetNextFreeSchedule"), userIdentidfier, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Reads the ConnectWise schedule entries for one ticket. The ticket id is posted
                /// as a bare int, and the returned array type differs from the CwScheduleEntry type
                /// used by the next-free calls.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[] GetTicketScheduleEntries(int ticketId)
                {

                        // The int is boxed into the object body parameter; no range check happens,
                        // so zero or negative ids are sent as given.
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[], object>(base.EnviromentHelper.GetUri("esBotService/GetTicketScheduleEntries"), ticketId, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of the ticket schedule lookup.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]> GetTicketScheduleEntriesAsync(int ticketId)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[], object>(base.EnviromentHelper.GetUri("esBotService/GetTicketScheduleEntries"), ticketId, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Takes a schedule entry id, not a ticket id. The response carries no data, so
                /// success shows only as the absence of an exception.
                /// </summary>
                public void DeleteResourceFromTicket(int scheduleEntryId)
                {

                        // Uses the SendPostRequestAsync overload that yields a plain ApiResponse
                        // without Data, which is why the method returns void.
                        ApiResponse result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse>(() => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/DeleteResourceFromTicket"), scheduleEntryId, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }
                }

                /// <summary>
                /// Async version. The explicit int type argument names the body type, and the task
                /// completes without a value once the success check passes.
                /// </summary>
                public async System.Threading.Tasks.Task DeleteResourceFromTicketAsync(int scheduleEntryId)
                {
                        ApiResponse result = await base.SendPostRequestAsync<int>(base.EnviromentHelper.GetUri("esBotService/DeleteResourceFromTicket"), scheduleEntryId, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }
                }

                /// <summary>
                /// Posts a ticket id to RemoveUpcomingTicketSchedules and returns the
                /// ConnectWiseScheduleEntry array that the server puts in Data.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[] RemoveUpcomingTicketSchedules(int ticketId)
                {

                        // Same bare-int body as GetTicketScheduleEntries, but sent to a different
                        // path, so the two must not be swapped by editing only the URI string.
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[], object>(base.EnviromentHelper.GetUri("esBotService/RemoveUpcomingTicketSchedules"), ticketId, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of RemoveUpcomingTicketSchedules, with the same path and body.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]> RemoveUpcomingTicketSchedulesAsync(int ticketId)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[]> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseScheduleEntry[], object>(base.EnviromentHelper.GetUri("esBotService/RemoveUpcomingTicketSchedules"), ticketId, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Sends the user id, ticket id and both flags together in one object. The booleans
                /// pass through as given, so the client enforces no rule between
                /// useSkillsetOverride and scheduleExecute.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.SchedulingInvitations.SchedulingInvitation TriggerAutoSchedulingForTicket(int userId, int ticketId, bool useSkillsetOverride, bool scheduleExecute)
                {

                        // The result is the SchedulingInvitation from Data. Each of the four
                        // property names in the payload object comes from a parameter name, so all
                        // four are part of the request shape.
                        ApiResponse<TalleRex.EnterpriseServer.Base.SchedulingInvitations.SchedulingInvitation> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.SchedulingInvitations.SchedulingInvitation>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.SchedulingInvitations.SchedulingInvitation, object>(base.EnviromentHelper.GetUri("esBotService/TriggerAutoSchedulingForTicket"), new { userId, ticketId, useSkillsetOverride, scheduleExecute }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async twin of TriggerAutoSchedulingForTicket, sending the same four-property
                /// object.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.SchedulingInvitations.SchedulingInvitation> TriggerAutoSchedulingForTicketAsync(int userId, int ticketId, bool useSkillsetOverride, bool scheduleExecute)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.SchedulingInvitations.SchedulingInvitation> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.SchedulingInvitations.SchedulingInvitation, object>(base.EnviromentHelper.GetUri("esBotService/TriggerAutoSchedulingForTicket"), new { userId, ticketId, useSkillsetOverride, scheduleExecute }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }


                #region MicrosoftThreatProtectionApi methods

                /// <summary>
                /// Here the incident id is a long and the result is the provider-level
                /// MicrosoftDefenderIncident type. GetDefenderIncident instead takes a string id
                /// and returns the DefenderTriage model. They post to different paths, so the
                /// caller picks by the id type and model it needs.
                /// </summary>
                public TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncident GetMicrosoftDefenderIncident(int itemId, long incidentId)
                {

                        // itemId and incidentId travel as two properties of one object rather than
                        // as separate arguments, so the server sees both under these names.
                        ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncident> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncident>>(() => base.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncident, object>(base.EnviromentHelper.GetUri("esBotService/GetMicrosoftDefenderIncident"), new { itemId, incidentId }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of the long-id incident lookup.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncident> GetMicrosoftDefenderIncidentAsync(int itemId, long incidentId)
                {
                        ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncident> result = await base.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncident, object>(base.EnviromentHelper.GetUri("esBotService/GetMicrosoftDefenderIncident"), new { itemId, incidentId }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// String-id incident lookup returning the DefenderTriage DefenderIncident. A null
                /// or empty incidentId is not rejected here; it is forwarded in the payload.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident GetDefenderIncident(int itemId, string incidentId)
                {

                        // Same item-plus-id object shape as the long-id lookup; only the declared
                        // type of incidentId and the path differ.
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident, object>(base.EnviromentHelper.GetUri("esBotService/GetDefenderIncident"), new { itemId, incidentId }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of GetDefenderIncident.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident> GetDefenderIncidentAsync(int itemId, string incidentId)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident, object>(base.EnviromentHelper.GetUri("esBotService/GetDefenderIncident"), new { itemId, incidentId }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Fetches one page of incidents for an item. Every filter is forwarded as is: null
                /// strings and null dates stay in the payload object with no client-side defaults.
                /// The caller drives paging by passing cursor and top, because the method makes a
                /// single request and does not loop over pages.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage ListMicrosoftDefenderIncidents(int itemId, string status, string severity, string assignedTo, string classification, System.Nullable<System.DateTime> createdAfter, System.Nullable<System.DateTime> createdBefore, System.Nullable<System.DateTime> updatedAfter, string cursor, System.Nullable<int> top)
                {

                        // All ten arguments become one object. The nullable DateTime and int
                        // values keep their null state in the object, so dropping a parameter here
                        // removes that property from the payload.
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage, object>(base.EnviromentHelper.GetUri("esBotService/ListMicrosoftDefenderIncidents"), new { itemId, status, severity, assignedTo, classification, createdAfter, createdBefore, updatedAfter, cursor, top }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of the incident listing, with the same ten-property payload.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage> ListMicrosoftDefenderIncidentsAsync(int itemId, string status, string severity, string assignedTo, string classification, System.Nullable<System.DateTime> createdAfter, System.Nullable<System.DateTime> createdBefore, System.Nullable<System.DateTime> updatedAfter, string cursor, System.Nullable<int> top)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage, object>(base.EnviromentHelper.GetUri("esBotService/ListMicrosoftDefenderIncidents"), new { itemId, status, severity, assignedTo, classification, createdAfter, createdBefore, updatedAfter, cursor, top }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Follows the incident listing but for alerts. It adds incidentId and
                /// serviceSource as forwarded filters and leaves out updatedAfter, and again makes
                /// one request per call.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage ListMicrosoftDefenderAlerts(int itemId, string incidentId, string status, string severity, string serviceSource, string classification, System.Nullable<System.DateTime> createdAfter, System.Nullable<System.DateTime> createdBefore, string cursor, System.Nullable<int> top)
                {

                        // The parameter order in the anonymous object does not matter to the
                        // property names, but every name must stay in step with the signature,
                        // because each is inferred from its variable.
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage, object>(base.EnviromentHelper.GetUri("esBotService/ListMicrosoftDefenderAlerts"), new { itemId, incidentId, status, severity, serviceSource, classification, createdAfter, createdBefore, cursor, top }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of the alert listing.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage> ListMicrosoftDefenderAlertsAsync(int itemId, string incidentId, string status, string severity, string serviceSource, string classification, System.Nullable<System.DateTime> createdAfter, System.Nullable<System.DateTime> createdBefore, string cursor, System.Nullable<int> top)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage, object>(base.EnviromentHelper.GetUri("esBotService/ListMicrosoftDefenderAlerts"), new { itemId, incidentId, status, severity, serviceSource, classification, createdAfter, createdBefore, cursor, top }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Looks up one alert for an item by its string id and returns the DefenderTriage
                /// DefenderAlert.
                /// </summary>
                public TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert GetMicrosoftDefenderAlert(int itemId, string alertId)
                {

                        // Body is the two-property object of itemId and alertId, which matches the
                        // shape used by the single-incident lookups.
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert>>(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert, object>(base.EnviromentHelper.GetUri("esBotService/GetMicrosoftDefenderAlert"), new { itemId, alertId }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of GetMicrosoftDefenderAlert.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert> GetMicrosoftDefenderAlertAsync(int itemId, string alertId)
                {
                        ApiResponse<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert> result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert, object>(base.EnviromentHelper.GetUri("esBotService/GetMicrosoftDefenderAlert"), new { itemId, alertId }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Looks up one risky sign-in for an item by its string sign-in id and returns the
                /// AzureAD RiskySignIn model. It follows the same post, check and return pattern as
                /// the Defender calls in this group.
                /// </summary>
                public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn GetRiskySignIn(int itemId, string signInId)
                {

                        // Sends itemId and signInId as one object to GetRiskySignIn. On failure,
                        // the exception from GetException is thrown before Data is read.
                        ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn> result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn>>(() => base.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn, object>(base.EnviromentHelper.GetUri("esBotService/GetRiskySignIn"), new { itemId, signInId }, true));
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                /// <summary>
                /// Async form of GetRiskySignIn; any failure is raised when the returned task is
                /// awaited.
                /// </summary>
                public async System.Threading.Tasks.Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn> GetRiskySignInAsync(int itemId, string signInId)
                {
                        ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn> result = await base.SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn, object>(base.EnviromentHelper.GetUri("esBotService/GetRiskySignIn"), new { itemId, signInId }, true);
                        if (!result.IsSuccess)
                        {
                                throw result.GetException();
                        }

                        return result.Data;
                }

                #endregion
        }




}
