/*
 * Fetches ConnectWise ticket notes, time entries and audit trail entries, and converts the proxy
 * models into the application's ConnectWiseApi types. Each public read builds a condition string,
 * passes a page callback to RequestHelper.GetAllPagesAsync, and maps the results through one of
 * the static Convert methods. The private condition builders chain: each takes the string built so
 * far and appends its clause, adding " AND " only when that string is non-empty. Closed statuses
 * and board names come from a UserSettings policy. Time-entry creation and deletion call the proxy
 * directly with the shared _clientId.
 */
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        /// <summary>
        /// A null markAsDiscussion applies no filter. True or false keeps only notes whose
        /// detailDescriptionFlag matches. Notes are requested oldest first by dateCreated.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseApiTicketNote>> GetTicketNotes(int ticketId, bool? markAsDiscussion)
        {
            // For example, false yields "detailDescriptionFlag=false", while null yields an empty
            // condition, so every note on the ticket is requested.
            var conditions = markAsDiscussion.HasValue ? "detailDescriptionFlag=" + (markAsDiscussion.Value ? "true" : "false") : string.Empty;

            // The callback receives page and pageSize from RequestHelper.GetAllPagesAsync and
            // forwards them with the fixed condition and sort to the ticket-notes endpoint.
            var notes = await RequestHelper.GetAllPagesAsync(async (page, pageSize) =>
            {
                return await _connectwiseApi.GetServiceTicketsByParentIdNotesAsync(
                    ticketId, conditions, string.Empty, string.Empty, "dateCreated asc", string.Empty,
                    page, pageSize, null, _clientId);
            });

            // Select is deferred, so ConvertTicketNote runs only when the caller enumerates the
            // result.
            return notes.Select(ConvertTicketNote);
        }

        /// <summary>
        /// Returns the time entries charged to one service ticket, oldest first by dateEntered. The
        /// optional flag narrows them by AddToDetailDescriptionFlag.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseApiTicketTimeEntry>> GetTimeEntries(int ticketId, bool? addToDetailDescriptionFlag)
        {
            // Interpolating the enum writes its member name. For ticket 42 this gives
            // ChargeToId=42 AND ChargeToType="ServiceTicket".
            var conditions = $"ChargeToId={ticketId}" + $" AND ChargeToType=\"{TimeEntryChargeToType.ServiceTicket}\"";

            if (addToDetailDescriptionFlag.HasValue)
            {
                // Interpolating a bool writes True or False with a capital first letter.
                conditions += $" AND AddToDetailDescriptionFlag={addToDetailDescriptionFlag}";
            }

            var timeEntries = await RequestHelper.GetAllPagesAsync(async (page, pageSize) =>
            {
                return await _connectwiseApi.GetTimeEntriesAsync(
                    conditions, string.Empty, string.Empty, "dateEntered asc", string.Empty,
                    page, pageSize, null, _clientId);
            });

            return timeEntries.Select(ConvertTicketTimeEntry);
        }

        /// <summary>
        /// Returns time entries whose TimeStart falls between the two dates, both bounds included,
        /// ordered by TimeStart. A null identifier returns entries for every member.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseApiTicketTimeEntry>> GetTimeEntries(
            string identifier,
            DateTimeOffset startDate,
            DateTimeOffset endDate)
        {
            // The "u" format converts each DateTimeOffset to UTC and writes it as yyyy-MM-dd
            // HH:mm:ssZ inside the square brackets the condition syntax uses for dates.
            var conditions = $"TimeStart >= [{startDate:u}] AND TimeStart <= [{endDate:u}]";

            if (identifier != null)
            {
                // The identifier goes through ConnectWiseCondition.DoubleQuoted before it is
                // placed between double quotes.
                conditions += " AND Member/Identifier = \"" + ConnectWiseCondition.DoubleQuoted(identifier) + "\"";
            }

            var timeEntries = await RequestHelper.GetAllPagesAsync(async (page, pageSize) =>
            {
                return await _connectwiseApi.GetTimeEntriesAsync(
                    conditions, string.Empty, string.Empty, "TimeStart asc", string.Empty,
                    page, pageSize, null, _clientId);
            });

            return timeEntries.Select(ConvertTicketTimeEntry);
        }

        /// <summary>
        /// Same date-range query as the previous overload, restricted to entries charged to one
        /// charge code. The result is materialized into a List rather than left deferred.
        /// </summary>
        public async Task<List<ConnectWiseApiTicketTimeEntry>> GetTimeEntriesByChargeCode(
            string identifier,
            string chargeCode,
            DateTimeOffset startDate,
            DateTimeOffset endDate)
        {
            // Resolving the code happens before any time-entry request. An unknown code throws
            // ConnectWiseException from GetChargeCodeId and no entries are fetched.
            var chargeId = await GetChargeCodeId(chargeCode);

            // The trailing space inside the first literal separates the date clause from the
            // following AND.
            var conditions = $"TimeStart >= [{startDate:u}] AND TimeStart <= [{endDate:u}] " +
                             $"AND ChargeToId={chargeId} AND ChargeToType=\"{TimeEntryChargeToType.ChargeCode}\"";

            if (identifier != null)
            {
                conditions += " AND Member/Identifier = \"" + ConnectWiseCondition.DoubleQuoted(identifier) + "\"";
            }

            var timeEntries = await RequestHelper.GetAllPagesAsync(async (page, pageSize) =>
            {
                return await _connectwiseApi.GetTimeEntriesAsync(
                    conditions, string.Empty, string.Empty, "TimeStart asc", string.Empty,
                    page, pageSize, null, _clientId);
            });

            return timeEntries.Select(ConvertTicketTimeEntry).ToList();
        }

        /// <summary>
        /// Looks up products whose Identifier equals chargeCode and takes the first match's Id. No
        /// match, or a match whose Id is null or 0, ends in an exception rather than a 0 result.
        /// </summary>
        public async Task<int> GetChargeCodeId(string chargeCode)
        {
            var chargeCodes = await _connectwiseApi.GetProductsAsync("Identifier = '" + ConnectWiseCondition.SingleQuoted(chargeCode) + "'", _clientId);
            var codeId = chargeCodes.FirstOrDefault()?.Id ?? 0;

            if (codeId == 0)
            {
                throw new ConnectWiseException($"Charge code {chargeCode} not found");
            }

            return codeId;
        }

        /// <summary>
        /// Blocks the calling thread until the post completes and returns the Id assigned by the
        /// server. GetAwaiter().GetResult() rethrows a failure as its original exception rather
        /// than an AggregateException.
        /// </summary>
        public int AddTimeEntry(ConnectWiseApiTicketTimeEntry timeEntry)
        {
            // BillableOption is set to NoCharge only when BillableNoCharge is true and is
            // otherwise left null. ChargeToType is converted by casting the enum value, so the
            // application and proxy enums must share numeric values.
            var entryResponse = _connectwiseApi.PostTimeEntriesAsync(
                _clientId,
                new TimeEntry
                {
                    Notes = timeEntry.Notes, Member = new MemberReference
                    {
                        Identifier = timeEntry.Identifier
                    },
                    EnteredBy = timeEntry.EnteredBy, TimeStart = timeEntry.TimeStart, TimeEnd = timeEntry.TimeEnd,
                    WorkType = new WorkTypeReference
                    {
                        Name = timeEntry.WorkType
                    },
                    ChargeToId = timeEntry.ChargeToId, ChargeToType = timeEntry.ChargeToType == null
                        ? null
                        : (TimeEntryChargeToType?)timeEntry.ChargeToType.Value,
                    BillableOption = timeEntry.BillableNoCharge ? TimeEntryBillableOption.NoCharge : null,
                    HoursDeduct = timeEntry.HoursDeduct
                }
            ).GetAwaiter().GetResult().Id;
            
            

            return entryResponse;
        }

        /// <summary>
        /// Deletes by id through the proxy. Any failure surfaces from the awaited call.
        /// </summary>
        public async Task DeleteTimeEntry(int timeEntryId)
        {
            await _connectwiseApi.DeleteTimeEntriesByIdAsync(timeEntryId, _clientId);
        }

        /// <summary>
        /// Appends a NOT IN clause built from the comma-separated closed-status setting, with
        /// 'Closed' always added to the list. For example, "Resolved, Cancelled" gives status/name
        /// NOT IN ('Resolved','Cancelled','Closed'). An empty setting returns conditions unchanged,
        /// which may be null.
        /// </summary>
        private static string GetConditionStatuses(UserSettings policy, string conditions = null)
        {
            var statuses = policy[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES];
            if (!string.IsNullOrEmpty(statuses))
            {
                var arr = statuses.Split(',')
                    .Select(s => "'" + ConnectWiseCondition.SingleQuoted(s.Trim()) + "'")
                    .ToArray();

                // The check compares quoted, trimmed text case-sensitively, so an entry written as
                // "closed" does not prevent 'Closed' from being appended.
                if (!arr.Contains("'Closed'"))
                {
                    arr = arr.Append("'Closed'").ToArray();
                }

                var sCondition = "status/name NOT IN (" + string.Join(",", arr) + ")";
                conditions += (string.IsNullOrEmpty(conditions) ? "" : " AND ") + sCondition;
            }

            return conditions;
        }

        /// <summary>
        /// Appends an IN clause for the comma-separated board setting on the field named by
        /// boardKey, which defaults to board/name. For example, "Help Desk,Projects" gives
        /// board/name IN ('Help Desk','Projects'). An empty setting leaves conditions unchanged.
        /// </summary>
        private static string GetConditionBoards(UserSettings policy, string conditions = null, string boardKey = null)
        {
            var boards = policy[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD];
            if (!string.IsNullOrEmpty(boards))
            {
                var arr = boards.Split(',')
                    .Select(s => "'" + ConnectWiseCondition.SingleQuoted(s.Trim()) + "'")
                    .ToArray();

                var bCondition = (boardKey ?? "board/name") + " IN (" + string.Join(",", arr) + ")";
                conditions += (string.IsNullOrEmpty(conditions) ? "" : " AND ") + bCondition;
            }

            return conditions;
        }

        /// <summary>
        /// Selects top-level tickets, those with parentTicketId=null, on the configured boards,
        /// whatever their status.
        /// </summary>
        private static string GetConditionForAllTickets(UserSettings policy)
        {
            return GetConditionBoards(policy, conditions: "parentTicketId=null");
        }

        /// <summary>
        /// Produces closedFlag=false AND parentTicketId=null, then the closed-status exclusion,
        /// then the board list. Each of the last two is added only when its setting is non-empty.
        /// </summary>
        private static string GetConditionForOpenTickets(UserSettings policy)
        {
            var conditions = GetConditionForAllOpenTickets() + @" AND parentTicketId=null";
            conditions = GetConditionStatuses(policy, conditions);
            conditions = GetConditionBoards(policy, conditions);

            return conditions;
        }

        /// <summary>
        /// Same chain as the open-ticket condition, but without the parentTicketId filter.
        /// </summary>
        private static string GetConditionForOpenProjectTickets(UserSettings policy)
        {
            var conditions = GetConditionForAllOpenTickets();
            conditions = GetConditionStatuses(policy, conditions);
            conditions = GetConditionBoards(policy, conditions);

            return conditions;
        }

        /// <summary>
        /// Like the project-ticket condition, but with no board restriction.
        /// </summary>
        private static string GetConditionForOpenProjectTicketsAllBoards(UserSettings policy)
        {
            var conditions = GetConditionForAllOpenTickets();
            conditions = GetConditionStatuses(policy, conditions);

            return conditions;
        }

        /// <summary>
        /// When startDate is given, it is inserted between the brackets as-is, so it must already
        /// be in the condition date format.
        /// </summary>
        private static string GetConditionForAllOpenTickets(string startDate = null)
        {
            return @"closedFlag=false" + (!string.IsNullOrEmpty(startDate) ? " AND _info/lastUpdated >= [" + startDate + "]" : "");
        }

        /// <summary>
        /// Matches summary with the like operator against summaryFilter, limited to top-level
        /// tickets of one company. The board clause is added only when boardName has non-whitespace
        /// text.
        /// </summary>
        private static string GetConditionForOverusageTickets(string companyId, string summaryFilter, string boardName)
        {
            var conditions = @"summary like '" + ConnectWiseCondition.SingleQuoted(summaryFilter) + "'" +
                             @" AND parentTicketId=null" + @" AND company/identifier = '" +
                             ConnectWiseCondition.SingleQuoted(companyId) + "'";
            if (!string.IsNullOrWhiteSpace(boardName))
                conditions += @" AND board/name = '" + ConnectWiseCondition.SingleQuoted(boardName) + "'";
            return conditions;
        }

        /// <summary>
        /// Pages through service tickets. Passing fields limits which ticket properties the server
        /// returns.
        /// </summary>
        private async Task<IList<Ticket>> GetTicketsAsync(string conditions, string fields = null)
        {
            return await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetServiceTicketsAsync(conditions, string.Empty, string.Empty, string.Empty,
                    fields, page, pageSize, null, _clientId));
        }

        /// <summary>
        /// Paged project-ticket query, mirroring GetTicketsAsync.
        /// </summary>
        private async Task<IList<ProjectTicket>> GetProjectTicketsAsync(string conditions, string fields = null)
        {
            return await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetProjectTicketsAsync(conditions, string.Empty, string.Empty, string.Empty,
                    fields, page, pageSize, null, _clientId));
        }

        /// <summary>
        /// Paged time-entry query with no sort order, unlike the public time-entry methods.
        /// </summary>
        private async Task<IList<TimeEntry>> GetTimeEntriesAsync(string conditions)
        {
            return await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetTimeEntriesAsync(conditions, string.Empty, string.Empty, string.Empty,
                    string.Empty, page, pageSize, null, _clientId));
        }

        /// <summary>
        /// Paged schedule-entry query with no sort order.
        /// </summary>
        private async Task<IList<ScheduleEntry>> GetScheduleEntriesAsync(string conditions)
        {
            return await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetScheduleEntriesAsync(conditions, string.Empty, string.Empty, string.Empty,
                    string.Empty, page, pageSize, null, _clientId));
        }

        /// <summary>
        /// Paged schedule-type query with no sort order.
        /// </summary>
        private async Task<IList<ConnectWiseProxy.GeneratedProxy.ScheduleType>> GetScheduleTypesAsync(string conditions)
        {
            return await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetScheduleTypesAsync(conditions, string.Empty, string.Empty, string.Empty,
                    string.Empty, page, pageSize, null, _clientId));
        }

        /// <summary>
        /// A call with only a condition binds to this overload, because C# prefers the candidate
        /// that needs no omitted optional argument. It makes one request with null page and
        /// pageSize and asks only for id and owner.
        /// </summary>
        private async Task<ICollection<Ticket>> GetTicketsAsync(string conditions)
        {
            var fields = "id,owner";
            return await _connectwiseApi.GetServiceTicketsAsync(conditions,
                string.Empty, string.Empty, string.Empty, fields, null, null, null, _clientId);
        }

        /// <summary>
        /// Counts the days from startDate to endDate, both included, that are not Saturday or
        /// Sunday. Friday to the following Monday gives 2. If startDate is later than endDate, the
        /// loop never runs and 0 is returned.
        /// </summary>
        private static int GetWorkingDays(DateTime startDate, DateTime endDate)
        {
            int workingDays = 0;

            // Stepping keeps startDate's time of day. When that time is later than endDate's time,
            // the last calendar day fails the <= test and is not counted.
            for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
            {
                if (date.DayOfWeek != DayOfWeek.Saturday &&
                    date.DayOfWeek != DayOfWeek.Sunday)
                {
                    workingDays++;
                }
            }

            return workingDays;
        }

        /// <summary>
        /// Maps a proxy Ticket, returning null for a null input. Resources becomes a trimmed list,
        /// so "a, b" gives ["a","b"], and a blank value gives an empty list. A missing ClosedFlag
        /// counts as open.
        /// </summary>
        private static ConnectWiseApiTicket ConvertTicket(Ticket ticket)
        {
            if (ticket == null)
            {
                return null;
            }
            return new ConnectWiseApiTicket
            {
                Id = ticket.Id,
                Summary = ticket.Summary,
                InitialDescription = ticket.InitialDescription,
                Resources = !string.IsNullOrWhiteSpace(ticket.Resources)
                    ? ticket.Resources.Split(",").Select(x => x.Trim()).ToList()
                    : new List<string>(),
                Status = ConvertTicketStatus(ticket.Status),
                Board = ConvertBoardInfo(ticket.Board),
                Type = ConvertTicketType(ticket.Type),
                SubType = ConvertTicketSubType(ticket.SubType),
                Item = ConvertTicketItem(ticket.Item),
                DueDate = ticket.RequiredDate,
                BudgetHours = ticket.BudgetHours,
                ContactEmailAddress = ticket.ContactEmailAddress,
                CompanyIdentifier = ticket.Company?.Identifier,
                PriorityName = ticket.Priority?.Name,
                IsClosed = ticket.ClosedFlag ?? false,
                LastUpdated = GetLastUpdatedFromInfo(ticket._info),
                DateEntered = GetDateEnteredFromInfo(ticket._info)
            };
        }

        /// <summary>
        /// A null reference stays null, and a present reference with no Id gets Id 0. The type,
        /// subtype and item converters below follow the same rule.
        /// </summary>
        private static ConnectWiseApiTicketStatus ConvertTicketStatus(ServiceStatusReference serviceStatusReference)
        {
            if (serviceStatusReference == null)
            {
                return null;
            }

            return new ConnectWiseApiTicketStatus
            {
                Id = serviceStatusReference.Id ?? 0,
                Name = serviceStatusReference.Name
            };
        }

        /// <summary>
        /// Same null and missing-Id handling as ConvertTicketStatus.
        /// </summary>
        private static ConnectWiseApiTicketType ConvertTicketType(ServiceTypeReference serviceTypeReference)
        {
            if (serviceTypeReference == null)
            {
                return null;
            }

            return new ConnectWiseApiTicketType
            {
                Id = serviceTypeReference.Id ?? 0,
                Name = serviceTypeReference.Name
            };
        }

        /// <summary>
        /// Same null and missing-Id handling as ConvertTicketStatus.
        /// </summary>
        private static ConnectWiseApiTicketSubType ConvertTicketSubType(
            ServiceSubTypeReference serviceSubTypeReference)
        {
            if (serviceSubTypeReference == null)
            {
                return null;
            }

            return new ConnectWiseApiTicketSubType
            {
                Id = serviceSubTypeReference.Id ?? 0,
                Name = serviceSubTypeReference.Name
            };
        }

        /// <summary>
        /// Same null and missing-Id handling as ConvertTicketStatus.
        /// </summary>
        private static ConnectWiseApiTicketItem ConvertTicketItem(ServiceItemReference serviceItemReference)
        {
            if (serviceItemReference == null)
            {
                return null;
            }

            return new ConnectWiseApiTicketItem
            {
                Id = serviceItemReference.Id ?? 0,
                Name = serviceItemReference.Name
            };
        }

        /// <summary>
        /// Requests the audit trail for one ticket, oldest first by enteredDate, across all pages.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseApiTicketAuditEntry>> GetTicketAuditTrail(int ticketId)
        {
            var auditTrails = await RequestHelper.GetAllPagesAsync(async (page, pageSize) =>
            {
                return await _connectwiseApi.GetSystemAudittrailAsync(
                    ConnectWiseProxy.GeneratedProxy.Type.Ticket,
                    ticketId,
                    string.Empty, null, string.Empty, string.Empty, string.Empty,
                    "enteredDate asc", string.Empty,
                    page, pageSize, null, _clientId);
            });

            return auditTrails.Select(ConvertTicketAuditEntry);
        }

        /// <summary>
        /// EnteredDate arrives as text. Null or unparseable text yields a null date instead of an
        /// exception.
        /// </summary>
        private static ConnectWiseApiTicketAuditEntry ConvertTicketAuditEntry(AuditTrailEntry entry)
        {
            if (entry == null)
                return null;

            return new ConnectWiseApiTicketAuditEntry
            {
                Text = entry.Text,
                EnteredDate = DateTimeOffset.TryParse(entry.EnteredDate, out var tempEnteredDate) ? tempEnteredDate : null,
                EnteredBy = entry.EnteredBy,
                AuditType = entry.AuditType,
                AuditSubType = entry.AuditSubType,
                AuditSource = entry.AuditSource,
            };
        }
        
        /// <summary>
        /// Flags missing on the note default to false. A DateCreated that ParseDateTime cannot turn
        /// into a value is replaced by the current UTC time, so two reads of the same note can
        /// differ.
        /// </summary>
        private static ConnectWiseApiTicketNote ConvertTicketNote(ServiceNote note)
        {
            if (note == null)
            {
                return null;
            }

            return new ConnectWiseApiTicketNote
            {
                Id = note.Id,
                Text = note.Text,
                MarkAsDiscussion = note.DetailDescriptionFlag ?? false,
                MarkAsInternal = note.InternalAnalysisFlag ?? false,
                MarkAsResolution = note.ResolutionFlag ?? false,
                MemberName = note.Member?.Name,
                ContactName = note.Contact?.Name,
                CreatedBy = note.CreatedBy,
                DateCreated = ParseDateTime(note.DateCreated) ?? DateTimeOffset.UtcNow,
                LastUpdated = GetLastUpdatedFromInfo(note._info)
            };
        }

        /// <summary>
        /// ChargeToType is cast back from the proxy enum by numeric value, the reverse of the
        /// conversion in AddTimeEntry.
        /// </summary>
        private static ConnectWiseApiTicketTimeEntry ConvertTicketTimeEntry(TimeEntry timeEntry)
        {
            if (timeEntry == null)
            {
                return null;
            }

            return new ConnectWiseApiTicketTimeEntry
            {
                Id = timeEntry.Id,
                Notes = timeEntry.Notes,
                Identifier = timeEntry.Member?.Identifier,
                MemberName = timeEntry.Member?.Name,
                EnteredBy = timeEntry.EnteredBy,
                TimeStart = timeEntry.TimeStart,
                TimeEnd = timeEntry.TimeEnd,
                WorkType = timeEntry.WorkType.Name,
                ChargeToId = timeEntry.ChargeToId,
                ChargeToType = timeEntry.ChargeToType == null
                    ? null
                    : (ConnectWiseApiTimeEntryChargeToType)timeEntry.ChargeToType.Value,
                LastUpdated = GetLastUpdatedFromInfo(timeEntry._info)
            };
        }
    }
}
