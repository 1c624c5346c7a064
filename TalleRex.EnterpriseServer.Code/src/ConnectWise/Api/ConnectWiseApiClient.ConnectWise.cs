/*
 * Wraps the generated ConnectWise proxy held in `_connectwiseApi` for team role assignment, ticket
 * reads and updates, contact-filtered ticket searches with paging and counts, upcoming schedule
 * lookups, and ticket task add/remove, passing `_clientId` on every call. Most ticket updates
 * read, modify and write back: they load the full ticket through `GetTicketInternal`, change
 * fields on it, then hand it to `UpdateTicketWithMailErrorHandling`. The synchronous members block
 * on the async proxy calls with `GetAwaiter().GetResult()` or `.Result`. Query filters are plain
 * ConnectWise condition strings built here, and the paged and count queries share one builder so
 * they filter the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using ConnectWiseProxy.GeneratedProxy;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        /// <summary>
        /// Reconciles one team role on a company with the member from a report. There are four
        /// outcomes: skip when both sides are empty, delete the existing entry when the report side
        /// is empty, skip when the member ids match, and otherwise create a new entry or replace
        /// the existing one. For example, an existing entry for member 4 and a report member 7 in
        /// the same role gives a PUT that carries member 7.
        /// </summary>
        private async Task SetRoleMember(CompanyTeam companyRoleMember, Member reportMember, DepartmentLocationInfo department, Company company, TeamRole teamRole)
        {
            // The report side counts as empty when its `Identifier` is null or empty, even if an
            // `Id` is set.
            if (string.IsNullOrEmpty(reportMember?.Identifier))
            {
                // With no existing entry there is nothing to remove, so the role is only logged
                // and left alone.
                if (string.IsNullOrEmpty(companyRoleMember?.Member?.Name))
                {
                    _taskManager.Write($"Skipping Role '{teamRole.Name}' because Report Member is empty '{reportMember?.Identifier}' and Company Member is empty '{companyRoleMember?.Member?.Name}'");
                    return;
                }
                _taskManager.Write($"Removing Team Role '{companyRoleMember.TeamRole?.Name}', Member '{companyRoleMember.Member?.Name}' " +
                              $"because Report has empty Member '{reportMember?.Identifier}' in Role '{teamRole.Name}'");
                // The team entry id is passed first and the company id second as its parent.
                await _connectwiseApi.DeleteCompanyCompaniesByParentIdTeamsByIdAsync(companyRoleMember.Id, company.Id, _clientId);
                return;
            }
            // The match is by member `Id` only, so a changed name or identifier on the same member
            // does not trigger an update.
            if (companyRoleMember?.Member?.Id == reportMember?.Id)
            {
                _taskManager.Write($"Skipping Role '{teamRole.Name}', Member '{reportMember.Identifier}' " +
                              $"because Company already has Member '{companyRoleMember?.Member?.Name}' in Role '{companyRoleMember?.TeamRole?.Name}'");
                return;
            }
            _taskManager.Write($"Changing Role '{teamRole.Name}' from Member '{companyRoleMember?.Member?.Name}' " +
                          $"to Report Member '{reportMember.Identifier}'");

            // A new entry gets `Id` 0. The role flags come from `teamRole`, and a null
            // `department` leaves both `Department` and `Location` null.
            var companyTeam = new CompanyTeam
            {
                Id = companyRoleMember?.Id ?? 0,
                TeamRole = new TeamRoleReference
                {
                    Id = teamRole.Id,
                    Name = teamRole.Name
                },
                Member = new MemberReference
                {
                    Id = reportMember.Id,
                    Identifier = reportMember.Identifier
                },
                AccountManagerFlag = teamRole.AccountManagerFlag,
                SalesFlag = teamRole.SalesFlag,
                TechFlag = teamRole.TechFlag,
                Department = department?.Department,
                Location = department?.Location
            };

            // A missing existing entry means a POST to create one; otherwise the entry is replaced
            // in place by its id.
            if (companyRoleMember == null)
            {
                await _connectwiseApi.PostCompanyCompaniesByParentIdTeamsAsync(company.Id, _clientId, companyTeam);
            }
            else
            {
                await _connectwiseApi.PutCompanyCompaniesByParentIdTeamsByIdAsync(companyRoleMember.Id, company.Id, _clientId, companyTeam);
            }
        }

        public int AddTicketTask(ConnectWiseApiAddTicketTaskModel task)
        {
            // Blocks on the proxy call and returns the id of the newly created task.
            return _connectwiseApi.PostServiceTicketsByParentIdTasksAsync(task.TicketId, _clientId, new ServiceTask {Notes = task.Text}).GetAwaiter().GetResult().Id;
        }

        public async Task<IList<int>> GetMergedChildTicketsIds(int ticketId)
        {
            // Finds the tickets whose `mergedParentTicket` is the given ticket and returns only
            // their ids.
            var tickets = await _connectwiseApi.GetServiceTicketsAsync($"mergedParentTicket/id = {ticketId}", string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);
            return tickets.Select(mc => mc.Id).ToList();
        }
        
        public ConnectWiseApiTicket GetTicket(int ticketId)
        {
            return GetTicket(ticketId, false);
        }

        /// <summary>
        /// `Severity` is filled only on request. The proxy's value is cast to
        /// `ConnectWiseApiTicketSeverity` by its numeric value, and a null stays null.
        /// </summary>
        public ConnectWiseApiTicket GetTicket(int ticketId, bool includeInfoProperties)
        {
            var response = GetTicketInternal(ticketId);
            var converted = ConvertTicket(response);
            if (includeInfoProperties)
            {
                converted.Severity = response.Severity is null ? null : (ConnectWiseApiTicketSeverity)response.Severity.Value;
            }

            return converted;
        }

        /// <summary>
        /// A 404 or 403 becomes a null result, with the exception handed back in
        /// `catchedException`. Other errors still propagate, and on success the out value is null.
        /// </summary>
        public ConnectWiseApiTicket TryGetTicket(int ticketId, out ApiException catchedException, bool includeInfoProperties = false)
        {
            catchedException = null;

            try
            {
                return GetTicket(ticketId, includeInfoProperties);
            }
            catch (ApiException ex) when (ex.StatusCode == 404 || ex.StatusCode == 403)
            {
                catchedException = ex;
                return null;
            }
        }

        /// <summary>
        /// The async lookup reports Found, NotFound (404) or Forbidden (403) as an outcome instead
        /// of throwing; any other API error propagates.
        /// </summary>
        public async Task<ConnectWiseTicketLookup> LookupTicketAsync(int ticketId)
        {
            try
            {
                var response = await GetTicketInternalAsync(ticketId);
                return new ConnectWiseTicketLookup(ConnectWiseTicketLookupOutcome.Found, ConvertTicket(response));
            }
            catch (ApiException ex) when (ex.StatusCode == 404)
            {
                return new ConnectWiseTicketLookup(ConnectWiseTicketLookupOutcome.NotFound, null);
            }
            catch (ApiException ex) when (ex.StatusCode == 403)
            {
                return new ConnectWiseTicketLookup(ConnectWiseTicketLookupOutcome.Forbidden, null);
            }
        }

        /// <summary>
        /// Turns the JSON error body into readable text by joining each error's `Message` with
        /// single spaces, so errors "A" and "B" become "A B". An empty error list, a null or
        /// unparsable body, or any other failure while reading falls back to `exception.Message`.
        /// </summary>
        public static string ParseApiExceptionMessage(ApiException exception)
        {
            try
            {
                var response = JsonConvert.DeserializeObject<ConnectWiseApiException>(exception.Response);
                if (response.Errors != null && response.Errors.Any())
                {
                    return string.Join(" ", response.Errors.Select(x => x.Message));
                }

                return exception.Message;
            }
            catch
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// Synchronous fetch of the full proxy `Ticket`, used by every read-modify-write update
        /// below; it blocks on the async call.
        /// </summary>
        private Ticket GetTicketInternal(int ticketId)
        {
            return _connectwiseApi.GetServiceTicketsByIdAsync(ticketId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId).GetAwaiter().GetResult();
        }

        private async Task<Ticket> GetTicketInternalAsync(int ticketId)
        {
            return await _connectwiseApi.GetServiceTicketsByIdAsync(ticketId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);
        }

        public List<ConnectWiseApiTicket> GetTicketsByContact(int companyId, int contactId)
        {
            var conditions = $"company/id={companyId} AND contact/id={contactId}";
            // `RequestHelper.GetAllPages` calls the lambda with a page number and size, and each
            // page request blocks here. Each ticket from every page is converted.
            return RequestHelper.GetAllPages((page, pageSize) => _connectwiseApi.GetServiceTicketsAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult())
                .Select(ConvertTicket)
                .ToList();
        }

        public async Task<List<ConnectWiseApiTicket>> GetTicketsByContactAsync(int companyId, int contactId)
        {
            var conditions = $"company/id={companyId} AND contact/id={contactId}";
            return (await RequestHelper.GetAllPagesAsync((page, pageSize) => _connectwiseApi.GetServiceTicketsAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId)))
                .Select(ConvertTicket)
                .ToList();
        }

        /// <summary>
        /// Returns one page of tickets plus the total matching count. A non-positive company or
        /// contact id returns an empty list and 0 without any request.
        /// </summary>
        public async Task<(List<ConnectWiseApiTicket> Items, int Total)> GetTicketsByContactPagedAsync(int companyId, int contactId, string extraConditions, int page, int pageSize)
        {
            if (companyId <= 0 || contactId <= 0)
            {
                return (new List<ConnectWiseApiTicket>(), 0);
            }

            var conditions = BuildContactTicketConditions(companyId, contactId, extraConditions);

            // Both requests use the same conditions so the total fits the page. Items are sorted
            // by id descending, so the highest ids come first.
            var itemsTask = _connectwiseApi.GetServiceTicketsAsync(conditions, string.Empty, string.Empty, "id desc", string.Empty, page, pageSize, null, _clientId);
            var countTask = _connectwiseApi.GetServiceTicketsCountAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);

            // Both requests are started before this wait and run at the same time; the awaits that
            // follow only read results that are already complete.
            await Task.WhenAll(itemsTask, countTask);

            // A null response becomes an empty list and a null count becomes 0.
            var items = (await itemsTask)?.Select(ConvertTicket).ToList() ?? new List<ConnectWiseApiTicket>();
            var count = (await countTask)?.Count1 ?? 0;
            return (items, count);
        }

        /// <summary>
        /// Finds schedule entries that start after `after` for any of the given tickets, sorted by
        /// start ascending. Only one page of size `take` is requested, so at most `take` entries
        /// are returned across all tickets together. A null or empty id list, or a non-positive
        /// `take`, returns an empty list without a request.
        /// </summary>
        public async Task<List<ConnectWiseApiUpcomingSchedule>> GetUpcomingSchedulesForTicketsAsync(IEnumerable<int> ticketIds, DateTimeOffset after, int take)
        {
            // Duplicate ids are dropped, so [5, 5, 7] becomes "objectId in (5,7)".
            var idList = ticketIds?.Distinct().ToArray() ?? Array.Empty<int>();
            if (idList.Length == 0 || take <= 0)
            {
                return new List<ConnectWiseApiUpcomingSchedule>();
            }

            var idsCsv = string.Join(",", idList);
            // `after` is converted to UTC and formatted with `DateTimeFormat` under the invariant
            // culture, so the condition does not depend on the server's locale.
            var afterUtc = after.UtcDateTime.ToString(DateTimeFormat, global::System.Globalization.CultureInfo.InvariantCulture);
            var conditions = $"objectId in ({idsCsv}) and dateStart > [{afterUtc}]";

            var entries = await _connectwiseApi.GetScheduleEntriesAsync(
                conditions,
                string.Empty, string.Empty, "dateStart asc", string.Empty,
                page: 1, pageSize: take, null, _clientId);

            // A null `ObjectId` maps to `TicketId` 0.
            return (entries ?? Enumerable.Empty<ScheduleEntry>())
                .Select(e => new ConnectWiseApiUpcomingSchedule
                {
                    TicketId = e.ObjectId ?? 0,
                    MemberIdentifier = e.Member?.Identifier,
                    DateStart = NormalizeScheduleDate(e.DateStart),
                    DateEnd = NormalizeScheduleDate(e.DateEnd)
                })
                .ToList();
        }

        /// <summary>
        /// A date with a year before 1900, such as the default 0001-01-01, is treated as unset and
        /// becomes null.
        /// </summary>
        private static DateTimeOffset? NormalizeScheduleDate(DateTimeOffset value)
        {
            return value.Year < 1900 ? (DateTimeOffset?)null : value;
        }

        /// <summary>
        /// Count-only version of the paged search, with the same id guard and the same conditions.
        /// </summary>
        public async Task<int> GetTicketsByContactCountAsync(int companyId, int contactId, string extraConditions)
        {
            if (companyId <= 0 || contactId <= 0)
            {
                return 0;
            }

            var conditions = BuildContactTicketConditions(companyId, contactId, extraConditions);
            var count = await _connectwiseApi.GetServiceTicketsCountAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);
            return count?.Count1 ?? 0;
        }

        /// <summary>
        /// Wraps `extraConditions` in parentheses so an OR inside it stays bound to the contact
        /// filter. For example, company 3, contact 9 and "a OR b" give "company/id=3 AND
        /// contact/id=9 AND (a OR b)". The extra text is inserted exactly as given.
        /// </summary>
        private static string BuildContactTicketConditions(int companyId, int contactId, string extraConditions)
        {
            var conditions = $"company/id={companyId} AND contact/id={contactId}";
            if (!string.IsNullOrWhiteSpace(extraConditions))
            {
                conditions += " AND (" + extraConditions + ")";
            }

            return conditions;
        }

        /// <summary>
        /// Filters for open top-level tickets (`parentTicketId=null`) in the company whose summary
        /// starts with the prefix. Both values go through `ConnectWiseCondition.SingleQuoted`, and
        /// "id,summary,status" is passed to `GetTicketsAsync`.
        /// </summary>
        public async Task<IList<Ticket>> GetOpenTicketsBySummaryPrefixAsync(string companyIdentifier, string summaryPrefix)
        {
            var conditions = $"company/identifier='{ConnectWiseCondition.SingleQuoted(companyIdentifier)}' AND closedFlag=false AND summary like '{ConnectWiseCondition.SingleQuoted(summaryPrefix)}%' AND parentTicketId=null";
            return await GetTicketsAsync(conditions, "id,summary,status");
        }

        /// <summary>
        /// Does nothing if the ticket comes back null; a null `contactId` clears the contact.
        /// </summary>
        public void UpdateTicketContact(int ticketId, int? contactId)
        {
            var ticket = GetTicketInternal(ticketId);
            if (ticket is null)
            {
                return;
            }

            SetContactOrReset(ticket, contactId);

            UpdateTicketWithMailErrorHandling(ticketId, ticket);
        }

        public void UpdateTicketContact(int ticketId, string email)
        {
            var ticket = GetTicketInternal(ticketId);
            if (ticket is null)
            {
                return;
            }

            // Picks the contact in this order: one with the email in the ticket's company, then
            // the company's default contact. If neither exists it throws
            // `InvalidOperationException`.
            var contact = GetContactByEmail(email, ticket.Company.Identifier) 
                ?? GetCompany(ticket.Company.Identifier).DefaultContact
                ?? throw new InvalidOperationException($"Ticket {ticketId} can't have contact with email {email} because no contact with this email and default contact is null for company {ticket.Company.Identifier}");

            SetContactOrReset(ticket, contact.Id);

            UpdateTicketWithMailErrorHandling(ticketId, ticket);
        }

        /// <summary>
        /// A non-null id sets a reference that carries only `Id`. Null clears the reference
        /// together with the contact name and email on the ticket sent back.
        /// </summary>
        private static void SetContactOrReset(Ticket ticket, int? contactId)
        {
            if (contactId is not null)
            {
                ticket.Contact = new ContactReference
                {
                    Id = contactId.Value
                };
                return;
            }

            ticket.Contact = null;
            ticket.ContactName = null;
            ticket.ContactEmailAddress = null;
        }

        /// <summary>
        /// The contact is always applied, so null clears it, while a null `statusId` leaves the
        /// ticket's current status unchanged.
        /// </summary>
        public void UpdateTicketStatusAndContact(int ticketId, int? statusId, int? contactId)
        {
            var ticket = GetTicketInternal(ticketId);
            if (ticket is null)
            {
                return;
            }

            SetContactOrReset(ticket, contactId);
            if (statusId is not null)
            {
                ticket.Status = new ServiceStatusReference
                {
                    Id = statusId.Value
                };
            }

            UpdateTicketWithMailErrorHandling(ticketId, ticket);
        }

        public void UpdateTicketStatus(int ticketId, int? statusId)
        {
            var ticket = GetTicketInternal(ticketId);
            if (ticket is null)
            {
                return;
            }

            if (statusId is not null)
            {
                ticket.Status = new ServiceStatusReference
                {
                    Id = statusId.Value
                };
            }

            UpdateTicketWithMailErrorHandling(ticketId, ticket);
        }

        /// <summary>
        /// The status is set by `Name` only, with no `Id`.
        /// </summary>
        public void UpdateTicketStatus(int ticketId, string status)
        {
            var ticket = GetTicketInternal(ticketId);
            if (ticket is null)
            {
                return;
            }

            ticket.Status = new ServiceStatusReference
            {
                Name = status
            };

            UpdateTicketWithMailErrorHandling(ticketId, ticket);
        }

        /// <summary>
        /// Looks the status up among the statuses of the ticket's own board, comparing names with
        /// `EqualsCI`. Returns false without updating when the ticket, its board id or a matching
        /// status is missing, and true after the update.
        /// </summary>
        public bool UpdateTicketStatusToNamedStatus(int ticketId, string statusName)
        {
            var ticket = GetTicketInternal(ticketId);
            if (ticket?.Board?.Id is null)
            {
                return false;
            }

            var status = GetBoardStatuses(ticket.Board.Id.Value)
                .FirstOrDefault(s => s.Name.EqualsCI(statusName));
            if (status is null)
            {
                // `_taskManager` may be null here, so the warning is simply dropped in that case.
                _taskManager?.WriteWarning($"Board '{ticket.Board.Name}' (Id {ticket.Board.Id}) has no status named '{statusName}' — skipped for ticket {ticketId}.");
                return false;
            }

            ticket.Status = new ServiceStatusReference { Id = status.Id };
            UpdateTicketWithMailErrorHandling(ticketId, ticket);
            return true;
        }

        /// <summary>
        /// Leaves the ticket untouched when its current priority name already matches the given
        /// name under `EqualsCI`.
        /// </summary>
        public void UpdateTicketPriorityIfNeed(int ticketId, string priorityName)
        {
            var ticketResponse = GetTicketInternal(ticketId);
            if (ticketResponse == null)
            {
                return;
            }
            if (ticketResponse.Priority.Name.EqualsCI(priorityName))
            {
                return;
            }

            // Blocks on the full priority list. `SingleOrDefault` throws if more than one priority
            // matches; if none matches, the code throws `ArgumentException`.
            var priorities = Task.Run(async () => await _connectwiseApi.GetServicePrioritiesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId)).Result;
            ticketResponse.Priority = new PriorityReference
            {
                Id = (priorities.SingleOrDefault(p => p.Name.Equals(priorityName, StringComparison.CurrentCultureIgnoreCase)) ?? throw new ArgumentException($"Can't find Priority '{priorityName}' in the list of available priorities")).Id
            };

            UpdateTicketWithMailErrorHandling(ticketId, ticketResponse);
        }

        /// <summary>
        /// The proxy takes the task id first and the ticket id as the parent second.
        /// </summary>
        public async Task DeleteTicketTask(int ticketId, int taskId)
        {
            await _connectwiseApi.DeleteServiceTicketsByParentIdTasksByIdAsync(taskId, ticketId, _clientId);
        }

        public async Task RemoveTicketTasks(int ticketId)
        {
            // Only the first page of up to 1000 tasks is fetched, and each task on it is deleted
            // one at a time, in order.
            var tasks = await _connectwiseApi.GetServiceTicketsByParentIdTasksAsync(ticketId, $"ticketId = {ticketId}", string.Empty,"","", string.Empty, 1, 1000, null, _clientId);
            foreach (var task in tasks)
            {
                await _connectwiseApi.DeleteServiceTicketsByParentIdTasksByIdAsync(task.Id, ticketId, _clientId);
            }
        }
    }
}
