/*
 * Wraps the ConnectWise REST proxy for system callbacks, a per-company service-ticket snapshot
 * report, service templates, user-defined fields and member schedules. Most calls pass the shared
 * `_connectwiseApi` proxy and `_clientId`. Many calls block on the async proxy, while templates
 * and schedules stay async. Multi-page reads go through `RequestHelper`, which calls the supplied
 * lambda with page number and size, and the results are mapped into the server's own
 * `ConnectWiseApi*` types with `EsMapper`. Schedule reads build a condition string and hand it to
 * `GetScheduleEntriesAsync`, logging any failure as a task before rethrowing it.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System.ComponentModel;
using ConnectWiseProxy.GeneratedProxy;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        /// <summary>
        /// Matches on the exact description, escaped for a double-quoted condition, with null
        /// treated as empty. Because `SingleOrDefault` is used, no match gives null, and more than
        /// one callback with the same description throws InvalidOperationException.
        /// </summary>
        public ConnectWiseApiCallbackEntry? GetCallback(string description)
        {
            return RequestHelper.GetAllPages((int page, int pageSize) =>
            {
                var result = _connectwiseApi.GetSystemCallbacksAsync("description=\"" + ConnectWiseCondition.DoubleQuoted(description ?? string.Empty) + "\"", string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult();

                return result;
            }).ToList<CallbackEntry, ConnectWiseApiCallbackEntry>(EsMapper.ToConnectWiseApiCallbackEntry).SingleOrDefault();
        }

        public List<ConnectWiseApiCallbackEntry> GetCallbacks()
        {
            return RequestHelper.GetAllPages((int page, int pageSize) =>
            {
                // An empty condition string applies no filter, so every page of callbacks is read
                // and mapped.
                return _connectwiseApi.GetSystemCallbacksAsync("", string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult();

            }).ToList<CallbackEntry, ConnectWiseApiCallbackEntry>(EsMapper.ToConnectWiseApiCallbackEntry);
        }

        public void AddOrUpdateCallback(ConnectWiseApiCallbackEntry callback)
        {
            // An Id of 0 marks a callback not yet stored, so it is created with POST; any other Id
            // updates that record with PUT.
            if (callback.Id == 0)
            {
                _connectwiseApi.PostSystemCallbacksAsync(_clientId, EsMapper.ToCallbackEntry(callback)).GetAwaiter().GetResult();
            }
            else
            {
                _connectwiseApi.PutSystemCallbacksByIdAsync(callback.Id, _clientId, EsMapper.ToCallbackEntry(callback)).GetAwaiter().GetResult();
            }
        }

        public void DeleteCallback(int id)
        {
            _connectwiseApi.DeleteSystemCallbacksByIdAsync(id, _clientId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Null, empty or whitespace-only text gives null. Any other value must match
        /// `DateTimeFormat` exactly, or `ParseExact` throws FormatException, and the result is
        /// shifted to UTC.
        /// </summary>
        private static DateTimeOffset? ParseDateTime(string? dateTime)
        {
            if (string.IsNullOrWhiteSpace(dateTime))
            {
                return null;
            }

            return DateTimeOffset.ParseExact(dateTime, DateTimeFormat, null,
                global::System.Globalization.DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Get dateEntered from callback info and Parse To DateTimeOffset.
        /// Require info contains key dateEntered. Else return null.
        /// </summary>
        private static DateTimeOffset? GetDateEnteredFromInfo(IDictionary<string, string>? info)
        {
            // A missing dictionary, a missing key and an empty value all give null rather than an
            // error.
            if (info == null || !info.ContainsKey(InfoKeyDateEntered))
            {
                return null;
            }

            string dateEntered = info[InfoKeyDateEntered];
            // If there is key and value is empty, return null
            if (string.IsNullOrEmpty(dateEntered))
            {
                return null;
            }

            // The exact format is tried first. A value in another format falls back to the
            // culture-aware general parser. Text neither can read gives null, so this method never
            // throws on bad dates.
            if (DateTimeOffset.TryParseExact(dateEntered, DateTimeFormat, null,
            DateTimeStyles.AdjustToUniversal, out DateTimeOffset dateEnterOffset))
            {
                return dateEnterOffset;
            }

            // Try alternative parsing format
            if (DateTimeOffset.TryParse(dateEntered,
                null, DateTimeStyles.AdjustToUniversal, out DateTimeOffset alternativeDateExit))
            {
                return alternativeDateExit;
            }

            return null;
        }

        /// <summary>
        /// Get lastUpdated from callback info and Parse To DateTimeOffset.
        /// Require info contains key lastUpdated. Else return null.
        /// </summary>
        private static DateTimeOffset? GetLastUpdatedFromInfo(IDictionary<string, string>? info)
        {
            if (info == null || !info.ContainsKey(InfoKeyLastUpdated))
            {
                return null;
            }

            string lastUpdated = info[InfoKeyLastUpdated];
            // If there is key and value is empty, return null
            if (string.IsNullOrEmpty(lastUpdated))
            {
                return null;
            }

            // Unlike the dateEntered reader there is no fallback here: a value not in
            // `DateTimeFormat` throws FormatException.
            return DateTimeOffset.ParseExact(lastUpdated, DateTimeFormat, null,
                global::System.Globalization.DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// When no board is named "Professional Services" (case-insensitive), an empty report is
        /// returned. Otherwise tickets for the company are grouped into reactive, proactive, other
        /// and total buckets, and each is summarised with the same SLA.
        /// </summary>
        public ConnectWiseCustomerSnapshotReportInfo GetCustomerSnapshotReportInfo(string companyId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            ConnectWiseApiBoardInfo? board = Array.Find(GetBoards(), c => c.Name.Equals("Professional Services", StringComparison.InvariantCultureIgnoreCase));
            if (board == null)
            {
                return new ConnectWiseCustomerSnapshotReportInfo();
            }

            // `GetBoardByCategory` returns the same board for every category that board has a type
            // for. All three variables can therefore point at one board, and the exclusions below
            // keep each ticket in only one bucket.
            ConnectWiseApiBoardInfo proactiveBoard = GetBoardByCategory(board, BoardTypeCategory.Proactive);
            ConnectWiseApiBoardInfo reactiveBoard = GetBoardByCategory(board, BoardTypeCategory.Reactive);
            ConnectWiseApiBoardInfo otherBoard = GetBoardByCategory(board, null);

            // The company identifier is escaped and placed inside double quotes to form an
            // exact-match condition on the ticket's company.
            string conditions = "company/identifier=\"" + ConnectWiseCondition.DoubleQuoted(companyId) + "\"";

            // Only tickets with an escalation start date and an SLA are kept. Dates are compared
            // by calendar day, so both ends are inclusive. Example: with start and end both on the
            // 3rd, a ticket escalated at 23:59 UTC on the 3rd is kept and one at 00:01 UTC on the
            // 4th is not. The escalation date is converted to UTC first, while `startDate.Date`
            // keeps its own offset.
            Ticket[] tickets = RequestHelper.GetAllPages((int page, int pageSize) =>
            {
                return _connectwiseApi.GetServiceTicketsAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult();
            }).Where(t => !string.IsNullOrEmpty(t.EscalationStartDateUTC)
                && ConvertToOffset(t.EscalationStartDateUTC).Date >= startDate.Date
                && ConvertToOffset(t.EscalationStartDateUTC).Date <= endDate.Date
                && t.Sla != null).ToArray();

            Ticket[] reactiveTickets = tickets.Where(t => reactiveBoard != null && t.Board.Id == reactiveBoard.Id).ToArray();

            // Precedence is reactive, then proactive, then other: a ticket already counted as
            // reactive is skipped here, and the next filter skips both earlier sets.
            Ticket[] proactiveTickets = tickets.Where(t => proactiveBoard != null && t.Board.Id == proactiveBoard.Id
                && !TicketIncluded(reactiveTickets, t.Id)).ToArray();

            Ticket[] otherTickets = tickets.Where(t => otherBoard != null && t.Board.Id == otherBoard.Id
                && !TicketIncluded(reactiveTickets, t.Id)
                && !TicketIncluded(proactiveTickets, t.Id)).ToArray();

            // The total is taken straight from the board name, not from the three buckets, so it
            // counts every filtered ticket on that board even when some category had no matching
            // type.
            Ticket[] totalTickets = tickets.Where(t => t.Board != null
                && t.Board.Name.Equals("Professional Services", StringComparison.InvariantCultureIgnoreCase)).ToArray();

            // The first SLA whose name contains "VW Standard SLA" (case-insensitive) supplies the
            // goal percentages. If none matches, null flows on and the goals become 0.
            SLA? sla = Array.Find(GetSlas().ToArray(), s => s.Name.Contains("VW Standard SLA", StringComparison.InvariantCultureIgnoreCase));

            return new ConnectWiseCustomerSnapshotReportInfo
            {
                Reactive = GetCustomerSnapshotReportData(reactiveTickets, sla),
                Proactive = GetCustomerSnapshotReportData(proactiveTickets, sla),
                Other = GetCustomerSnapshotReportData(otherTickets, sla),
                Total = GetCustomerSnapshotReportData(totalTickets, sla)
            };
        }

        private static bool TicketIncluded(Ticket[] tickets, int ticketId)
        {
            return Array.Exists(tickets, t => t.Id == ticketId);
        }

        /// <summary>
        /// Throws FormatException when the text is not in `DateTimeFormat`; the caller checks only
        /// for empty values before calling.
        /// </summary>
        private static DateTimeOffset ConvertToOffset(string dateTime)
        {
            return DateTimeOffset.ParseExact(dateTime, DateTimeFormat, null,
                DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Each call fetches the board's types from the API. A board with no type in the requested
        /// category, or no uncategorised type when category is null, yields a freshly constructed
        /// board info instead of the board itself.
        /// </summary>
        private ConnectWiseApiBoardInfo GetBoardByCategory(ConnectWiseApiBoardInfo board, BoardTypeCategory? category)
        {
            if (GetBoardTypes(board.Id).ToArray().Any(b => b.Category == category))
            {
                return board;
            }

            return new();
        }

        private static CustomerSnapshotReportData? GetCustomerSnapshotReportData(Ticket[] tickets, SLA? sla)
        {
            // An empty bucket gives null rather than a zeroed report.
            if (!tickets.Any()) { return null; }
            return new CustomerSnapshotReportData
            {
                Resolved = tickets.Count(t => !string.IsNullOrEmpty(t.DateResolved)),

                ResolvedGoals = sla?.ResolutionPercent ?? 0,
                RespondedGoals = sla?.RespondPercent ?? 0,
                RespondedPlan = sla?.PlanWithinPercent ?? 0,
                RespondedPlanGoals = sla?.PlanWithinPercent ?? 0,

                Responded = tickets.Count(t => !string.IsNullOrEmpty(t.DateResponded)),
                SR = tickets.Length
            };
        }

        private IEnumerable<SLA> GetSlas()
        {
            // Blocks on the async call. A failure surfaces as AggregateException through
            // `.Result`, unlike the `GetAwaiter().GetResult()` calls above, which rethrow the
            // original exception.
            return Task.Run<ICollection<SLA>>(async () =>
            {
                return await _connectwiseApi.GetServiceSLAsAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);

            }).Result; ;
        }

        private IEnumerable<BoardType> GetBoardTypes(int boardId)
        {
            List<BoardType> types = new();
            // The fetched collection is copied into a new list before it is returned.
            types.AddRange(Task.Run<ICollection<BoardType>>(async () =>
            {
                return await _connectwiseApi.GetServiceBoardsByParentIdTypesAsync(boardId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);

            }).Result);

            return types;
        }

        public async Task<List<ConnectWiseApiTemplate>> GetAllTemplates()
        {
            return (await RequestHelper.GetAllPagesAsync(async (int page, int pageSize) =>
            {
                // Null filter arguments request templates without conditions, paging through all
                // of them.
                var result = await _connectwiseApi.GetServiceTemplatesAsync(null, null, null, null, null, page, pageSize, null, _clientId);

                return result;
            })).ToList<ServiceTemplate, ConnectWiseApiTemplate>(EsMapper.ToConnectWiseApiTemplate);
        }

        public async Task<List<ConnectWiseApiTemplate>> GetTemplates(string boardName, string companyIdentifier)
        {
            // Templates with no company are always included. A company identifier widens the
            // filter to that company's templates too.
            string companyFilter = $"Company/Identifier = null";

            if (!string.IsNullOrEmpty(companyIdentifier))
            {
                companyFilter += $" OR {nameof(ServiceTemplate.Company)}/{nameof(Project.Identifier)} = \"{ConnectWiseCondition.DoubleQuoted(companyIdentifier)}\"";
            }

            // With board "HD" and company "ABC" the conditions become `Board/Name = "HD" AND
            // (Company/Identifier = null OR Company/Identifier = "ABC")`. Without a board they are
            // just the parenthesised company part, with a leading space.
            string boardFilter = !string.IsNullOrEmpty(boardName)
                ? $"{nameof(ServiceTemplate.Board)}/{nameof(ServiceTemplate.Board.Name)} = \"{ConnectWiseCondition.DoubleQuoted(boardName)}\" AND "
                : "";
            string conditions = $"{boardFilter} ({companyFilter})";

            return (await RequestHelper.GetAllPagesAsync(async (int page, int pageSize) =>
            {
                var result = await _connectwiseApi.GetServiceTemplatesAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId);

                return result;
            })).ToList<ServiceTemplate, ConnectWiseApiTemplate>(EsMapper.ToConnectWiseApiTemplate);
        }

        public ConnectWiseApiSystemUserDefinedField? GetSystemUserDefinedField(string screenId, string caption)
        {
            string conditions = $"screenId=\"{ConnectWiseCondition.DoubleQuoted(screenId ?? string.Empty)}\" AND caption=\"{ConnectWiseCondition.DoubleQuoted(caption ?? string.Empty)}\"";

            return ConvertSystemUserDefinedField(Task.Run<ICollection<UserDefinedField>>(async () =>
            {
                // Ordering by dateCreated descending with page 1 and page size 1 fetches only the
                // newest field matching both screenId and caption. No match gives null.
                return await _connectwiseApi.GetSystemUserDefinedFieldsAsync(conditions, string.Empty, string.Empty, "dateCreated desc", string.Empty, 1, 1, null, _clientId);
            }).Result.FirstOrDefault());
        }

        private static ConnectWiseApiSystemUserDefinedField? ConvertSystemUserDefinedField(UserDefinedField? userDefinedField)
        {
            if (userDefinedField == null)
            {
                return null;
            }

            // Only Id and Caption are carried over from the proxy field.
            return new ConnectWiseApiSystemUserDefinedField
            {
                Id = userDefinedField.Id,
                Caption = userDefinedField.Caption,
            };
        }

        private static ConnectWiseApiCustomFieldValue? ConvertCustomFieldValue(CustomFieldValue? customFieldValue)
        {
            if (customFieldValue == null)
                return null;

            return new ConnectWiseApiCustomFieldValue()
            {
                Id = customFieldValue.Id ?? 0,
                Caption = customFieldValue.Caption,
                Value = customFieldValue.Value,
            };
        }

        public async Task<IList<ScheduleEntry>> GetSchedules(string user, DateTimeOffset start, DateTimeOffset end)
        {
            try
            {
                // The conditions select entries overlapping the window. Example: for 09:00–10:00,
                // an entry 08:00–09:00 is excluded because its end is not after the start, while
                // one starting at 10:00 is included because start is compared with `<=`. The
                // member identifier is trimmed and escaped.
                string conditions = $"dateStart <= [{end.ToCwDate()}] AND " +
                    $"dateEnd > [{start.ToCwDate()}] AND " +
                    $"member/identifier = \"{ConnectWiseCondition.DoubleQuoted(user.Trim())}\"";
                return await GetScheduleEntriesAsync(conditions);
            }
            catch (Exception e)
            {
                // The error is recorded under a task named for this operation, and then `throw;`
                // rethrows it with its stack trace intact, so callers still see the failure.
                using (_taskManager.StartTask("CONNECT_WISE", "GET_SCHEDULES"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        public async Task<IList<ConnectWiseProxy.GeneratedProxy.ScheduleType>> GetScheduleTypes()
        {
            try
            {
                return await GetScheduleTypesAsync(string.Empty);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("CONNECT_WISE", "GET_SCHEDULE_TYPES"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        public async Task<IList<ScheduleEntry>> GetSchedulesByType(string user, string type, DateTimeOffset start, DateTimeOffset end)
        {
            try
            {
                // Same overlap rule as `GetSchedules`, narrowed further to one schedule type
                // identifier, which is also trimmed and escaped.
                string conditions = $"dateStart <= [{end.ToCwDate()}] AND " +
                    $"dateEnd > [{start.ToCwDate()}] AND " +
                    $"member/identifier = \"{ConnectWiseCondition.DoubleQuoted(user.Trim())}\" AND " +
                    $"type/identifier = \"{ConnectWiseCondition.DoubleQuoted(type.Trim())}\"";
                return await GetScheduleEntriesAsync(conditions);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("CONNECT_WISE", "GET_SCHEDULES_BY_TYPE"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        public async Task<CwScheduleEntry?> GetNextFreeSchedule(string user)
        {
            // Missing buffer and interval settings default to 120 and 15 minutes. A non-numeric
            // stored value makes `int.Parse` throw. Example: at 10:00 UTC with the defaults, the
            // search starts at 12:00 UTC in 15-minute steps.
            UserSettings userSettings = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);

            string scheduleBuffer = userSettings[UserSettings.CONNECT_WISE_POLICY_SCHEDULE_BUFFER_MINUTES] ?? "120";
            string scheduleInterval = userSettings[UserSettings.CONNECT_WISE_POLICY_SCHEDULE_INTERVAL_MINUTES] ?? "15";
            DateTimeOffset bufferDateTime = DateTimeOffset.UtcNow.AddMinutes(int.Parse(scheduleBuffer));
            return await GetNextFreeIntervalAsync(user, bufferDateTime, int.Parse(scheduleInterval));
        }

        public async Task<IList<ScheduleEntry>> GetSchedulesTimeZoneAware(string user, DateTimeOffset start, DateTimeOffset end)
        {
            try
            {
                // The member's ConnectWise time zone name is looked up first, so the window can be
                // read in that member's zone before the query is built.
                var sysMemberResult = GetSystemMemberByIdentifier(user);
                var timezone = sysMemberResult.TimeZone.Name;
                var timezoneKey = ConvertConnectwiseTimeZoneToCommonTimeZone(timezone);

                // Both window ends are passed through the member's zone and then converted to UTC,
                // so the query uses UTC dates.
                DateTimeOffset startTime = ConvertToTimeZone(start, timezone).ToUniversalTime();
                DateTimeOffset endTime = ConvertToTimeZone(end, timezone).ToUniversalTime();

                // The overlap conditions match those in `GetSchedules`, built from the converted
                // times.
                string conditions = $"dateStart <= [{endTime.ToCwDate()}] AND " +
                    $"dateEnd > [{startTime.ToCwDate()}] AND " +
                    $"member/identifier = \"{ConnectWiseCondition.DoubleQuoted(user.Trim())}\"";

                return await GetScheduleEntriesAsync(conditions);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("CONNECT_WISE", "GET_SCHEDULES_TIMEZONE_AWARE"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }
    }
}
