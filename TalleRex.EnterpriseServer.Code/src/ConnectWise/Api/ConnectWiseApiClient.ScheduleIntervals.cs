/*
 * Searches a member's ConnectWise schedule for free appointment slots and manages schedule
 * entries. Both public searches start at now plus a buffer, move forward on a minute grid, skip
 * time outside business hours taken from a ConnectWise calendar, and reject slots that overlap
 * existing entries. Both throw when nothing is found within the search window. The time-zone-aware
 * search uses the member's own calendar and time zone and can cap each day's booked time at a
 * percentage of its business hours; the other search reads buffer and slot size from stored policy
 * settings and works in batches. Shared helpers round times onto the grid, read per-weekday hours
 * from a calendar by reflection, and map ConnectWise time-zone names to system time-zone ids.
 */
using System.Collections.Concurrent;
using ConnectWiseProxy;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System.Data;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        /// <summary>
        /// Finds free intervals while enforcing the user's per-day appointment percentage
        /// and working hours. Candidate intervals are built on a fixed wall-clock grid of
        /// <paramref name="sizeOfAppointmentSlots"/> minutes starting at <paramref name="bufferTimeBetweenAppointments"/>
        /// from now; non-positive slot sizes fall back to 15-minute slots so the search
        /// cannot spin forever on a non-positive grid. When
        /// <paramref name="blockLengthMinutes"/> is positive the capacity check uses that duration;
        /// otherwise it reserves exactly the candidate interval being offered.
        /// </summary>
        public async Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervalsTimeZoneAware(string user, int bufferTimeBetweenAppointments = 120, int sizeOfAppointmentSlots = 15, int maxDaysToSchedule = 14, int count = 20, int maxAppointmentsPerDayPercent = 0, int blockLengthMinutes = 0)
        {
            // The started task is disposed when the method leaves, whether it returns or throws.
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_NEXT_FREE_INTERVALS_TIMEZONE_AWARE");
            var result = new List<CwScheduleEntry>();
            try
            {
                var member = GetSystemMemberByIdentifier(user);
                // The member's ConnectWise time-zone name drives every business-hours and
                // day-boundary conversion below; an empty name leaves times unconverted.
                var timeZone = member.TimeZone.Name;

                // The member's calendar is fetched once and passed to every business-hours check;
                // only a null result would make those checks fetch the default calendar
                // themselves.
                var localCalendar = await GetBusinessHoursCalendarForMemberAsync(user);

                int intervalMinutes = sizeOfAppointmentSlots;
                // A zero or negative slot size would leave the loop at the same instant and would
                // make RoundToNearestInterval divide by zero. It is therefore replaced by
                // DefaultSlotGridMinutes after a warning.
                if (intervalMinutes <= 0)
                {
                    _taskManager.WriteWarning(
                        $"sizeOfAppointmentSlots was {sizeOfAppointmentSlots}; falling back to {DefaultSlotGridMinutes}-minute slots. " +
                        "A non-positive grid cannot be searched.");
                    intervalMinutes = DefaultSlotGridMinutes;
                }

                // How much capacity a candidate slot reserves when counting the day's used appointment time.
                int capacityBlockMinutes = blockLengthMinutes > 0 ? blockLengthMinutes : intervalMinutes;

                // startLocal is the same instant as now plus the buffer, carried at the member's
                // offset so that its Date is the member's local day. userStartTime turns it back
                // to UTC; a 120-minute buffer at 15:10 UTC gives 17:10 UTC.
                var startLocal = ConvertToTimeZone(DateTimeOffset.UtcNow.AddMinutes(bufferTimeBetweenAppointments), timeZone);
                var userStartTime = startLocal.ToUniversalTime();
                // The window is measured from the buffered start, not from the rounded or
                // business-hours start.
                var endOfSearchPeriod = userStartTime.AddDays(maxDaysToSchedule);

                // Get all schedules within our search window, from the start of the local day
                // when the daily limit needs the day's earlier appointments.
                var startOfDayLocal = new DateTimeOffset(startLocal.Date, startLocal.Offset);
                // This condition must match the one guarding the daily-limit check below.
                // Otherwise the fetch would start too late to count the day's earlier
                // appointments.
                var startOfDayUtc = maxAppointmentsPerDayPercent > 0
                    && maxAppointmentsPerDayPercent <= TicketSummaryMaxLength
                    ? startOfDayLocal.ToUniversalTime()
                    : userStartTime;
                var existingSchedules = await GetSchedulesTimeZoneAware(user, startOfDayUtc, endOfSearchPeriod);

                // Rounds up onto the grid in UTC; for example, 17:10 with 15-minute slots becomes
                // 17:15.
                var currentTime = RoundToNearestInterval(userStartTime, intervalMinutes);

                // Ensure we start within business hours
                if (!IsWithinBusinessHours(currentTime, timeZone, localCalendar))
                {
                    currentTime = GetNextBusinessHourStart(currentTime, timeZone, localCalendar);
                }

                // A count of zero or less skips the loop entirely, so the method reaches the
                // empty-result throw.
                while (result.Count < count && currentTime < endOfSearchPeriod)
                {
                    if (!IsWithinBusinessHours(currentTime, timeZone, localCalendar))
                    {
                        currentTime = GetNextBusinessHourStart(currentTime, timeZone, localCalendar);
                        // The jump to the next business-hours start can land past the window, and
                        // that ends the search.
                        if (currentTime >= endOfSearchPeriod) break;
                        continue;
                    }

                    // A slot always spans one grid interval; blockLengthMinutes affects only the
                    // capacity check.
                    var intervalEnd = currentTime.AddMinutes(intervalMinutes);

                    // Check for overlaps
                    bool hasOverlap = existingSchedules.Any(s =>
                        (s.DateStart < intervalEnd && s.DateEnd > currentTime) ||
                        s.DateStart == currentTime ||
                        s.DateEnd == intervalEnd);

                    // An entry that ends exactly at the slot start, or starts exactly at its end,
                    // is not a conflict. The equality clauses also flag entries that share the
                    // slot's start or end, such as a zero-length entry at the slot start, which
                    // the strict test misses.
                    if (!hasOverlap)
                    {
                        // Check daily appointment limit if percentage is 1-100%
                        if (maxAppointmentsPerDayPercent > 0 && maxAppointmentsPerDayPercent <= TicketSummaryMaxLength)
                        {
                            // Calculate total business hours for this day
                            var currentDayLocal = ConvertToTimeZone(currentTime, timeZone);
                            // When the day reports zero or fewer business minutes, the limit check
                            // is skipped and the slot is accepted on the overlap test alone.
                            var businessHoursTimeSpan = GetBusinessHoursForDay(currentDayLocal.DateTime, timeZone, localCalendar);
                            var businessHours = businessHoursTimeSpan.TotalMinutes;

                            if (businessHours > 0)
                            {
                                // Maximum appointment time allowed on this day
                                var maxMinutesForDay = businessHours * maxAppointmentsPerDayPercent / 100.0;

                                // Local-day boundaries expressed in UTC for comparison
                                var startOfDayForCalc = new DateTimeOffset(currentDayLocal.Date, currentDayLocal.Offset);
                                // The day runs from the member's local midnight to the next one,
                                // both in UTC. At a UTC-5 offset, local Tuesday runs from 05:00
                                // UTC Tuesday to 05:00 UTC Wednesday.
                                var dayStartUtc = startOfDayForCalc.UtcDateTime;
                                var dayEndUtc = startOfDayForCalc.AddDays(1).UtcDateTime;

                                // Sum how much of this day the existing schedules already consume
                                var usedMinutesForDay = existingSchedules
                                    .Where(s =>
                                        s.DateStart < dayEndUtc &&
                                        s.DateEnd > dayStartUtc)
                                    .Sum(s =>
                                    {
                                        // Each entry is clipped to the day, so a 23:00 to 01:00
                                        // local entry counts only its 60 minutes before midnight.
                                        // Slots already added to result are not part of this sum.
                                        var overlapStart = s.DateStart < dayStartUtc ? dayStartUtc : s.DateStart;
                                        var overlapEnd = s.DateEnd > dayEndUtc ? dayEndUtc : s.DateEnd;
                                        return (overlapEnd - overlapStart).TotalMinutes;
                                    });

                                // Each candidate reserves capacityBlockMinutes and must fit within the day's percentage budget
                                if (usedMinutesForDay + capacityBlockMinutes > maxMinutesForDay)
                                {
                                    // Example: 540 business minutes at 50% allow 270. With 240
                                    // used, a 30-minute block reaches 270 and passes, while a
                                    // 45-minute block reaches 285 and is skipped. The time
                                    // advances here because continue bypasses the advance at the
                                    // bottom.
                                    currentTime = currentTime.AddMinutes(intervalMinutes);
                                    continue;
                                }
                            }
                        }

                        // Returned slots are one grid interval long and carry only the member
                        // identifier.
                        result.Add(new CwScheduleEntry
                        {
                            DateStart = currentTime,
                            DateEnd = intervalEnd,
                            Member = new() { Identifier = user }
                        });
                    }

                    // Always advance by the slot-grid interval so the search terminates.
                    currentTime = currentTime.AddMinutes(intervalMinutes);
                }

                // An empty search is reported as an error rather than an empty list. The catch
                // below logs it and rethrows the same exception.
                if (!result.Any())
                {
                    throw new InvalidOperationException(
                        $"No free time slots found within {maxDaysToSchedule} days for user {user}");
                }
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error finding next free intervals for user {user}");
                throw;
            }
        }

        /// <summary>
        /// Finds the next <paramref name="count"/> free intervals for a user by walking the user's
        /// schedule in batches of five slots until enough candidates are gathered or the search period
        /// (14 days from the buffered start time) is exhausted.
        /// </summary>
        public async Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervals(string user, int count = 20)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_NEXT_FREE_INTERVALS");
            var result = new List<CwScheduleEntry>();
            try
            {
                var policy = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
                // Missing keys default to a 120-minute buffer and 15-minute slots. A non-numeric
                // setting makes int.Parse throw, and that exception is logged and rethrown by the
                // catch.
                var bufferMinutes = int.Parse(policy[UserSettings.CONNECT_WISE_POLICY_SCHEDULE_BUFFER_MINUTES] ?? "120");
                var intervalMinutes = int.Parse(policy[UserSettings.CONNECT_WISE_POLICY_SCHEDULE_INTERVAL_MINUTES] ?? "15");

                var startTime = DateTimeOffset.UtcNow.AddMinutes(bufferMinutes);
                // startTime has a zero offset, so the business-hours check below reads the weekday
                // and time of day in UTC.
                var currentTime = RoundToNearestInterval(startTime, intervalMinutes);

                if (!await IsWithinBusinessHoursAsync(currentTime))
                {
                    // Outside hours, the start moves to the opening of a working day taken from
                    // the default calendar, at the same offset.
                    currentTime = await GetNextWorkingDayStartAsync(currentTime);
                }

                // The 14 days count from the buffered start, before rounding or the working-day
                // jump.
                var endOfSearchPeriod = startTime.AddDays(14);

                const int batchSize = 5;

                while (result.Count < count && currentTime < endOfSearchPeriod)
                {
                    // Each batch covers five grid intervals, for example 75 minutes with 15-minute
                    // slots, and schedules are fetched for just that range.
                    var batchEnd = currentTime.AddMinutes(intervalMinutes * batchSize);

                    var batchSchedules = await GetSchedules(user, currentTime, batchEnd);

                    var remainingNeeded = count - result.Count;
                    // Requests at most five slots, and fewer when fewer remain, so result never
                    // grows beyond count.
                    var intervals = await FindFreeIntervalsInRangeAsync(
                        user,
                        currentTime,
                        batchEnd,
                        intervalMinutes,
                        Math.Min(batchSize, remainingNeeded),
                        batchSchedules);

                    result.AddRange(intervals);

                    // After finding slots, the search resumes at the end of the last one. When
                    // none were found it moves only one interval, so the next batch overlaps most
                    // of the previous range and fetches its schedules again.
                    currentTime = intervals.Any()
                        ? intervals.Last().DateEnd
                        : currentTime.AddMinutes(intervalMinutes);
                }

                if (!result.Any())
                {
                    // The message repeats the fixed 14-day window used above.
                    throw new InvalidOperationException($"No free time slots found within {14} days for user {user}");
                }
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error finding next free intervals for user {user}");
                throw;
            }
        }

        /// <summary>
        /// Returns the first free slot of intervalMinutes within 14 days of startTime, querying
        /// schedules for one candidate slot at a time. Any entry returned for a slot counts as a
        /// conflict. After a conflict the search jumps to the latest returned end, rounded up onto
        /// the grid, instead of moving one slot. When the window runs out it throws, and the catch
        /// logs and rethrows.
        /// </summary>
        private async Task<CwScheduleEntry> GetNextFreeIntervalAsync(string user, DateTimeOffset startTime, int intervalMinutes)
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_NEXT_SCHEDULE_FREE_INTERVAL");
            try
            {
                var currentTime = startTime;
                var endOfSearchPeriod = startTime.AddDays(14);

                while (currentTime < endOfSearchPeriod)
                {
                    if (!await IsWithinBusinessHoursAsync(currentTime))
                    {
                        currentTime = await GetNextWorkingDayStartAsync(currentTime);
                        continue;
                    }

                    var intervalEnd = currentTime.AddMinutes(intervalMinutes);

                    var schedule = await GetSchedules(user, currentTime, intervalEnd);

                    // If no conflicts found, return this interval
                    if (!schedule.Any())
                    {
                        return new CwScheduleEntry
                        {
                            DateStart = currentTime,
                            DateEnd = intervalEnd,
                            Member = new() { Identifier = user }
                        };
                    }

                    // Move to end of last conflict
                    currentTime = schedule.Max(s => s.DateEnd);

                    // Round up to next interval
                    currentTime = RoundToNearestInterval(currentTime, intervalMinutes);
                }

                throw new InvalidOperationException($"No free time slots found within {14} days for user {user}");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error finding next free interval for user {user} starting from {startTime}");
                throw;
            }
        }

        /// <summary>
        /// Replaces start, end and optionally the name of an entry through patch operations. Times
        /// are sent as UTC text in DateTimeFormat with the invariant culture, so neither the
        /// caller's offset nor the server's culture changes the text. A null or whitespace name
        /// leaves the entry's name as it is.
        /// </summary>
        public async Task MoveSchedule(int id, DateTimeOffset start, DateTimeOffset end, string? name = null)
        {
            var patchOperations = new List<PatchOperation>
            {
                new PatchOperation{
                    Op = "replace",
                    Path = "dateStart",
                    Value = start.UtcDateTime.ToString(DateTimeFormat, global::System.Globalization.CultureInfo.InvariantCulture)
                },
                new PatchOperation{
                    Op = "replace",
                    Path = "dateEnd",
                    Value = end.UtcDateTime.ToString(DateTimeFormat, global::System.Globalization.CultureInfo.InvariantCulture)
                }
            };

            if (!string.IsNullOrWhiteSpace(name))
            {
                patchOperations.Add(new PatchOperation
                {
                    Op = "replace",
                    Path = "name",
                    Value = name
                });
            }

            await _connectwiseApi.PatchScheduleEntriesByIdAsync(id, _clientId, patchOperations);
        }

        /// <summary>
        /// Posts the entry as given under this client's id and returns the entry the API sends
        /// back.
        /// </summary>
        public async Task<ScheduleEntry> AddSchedule(ScheduleEntry schedule)
        {
            return await _connectwiseApi.PostScheduleEntriesAsync(_clientId, schedule);
        }

        /// <summary>
        /// Adds a member as a scheduled resource on a service ticket and returns the id of the
        /// created schedule entry. The request is issued over the raw HTTP client, authenticated
        /// with the member's API credentials.
        /// </summary>
        public async Task<int?> AddTicketResourceAsync(int ticketId, string memberIdentifier)
        {
            // Without a factory no request is attempted.
            if (_httpClientFactory == null)
            {
                throw new InvalidOperationException("HttpClientFactory is not initialized. Use the full constructor of ConnectWiseApiClient.");
            }

            // Each call creates its own client, so the headers added below do not build up across
            // calls.
            using var httpClient = _httpClientFactory.CreateClient();

            // Basic authentication over the UTF-8 text CompanyId+PublicKey:PrivateKey,
            // Base64-encoded.
            httpClient.DefaultRequestHeaders.Add("Authorization",
                $"Basic {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_memberCredentials.CompanyId}+{_memberCredentials.PublicKey}:{_memberCredentials.PrivateKey}"))}");

            httpClient.DefaultRequestHeaders.Add("clientId", _clientId);

            var payload = new
            {
                objectId = ticketId,
                objectType = new { identifier = "S" },
                member = new { identifier = memberIdentifier }
            };

            // With default settings Newtonsoft keeps the anonymous property names as written, so
            // the body carries objectId, objectType.identifier and member.identifier.
            var json = JsonConvert.SerializeObject(payload);
            using var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync($"{_apiUrl}/schedule/entries", content);
            // The body is read before the status check so that a refusal's message can include it.
            var responseContent = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException(
                    $"ConnectWise refused to add {memberIdentifier} as a resource on ticket {ticketId}: " +
                    $"{(int)response.StatusCode} {response.ReasonPhrase}. {responseContent}");
            }

            // Only the id field is read; a response without an id yields null.
            return JsonConvert.DeserializeAnonymousType(responseContent, new { id = (int?)null })?.id;
        }

        public async Task DeleteSchedule(int id)
        {
            await _connectwiseApi.DeleteScheduleEntriesByIdAsync(id, _clientId);
        }

        /// <summary>
        /// Compares the time of day with the default calendar's hours for the weekday of time in
        /// its own offset, with both ends inclusive. When the day ends at 17:30, 17:30 still
        /// counts. Saturday and Sunday are rejected before any fetch. The calendar is fetched on
        /// every call. Any exception, including a null calendar reaching GetStartEndTimes, is
        /// logged and answered with false.
        /// </summary>
        public async Task<bool> IsWithinBusinessHoursAsync(DateTimeOffset time)
        {
            try
            {
                if (time.DayOfWeek == DayOfWeek.Sunday || time.DayOfWeek == DayOfWeek.Saturday)
                    return false;

                var defaultCalendar = await GetScheduleDefaultCalendarAsync();
                var (start, end) = GetStartEndTimes(defaultCalendar!, time.DayOfWeek);
                var timeOfDay = time.TimeOfDay;

                return timeOfDay >= start && timeOfDay <= end;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Moves from start to end in steps of intervalMinutes and collects up to maxCount slots
        /// that are within business hours and do not overlap existingSchedules. It uses the same
        /// overlap rule as the time-zone-aware search. The grid is anchored at start and not
        /// rounded, and a working-day jump that reaches end stops the walk.
        /// </summary>
        private async Task<IEnumerable<CwScheduleEntry>> FindFreeIntervalsInRangeAsync(
            string user,
            DateTimeOffset start,
            DateTimeOffset end,
            int intervalMinutes,
            int maxCount,
            IList<ScheduleEntry> existingSchedules)
        {
            var result = new List<CwScheduleEntry>();
            var currentTime = start;

            while (currentTime < end && result.Count < maxCount)
            {
                // Check if within business hours
                if (!await IsWithinBusinessHoursAsync(currentTime))
                {
                    currentTime = await GetNextWorkingDayStartAsync(currentTime);
                    if (currentTime >= end) break;
                    continue;
                }

                var intervalEnd = currentTime.AddMinutes(intervalMinutes);

                // Check for overlaps with existing schedules
                bool hasOverlap = existingSchedules.Any(s =>
                    (s.DateStart < intervalEnd && s.DateEnd > currentTime) ||
                    s.DateStart == currentTime ||
                    s.DateEnd == intervalEnd);

                if (!hasOverlap)
                {
                    result.Add(new CwScheduleEntry
                    {
                        DateStart = currentTime,
                        DateEnd = intervalEnd,
                        Member = new() { Identifier = user }
                    });
                }

                currentTime = intervalEnd;
            }

            return result;
        }
        /// <summary>
        /// Rounds up to the next multiple of intervalMinutes within the hour, drops seconds and
        /// milliseconds, and keeps the offset. With 15-minute slots, 10:07:30 gives 10:15 and 10:50
        /// gives 11:00. 10:15:00 is returned unchanged, while 10:15:30 gives 10:15:00 because its
        /// minute already lies on the grid. The grid restarts each hour, so 25-minute slots turn
        /// 10:55 into 11:15. A zero interval would divide by zero.
        /// </summary>
        private static DateTimeOffset RoundToNearestInterval(DateTimeOffset time, int intervalMinutes)
        {
            var minutes = time.Minute;
            var roundedMinutes = (minutes + intervalMinutes - 1) / intervalMinutes * intervalMinutes;

            // If we're already at an interval boundary with zero seconds and milliseconds, return as-is
            if (roundedMinutes == minutes && time.Second == 0 && time.Millisecond == 0)
                return time;

            // Round up to next interval
            var rounded = new DateTimeOffset(
                time.Year, time.Month, time.Day,
                time.Hour, 0, 0, 0, // Zero out seconds and milliseconds
                time.Offset
            ).AddMinutes(roundedMinutes);

            if (roundedMinutes >= 60)
            {
                rounded = rounded.AddHours(1).AddMinutes(-60);
            }

            return rounded;
        }

        /// <summary>
        /// Starts from the day after currentTime's date in its own offset and scans up to seven
        /// days, skipping weekends and days whose calendar start is zero. It returns that day's
        /// start at currentTime's offset, so Friday 18:00 with an 08:30 Monday start gives Monday
        /// 08:30. A fetch or lookup error is logged; like an exhausted scan, it then falls back to
        /// 08:30 on the next day.
        /// </summary>
        private async Task<DateTimeOffset> GetNextWorkingDayStartAsync(DateTimeOffset currentTime)
        {
            try
            {
                var nextDay = currentTime.AddDays(1).Date;
                var defaultCalendar = await GetScheduleDefaultCalendarAsync();

                for (int i = 0; i < 7; i++) // Check next 7 days max
                {
                    var checkDate = nextDay.AddDays(i);
                    var dayOfWeek = checkDate.DayOfWeek;

                    if (dayOfWeek == DayOfWeek.Sunday || dayOfWeek == DayOfWeek.Saturday)
                        continue;

                    var (startTime, _) = GetStartEndTimes(defaultCalendar!, dayOfWeek);
                    if (startTime != TimeSpan.Zero)
                    {
                        return new DateTimeOffset(checkDate.Year, checkDate.Month, checkDate.Day,
                            startTime.Hours, startTime.Minutes, startTime.Seconds,
                            currentTime.Offset);
                    }
                }

                // Fallback - should not happen if calendar is properly configured
                return nextDay.AddHours(8.5);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error getting next working day start time");
                return currentTime.AddDays(1).Date.AddHours(8.5); // Fallback to 8:30 AM
            }
        }

        /// <summary>
        /// Fetches calendars for this client with every filter left null. It prefers the one whose
        /// name matches Standard Office Hours under EqualsCI, otherwise takes the first returned,
        /// and gives null when the list is empty.
        /// </summary>
        public async Task<Calendar?> GetScheduleDefaultCalendarAsync()
        {
            var calendars = await _connectwiseApi.GetScheduleCalendarsAsync(
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                _clientId);

            return calendars.FirstOrDefault(c => c.Name.EqualsCI("Standard Office Hours")) ??
                   calendars.FirstOrDefault();
        }

        /// <summary>
        /// Null or empty text gives the default. Text that TimeSpan.TryParse accepts, such as
        /// 08:30:00, is used directly. Other text goes through DateTime.Parse with the current
        /// culture and keeps its time of day, so 8:30 AM becomes 08:30 where that culture accepts
        /// it. Text that fails both returns the default.
        /// </summary>
        private static TimeSpan ParseTimeSpan(string timeString, TimeSpan defaultValue)
        {
            if (string.IsNullOrEmpty(timeString))
                return defaultValue;

            try
            {
                if (TimeSpan.TryParse(timeString, out var result))
                    return result;

                var dateTime = DateTime.Parse(timeString);
                return dateTime.TimeOfDay;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Weekends return zero for both times, which GetNextWorkingDayStartAsync reads as a closed
        /// day. Other days read string properties such as MondayStartTime and MondayEndTime by
        /// reflection. A missing property, a null or non-string value, or unparseable text falls
        /// back to 08:30 and 17:30. A null calendar throws on GetType, and the callers shown catch
        /// that.
        /// </summary>
        private static (TimeSpan start, TimeSpan end) GetStartEndTimes(Calendar calendar, DayOfWeek dayOfWeek)
        {
            var defaultStart = new TimeSpan(8, 30, 0);
            var defaultEnd = new TimeSpan(17, 30, 0);

            if (dayOfWeek == DayOfWeek.Sunday || dayOfWeek == DayOfWeek.Saturday)
                return (TimeSpan.Zero, TimeSpan.Zero);

            // Use reflection to determine the property name for the calendar entries
            var dayName = dayOfWeek.ToString();
            var startPropertyName = $"{dayName}StartTime";
            var endPropertyName = $"{dayName}EndTime";

            // Determine the start time property name (e.g., MondayStartTime)
            var startProperty = calendar.GetType().GetProperty(startPropertyName);
            var endProperty = calendar.GetType().GetProperty(endPropertyName);
            var startValue = startProperty?.GetValue(calendar) as string ?? defaultStart.ToString();
            var endValue = endProperty?.GetValue(calendar) as string ?? defaultEnd.ToString();

            var start = ParseTimeSpan(startValue!, defaultStart);
            var end = ParseTimeSpan(endValue!, defaultEnd);

            return (start, end);
        }

        /// <summary>
        /// Maps a ConnectWise time-zone name to a system time-zone id and moves the value to that
        /// zone's offset at the same instant; any input offset works. An empty or unmapped name, or
        /// an id the host cannot find or load, returns the input unchanged, so callers then work in
        /// the input's own offset.
        /// </summary>
        private static DateTimeOffset ConvertToTimeZone(DateTimeOffset utcTime, string userTimeZone)
        {
            if (string.IsNullOrEmpty(userTimeZone))
            {
                return utcTime;
            }
            var timeZoneMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "England", "GMT Standard Time" },
                    { "Italy", "W. Europe Standard Time" },
                    { "US Central", "Central Standard Time" },
                    { "US Eastern", "Eastern Standard Time" },
                    { "US Mountain", "Mountain Standard Time" },
                    { "US Pacific", "Pacific Standard Time" }
                };
            if (timeZoneMapping.TryGetValue(userTimeZone, out var timeZoneId))
            {
                try
                {
                    var userTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                    return TimeZoneInfo.ConvertTime(utcTime, userTimeZoneInfo);
                }
                catch (TimeZoneNotFoundException)
                {
                    // Proceed with utcTime
                }
                catch (InvalidTimeZoneException)
                {
                    // Proceed with utcTime
                }
            }
            return utcTime;
        }

        /// <summary>
        /// Returns the mapped system id without checking that the host has it, and Eastern Standard
        /// Time for any unmapped name. A null name throws from TryGetValue.
        /// </summary>
        private string ConvertConnectwiseTimeZoneToCommonTimeZone(string userTimeZone)
        {
            var timeZoneMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "England", "GMT Standard Time" },
                    { "Italy", "W. Europe Standard Time" },
                    { "US Central", "Central Standard Time" },
                    { "US Eastern", "Eastern Standard Time" },
                    { "US Mountain", "Mountain Standard Time" },
                    { "US Pacific", "Pacific Standard Time" }
                };
            if (timeZoneMapping.TryGetValue(userTimeZone, out var timeZoneId))
            {
                try
                {
                    return timeZoneId;
                }
                catch (TimeZoneNotFoundException)
                {
                    throw;
                }
                catch (InvalidTimeZoneException)
                {
                    throw;
                }
            }
            return "Eastern Standard Time";
        }
        /// <summary>
        /// Converts the provided time to the specified time zone and checks whether it falls within the business hours.
        /// Be wary of passing in a consistent business hour calendar; converting the time to the specified time zone may result in a different calendar day being used.
        /// This can lead to inconsistent behavior if the time zone offset changes the calendar day.
        /// </summary>
        private bool IsWithinBusinessHours(DateTimeOffset time, string timeZone, Calendar? calendar = null)
        {
            try
            {
                // The weekend test and the calendar row use the weekday of time in its own offset,
                // while the compared time of day comes after conversion to the given zone. Both
                // ends of the range are inclusive.
                if (time.DayOfWeek == DayOfWeek.Sunday || time.DayOfWeek == DayOfWeek.Saturday)
                    return false;
                if (calendar == null)
                {
                    // With no calendar passed, the default calendar is fetched on each call and
                    // waited for synchronously, which blocks the calling thread.
                    calendar = GetScheduleDefaultCalendarAsync().GetAwaiter().GetResult();
                }
                var (start, end) = GetStartEndTimes(calendar!, time.DayOfWeek);
                var userTime = ConvertToTimeZone(time, timeZone);
                var timeOfDay = userTime.TimeOfDay;
                return timeOfDay >= start && timeOfDay <= end;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing calendar, is logged and treated as outside
                // business hours.
                _taskManager.WriteError(ex);
                return false;
            }
        }
    }
}
