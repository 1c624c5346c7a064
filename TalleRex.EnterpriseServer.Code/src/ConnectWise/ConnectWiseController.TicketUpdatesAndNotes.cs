/*
 * Reads and changes ConnectWise tickets for the rest of the controller: their type, status,
 * company, owner, board, budget and contact, the members scheduled on them, their internal,
 * discussion and resolution notes, and the ticket counts used by dashboards. Most writers follow
 * one pattern: start a task-manager task under "CONNECT_WISE" with an action name and a key, log
 * the intended change, build a ConnectWiseApiUpdateTicketModel holding only the ticket Id and the
 * fields to change, send it through UpdateTicketSkipMissedProperties, and on failure log the error
 * and rethrow. GetCompanyByDomain alone works on the local database, following a domain to its
 * package's user and then to that user's decrypted ConnectWise company id. The count and lookup
 * methods at the end pass their arguments straight to the API client without a task or logging.
 */
using ConnectWiseProxy.GeneratedProxy;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DateTime = System.DateTime;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : IConnectWiseController
    {
        /// <summary>
        /// Changes a ticket's type, subtype and item in one partial update. Type and subtype are
        /// sent exactly as given, but a null or empty item is replaced by the literal text "null".
        /// For example, newItem "" becomes ItemName "null", while newItem "Printer" is sent
        /// unchanged.
        /// </summary>
        public async Task UpdateTicketType(int ticketId, string newType, string newSubType, string newItem)
        {
            // Declared with using var, so the task stays open until the method ends. The catch
            // block therefore still runs inside it, and its error entry is written to this task.
            using var task = _taskManager.StartTask("CONNECT_WISE", "UPDATE_TICKET_TYPE", ticketId);
            try
            {
                // The log entry is written before the API call, so a failed update still leaves a
                // record of the values that were attempted.
                _taskManager.Write($"Updating Ticket {ticketId} with newType '{newType}', newSubType '{newSubType}', newItem '{newItem}'");

                var ticketUpdate = new ConnectWiseApiUpdateTicketModel
                {
                    Id = ticketId,
                    TypeName = newType,
                    SubTypeName = newSubType,
                    ItemName = string.IsNullOrEmpty(newItem) ? "null" : newItem
                }; 

                // Only the Id and the three name fields are set on the model. Every other ticket
                // property is left unset for this call.
                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(ticketUpdate);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "UpdateTicketType error");
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the real failure after it has been logged.
                throw;
            }
        }

        public async Task UpdateTicketStatus(int ticketId, string newStatus)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "UPDATE_TICKET_STATUS", ticketId);
            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with newStatus '{newStatus}'");
                var ticketUpdate = new ConnectWiseApiUpdateTicketModel
                {
                    Id = ticketId,
                    StatusName = newStatus
                }; 

                // The model carries only Id and StatusName, so this call is meant to change the
                // status and nothing else.
                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(ticketUpdate);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "UpdateTicketStatus error");
                throw;
            }
        }

        /// <summary>
        /// Sets a ticket's contact to the default contact of the company with the given identifier.
        /// There is no task, no logging and no try/catch here. The method calls
        /// GetConnectWiseApiClient twice, once to read the company and once to update the ticket.
        /// </summary>
        public void UpdateTicketContactToCompanyDefault(int ticketId, string companyIdentifier)
        {
            // A company without a default contact makes the .Id access on the next line throw
            // before any update is sent.
            var connectWiseCompanyDefaultContact = GetConnectWiseApiClient().GetCompany(companyIdentifier).DefaultContact;
            
            GetConnectWiseApiClient().UpdateTicketContact(ticketId, connectWiseCompanyDefaultContact.Id);
        }
        
        /// <summary>
        /// Uses the client overload that takes an email address rather than a contact id. Like the
        /// method above, it runs without a task or logging.
        /// </summary>
        public void UpdateTicketContact(int ticketId, string contactEmail)
        {
            GetConnectWiseApiClient().UpdateTicketContact(ticketId, contactEmail);
        }

        /// <summary>
        /// Returns a companyIdentifier for a company associated with the domain.
        /// </summary>
        public async Task<string?> GetCompanyByDomain(string domain)
        {
            // The task is keyed by the domain string rather than by a ticket, because no ticket is
            // involved in this lookup.
            using var task = _taskManager.StartTask("CONNECT_WISE", "GetCompanyByDomain", domain);
            try
            {
                _taskManager.Write($"Search companyIdentifier for domain {domain}");

                await using var db = _dbContextFactory.Create();
                // Follows domain to package to user and keeps only the user id. If no domain
                // matches, FirstOrDefaultAsync yields the default value, and the check below
                // treats that as "no customer".
                var userId = await db.Domains.Include(d => d.Package.User).Where(d => d.DomainName == domain).Select(d => d.Package.User.UserID).FirstOrDefaultAsync();  
                
                // A zero or negative id means no owning user was found. The method then returns
                // null with a warning instead of throwing.
                if (userId <= 0)
                {
                    _taskManager.WriteWarning($"No Customers found for domain {domain}");
                    return null;
                }
                
                _taskManager.Write($"Found userId {userId} for domain {domain}");

                // The company id is read through OpenCryptoKey on the decrypted users view. First
                // is used rather than FirstOrDefault, so a user id with no row there throws, and
                // the catch below logs and rethrows it.
                var connectWiseCompanyId = db.OpenCryptoKey(context => context.UsersDecrypted
                    .Where(a => a.UserID == userId)
                    .Select(a => a.ConnectWiseCompanyId)
                    .First());

                // A null, empty or whitespace-only company id counts as not linked, and the method
                // returns null rather than an unusable identifier.
                if (string.IsNullOrWhiteSpace(connectWiseCompanyId))
                {
                    _taskManager.WriteWarning($"No ConnectWiseCompanyId found for userId {userId}");
                    return null;
                }
                
                return connectWiseCompanyId;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"UpdateTicketCompanyByDomain error");
                throw;
            }
        }
        
        public async Task UpdateTicketCompany(int ticketId, string companyIdentifier)
        {
            // The task key joins the ticket and the company. For example, ticket 42 and company
            // "ABC" give the key "42_ABC".
            using var task = _taskManager.StartTask("CONNECT_WISE", "UpdateTicketCompany", ticketId + "_" + companyIdentifier);
            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with new Company '{companyIdentifier}'");
                var ticketUpdate = new ConnectWiseApiUpdateTicketModel
                {
                    Id = ticketId,
                    CompanyIdentifier = companyIdentifier
                }; 

                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(ticketUpdate);
                // The success entry is written only after the awaited update completes without
                // throwing.
                _taskManager.Write("Successfully updated");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"UpdateTicketCompany error");
                throw;
            }
        }

        public async Task AddScheduleToTicket(int ticketId, string contactEmail, string scheduleName)
        {
            // This task is keyed by the member email, not by the ticket id as the other ticket
            // tasks are.
            using var task = _taskManager.StartTask("CONNECT_WISE", "AddScheduleToTicket", contactEmail);
            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with new resource '{contactEmail}' ({scheduleName})");

                var client = GetConnectWiseApiClient();

                // Resolves the member in two steps. It first looks the input up as an email
                // address, and only if that returns null does it treat the same string as a member
                // identifier. The ?. keeps a missing member as null rather than throwing.
                var memberIdentifier = client.GetSystemMemberIdentifierByEmail(contactEmail)
                                       ?? client.GetSystemMemberByIdentifier(contactEmail)?.Identifier;
                // Both lookups failing, or returning only whitespace, ends in an
                // ArgumentException. That exception is not an ApiException, so the general catch
                // below logs and rethrows it.
                if (string.IsNullOrWhiteSpace(memberIdentifier))
                    throw new ArgumentException("Member " + contactEmail + " cannot be found.");

                // Per the log line that follows, the member is added as a ticket resource without
                // calendar time. The returned schedule entry id is used only in that log entry.
                var scheduleEntryId = await client.AddTicketResourceAsync(ticketId, memberIdentifier);
                _taskManager.Write($"Added {memberIdentifier} to ticket {ticketId} as a resource without calendar time (schedule entry {scheduleEntryId}).");
            }
            catch (ConnectWiseProxy.GeneratedProxy.ApiException aex)
            {
                _taskManager.WriteError(aex, "AddScheduleToTicket error: " + ConnectWiseApiClient.ParseApiExceptionMessage(aex));
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AddScheduleToTicket error");
                throw;
            }
        }

        /// <summary>
        /// Moves an existing schedule entry to a new start and end. The optional name, null by
        /// default, is passed through unchanged. There is no task, logging or try/catch here.
        /// </summary>
        public async Task MoveScheduleEntry(int scheduleId, DateTimeOffset startDate, DateTimeOffset endDate,
            string scheduleName = null)
        {
            await GetConnectWiseApiClient().MoveSchedule(scheduleId, startDate, endDate, scheduleName);
        }

        /// <summary>
        /// Creates a timed "Service" schedule entry that links a member to a ticket and returns the
        /// new entry's id. Any failure propagates to the caller without being logged here.
        /// </summary>
        public async Task<int> AddScheduleToTicketByMemberIdentifier(int ticketId, string memberIdentifier,
            string scheduleName, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            // The match on "Service" is exact. If no schedule type has that name, First throws
            // InvalidOperationException and no entry is created.
            var scheduleType = (await GetConnectWiseApiClient().GetScheduleTypes()).First(s => s.Name == "Service");
            // ObjectId is set to the ticket id, which is what ties the new entry to that ticket.
            // Type and Member are references that carry only identifiers.
            var schedule = await GetConnectWiseApiClient().AddSchedule(new ScheduleEntry()
            {
                Name = scheduleName,
                ObjectId = ticketId,
                DateEnd = endDate,
                DateStart = startDate,
                Type = new ScheduleTypeReference()
                {
                    Identifier = scheduleType.Identifier
                },
                Member = new MemberReference()
                {
                    Identifier = memberIdentifier
                }
            });
            return schedule.Id;
        }

        public async Task UpdateTicketOwner(int ticketId, string ownerIdentifier)
        {
            // The ticket id is formatted with the current culture only to build the task key.
            using var task = _taskManager.StartTask("CONNECT_WISE", "UPDATE_TICKET_OWNER", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with new Owner '{ownerIdentifier}'");
                var ticketUpdate = new ConnectWiseApiUpdateTicketModel
                {
                    Id = ticketId,
                    OwnerIdentifier = ownerIdentifier
                }; 

                // Only the Id and OwnerIdentifier are set, so the ticket's other fields are left
                // out of this update.
                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(ticketUpdate);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "UpdateTicketStatus error");
                throw;
            }
        }

        public async Task UpdateTicketBoard(int ticketId, int boardId)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "UPDATE_TICKET_BOARD", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with new Board '{boardId}'");
                var ticketUpdate = new ConnectWiseApiUpdateTicketModel
                {
                    Id = ticketId,
                    BoardId = boardId
                }; 

                // The board is sent as a numeric BoardId, unlike the name-based type and status
                // updates above.
                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(ticketUpdate);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "UpdateTicketStatus error");
                throw;
            }
        }

        public async Task<List<ConnectWiseScheduleEntry>> RemoveUpcomingTicketScheduleEntries(int ticketId)
        {
            using var task =
                _taskManager.StartTask("CONNECT_WISE", "DELETE_TICKET_SCHEDULE_ENTRIES", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Ticket {ticketId} Deleting Schedule entities");
                // Deciding which entries count as upcoming, and removing them, is left to the
                // client. Each removed entry is mapped to its id, its name and its start time as
                // ScheduleTimeOffset.
                return (await GetConnectWiseApiClient().RemoveUpcomingTicketScheduleEntriesAsync(ticketId))
                    .Select(r => new ConnectWiseScheduleEntry()
                    {
                        Id = r.Id, Name = r.Name, ScheduleTimeOffset = r.DateStart
                    }).ToList();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "DeleteTicketScheduleEntries error");
                throw;
            }
        }

        public async Task UpdateTicketBudget(int ticketId, double budgetHours)
        {
            using var task =
                _taskManager.StartTask("CONNECT_WISE", "UPDATE_TICKET_BUDGET", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Updating Ticket {ticketId} with budgetHours '{budgetHours}'");
                // BudgetHours is sent as a double, so fractional hours are passed through as
                // given. For example, 1.5 means one and a half hours.
                var ticketUpdate = new ConnectWiseApiUpdateTicketModel()
                {
                    Id = ticketId,
                    BudgetHours = budgetHours,
                };

                await GetConnectWiseApiClient().UpdateTicketSkipMissedProperties(ticketUpdate);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "UpdateTicketBudget error");
                throw;
            }
        }

        /// <summary>
        /// Synchronous version that adds an internal note. Its task name matches the one used by
        /// AddInternalNoteAsync, so both versions log under the same action.
        /// </summary>
        public void AddInternalNote(int ticketId, string internalNote)
        {
            using var task =
                _taskManager.StartTask("CONNECT_WISE", "ADD_INTERNAL_NOTE", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Adding new Internal Note for Ticket {ticketId}. Note: '{internalNote}'");

                // MarkAsInternal is the only type flag set on this model. The discussion and
                // resolution methods below each set their own flag instead.
                var ticketAddNoteModel = new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticketId,
                    MarkAsInternal = true,
                    Text = internalNote
                };

                // Calls the synchronous AddTicketNote, so the calling thread waits until the API
                // request finishes.
                GetConnectWiseApiClient().AddTicketNote(ticketAddNoteModel);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AddInternalNote error");
                throw;
            }
        }

        public async Task AddInternalNoteAsync(int ticketId, string internalNote)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "ADD_INTERNAL_NOTE", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Adding new Internal Note for Ticket {ticketId}. Note: '{internalNote}'");

                // Builds the same internal-note model as the synchronous version, but sends it
                // through AddTicketNoteAsync.
                await GetConnectWiseApiClient().AddTicketNoteAsync(new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticketId,
                    MarkAsInternal = true,
                    Text = internalNote
                });
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AddInternalNote error");
                throw;
            }
        }

        /// <summary>
        /// Adds a discussion note. The emailContact flag, false by default, is placed on the note
        /// model. The log line records that flag along with the full note text.
        /// </summary>
        public void AddDiscussionNote(int ticketId, string discussionNote, bool emailContact = false)
        {
            using var task =
                _taskManager.StartTask("CONNECT_WISE", "AddDiscussionNote", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Adding new Discussion Note for Ticket {ticketId} (email contact: {emailContact}). Note: '{discussionNote}'");

                var ticketAddNoteModel = new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticketId,
                    MarkAsDiscussion = true,
                    Text = discussionNote,
                    EmailContact = emailContact
                };

                GetConnectWiseApiClient().AddTicketNote(ticketAddNoteModel);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AddInternalNote error");
                throw;
            }
        }

        /// <summary>
        /// Unlike the synchronous version, this one takes an optional contact id instead of the
        /// email flag, and it never sets EmailContact.
        /// </summary>
        public async Task AddDiscussionNoteAsync(int ticketId, string discussionNote, int? contactId = null)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "AddDiscussionNote", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Adding new Discussion Note for Ticket {ticketId}. Note: '{discussionNote}'");

                // ContactId may be null, and it is placed on the model as given.
                await GetConnectWiseApiClient().AddTicketNoteAsync(new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticketId,
                    MarkAsDiscussion = true,
                    Text = discussionNote,
                    ContactId = contactId
                });
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AddDiscussionNote error");
                throw;
            }
        }

        /// <summary>
        /// Adds a resolution note by setting MarkAsResolution. Otherwise it follows the same
        /// synchronous path as AddInternalNote.
        /// </summary>
        public void AddResolutionNote(int ticketId, string noteText)
        {
            using var task =
                _taskManager.StartTask("CONNECT_WISE", "ADD_RESOLUTION_NOTE", ticketId.ToString(global::System.Globalization.CultureInfo.CurrentCulture));
            try
            {
                _taskManager.Write($"Adding new Resolution Note for Ticket {ticketId}. Note: '{noteText}'");

                var ticketAddNoteModel = new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticketId,
                    MarkAsResolution = true,
                    Text = noteText
                }; 

                GetConnectWiseApiClient().AddTicketNote(ticketAddNoteModel);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AddInternalNote error");
                throw;
            }
        }

        /// <summary>
        /// Returns the client's raw score dictionary without a task or logging.
        /// GetTicketDashboardDataAsync reads the same scores and maps them to named fields.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountAsync()
        {
            return await GetConnectWiseApiClient().GetTicketsCountAsync();
        }

        /// <summary>
        /// Returns dashboard data including tickets, created and resolved tickets, net growth,
        /// not assigned, scheduled, emergency, high priority, max load and TPH.
        /// </summary>
        public async Task<ConnectWiseTicketDashboardData> GetTicketDashboardDataAsync()
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_TICKET_DASHBOARD_DATA");
            try
            {
                // All the dashboard figures come from this one call, so every field reflects a
                // single read of the scores.
                var counts = await GetConnectWiseApiClient().GetTicketsCountAsync();

                // GetValueOrDefault returns 0 for any score missing from the dictionary. The
                // dashboard therefore shows zeros instead of failing when the client leaves a
                // score out.
                var result = new ConnectWiseTicketDashboardData
                {
                    Tickets = counts.GetValueOrDefault(ConnectWiseApiTicketScores.TicketsLast24Hours),
                    Created = counts.GetValueOrDefault(ConnectWiseApiTicketScores.CreatedLast24Hours),
                    Resolved = counts.GetValueOrDefault(ConnectWiseApiTicketScores.ResolvedLast24Hours),
                    Net = counts.GetValueOrDefault(ConnectWiseApiTicketScores.CountNet),
                    NotAssigned = counts.GetValueOrDefault(ConnectWiseApiTicketScores.CountNotAssigned),
                    Scheduled = counts.GetValueOrDefault(ConnectWiseApiTicketScores.ScheduledTicketsToday),
                    AvgTPH = counts.GetValueOrDefault(ConnectWiseApiTicketScores.AvgTicketsPerHoursLast24Hours),
                    MaxLoad = counts.GetValueOrDefault(ConnectWiseApiTicketScores.MaxLoadLast30Days),
                    Emergency = counts.GetValueOrDefault(ConnectWiseApiTicketScores.CountEmergency),
                    EmergencyOver48h = counts.GetValueOrDefault(ConnectWiseApiTicketScores.CountEmergencyOver48h),
                    HighPriority = counts.GetValueOrDefault(ConnectWiseApiTicketScores.CountHighPriority),
                    HighPriorityOver48h = counts.GetValueOrDefault(ConnectWiseApiTicketScores.CountHighPriorityOver48h),
                    Timestamp = DateTime.UtcNow
                };

                // Only three of the dashboard figures are written to the log.
                _taskManager.Write($"Ticket dashboard data retrieved: Tickets={result.Tickets}, Net={result.Net}, Emergency={result.Emergency}");

                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to get ticket dashboard data");
                throw;
            }
        }

        /// <summary>
        /// Passes the owner string through unchanged and returns the client's per-owner score
        /// dictionary.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountByUserIdAsync(string owner)
        {
            return await GetConnectWiseApiClient().GetTicketsCountByUserIdAsync(owner);
        }

        /// <summary>
        /// Returns the client's count of resolved tickets for each day of the week for the given
        /// user id.
        /// </summary>
        public async Task<IDictionary<DayOfWeek, int>> GetResolvedTicketsWeekCountAsync(int userId)
        {
            return await GetConnectWiseApiClient().GetResolvedTicketsWeekCountAsync(userId);
        }

        /// <summary>
        /// The optional start date is a string, null by default, and is forwarded to the client
        /// without being parsed or checked here.
        /// </summary>
        public async Task<List<TicketLastUpdate>> GetAllOpenTicketIdsAsync(string startDate = null)
        {
            return await GetConnectWiseApiClient().GetAllOpenTicketIdsAsync(startDate);
        }
        /// <summary>
        /// Returns a dictionary of open-ticket counts keyed by string, exactly as the client
        /// produces it.
        /// </summary>
        public async Task<IDictionary<string, int>> GetOpenTicketsCountAsync()
        {
            return await GetConnectWiseApiClient().GetOpenTicketsCountAsync();
        }
        
        public async Task<IEnumerable<ConnectWiseTicketType>> GetOpenTicketTypesAsync()
        {
            return await GetConnectWiseApiClient().GetOpenTicketTypesAsync(); 
        }

        /// <summary>
        /// The date range is forwarded to the client as given. The order of the two dates is not
        /// checked here.
        /// </summary>
        public async Task<ConnectWiseTicketsCount> GetEmployeeTicketCountsAsync(
            DateTimeOffset dateFrom,
            DateTimeOffset dateTo)
        {
            return await GetConnectWiseApiClient().GetEmployeeTicketCountsAsync(dateFrom, dateTo);
        }
    }
}
