/*
 * Wraps ConnectWise API calls for schedules, member availability and customer tickets in the
 * controller. Most public methods get a client from GetConnectWiseApiClient. Several of them run
 * inside a _taskManager task that logs any error and rethrows it. FilterNotAvailableMembers first
 * converts the check time to Eastern time, then tests each member in turn: working day,
 * business-hours window from the member's calendar, then schedule conflicts. The customer ticket
 * methods reject non-positive ids up front and build query conditions from a bucket taxonomy that
 * is cached in memory for five minutes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : IConnectWiseController
    {
        /// <summary>
        /// The task is opened with the schedule id and disposed by the using declaration on both
        /// success and failure. Errors are written to that task before being rethrown, so the
        /// caller still sees the failure.
        /// </summary>
        public async Task DeleteSchedule(int id)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "DELETE_SCHEDULE", id);

            try
            {
                var apiClient = GetConnectWiseApiClient();
                await apiClient.DeleteSchedule(id);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                // A bare throw keeps the original exception and stack trace after it has been
                // logged.
                throw;
            }
        }

        /// <summary>
        /// Dates before year 1900, such as a default DateTimeOffset in year 1, become null. Year
        /// 1899 gives null and year 1900 keeps the value.
        /// </summary>
        private static DateTimeOffset? NormalizeScheduleDate(DateTimeOffset value) =>
            value.Year >= 1900 ? value : null;

        /// <summary>
        /// Projects each API schedule into a ConnectWiseScheduleEntry. ScheduleTimeOffset keeps the
        /// raw start even when DateStart is normalized to null, and a missing Member or Type yields
        /// a null identifier rather than an exception.
        /// </summary>
        public async Task<List<ConnectWiseScheduleEntry>> GetTicketScheduleEntries(int ticketId)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_TICKET_SCHEDULE_ENTRIES", ticketId.ToString(CultureInfo.CurrentCulture));

            try
            {
                _taskManager.Write($"Ticket {ticketId} Getting Schedule entries");

                //this returns a schedule entry identified by a service ticket
                var schedules = await GetConnectWiseApiClient().GetTicketScheduleEntriesAsync(ticketId);

                //convert schedule to correct data provider type
                return schedules.Select(r => new ConnectWiseScheduleEntry()
                {
                    Id = r.Id,
                    Name = r.Name,
                    ScheduleTimeOffset = r.DateStart,
                    MemberIdentifier = r.Member?.Identifier,
                    DateStart = NormalizeScheduleDate(r.DateStart),
                    DateEnd = NormalizeScheduleDate(r.DateEnd),
                    OwnerFlag = r.OwnerFlag,
                    DoneFlag = r.DoneFlag,
                    TypeIdentifier = r.Type?.Identifier
                }).ToList();
            }
            catch (Exception ex)
            {
                // Logged under this task with a fixed label, then rethrown unchanged.
                _taskManager.WriteError(ex, "GetTicketScheduleEntries error");
                throw;
            }
        }

        /// <summary>
        /// Reads per-day working hours from the member's calendar object by property name. A
        /// missing or unparseable value falls back to 08:30 to 17:30.
        /// </summary>
        private static (TimeSpan StartTime, TimeSpan EndTime) GetStartEndTimes(dynamic calendar, DayOfWeek dayOfWeek)
        {
            // Default working hours: 8:30am to 5:30pm
            var defaultStart = new TimeSpan(8, 30, 0);
            var defaultEnd = new TimeSpan(17, 30, 0);

            // Weekends return a zero-length window. The inclusive check in
            // FilterNotAvailableMembers then passes only when the check time is exactly midnight.
            if (dayOfWeek == DayOfWeek.Sunday || dayOfWeek == DayOfWeek.Saturday)
                return (TimeSpan.Zero, TimeSpan.Zero);

            // Get the day-specific start and end times
            var dayName = dayOfWeek.ToString();
            // For Monday the keys are "MondayStartTime" and "MondayEndTime", looked up on the
            // calendar's runtime type.
            var startTimeKey = $"{dayName}StartTime";
            var endTimeKey = $"{dayName}EndTime";

            // Extract the start time from the calendar
            string? startTimeStr = calendar.GetType().GetProperty(startTimeKey)?.GetValue(calendar) as string;
            string? endTimeStr = calendar.GetType().GetProperty(endTimeKey)?.GetValue(calendar) as string;

            // Parse the time strings to TimeSpan
            var startTime = ParseTimeSpan(startTimeStr, defaultStart);
            var endTime = ParseTimeSpan(endTimeStr, defaultEnd);

            return (startTime, endTime);
        }

        /// <summary>
        /// Returns the default for null, blank or unparseable input. For example, "09:00" gives
        /// nine hours, while text TimeSpan.TryParse rejects, such as "9am", gives defaultValue.
        /// </summary>
        private static TimeSpan ParseTimeSpan(string? timeString, TimeSpan defaultValue)
        {
            if (string.IsNullOrWhiteSpace(timeString))
                return defaultValue;

            if (TimeSpan.TryParse(timeString, out var timeSpan))
                return timeSpan;

            return defaultValue;
        }

        /// <summary>
        /// Every member ends up either in AvailableMemberIds or in ExcludedMembers with a reason,
        /// checked in this order: working day, business hours, then calendar conflicts unless
        /// checkCalendarConflicts is false. Any exception for one member is caught per member, so
        /// the remaining members are still processed.
        /// </summary>
        public async Task<MemberAvailabilityResult> FilterNotAvailableMembers(IEnumerable<string> availableMemberIds, DateTime checkDateTime, bool checkCalendarConflicts = true)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "FILTER_NOT_AVAILABLE_MEMBERS");

            var result = new MemberAvailabilityResult();

            // Convert to Eastern timezone for ConnectWise calendar queries
            var effectiveCheckTime = GetEasternTime(checkDateTime);

            _taskManager.Write($"FilterNotAvailableMembers called with checkDateTime={checkDateTime:O} (Kind={checkDateTime.Kind}), " +
                $"effectiveCheckTime={effectiveCheckTime:O} (Kind={effectiveCheckTime.Kind}), " +
                $"members count={availableMemberIds.Count()}, checkCalendarConflicts={checkCalendarConflicts}");

            // Looked up once, outside the per-member try. Schedule entries below are converted
            // into this zone, and a failed lookup here propagates to the caller.
            var userTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

            foreach (var memberId in availableMemberIds)
            {
                try
                {
                    _taskManager.Write($"Processing member {memberId}...");

                    // The working-day check runs first, so non-working members cost no calendar or
                    // schedule calls.
                    bool isWorker = await IsUserWorkingDay(memberId, effectiveCheckTime);
                    if (!isWorker)
                    {
                        _taskManager.Write($"Member {memberId} is not working on {effectiveCheckTime} (DayOfWeek={effectiveCheckTime.DayOfWeek})");
                        result.ExcludedMembers[memberId] = "Not a working day";
                        continue;
                    }

                    var calendar = await GetConnectWiseApiClient().GetBusinessHoursCalendarForMemberAsync(memberId);
                    // Hours are read for the Eastern day of week, which can differ from the day of
                    // the original checkDateTime near midnight.
                    var (lowHoursOfWork, highHoursOfWork) = GetStartEndTimes(calendar, effectiveCheckTime.DayOfWeek);

                    var currentTime = effectiveCheckTime.TimeOfDay;
                    // Both bounds are inclusive. With the default 08:30 to 17:30, a check at 17:30
                    // is inside and 17:31 is outside.
                    if (currentTime >= lowHoursOfWork && currentTime <= highHoursOfWork)
                    {
                        // Without the conflict check, being inside business hours is enough to
                        // count as available.
                        if (!checkCalendarConflicts)
                        {
                            result.AvailableMemberIds.Add(memberId);
                            _taskManager.Write($"Member {memberId} is within business hours at {effectiveCheckTime:yyyy-MM-dd HH:mm} (calendar conflict check skipped)");
                            continue;
                        }

                        var schedules = await GetDailySchedules(memberId, effectiveCheckTime);
                        _taskManager.Write($"Member {memberId} has {schedules.Count()} schedule entries for {effectiveCheckTime}");

                        var hasConflict = schedules.Any(schedule =>
                        {
                            // Null entries are ignored rather than treated as conflicts.
                            if (schedule == null) return false;

                            // Entries are shifted into the same Eastern zone as effectiveCheckTime
                            // before their dates and times are compared with it.
                            var scheduleStart = TimeZoneInfo.ConvertTime(schedule.DateStart, userTimeZone);
                            var scheduleEnd = TimeZoneInfo.ConvertTime(schedule.DateEnd, userTimeZone);

                            // Compares full date and time, both ends inclusive, so an entry running
                            // past midnight or spanning several days matches any time inside it.
                            return effectiveCheckTime >= scheduleStart.DateTime
                                && effectiveCheckTime <= scheduleEnd.DateTime;
                        });

                        // Only members with no overlapping entry are added. A single matching
                        // entry excludes the member.
                        if (!hasConflict)
                        {
                            result.AvailableMemberIds.Add(memberId);
                            _taskManager.Write($"Member {memberId} is available at {effectiveCheckTime:yyyy-MM-dd HH:mm}");
                        }
                        else
                        {
                            result.ExcludedMembers[memberId] = "Has scheduling conflict";
                            _taskManager.Write($"Member {memberId} has schedule conflict at {effectiveCheckTime:yyyy-MM-dd HH:mm}");
                        }
                    }
                    else
                    {
                        result.ExcludedMembers[memberId] = "Outside business hours";
                        _taskManager.Write($"Member {memberId} is outside business hours at {effectiveCheckTime:yyyy-MM-dd HH:mm} (business hours: {lowHoursOfWork}-{highHoursOfWork})");
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning($"Failed to check availability for member {memberId}: {ex.Message}");
                    // Fail-open: include on errors so assignment isn't blocked when the availability check fails.
                    result.AvailableMemberIds.Add(memberId);
                }
            }

            // Available plus excluded equals the input count, because the catch path adds to the
            // available list rather than skipping the member.
            _taskManager.Write($"Filtered {result.AvailableMemberIds.Count} available members out of {availableMemberIds.Count()} total members, {result.ExcludedMembers.Count} excluded");

            return result;
        }

        /// <summary>
        /// Converts a DateTime to Eastern Standard Time for ConnectWise calendar queries.
        /// Falls back to the original time when the conversion fails.
        /// </summary>
        private DateTime GetEasternTime(DateTime checkDateTime)
        {
            try
            {
                DateTime utcTime;
                // A Utc value is used as is. Local and Unspecified values both go through
                // ToUniversalTime, which treats Unspecified as server-local time.
                if (checkDateTime.Kind == DateTimeKind.Utc)
                {
                    utcTime = checkDateTime;
                }
                else
                {
                    utcTime = checkDateTime.ToUniversalTime();
                }
                var easternTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
                return TimeZoneInfo.ConvertTimeFromUtc(utcTime, easternTimeZone);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"TimeZone conversion failed: {ex.Message}. Using original time.");
                // The fallback value is not in Eastern time, so later comparisons use whatever
                // clock checkDateTime was in.
                return checkDateTime;
            }
        }

        /// <summary>
        /// The organization's ConnectWise ticket summary and body text. Always scoped to the organization's OWN
        /// company and ticket. Returns <see cref="ConnectWiseOrganizationTicketText.Unavailable"/> with a reason
        /// when the ticket cannot be retrieved (ConnectWise not configured, organization not linked, ticket not
        /// found, or ticket belongs to a different company). When the ticket has no initial description, the body
        /// text is the ticket's first public (non-internal) note.
        /// </summary>
        public async Task<ConnectWiseOrganizationTicketText> GetOrganizationTicketTextAsync(int orgItemId, int ticketId)
        {
            // TicketId is set before any check, so every Unavailable result still identifies the
            // ticket.
            var result = new ConnectWiseOrganizationTicketText { TicketId = ticketId };

            var settings = _connectWisePolicy.Value.GetSettings();
            if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(settings))
            {
                result.Unavailable = "ConnectWise is not configured";
                return result;
            }

            // Settings are verified before the company lookup, so an unconfigured system makes no
            // ConnectWise calls.
            var companyRef = await GetCustomerCompanyForOrgAsync(orgItemId);
            if (companyRef == null)
            {
                result.Unavailable = "this organization has no linked ConnectWise company";
                return result;
            }

            var client = GetConnectWiseApiClient();
            var ticket = await client.GetTicketAsync(ticketId, false);
            if (ticket == null)
            {
                result.Unavailable = "the ticket was not found";
                return result;
            }

            // The comparison ignores case, so "ABC" matches "abc". Only after it passes are the
            // summary and body copied into the result.
            if (!string.Equals(ticket.CompanyIdentifier, companyRef.Identifier, StringComparison.OrdinalIgnoreCase))
            {
                result.Unavailable = "the ticket belongs to a different ConnectWise company than this organization";
                return result;
            }

            result.Summary = ticket.Summary;

            var body = ticket.InitialDescription;
            if (string.IsNullOrWhiteSpace(body))
            {
                // Fall back to the first public (non-internal) note.
                var notes = await client.GetTicketNotes(ticketId, true);
                // Skips internal notes and blank ones. If notes is null or nothing qualifies,
                // Description ends up null.
                var coordinatorNote = notes?.FirstOrDefault(n => !n.MarkAsInternal && !string.IsNullOrWhiteSpace(n.Text));
                body = coordinatorNote?.Text;
            }
            result.Description = body;

            return result;
        }

        /// <summary>
        /// Resolves the given emails to a ConnectWise contact ID, scoped to the given ConnectWise company.
        /// Returns null when the company has no contact with a matching email — callers should then show an
        /// empty portal.
        /// </summary>
        public async Task<int?> FindCustomerContactIdByEmailsAsync(string companyIdentifier, IEnumerable<string> emails)
        {
            // Blank company identifiers and null email lists return null before any API call.
            if (string.IsNullOrWhiteSpace(companyIdentifier) || emails == null)
                return null;

            // Entries that are blank or lack '@' are dropped, and the rest are trimmed. Entries
            // that differ only in case or surrounding spaces collapse to the first one seen.
            var candidates = emails
                .Where(e => !string.IsNullOrWhiteSpace(e) && e.Contains('@'))
                .Select(e => e.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            if (candidates.Count == 0) return null;

            var client = GetConnectWiseApiClient();
            // Lookups run one at a time in input order, and the first email with a matching
            // contact wins, so earlier emails take priority.
            foreach (var email in candidates)
            {
                var contact = await client.GetCompanyContactByEmailAsync(companyIdentifier, email);
                if (contact != null) return contact.Id;
            }

            // The warning lists every candidate tried, which helps explain why a user's portal is
            // empty.
            _taskManager.WriteWarning($"ConnectWise: no contact in company '{companyIdentifier}' matches any of {string.Join(", ", candidates)}. " +
                "The portal will show no tickets for this user.");
            return null;
        }

        public async Task<List<ConnectWiseApiTicket>> GetCustomerTicketsAsync(int companyId, int contactId)
        {
            // Non-positive ids return an empty list without contacting ConnectWise.
            if (companyId <= 0 || contactId <= 0)
                return new List<ConnectWiseApiTicket>();
            return await GetConnectWiseApiClient().GetTicketsByContactAsync(companyId, contactId);
        }

        public async Task<ConnectWiseApiTicketsPage> GetCustomerTicketsPagedAsync(int companyId, int contactId, string? bucket, string? search, int page, int pageSize)
        {
            if (companyId <= 0 || contactId <= 0)
                return new ConnectWiseApiTicketsPage();

            // Out-of-range paging is corrected rather than rejected. Page 0 becomes 1, a pageSize
            // of 0 or 500 becomes 25, and 200 is kept.
            if (page < 1) page = 1;
            if (pageSize < 1 || pageSize > 200) pageSize = 25;

            var taxonomy = GetTicketTaxonomy();
            var conditions = BuildBucketConditions(bucket, taxonomy, search);
            // A null from BuildBucketConditions yields an empty page and skips the API call.
            if (conditions == null)
                return new ConnectWiseApiTicketsPage();

            var (tickets, total) = await GetConnectWiseApiClient().GetTicketsByContactPagedAsync(companyId, contactId, conditions, page, pageSize);

            return new ConnectWiseApiTicketsPage { Items = tickets, Total = total };
        }

        /// <summary>
        /// Not async; the guards return completed tasks, and otherwise the client's task is
        /// returned directly. It applies the same id and condition checks as the paged query, so
        /// the count and the pages agree on which tickets qualify.
        /// </summary>
        public Task<int> GetCustomerTicketsCountAsync(int companyId, int contactId, string? bucket, string? search)
        {
            if (companyId <= 0 || contactId <= 0)
                return Task.FromResult(0);

            var taxonomy = GetTicketTaxonomy();
            var conditions = BuildBucketConditions(bucket, taxonomy, search);
            if (conditions == null)
                return Task.FromResult(0);

            return GetConnectWiseApiClient().GetTicketsByContactCountAsync(companyId, contactId, conditions);
        }

        /// <summary>
        /// Public access to the same cached taxonomy used to build bucket conditions.
        /// </summary>
        public ConnectWiseApiCustomerTicketTaxonomy GetCustomerTicketTaxonomy()
        {
            return GetTicketTaxonomy();
        }

        /// <summary>
        /// Builds the customer ticket taxonomy used by the portal bucket filter from the portal settings.
        /// Cached 5 min.
        /// </summary>
        private ConnectWiseApiCustomerTicketTaxonomy GetTicketTaxonomy()
        {
            // A null cached value is treated as a miss and rebuilt.
            if (_memoryCache.TryGetValue<ConnectWiseApiCustomerTicketTaxonomy>("cw_customer_ticket_taxonomy", out var cached) && cached != null)
                return cached;

            var portalSettings = _systemController.Value.GetSystemSettings("WebdavPortalSettings");
            var result = CustomerTicketTaxonomyBuilder.Build(portalSettings);
            // The entry expires five minutes after being set, so changes to the portal settings
            // can take up to five minutes to affect bucket filtering.
            _memoryCache.Set("cw_customer_ticket_taxonomy", result, TimeSpan.FromMinutes(5));
            return result;
        }

        // Returns a ConnectWise board's status catalog. Empty list when the board id is not positive.
        public List<ConnectWiseApiBoardStatus> GetBoardStatusesDetailed(int boardId)
        {
            if (boardId <= 0)
                return new List<ConnectWiseApiBoardStatus>();

            // Started only after the id check, so invalid ids leave no task entry.
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_BOARD_STATUSES", boardId.ToString(CultureInfo.CurrentCulture));

            try
            {
                var apiClient = GetConnectWiseApiClient();
                // A synchronous client call, unlike the other API methods here.
                return apiClient.GetBoardStatusesDetailed(boardId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "GetBoardStatusesDetailed error");
                throw;
            }
        }

        public async Task<List<ConnectWiseApiServicePriority>> GetServicePrioritiesAsync()
        {
            // Same pattern as the other wrappers: log under this task, then rethrow.
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_SERVICE_PRIORITIES");

            try
            {
                var apiClient = GetConnectWiseApiClient();
                return await apiClient.GetServicePrioritiesDetailedAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "GetServicePrioritiesAsync error");
                throw;
            }
        }
    }
}
