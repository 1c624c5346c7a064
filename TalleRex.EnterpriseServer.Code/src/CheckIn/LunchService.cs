/*
 * Manages lunch reservations for check-in. It works out which lunch slots an employee can book
 * from their Lunch-type scheduling groups, and stores each reserve as a ConnectWise schedule entry
 * of a configured type. It also checks a lunch check-in point against the reserve. Every public
 * path first resolves the account through _checkInSecurity and maps it to a ConnectWise member,
 * whose groups supply the window, step and duration. Capacity is judged from dictionaries keyed by
 * group, which hold other members' reserves or lunch points and are read by the LunchCanBeReserved
 * and OverlappedLunches extensions. Adding a reserve runs the checks first, then deletes the day's
 * reserves, then creates the new entry, and restores the old ones if creation throws.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.SchedulingGroups;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public class LunchService : ILunchService
{
    /// <summary>
    /// Lunch length used when no Lunch scheduling group sets LunchDurationInMinutes;
    /// GetLunchDurationMinutes and GetAvailableLunchReserves both fall back to it.
    /// </summary>
    private const int DEFAULT_LUNCH_DURATION_MINUTES = 60;
    /// <summary>
    /// Serves two purposes: the default step between offered slots, and the tolerance for a late
    /// lunch check-in in CheckLunchRules.
    /// </summary>
    private const int LUNCH_WINDOW_MINUTES = 15;
    /// <summary>
    /// One cache entry holds the schedule type id for every caller of this cache. It is filled from
    /// the settings of whichever user triggers the first read.
    /// </summary>
    private const string CACHE_KEY_LUNCH_SCHEDULE_TYPE_ID = "LUNCH_SCHEDULE_TYPE_ID";

    private readonly IDbContextFactory _dbContext;
    private readonly ICheckInSecurity _checkInSecurity;
    private readonly IUserController _userController;
    private readonly IConnectWiseController _connectWiseController;
    private readonly Tasks.ITaskManager _taskManager;
    private readonly ISchedulingGroupsController _schedulingGroupsController;
    private readonly IMemoryCache _memoryCache;
    private readonly SecurityContext _securityContext;

    public LunchService(
        IDbContextFactory dbContext,
        ICheckInSecurity checkInSecurity,
        IUserController userController,
        IConnectWiseController connectWiseController,
        ISchedulingGroupsController schedulingGroupsController,
        IMemoryCache memoryCache,
        SecurityContext securityContext,
        Tasks.ITaskManager taskManager)
    {
        _dbContext = dbContext;
        _checkInSecurity = checkInSecurity;
        _userController = userController;
        _connectWiseController = connectWiseController;
        _taskManager = taskManager;
        _securityContext = securityContext;
        _schedulingGroupsController = schedulingGroupsController;
        _memoryCache = memoryCache;
    }

    /// <summary>
    /// Returns the account's lunch schedule entries for the day of day. It returns an empty list
    /// rather than throwing when no ConnectWise member matches. Errors are passed to WriteError and
    /// whatever that returns is thrown.
    /// </summary>
    public async Task<List<LunchReserve>> GetLunchReserves(int? accountId, DateTime day)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(GetLunchReserves), _securityContext.User?.Identity?.Name);
        try
        {
            var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);

            var employee = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountIdSecurely);
            if (employee == null)
            {
                _taskManager.Write($"Can't find system member for user id {accountIdSecurely}");
                return new List<LunchReserve>();
            }

            return await GetLunchReservesInternal(employee.Identifier!, day);
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// Builds the list of candidate lunch slots for a day. When the member has Lunch groups, it
    /// takes the earliest start, the latest end, the smallest step and the largest duration across
    /// them. For example, group A (11:30–14:00, step 30, 45 min) and group B (12:00–15:00, step 15,
    /// 60 min) give 11:30–15:00 in 15-minute steps, with 60-minute slots.
    /// </summary>
    public async Task<List<LunchReserve>> GetAvailableLunchReserves(int? accountId, DateTime day)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(GetAvailableLunchReserves), _securityContext.User.Identity?.Name);
        try
        {
            var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
            // Only Hour and Minute of these two values are read below; the year-1 date part is
            // replaced by the requested day.
            var startLunchPolicy = new DateTime(1, 1, 1, 11, 00, 00);
            var endLunchPolicy = new DateTime(1, 1, 1, 16, 30, 00);
            var lunchInterval = LUNCH_WINDOW_MINUTES;
            var lunchDuration = DEFAULT_LUNCH_DURATION_MINUTES;

            var employee = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountIdSecurely);

            if (employee?.Identifier != null)
            {
                var schedulingGroups = await _schedulingGroupsController.GetSchedulingGroupsByMember(
                    employee.Identifier, SchedulingGroupSettingsType.Lunch);

                var startTimes = schedulingGroups
                    .Where(g => g.LunchRangeStartTime.HasValue)
                    .Select(g => g.LunchRangeStartTime!.Value)
                    .ToList();

                var endTimes = schedulingGroups
                    .Where(g => g.LunchRangeEndTime.HasValue)
                    .Select(g => g.LunchRangeEndTime!.Value)
                    .ToList();

                var intervals = schedulingGroups
                    .Where(g => g.LunchIntervalInMinutes.HasValue)
                    .Select(g => g.LunchIntervalInMinutes!.Value)
                    .ToList();

                var durations = schedulingGroups
                    .Where(g => g.LunchDurationInMinutes.HasValue)
                    .Select(g => g.LunchDurationInMinutes!.Value)
                    .ToList();

                if (startTimes.Count > 0)
                {
                    startLunchPolicy = startTimes.Min();
                }
                if (endTimes.Count > 0)
                {
                    endLunchPolicy = endTimes.Max();
                }
                if (intervals.Count > 0)
                {
                    lunchInterval = intervals.Min();
                }
                if (durations.Count > 0)
                {
                    lunchDuration = durations.Max();
                }
            }

            // The offset is the machine's current UTC offset, not one looked up for the requested
            // day. Seconds are always zero, so slot starts land on whole minutes.
            var startDate = new DateTimeOffset(day.Year, day.Month, day.Day, startLunchPolicy.Hour, startLunchPolicy.Minute, 0, DateTimeOffset.Now.Offset);
            var endDate = new DateTimeOffset(day.Year, day.Month, day.Day, endLunchPolicy.Hour, endLunchPolicy.Minute, 0, DateTimeOffset.Now.Offset);
            var interval = new TimeSpan(0, lunchInterval, 0);

            // If a lunch point already exists that day, every slot is unavailable anyway. In that
            // case other members' reserves are not fetched and an empty dictionary is used
            // instead.
            var lunchPoint = await GetLunch(accountIdSecurely, day, null);
            var occupiedReserves = lunchPoint != null
                ? new Dictionary<SchedulingGroupExt, List<LunchReserve>>()
                : await GetOccupiedLunchReserves(accountIdSecurely, day);

            _taskManager.Write($"startDate {startDate}, endDate {endDate}, interval {interval}, " +
                               $"startLunchPolicy {startLunchPolicy}, endLunchPolicy {endLunchPolicy}, lunchInterval {lunchInterval}, " +
                               $"lunchPoint {lunchPoint?.Date}, " +
                               $"occupiedReserves: {string.Join(", ", occupiedReserves.SelectMany(o => o.Value).Select(r => r.StartDate))}.");

            var result = new List<LunchReserve>();
            var start = startDate;
            // The end is inclusive, so a slot may start exactly at the window end and run past it
            // by the duration. With the defaults, 11:00 to 16:30 in 15-minute steps yields 23
            // starts.
            while (start <= endDate)
            {
                // A slot that began less than one step ago is still offered. For example, at 12:10
                // with a step of 15 the cutoff is 11:55, so 11:45 is dropped and 12:00 is kept.
                if (!(start < DateTimeOffset.Now.AddMinutes(-lunchInterval)))
                {
                    var lunchReserve = new LunchReserve
                    {
                        StartDate = start,
                        EndDate = start.AddMinutes(lunchDuration),
                        IsAvailable = lunchPoint == null && occupiedReserves.LunchCanBeReserved(start, start.AddMinutes(lunchDuration))
                    };
                    _taskManager.Write($"lunchReserve {lunchReserve.StartDate}, {lunchReserve.IsAvailable}");
                    result.Add(lunchReserve);
                }
                start += interval;
            }

            _taskManager.Write($"reserves {result.Count}");
            return result;
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// Normal entry point; forceAdd is false.
    /// </summary>
    public async Task<LunchReserve> AddLunchReserve(int? accountId, DateTimeOffset lunchStart)
    {
        return await AddLunchReserve(accountId, lunchStart, false);
    }

    /// <summary>
    /// Every check runs before anything is deleted, so a rejected request leaves the employee's
    /// existing reserves untouched.
    /// </summary>
    public async Task<LunchReserve> AddLunchReserve(int? accountId, DateTimeOffset lunchStart, bool forceAdd)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(AddLunchReserve), _securityContext.User.Identity?.Name);
        _taskManager.Write($"lunchStart {lunchStart.ToLocalString()}, forceAdd {forceAdd}");

        // Validate security
        var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
        
        // Get employee
        var employee = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountIdSecurely);
        // Unlike the read paths, a missing member is an error here, because a schedule entry
        // cannot be created without a member identifier.
        if (employee == null)
        {
            throw new InvalidOperationException($"Can't find system member for user id {accountIdSecurely} to AddLunchReserve");
        }
        
        // Get duration from scheduling groups
        var duration = await GetLunchDurationMinutes(employee.Identifier!);
        // Uses the same largest-group-duration rule as GetAvailableLunchReserves, so this end
        // matches the EndDate of the slot that was offered.
        var lunchEnd = lunchStart.AddMinutes(duration);
        
        // Validation
        await MakeSureLunchReserveCorrect(accountIdSecurely, lunchStart, lunchEnd);
        
        // Log forceAdd if enabled
        if (forceAdd)
        {
            // forceAdd only changes the flag passed to AddSchedule; the validation above has
            // already run either way.
            _taskManager.Write("forceAdd=true: bypassing ConnectWise calendar overlap only; group capacity/window still enforced");
        }
        
        // Delete existing reserves, keeping them so they can be restored if the new one can't be created
        var existingReserves = await DeleteLunchReservesInternal(accountId, lunchStart.LocalDateTime);
        
        // The local function captures employee, so restored entries go to the same member. Each
        // call looks up the type id again, which is normally served from the memory cache.
        CwScheduleEntry LunchSchedule(DateTimeOffset start, DateTimeOffset end, double hours) => new CwScheduleEntry
        {
            Name = "Lunch",
            DateStart = start,
            DateEnd = end,
            Type = new CwScheduleTypeReference
            {
                Identifier = GetLunchScheduleTypeId()
            },
            Member = new ConnectWiseMemberReference
            {
                Identifier = employee.Identifier
            },
            Hours = hours
        };

        try
        {
            // Create schedule in ConnectWise
            var res = await _connectWiseController.AddSchedule(LunchSchedule(lunchStart, lunchEnd, duration / 60d), forceAdd);

            return res.ToLunchReserve();
        }
        catch
        {
            // Restore the reserves that existed before this attempt
            foreach (var r in existingReserves)
            {
                // Restores always pass forceAdd true, and the hours are recomputed from each old
                // span, e.g. 12:00–12:45 gives 0.75. An exception thrown by a restore call leaves
                // this catch in place of the original one.
                await _connectWiseController.AddSchedule(LunchSchedule(r.StartDate, r.EndDate, (r.EndDate - r.StartDate).TotalHours), true);
            }
            // A bare throw keeps the original stack trace of the AddSchedule failure.
            throw;
        }
    }

    public async Task DeleteLunchReserves(int? accountId, DateTime day)
    {
        // The list of deleted reserves is discarded on this public path; only AddLunchReserve uses
        // it for rollback.
        await DeleteLunchReservesInternal(accountId, day);
    }

    /// <summary>Deletes the day's reserves and returns the ones it deleted.</summary>
    private async Task<List<LunchReserve>> DeleteLunchReservesInternal(int? accountId, DateTime day)
    {
        using var task = _taskManager.StartTask("CHECK_IN", "RemoveLunchReserves", _securityContext.User.Identity?.Name);
        try
        {
            var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
            // Despite the variable's name, this holds the member object; its Identifier is what is
            // queried.
            var employeeIdentifier = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountIdSecurely);
            if (employeeIdentifier == null)
            {
                _taskManager.Write($"Can't find system member for user id {accountIdSecurely}");
                return new List<LunchReserve>();
            }

            var reserves = await GetLunchReservesInternal(employeeIdentifier.Identifier!, day);
            foreach (var r in reserves)
            {
                _taskManager.Write($"Deleting Reserve with Start Date {r.StartDate.ToLocalString()}, End Date {r.EndDate.ToLocalString()}, Id {r.Id}.");
                // Deletions run one at a time in the order ConnectWise returned the reserves.
                await _connectWiseController.DeleteSchedule(r.Id);
            }

            return reserves;
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// Gate for a lunch check-in point; all other point types pass unchecked. In order, the checks
    /// are: one lunch per day, whether a reservation is needed, a reserve exists, the arrival
    /// window, and group capacity. Each failure is an InvalidOperationException routed through
    /// WriteError.
    /// </summary>
    public async Task CheckLunchRules(Base.CheckIn.TimeEntryPoint point, int accountId)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(CheckLunchRules), _securityContext.User.Identity?.Name);

        try
        {
            if (point.Type != Base.CheckIn.TimeEntryPointType.Lunch)
            {
                return;
            }
        
            // Check has she/he got lunch this day?
            var hasLunch = await GetLunch(accountId, point.Date.LocalDateTime, point.Id);
            if (hasLunch != null)
            {
                throw new InvalidOperationException("Can't Check In Lunch because you've had lunch this day at " + hasLunch.Date.ToLocalString());
            }
        
            // Check that reservation is required
            if (!await IsReservationRequired(accountId, point))
            {
                _taskManager.Write($"Lunch Reservation isn't required for point {point.Id} because it's manual editing of Lunch.");
                return;
            }
        
            // Get reserved lunch
            var reservedLunch = (await GetLunchReserves(accountId, point.Date.LocalDateTime)).FirstOrDefault();
            if (reservedLunch == null)
            {
                throw new InvalidOperationException("Your Check In doesn't have Reserved Time for Lunch");
            }

            // Check the lunch isn't earlier than reserved time
            if (point.Date < reservedLunch.StartDate)
            {
                throw new InvalidOperationException("You can't Check In for lunch before " + reservedLunch.StartDate.ToLocalString() + " (Reserve Lunch Start Time). Right now is " + DateTimeOffset.Now.ToLocalString());
            }

            // Check the lunch isn't later than reserved time + (15 min)
            var timeDifference = point.Date - reservedLunch.StartDate;
            // The comparison is strict. With a 12:00 reserve, a check-in at 12:15 passes and one
            // at 12:16 fails; anything before 12:00 was rejected just above.
            if (timeDifference.TotalMinutes > LUNCH_WINDOW_MINUTES)
            {
                throw new InvalidOperationException($"Lunch Reservation Time was missed, you had to Check In within {LUNCH_WINDOW_MINUTES} minutes after Reserve Lunch Time ({reservedLunch.StartDate.ToLocalString()}). Right now is {DateTimeOffset.Now.ToLocalString()}");
            }

            // Check there isn't more than allowed people in Lunch
            var occupiedLunches = await GetOccupiedLunches(accountId, point.Date.LocalDateTime);
            var overlappedLunch = occupiedLunches.OverlappedLunches(point.Date);
            // The null-conditional check treats a null result the same as an empty one.
            if (overlappedLunch?.Count > 0)
            {
                var employee = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountId);
                // The duration only formats the slot ranges in the error message; it does not
                // affect whether the check fails.
                var durationMinutes = employee?.Identifier != null
                    ? await GetLunchDurationMinutes(employee.Identifier)
                    : DEFAULT_LUNCH_DURATION_MINUTES;
                var slotRange = string.Join(", ",
                    overlappedLunch.Select(l => l.Date.ToLocalString() + " - " + l.Date.AddMinutes(durationMinutes).ToLocalString()));
                throw new InvalidOperationException($"Sorry, you can't Check In to Lunch because all Lunch Slots for your Group were used by other users: {slotRange}. Please reserve another time for lunch.");
            }
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e, "");
        }
    }

    /// <summary>
    /// Public wrapper that resolves the account through check-in security before the database
    /// lookup.
    /// </summary>
    public async Task<Base.CheckIn.TimeEntryPoint> GetLunch(int? accountId, DateTime day, int? excludePointId)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(GetLunch), _securityContext.User.Identity?.Name);
        try
        {
            var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
            return await GetLunchInternal(accountIdSecurely, day, excludePointId);
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e, "");
        }
    }

    private async Task<Base.CheckIn.TimeEntryPoint> GetLunchInternal(int accountId, DateTime day, int? excludePointId)
    {
        // The range excludes dayStart itself and includes dayEnd, matching the comparisons in the
        // query below.
        var dayStart = day.GetDayStart();
        var dayEnd = day.GetDayEnd();
        
        var ctx = _dbContext.Create();
        
        // No ordering is applied, so when several lunch points match, any one of them may be
        // returned.
        var lunchPointEntity = await ctx.TimeEntryPoints.FirstOrDefaultAsync(p => 
            p.Type == (int)Base.CheckIn.TimeEntryPointType.Lunch &&
            p.TimeEntry.AccountId == accountId && 
            p.Id != excludePointId &&
            p.Date > dayStart &&
            p.Date <= dayEnd);

        return lunchPointEntity == null ? null : lunchPointEntity.ToTimeEntryPoint();
    }

    /// <summary>
    /// Null handling works as follows. If both dates are null, the call passes. If only the end is
    /// set, it also passes: the lifted comparison with a null start is false, so the method then
    /// returns early. A start without an end throws.
    /// </summary>
    public async Task MakeSureLunchReserveCorrect(int accountId, DateTimeOffset? startDate, DateTimeOffset? endDate)
    {
        // Make sure lunch end date is set if start date is set
        if (startDate.HasValue && !endDate.HasValue)
        {
            throw new InvalidOperationException("LunchEndDate can't be null if LunchStartDate is set (" + startDate.ToLocalString() + ")");
        }
        
        // Make sure that end date is later then start date
        if (endDate is not null && endDate <= startDate)
        {
            throw new InvalidOperationException($"LunchStartDate ({startDate.ToLocalString()}) should be less than LunchEndDate ({endDate.ToLocalString()})");
        }
        
        // StartDate/EndDate are needed for further validations
        if (!startDate.HasValue)
        {
            return;
        }

        // Make sure LunchStartDate is from the list of available intervals
        var reserves = await GetAvailableLunchReserves(accountId, startDate.Value.LocalDateTime);
        // Only membership in the slot list is tested here; IsAvailable is not consulted, because
        // capacity is checked separately below. DateTimeOffset equality compares instants, so the
        // same moment in a different offset still matches. A start more than one step in the past
        // is no longer in the list and fails here.
        if (reserves.All(a => a.StartDate != startDate))
        {
            throw new InvalidOperationException(
                $"Lunch Reservation StartDate ({startDate.ToLocalString()}) isn't in the list of available intervals '{string.Join(", ", reserves.Select(a => a.StartDate.ToLocalString()))}'");
        }

        // As there can be several lunch reserves per one day, we need to calculate if at the time lots aren't used by other
        var occupiedLunch = await GetOccupiedLunchReserves(accountId, startDate.Value);
        // endDate.Value is safe here, because the first check threw if startDate was set and
        // endDate was not.
        if (!occupiedLunch.LunchCanBeReserved(startDate.Value, endDate.Value))
        {
            throw new InvalidOperationException(
                $"Please refresh the page and select another time. Lunch {startDate.ToLocalString()} - {endDate.ToLocalString()} can not be reserved, because all allowed slots are used by other users at this time.");
        }
    }

    private async Task<List<LunchReserve>> GetLunchReservesInternal(string identifier, DateTime day)
    {
        var dayStart = day.GetDayStart();
        var dayEnd = day.GetDayEnd();

        // Throws if the schedule type id setting is empty, so every read of reserves depends on
        // that setting.
        var scheduleTypeId = GetLunchScheduleTypeId();
        return (await _connectWiseController.GetSchedulesByType(
            identifier,
            scheduleTypeId,
            dayStart,
            dayEnd)).ToList(s => s.ToLunchReserve());
    }

    /// <summary>
    /// A reservation is required only for a point that nobody edited and that belongs to the
    /// account's latest check-in time entry. Other points skip the reserve and window checks.
    /// </summary>
    private async Task<bool> IsReservationRequired(int? customAccountId, Base.CheckIn.TimeEntryPoint point)
    {
        // Unlike the other tasks, this one is tagged with the account id rather than the current
        // user's name.
        using var task = _taskManager.StartTask("CHECK_IN", nameof(IsReservationRequired), customAccountId);

        try
        {
            _taskManager.Write($"requiredAccountId {customAccountId}, EditorId {point.EditorId}, timeEntryId {point.TimeEntryId}");
        
            // Editor might be not thet same as acctount if Lunch was modified manually
            if (point.EditorId is > 0)
            {
                return false;
            }

            var accountId = await _checkInSecurity.GetAccountIdSecurely(customAccountId);
            await using var ctx = _dbContext.Create();
            // Fetch last CheckIn/CheckOut
            var lastCheckIn = await ctx.TimeEntries.Where(t => t.AccountId == accountId && t.Type == 0).OrderBy(t => t.StartDate).LastOrDefaultAsync();
            _taskManager.Write($"Latest CheckIn {lastCheckIn?.StartDate.ToLocalString()} (Id {lastCheckIn?.Id})");
            return point.TimeEntryId == lastCheckIn?.Id;
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e,  "");
        }
    }

    /// <summary>
    /// Maps each of the employee's Lunch groups to the reserves held by the other members of that
    /// group on that local day. Every group gets an entry even when it is empty. A member who
    /// shares two groups with the employee is queried once per group.
    /// </summary>
    private async Task<Dictionary<SchedulingGroupExt, List<LunchReserve>>> GetOccupiedLunchReserves(int accountId, DateTimeOffset day)
    {
        var result = new Dictionary<SchedulingGroupExt, List<LunchReserve>>();
        
        // Get employee
        var employee = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountId);
        if (employee?.Identifier == null)
        {
            return result; 
        }

        // Get scheduling groups
        var schedulingGroups = await _schedulingGroupsController.GetSchedulingGroupsByMember(employee.Identifier!, SchedulingGroupSettingsType.Lunch);
        foreach (var group in schedulingGroups)
        {
            result.Add(group, []);

            // Fetch Lunch Reserves, they will be grouped by scheduling groups
            foreach (var member in group.SchedulingGroupMembers)
            {
                // The employee's own reserves are left out, so they never count against capacity
                // when the employee rebooks.
                if (member.ConnectWiseMemberId != employee.Identifier)
                {
                    var schedules = await GetLunchReservesInternal(member.ConnectWiseMemberId, day.LocalDateTime);
                    if (schedules?.Count > 0)
                    {
                        result[group].AddRange(schedules);
                    }
                }
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// Same shape as GetOccupiedLunchReserves, but it collects checked-in lunch points from the
    /// database instead of ConnectWise reserves. This needs each member's account id.
    /// </summary>
    private async Task<Dictionary<SchedulingGroupExt, List<Base.CheckIn.TimeEntryPoint>>> GetOccupiedLunches(int accountId, DateTimeOffset day)
    {
        var result = new Dictionary<SchedulingGroupExt, List<Base.CheckIn.TimeEntryPoint>>();
        
        // Get employee
        var employee = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountId);
        if (employee?.Identifier == null)
        {
            return result; 
        }

        // Get scheduling groups
        var schedulingGroups = await _schedulingGroupsController.GetSchedulingGroupsByMember(employee.Identifier!, SchedulingGroupSettingsType.Lunch);
        foreach (var group in schedulingGroups)
        {
            result.Add(group, []);

            // Fetch Lunch Points, they will be grouped by scheduling groups
            foreach (var member in group.SchedulingGroupMembers)
            {
                if (member.ConnectWiseMemberId != employee.Identifier)
                {
                    var memberAccountId = await _connectWiseController.GetAccountIdBySystemMember(member.ConnectWiseMemberId!);
                    // Members with no linked account are skipped, so they never count as occupying
                    // a slot.
                    if (memberAccountId != null)
                    {
                        var lunchPoint = await GetLunchInternal(memberAccountId.Value, day.LocalDateTime, null);
                        if (lunchPoint != null)
                        {
                            result[group].Add(lunchPoint);
                        }
                    }
                }
            }
        }
        
        return result;
    }

    /// <summary>
    /// Returns the largest LunchDurationInMinutes among the member's Lunch groups, or 60 when no
    /// group sets one. Groups (30, 45) give 45.
    /// </summary>
    private async Task<int> GetLunchDurationMinutes(string memberIdentifier)
    {
        var groups = await _schedulingGroupsController.GetSchedulingGroupsByMember(
            memberIdentifier, SchedulingGroupSettingsType.Lunch);

        var durations = groups
            .Where(g => g.LunchDurationInMinutes.HasValue)
            .Select(g => g.LunchDurationInMinutes!.Value)
            .ToList();

        return durations.Count > 0 ? durations.Max() : DEFAULT_LUNCH_DURATION_MINUTES;
    }

    public string GetLunchScheduleTypeId()
    {
        // The value is cached for 60 minutes from creation whether or not it is empty. An unset
        // setting therefore keeps throwing until the entry expires, even after the setting is
        // saved.
        var lunchScheduleTypeId = _memoryCache.GetOrCreate(CACHE_KEY_LUNCH_SCHEDULE_TYPE_ID, cache =>
        {
            cache.SetAbsoluteExpiration(TimeSpan.FromMinutes(60));
            var userSettings = _userController.GetUserSettings(1, _securityContext.User.UserId, UserSettings.CHECK_IN_POLICY);
            return userSettings[UserSettings.CHECK_IN_POLICY_LUNCH_SCHEDULE_TYPE];
        });

        if (string.IsNullOrEmpty(lunchScheduleTypeId))
        {
            throw new InvalidOperationException($"Please set Lunch Schedule Type Id setting in Check In Policy");
        }

        return lunchScheduleTypeId;
    }
}
