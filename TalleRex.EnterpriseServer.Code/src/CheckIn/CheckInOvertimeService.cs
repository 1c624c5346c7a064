/*
 * Detects weekly overtime for hourly employees at check-in and check-out and turns the result into
 * approval requests. When the 40-hour line is crossed partway through a session, it splits that
 * session into a normal part and an overtime part. The two public handlers load the time entry,
 * build the work-week window from the current user's check-in policy, total the employee's counted
 * hours in that window, and pick one path based on pending requests and any approved overtime
 * check-in. Each helper that reads data creates its own database context, so changes saved in one
 * context are not tracked by another. The lookup helpers catch and log their own errors and return
 * zero hours or false, so a failed lookup reads as "no overtime".
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// Holds only injected services. Its one shared state is the memory cache of user log labels,
    /// so no per-call data is kept on the instance between calls.
    /// </summary>
    public class CheckInOvertimeService : ICheckInOvertimeService
    {
        /// <summary>
        /// Used only by GetUserLogLabel, which stores one label per user id for 15 minutes.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private readonly IDbContextFactory _dbContext;
        /// <summary>
        /// Supplies the effective user whose check-in policy defines the work week. That user is
        /// not necessarily the employee whose hours are counted.
        /// </summary>
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// Every method opens a task under "CHECK_IN" and reports progress and errors through Write
        /// and WriteError.
        /// </summary>
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Creates regular and overtime approval requests for time entry points. An overtime
        /// request must be sent separately, using the id returned when it was created.
        /// </summary>
        private readonly ICheckInApprovalService _checkInApprovalService;
        private readonly IUserController _userController;

        public CheckInOvertimeService(IMemoryCache memoryCache, IDbContextFactory dbContext, SecurityContext securityContext, ITaskManager taskManager, ICheckInApprovalService checkInApprovalService, IUserController userController)
        {
            _memoryCache = memoryCache;
            _dbContext = dbContext;
            _securityContext = securityContext;
            _taskManager = taskManager;
            _checkInApprovalService = checkInApprovalService;
            _userController = userController;
        }

        /// <summary>
        /// Runs after a check-out and chooses among these paths in order: an approved overtime
        /// check-in is active; a pending change request exists on a check-in point; pending
        /// requests plus overtime; pending requests only; overtime only. If none applies, nothing
        /// is created.
        /// </summary>
        public async Task HandlePendingApprovalAndOvertimeRequests(int timeEntryId, int checkOutPointId, DateTimeOffset date)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "HandlePendingApprovalAndOvertimeRequests");

            await using var db = _dbContext.Create();

            // Account is loaded because its PeerId is what links the time entry to a user.
            var timeEntry = await db.TimeEntries
                .Include(x => x.Account)
                .FirstOrDefaultAsync(x => x.Id == timeEntryId);

            if (timeEntry is null)
            {
                _taskManager.Write($"Time entry {timeEntryId} not found");
                return;
            }

            var userId = timeEntry.Account?.PeerId;

            // An entry with no account or no PeerId ends here, before any request is created.
            if (userId is null)
            {
                _taskManager.Write($"Time entry {timeEntryId} has no linked user (Account.PeerId is null)");
                return;
            }

            var userLabel = GetUserLogLabel(userId.Value);

            _taskManager.Write($"Handling pending approval and overtime requests for user {userLabel}, time entry {timeEntryId}, check-out point {checkOutPointId} on {date:yyyy-MM-dd HH:mm}");

            // Example: policy Monday 00:00 and date Wednesday 14:00 give a window from Monday
            // 00:00 to Sunday 00:00, because the end is exactly six days after the start.
            var (workWeekStartsOn, workWeekStartTime) = GetWorkWeekSettings();
            var workWeekStart = GetCurrentWorkWeekStart(date, workWeekStartsOn, workWeekStartTime);
            var workWeekEnd = workWeekStart.AddDays(6);

            // Overtime is computed before any branch is chosen, and it includes any still-open
            // session. The first two branches use only its HasOvertime flag.
            var overtimeInfo = await CheckOvertimeOnCheckOut(userId.Value, checkOutPointId, date);

            var hasActiveApprovedOvertimeCheckIn = await HasActiveApprovedOvertimeCheckIn(timeEntryId);

            // Each branch below returns, so only one kind of request is produced per check-out.
            if (hasActiveApprovedOvertimeCheckIn)
            {
                _taskManager.Write("Found active approved overtime check-in - creating simple approval request for check-out");

                // The point is found in this method's own context, and its comment is saved before
                // the approval service is called.
                var checkOutPoint = await db.TimeEntryPoints.FindAsync(checkOutPointId);
                if (checkOutPoint != null)
                {
                    checkOutPoint.Comment = "Overtime check-out";
                    await db.SaveChangesAsync();
                }

                // Inside an approved overtime session the check-out is never split. It gets an
                // overtime request (created and sent) if weekly overtime exists, and a plain
                // approval request otherwise.
                if (overtimeInfo.HasOvertime)
                {
                    var overtimeApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(
                        checkOutPointId,
                        workWeekStart.DateTime,
                        workWeekEnd.DateTime
                    );
                    await _checkInApprovalService.SendOvertimeApprovalRequestAsync(overtimeApprovalRequestId);
                }
                else
                {
                    await _checkInApprovalService.CreateApprovalRequestAsync(checkOutPointId);
                }

                _taskManager.Write("Created approval request for overtime check-out (active overtime session)");
                return;
            }

            // Collects the pending approval requests on any point of this time entry. The list
            // drives both the change-request check and the pending branches further down.
            var existingCheckInPoints = db.CheckInApprovalRequests
                .Include(x => x.TimeEntryPoint)
                .Where(x => x.Status == nameof(CheckInRequestStatus.Pending))
                .Where(x => x.TimeEntryPoint.TimeEntryId == timeEntryId)
                .ToList();

            // A pending change request on a check-in point means an overtime check-in still awaits
            // a decision. The check-out is then marked and sent as overtime as-is, without
            // splitting.
            if (existingCheckInPoints.Any(x => x.RequestType == (int)CheckInApprovalRequestType.ChangeRequest && x.TimeEntryPoint.Type == (int)TimeEntryPointType.CheckIn))
            {
                _taskManager.Write("Found pending overtime check-in - creating overtime check-out without splitting session");

                var checkOutPoint = await db.TimeEntryPoints.FindAsync(checkOutPointId);
                if (checkOutPoint != null)
                {
                    checkOutPoint.Comment = "Overtime check-out";
                    await db.SaveChangesAsync();
                }

                var overtimeApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(
                    checkOutPointId,
                    workWeekStart.DateTime,
                    workWeekEnd.DateTime
                );
                await _checkInApprovalService.SendOvertimeApprovalRequestAsync(overtimeApprovalRequestId);

                _taskManager.Write("Created overtime approval request for check-out (pending overtime check-in exists)");
                return;
            }

            // Any pending request counts here, whatever its type or point type, since change
            // requests on check-ins were handled above.
            var hasAnyPendingRequests = existingCheckInPoints.Any();

            if (hasAnyPendingRequests && overtimeInfo.HasOvertime)
            {
                // Pending requests with overtime: the helper decides whether to split the session
                // or treat all of it as overtime.
                await HandlePendingApprovalWithOvertime(checkOutPointId, overtimeInfo, timeEntryId, date, workWeekStart.DateTime, workWeekEnd.DateTime);
                _taskManager.Write($"Handled pending approval with overtime: {overtimeInfo.OvertimeHours.TotalHours:F2}h overtime");
            }
            else if (hasAnyPendingRequests)
            {
                await _checkInApprovalService.CreateApprovalRequestAsync(checkOutPointId);
                _taskManager.Write("Approval request created for checkout due to pending check-in. No overtime detected.");
            }
            else if (overtimeInfo.HasOvertime)
            {
                // Overtime with no pending requests: the helper either splits the session or
                // creates one overtime request for the whole session.
                await HandleOvertimeOnCheckOut(checkOutPointId, overtimeInfo, timeEntryId, date, workWeekStart.DateTime, workWeekEnd.DateTime);
                _taskManager.Write($"Approval request created for overtime only: {overtimeInfo.OvertimeHours.TotalHours:F2}h");
            }
        }

        /// <summary>
        /// Runs after a check-in is created or edited. editMode only controls whether a regular
        /// approval request is created when no overtime applies or when the check-in splits an
        /// existing session. Any exception is logged and swallowed.
        /// </summary>
        public async Task HandleOvertimeCheckOnCheckIn(int checkInPointId, DateTimeOffset checkInDate, bool editMode)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "HandleOvertimeCheckOnCheckIn");

            try
            {
                await using var db = _dbContext.Create();

                // Loads all points of the entry with their approval requests, so the later-point
                // check below needs no second query.
                var checkInPoint = await db.TimeEntryPoints
                    .Include(x => x.TimeEntry)
                        .ThenInclude(x => x.Account)
                    .Include(x => x.TimeEntry)
                        .ThenInclude(x => x.TimeEntryPoints)
                            .ThenInclude(x => x.CheckInApprovalRequests)
                    .FirstOrDefaultAsync(x => x.Id == checkInPointId);

                if (checkInPoint == null)
                {
                    _taskManager.Write($"Check-in point {checkInPointId} not found");
                    return;
                }

                var userId = checkInPoint.TimeEntry?.Account?.PeerId;
                if (userId is null)
                {
                    _taskManager.Write($"Check-in point {checkInPointId} has no linked user (Account.PeerId is null)");
                    return;
                }

                var userLabel = GetUserLogLabel(userId.Value);

                _taskManager.Write($"Starting overtime check on check-in for user {userLabel}, check-in point {checkInPointId}");

                // Users who are not hourly, or not shown on the employee check-in report, are
                // skipped entirely.
                if (!ShouldCheckOvertimeForUser(userId.Value, userLabel))
                {
                    _taskManager.Write($"Overtime check skipped for user {userLabel} - user settings don't require it");
                    return;
                }

                var (workWeekStartsOn, workWeekStartTime) = GetWorkWeekSettings();

                var workWeekStart = GetCurrentWorkWeekStart(checkInDate, workWeekStartsOn, workWeekStartTime);

                var workWeekEnd = workWeekStart.AddDays(6);

                _taskManager.Write($"Work week period: {workWeekStart:yyyy-MM-dd HH:mm} to {workWeekEnd:yyyy-MM-dd HH:mm}");

                // A later point with no request, or with an approved one, means this check-in was
                // inserted inside an existing session. Example: an entry with 08:00 in and 17:00
                // out gets a new 13:00 check-in, and the 17:00 point makes this a split. Later
                // points with pending or declined requests do not count.
                if (checkInPoint.TimeEntry?.TimeEntryPoints?.Any(p => p.Date > checkInDate &&
                    (p.CheckInApprovalRequests == null || p.CheckInApprovalRequests.Status == nameof(CheckInRequestStatus.Approved))) == true)
                {
                    _taskManager.Write("Found points after this check-in (approved or regular) - this is splitting existing session, not overtime. Creating regular ChangeRequest.");

                    if (editMode)
                    {
                        await _checkInApprovalService.CreateApprovalRequestAsync(checkInPointId);
                    }

                    _taskManager.Write("Regular approval request created for check-in (splitting existing session)");
                    return;
                }

                // The open session is excluded, so the just-created check-in's running time does
                // not push the total over the line.
                var weeklyHours = await GetUserWeeklyHours(userId.Value, workWeekStart, workWeekEnd, false);
                _taskManager.Write($"Total weekly hours for user {userLabel} (excluding active session): {weeklyHours.TotalHours:F2}");

                var overtimeThreshold = TimeSpan.FromHours(40);

                // The comparison is inclusive, so a user at exactly 40.00h before this check-in is
                // already treated as in overtime.
                if (weeklyHours >= overtimeThreshold)
                {
                    _taskManager.Write($"User {userLabel} already has {weeklyHours.TotalHours:F2} hours (>= 40h) before this check-in - creating overtime approval request");

                    // The "Overtime check-in" marker is what HasActiveApprovedOvertimeCheckIn and
                    // the split helpers look for later. It is saved before the request is created.
                    checkInPoint.Comment = "Overtime check-in";
                    await db.SaveChangesAsync();

                    var overtimeApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(
                        checkInPointId, 
                        workWeekStart.DateTime, 
                        workWeekEnd.DateTime
                    );

                    await _checkInApprovalService.SendOvertimeApprovalRequestAsync(overtimeApprovalRequestId);

                    _taskManager.Write($"Overtime approval request created for check-in (total weekly: {weeklyHours.TotalHours:F2}h)");
                }
                else
                {
                    if (editMode)
                    {
                        await _checkInApprovalService.CreateApprovalRequestAsync(checkInPointId);
                    }

                    _taskManager.Write($"No overtime detected for user {userLabel} - {weeklyHours.TotalHours:F2}h is within 40h limit");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error checking overtime on check-in for point {checkInPointId}");
            }
        }

        /// <summary>
        /// Returns how much of the week's hours falls in the session ending at the given check-out.
        /// The result starts at "no overtime, zero hours" and stays that way when the user is
        /// skipped, under 40h, or an error occurs.
        /// </summary>
        private async Task<CheckOvertimeModel> CheckOvertimeOnCheckOut(int userId, int checkOutPointId, DateTimeOffset checkOutDate)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "CheckOvertimeOnCheckOut");

            var result = new CheckOvertimeModel
            {
                HasOvertime = false,
                TotalWeeklyHours = TimeSpan.Zero,
                OvertimeHours = TimeSpan.Zero
            };

            var userLabel = GetUserLogLabel(userId);

            try
            {
                _taskManager.Write($"Starting overtime check for user {userLabel}, checkout point {checkOutPointId}");

                if (!ShouldCheckOvertimeForUser(userId, userLabel))
                {
                    _taskManager.Write($"Overtime check skipped for user {userLabel} - user settings don't require it");
                    return result;
                }

                var (workWeekStartsOn, workWeekStartTime) = GetWorkWeekSettings();

                var workWeekStart = GetCurrentWorkWeekStart(checkOutDate, workWeekStartsOn, workWeekStartTime);

                var workWeekEnd = workWeekStart.AddDays(6);

                _taskManager.Write($"Work week period: {workWeekStart:yyyy-MM-dd HH:mm} to {workWeekEnd:yyyy-MM-dd HH:mm}");

                // This overload counts open sessions up to now, unlike the check-in path.
                var weeklyHours = await GetUserWeeklyHours(userId, workWeekStart, workWeekEnd);
                _taskManager.Write($"Total weekly hours for user {userLabel}: {weeklyHours.TotalHours:F2}");

                var overtimeThreshold = TimeSpan.FromHours(40);

                if (weeklyHours >= overtimeThreshold)
                {
                    // Session length is measured from the point data, separately from the weekly
                    // total.
                    var currentSessionHours = await GetCurrentSessionHours(checkOutPointId);
                    _taskManager.Write($"Current session hours: {currentSessionHours.TotalHours:F2}");

                    TimeSpan overtimeHours;
                    TimeSpan normalHours;

                    // Example: 46h weekly with a 5h session leaves 41h before the session, so all
                    // 5h are overtime and normal hours are zero.
                    if ((weeklyHours - currentSessionHours) >= overtimeThreshold)
                    {
                        overtimeHours = currentSessionHours;
                        normalHours = TimeSpan.Zero;
                        _taskManager.Write($"User already exceeded 40 hours before current session - entire session ({overtimeHours.TotalHours:F2}h) is overtime");
                    }
                    else 
                    {
                        // Example: 43h weekly with a 5h session leaves 38h before it. Overtime is
                        // 43−40 = 3h and normal is 5−3 = 2h.
                        overtimeHours = weeklyHours - overtimeThreshold;
                        normalHours = currentSessionHours - overtimeHours;

                        _taskManager.Write($"User exceeded 40 hours during current session - {normalHours.TotalHours:F2}h normal + {overtimeHours.TotalHours:F2}h overtime");
                        _taskManager.Write($"Overtime started during current session - {overtimeHours.TotalHours:F2}h is overtime");
                    }

                    // Overtime can still be zero here: exactly 40h weekly gives 0h, and a session
                    // measured at zero makes the first branch yield 0h. Both fall through to
                    // return HasOvertime false.
                    if (overtimeHours > TimeSpan.Zero)
                    {
                        _taskManager.Write($"User {userLabel} has {overtimeHours.TotalHours:F2} overtime hours");

                        result.HasOvertime = true;
                        result.NormalHours = normalHours < TimeSpan.Zero ? TimeSpan.Zero : normalHours;
                        result.OvertimeHours = overtimeHours;
                        result.TotalWeeklyHours = weeklyHours;

                        return result;
                    }
                }
                else
                {
                    _taskManager.Write($"No overtime detected for user {userLabel} - {weeklyHours.TotalHours:F2}h is within 40h limit");
                }

                // The no-overtime result still reports the weekly total.
                result.TotalWeeklyHours = weeklyHours;
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error checking overtime for user {userLabel}");
                return result;
            }
        }

        /// <summary>
        /// Handles a check-out that has overtime while other requests on the entry are pending.
        /// Either the whole session becomes overtime, or the check-out is replaced by a normal
        /// check-out plus an overtime check-in/check-out pair. The context is disposed in finally,
        /// including on early return.
        /// </summary>
        private async Task HandlePendingApprovalWithOvertime(int checkOutPointId, CheckOvertimeModel overtimeInfo, int timeEntryId, DateTimeOffset date, DateTime weekStart, DateTime weekEnd)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "HandlePendingApprovalWithOvertime");

            var db = _dbContext.Create();

            try
            {
                // The session is re-measured from the stored points and compared against the
                // weekly total carried in overtimeInfo.
                var currentSessionHours = await GetCurrentSessionHours(checkOutPointId);
                var userWeeklyTotalBeforeSession = overtimeInfo.TotalWeeklyHours - currentSessionHours;

                // Example: 46h weekly with a 5h session gives 41h before the session, so no split
                // happens and only the check-out is marked and sent as overtime.
                if (userWeeklyTotalBeforeSession >= TimeSpan.FromHours(40))
                {
                    _taskManager.Write("User already exceeded 40h before this session - entire session is overtime with pending approval");

                    var checkOutPoint = await db.TimeEntryPoints.FindAsync(checkOutPointId);
                    if (checkOutPoint != null)
                    {
                        checkOutPoint.Comment = "Overtime check-out";
                        await db.SaveChangesAsync();
                    }

                    var overtimeApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(checkOutPointId, weekStart, weekEnd);
                    await _checkInApprovalService.SendOvertimeApprovalRequestAsync(overtimeApprovalRequestId);

                    _taskManager.Write("Created single overtime approval request for pending + full session overtime");
                }
                else
                {
                    _taskManager.Write("Overtime started during current session with pending approval - splitting session");

                    var originalCheckOut = await db.TimeEntryPoints.FindAsync(checkOutPointId);
                    if (originalCheckOut is null)
                    {
                        _taskManager.WriteError($"Original checkout point {checkOutPointId} not found");
                        return;
                    }

                    // Removal is only staged. The removal and the three additions below are
                    // committed together by the single SaveChangesAsync further down.
                    db.TimeEntryPoints.Remove(originalCheckOut);
                    _taskManager.Write($"Removed original checkout point {checkOutPointId} to split into pending + overtime");

                    // Example: a check-out at 18:00 with 3h overtime puts the normal check-out,
                    // and the new overtime check-in, at 15:00.
                    var normalHoursEndTime = CalculateNormalHoursEndTime(overtimeInfo, date);

                    var normalCheckOutPoint = new TimeEntryPointsEntity
                    {
                        TimeEntryId = timeEntryId,
                        Date = normalHoursEndTime,
                        Type = (int)TimeEntryPointType.CheckOut,
                        Site = originalCheckOut.Site
                    };

                    db.TimeEntryPoints.Add(normalCheckOutPoint);
                    _taskManager.Write($"Created normal hours check-out point {normalCheckOutPoint.Id} at {normalHoursEndTime}");

                    // The entry is reloaded with links so the original check-in's links can be
                    // copied. The null-forgiving operator relies on the entry existing; if it did
                    // not, the dereference would throw before anything is saved.
                    var timeEntry = await db.TimeEntries
                        .Include(x => x.TimeEntryPoints)
                            .ThenInclude(x => x.TimeEntryLinks)
                        .FilterDeclinedTimeEntryPointsQuery()
                        .FirstOrDefaultAsync(x => x.Id == timeEntryId);

                    // Takes the first check-in in the loaded collection; no ordering is applied.
                    var originalCheckInPoint = timeEntry!.TimeEntryPoints.FirstOrDefault(x => x.Type == (int)TimeEntryPointType.CheckIn);

                    // Clears the marker from the original check-in, so the new overtime check-in
                    // is the only point carrying it.
                    if (originalCheckInPoint?.Comment?.Contains("Overtime check-in") == true)
                    {
                        originalCheckInPoint.Comment = string.Empty;
                    }

                    // Shares its timestamp with the normal check-out so the two halves meet with
                    // no gap. It copies editor and IP from the original check-in.
                    var overtimeCheckInPoint = new TimeEntryPointsEntity
                    {
                        TimeEntryId = timeEntryId,
                        Date = normalHoursEndTime,
                        Type = (int)TimeEntryPointType.CheckIn,
                        Site = originalCheckOut.Site,
                        Comment = "Overtime check-in",
                        EditorId = originalCheckInPoint?.EditorId,
                        IpAddress = originalCheckInPoint?.IpAddress,
                    };

                    db.TimeEntryPoints.Add(overtimeCheckInPoint);
                    _taskManager.Write($"Created overtime check-in point {overtimeCheckInPoint.Id} at {normalHoursEndTime}");

                    var overtimeCheckOutPoint = new TimeEntryPointsEntity
                    {
                        TimeEntryId = timeEntryId,
                        Date = date,
                        Type = (int)TimeEntryPointType.CheckOut,
                        Site = originalCheckOut.Site,
                        Comment = "Overtime check-out",
                    };

                    // Each link's Type and Value is copied into a new link row attached to the
                    // overtime check-in. The original check-in keeps its own links.
                    if (originalCheckInPoint?.TimeEntryLinks != null)
                    {
                        foreach (var link in originalCheckInPoint.TimeEntryLinks)
                        {
                            var linkedPoint = new TimeEntryLinksEntity
                            {
                                TimeEntryId = timeEntryId,
                                Type = link.Type,
                                Value = link.Value
                            };

                            overtimeCheckInPoint.TimeEntryLinks.Add(linkedPoint);
                        }
                    }

                    db.TimeEntryPoints.Add(overtimeCheckOutPoint);
                    // Ids of the new points exist only after this save, so every approval request
                    // is created after it.
                    await db.SaveChangesAsync();

                    _taskManager.Write($"Created overtime check-out point {overtimeCheckOutPoint.Id} at {date}");

                    // The normal part gets a regular approval request, since other requests on the
                    // entry are still pending.
                    await _checkInApprovalService.CreateApprovalRequestAsync(normalCheckOutPoint.Id);

                    // Overtime requests are created for both the new overtime check-in and the new
                    // overtime check-out. Only the check-in's request is sent.
                    var normalHoursApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(
                        overtimeCheckInPoint.Id,
                        weekStart,
                        weekEnd
                    );

                    var overtimeApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(
                        overtimeCheckOutPoint.Id,
                        weekStart,
                        weekEnd
                    );

                    await _checkInApprovalService.SendOvertimeApprovalRequestAsync(normalHoursApprovalRequestId);

                    _taskManager.Write($"Created overtime approval request: {overtimeInfo.OvertimeHours.TotalHours:F2}h");
                }
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Same split as HandlePendingApprovalWithOvertime, used when no requests are pending.
        /// Differences: its whole-session branch only creates the overtime request, without marking
        /// or sending it, and its split branch creates no regular request for the normal check-out.
        /// </summary>
        private async Task HandleOvertimeOnCheckOut(int checkOutPointId, CheckOvertimeModel overtimeInfo, int timeEntryId, DateTimeOffset date, DateTime weekStart, DateTime weekEnd)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "HandleOvertimeOnCheckOut");

            var db = _dbContext.Create();

            try
            {
                // Session length is rebuilt from the model rather than re-read. In
                // CheckOvertimeOnCheckOut's split case, normal plus overtime equals the measured
                // session.
                var sessionHours = overtimeInfo.NormalHours + overtimeInfo.OvertimeHours;

                // Example: 46h weekly and a 5h session (0h normal + 5h overtime) gives 41h ≥ 40h,
                // so the whole session is overtime. With 43h and 2h + 3h, 38h < 40h leads to the
                // split below.
                if (overtimeInfo.TotalWeeklyHours - sessionHours >= TimeSpan.FromHours(40))
                {
                    _taskManager.Write("User already exceeded 40h before this session - entire session is overtime");

                    await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(checkOutPointId, weekStart, weekEnd);

                    _taskManager.Write($"Created overtime approval request for full session overtime: {sessionHours.TotalHours:F2}h");
                    return;
                }

                _taskManager.Write("Overtime started during current session - splitting into normal + overtime");

                var originalCheckOutPoint = await db.TimeEntryPoints.FindAsync(checkOutPointId);
                if (originalCheckOutPoint is null)
                {
                    _taskManager.WriteError($"Original checkout point {checkOutPointId} not found");
                    return;
                }

                // Staged only; it is committed together with the three new points at the
                // SaveChangesAsync below.
                db.TimeEntryPoints.Remove(originalCheckOutPoint);
                _taskManager.Write($"Removed checkout point {checkOutPointId} to split into normal + overtime");

                // Example: a check-out at 18:00 with 3h overtime produces a normal check-out and
                // an overtime check-in at 15:00, and an overtime check-out at 18:00.
                var normalHoursEndTime = CalculateNormalHoursEndTime(overtimeInfo, date);

                var normalCheckOutPoint = new TimeEntryPointsEntity
                {
                    TimeEntryId = timeEntryId,
                    Date = normalHoursEndTime,
                    Type = (int)TimeEntryPointType.CheckOut,
                    Site = originalCheckOutPoint.Site
                };

                db.TimeEntryPoints.Add(normalCheckOutPoint);
                _taskManager.Write($"Created normal hours check-out point {normalCheckOutPoint.Id} at {normalHoursEndTime}");

                var timeEntry = await db.TimeEntries
                    .Include(x => x.TimeEntryPoints)
                        .ThenInclude(x => x.TimeEntryLinks)
                    .FilterDeclinedTimeEntryPointsQuery()
                    .FirstOrDefaultAsync(x => x.Id == timeEntryId);

                // Same precondition as the pending variant: the entry must exist, and the first
                // loaded check-in supplies editor, IP, links and the marker to clear.
                var originalCheckInPoint = timeEntry!.TimeEntryPoints.FirstOrDefault(x => x.Type == (int)TimeEntryPointType.CheckIn);

                if (originalCheckInPoint?.Comment?.Contains("Overtime check-in") == true)
                {
                    originalCheckInPoint.Comment = string.Empty;
                }

                var overtimeCheckInPoint = new TimeEntryPointsEntity
                {
                    TimeEntryId = timeEntryId,
                    Date = normalHoursEndTime,
                    Type = (int)TimeEntryPointType.CheckIn,
                    Site = originalCheckOutPoint.Site,
                    Comment = "Overtime check-in",
                    EditorId = originalCheckInPoint?.EditorId,
                    IpAddress = originalCheckInPoint?.IpAddress,
                };

                db.TimeEntryPoints.Add(overtimeCheckInPoint);
                _taskManager.Write($"Created overtime check-in point {overtimeCheckInPoint.Id} at {normalHoursEndTime}");

                if (originalCheckInPoint?.TimeEntryLinks != null)
                {
                    foreach (var link in originalCheckInPoint.TimeEntryLinks)
                    {
                        var linkedPoint = new TimeEntryLinksEntity
                        {
                            TimeEntryId = timeEntryId,
                            Type = link.Type,
                            Value = link.Value
                        };

                        overtimeCheckInPoint.TimeEntryLinks.Add(linkedPoint);
                    }
                }

                var overtimeCheckOutPoint = new TimeEntryPointsEntity
                {
                    TimeEntryId = timeEntryId,
                    Date = date,
                    Type = (int)TimeEntryPointType.CheckOut,
                    Site = originalCheckOutPoint.Site,
                    Comment = "Overtime check-out"
                };

                db.TimeEntryPoints.Add(overtimeCheckOutPoint);

                // Saving before the requests assigns the Ids that the approval service receives.
                await db.SaveChangesAsync();

                // As in the pending variant, both overtime points get requests and only the
                // check-in's request is sent.
                var normalHoursApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(
                    overtimeCheckInPoint.Id,
                    weekStart,
                    weekEnd
                );

                var overtimeApprovalRequestId = await _checkInApprovalService.CreateOvertimeApprovalRequestAsync(
                    overtimeCheckOutPoint.Id,
                    weekStart,
                    weekEnd
                );

                await _checkInApprovalService.SendOvertimeApprovalRequestAsync(normalHoursApprovalRequestId);

                _taskManager.Write($"Created overtime approval request: {overtimeInfo.OvertimeHours.TotalHours:F2}h");
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Overtime applies only to users whose rate type is "Hourly" (case-insensitive) and who
        /// are shown on the employee check-in report. Any failure returns false, which skips the
        /// overtime check.
        /// </summary>
        private bool ShouldCheckOvertimeForUser(int userId, string userLabel)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "ShouldCheckOvertimeForUser");

            try
            {
                using var cts = new global::System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(10));

                // A missing rate-type setting defaults to "Hourly", so users with no setting are
                // treated as hourly.
                var rateType = _userController.GetUserSettings(userId, UserSettings.RATE_TYPE)?[UserSettings.RATE_TYPE] ?? "Hourly";

                if (!rateType.Equals("Hourly", StringComparison.InvariantCultureIgnoreCase))
                {
                    _taskManager.Write($"User {userLabel} has rate type '{rateType}', skipping overtime check");
                    return false;
                }

                // A missing report setting defaults to false, which excludes the user.
                var showOnEmployeeReports = _userController.GetUserSettings(userId, UserSettings.SHOW_ON_EMPLOYEE_CHECK_IN_REPORT)?.GetBool(UserSettings.SHOW_ON_EMPLOYEE_CHECK_IN_REPORT) ?? false;

                if (!showOnEmployeeReports)
                {
                    _taskManager.Write($"User {userLabel} is not shown on employee check-in reports, skipping overtime check");
                    return false;
                }

                _taskManager.Write($"User {userLabel} qualifies for overtime checking (Hourly rate, shown on reports)");

                return true;
            }
            catch (global::System.OperationCanceledException)
            {
                _taskManager.WriteError($"Timeout checking overtime settings for user {userLabel}");
                return false;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error checking overtime settings for user {userLabel}");
                return false;
            }
        }

        /// <summary>
        /// Reads the work-week start day and time from the check-in policy of the security
        /// context's effective user. Any error falls back to Monday 00:00 for both values.
        /// </summary>
        private (DayOfWeek workWeekStartsOn, TimeSpan workWeekStartTime) GetWorkWeekSettings()
        {
            using var task = _taskManager.StartTask("CHECK_IN", "GetWorkWeekSettings");

            try
            {
                using var cts = new global::System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(10));

                var workWeekSettings = _userController.GetUserSettings(_securityContext.User.EffectiveUserId, UserSettings.CHECK_IN_POLICY);
                var workWeekStartsOn = workWeekSettings?[UserSettings.CHECK_IN_POLICY_WORK_WEEK_STARTS_ON] ?? "1";
                // The day is the numeric DayOfWeek value with Sunday as 0. "3" gives Wednesday, an
                // out-of-range "9" gives Monday, and a non-numeric value throws and triggers the
                // defaults.
                var workWeekStartsOnDayOfWeek = (DayOfWeek)(Enum.IsDefined(typeof(DayOfWeek), int.Parse(workWeekStartsOn)) ? int.Parse(workWeekStartsOn) : 1);
                // With no setting the start time is midnight. An unparseable value throws, and the
                // catch then resets both day and time to defaults.
                var workWeekStartTime = TimeSpan.Parse(workWeekSettings?[UserSettings.CHECK_IN_POLICY_WORK_WEEK_START_TIME] ?? "00:00:00");

                _taskManager.Write($"Work week settings: starts on {workWeekStartsOnDayOfWeek} at {workWeekStartTime}");

                return (workWeekStartsOnDayOfWeek, workWeekStartTime);
            }
            catch (OperationCanceledException)
            {
                _taskManager.WriteError("Timeout getting work week settings, using defaults");
                return (DayOfWeek.Monday, TimeSpan.Zero);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error getting work week settings, using defaults");
                return (DayOfWeek.Monday, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Defaults to counting open sessions up to the current time.
        /// </summary>
        private async Task<TimeSpan> GetUserWeeklyHours(int userId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return await GetUserWeeklyHours(userId, startDate, endDate, true);
        }

        /// <summary>
        /// Totals the user's hours in the window from entries of their linked account. Zero is
        /// returned when no account exists, on timeout, or on any error, and callers then see the
        /// user as under the threshold.
        /// </summary>
        private async Task<TimeSpan> GetUserWeeklyHours(int userId, DateTimeOffset startDate, DateTimeOffset endDate, bool includeActiveSession)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "GetUserWeeklyHours");

            try
            {
                var userLabel = GetUserLogLabel(userId);
                _taskManager.Write($"Calculating weekly hours for user {userLabel} from {startDate:yyyy-MM-dd HH:mm} to {endDate:yyyy-MM-dd HH:mm} (includeActiveSession: {includeActiveSession})");

                using var cts = new global::System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30));

                await using var db = _dbContext.Create();

                // The account is matched through its PeerId, and the first match is used.
                var exchangeAccount = db.OpenCryptoKey(context => 
                    context.ExchangeAccountsDecrypted.Where(x => x.PeerId.HasValue && x.PeerId.Value == userId).FirstOrDefault());

                if (exchangeAccount is null)
                {
                    _taskManager.Write($"No exchange account found for user {userLabel}");
                    return TimeSpan.Zero;
                }

                // Entries are selected by StartDate, inclusive at both ends. An entry counts in
                // full toward the week it starts in, even if it runs past the window end.
                var portalTimeEntries = await db.TimeEntries
                    .Include(x => x.TimeEntryPoints)
                    .Where(t => t.AccountId == exchangeAccount.AccountID && 
                               t.StartDate >= startDate && 
                               t.StartDate <= endDate)
                    .FilterDeclinedTimeEntryPointsQuery()
                    .ToListAsync(cancellationToken: cts.Token);

                _taskManager.Write($"Found {portalTimeEntries.Count} portal time entries for user {userLabel}");

                // Each entry is measured separately by GetHoursWithoutLunch, and the results are
                // summed.
                var portalTotalHours = portalTimeEntries.Sum(x => GetHoursWithoutLunch(x, includeActiveSession));

                _taskManager.Write($"Total portal hours: {portalTotalHours.TotalHours:F2}h");

                var totalWeeklyHours = portalTotalHours;

                _taskManager.Write($"Using only Portal hours for overtime calculation: {totalWeeklyHours.TotalHours:F2}h");

                return totalWeeklyHours;
            }
            catch (OperationCanceledException)
            {
                var userLabel = GetUserLogLabel(userId);
                _taskManager.WriteError($"Timeout calculating weekly hours for user {userLabel}");
                return TimeSpan.Zero;
            }
            catch (Exception ex)
            {
                var userLabel = GetUserLogLabel(userId);
                _taskManager.WriteError(ex, $"Error calculating weekly hours for user {userLabel}");
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Builds a log label such as "#42 | name | login" from the user record. Login is the
        /// username, or the email when the username is blank. Blank parts are omitted, and failures
        /// give just "#42".
        /// </summary>
        private string GetUserLogLabel(int userId)
        {
            var key = $"{nameof(CheckInOvertimeService)}:UserLabel:{userId}";

            if (_memoryCache.TryGetValue(key, out string? cached))
            {
                return cached!;
            }

            try
            {
                var user = _userController.GetUserInternally(userId);
                if (user is null)
                {
                    var fallback = $"#{userId}";
                    // The fallback is cached for 15 minutes too, so a missing or failing user is
                    // not looked up again until then.
                    _memoryCache.Set(key, fallback, TimeSpan.FromMinutes(15));
                    return fallback;
                }

                var name = $"{user.FirstName} {user.LastName}".Trim();
                var login = !string.IsNullOrWhiteSpace(user.Username) ? user.Username : user.Email;

                var label = $"#{userId}";

                if (!string.IsNullOrWhiteSpace(name))
                {
                    label += $" | {name}";
                }

                if (!string.IsNullOrWhiteSpace(login))
                {
                    label += $" | {login}";
                }

                _memoryCache.Set(key, label, TimeSpan.FromMinutes(15));
                return label;
            }
            catch
            {
                var fallback = $"#{userId}";
                _memoryCache.Set(key, fallback, TimeSpan.FromMinutes(15));
                return fallback;
            }
        }

        /// <summary>
        /// Measures the session ending at the latest check-out at or before the given point,
        /// ignoring lunch-break and declined points. Zero is returned whenever a check-out, a
        /// check-in or a session start cannot be found.
        /// </summary>
        private async Task<TimeSpan> GetCurrentSessionHours(int checkOutPointId)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "GetCurrentSessionHours");

            try
            {
                using var cts = new global::System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(20));

                await using var db = _dbContext.Create();

                var checkOutPoint = await db.TimeEntryPoints
                    .Include(p => p.TimeEntry)
                        .ThenInclude(te => te.TimeEntryPoints)
                            .ThenInclude(tep => tep.CheckInApprovalRequests)
                    .FirstOrDefaultAsync(p => p.Id == checkOutPointId, cts.Token);

                if (checkOutPoint?.TimeEntry == null)
                {
                    return TimeSpan.Zero;
                }

                var checkOutDate = checkOutPoint.Date;

                var orderedPoints = checkOutPoint.TimeEntry.TimeEntryPoints
                    .Where(p => p.Type != (int)TimeEntryPointType.LunchBreak)
                    .Where(p => p.CheckInApprovalRequests == null || p.CheckInApprovalRequests.Status != nameof(CheckInRequestStatus.Declined))
                    .OrderBy(p => p.Date)
                    .ToList();

                _taskManager.Write($"Found {orderedPoints.Count} valid points for time entry");

                // This can be the given point itself, because the comparison is inclusive of its
                // date.
                var lastCheckOut = orderedPoints
                    .Where(p => p.Type == (int)TimeEntryPointType.CheckOut && p.Date <= checkOutDate)
                    .OrderByDescending(p => p.Date)
                    .FirstOrDefault();

                if (lastCheckOut == null)
                {
                    _taskManager.Write("No checkout point found");
                    return TimeSpan.Zero;
                }

                _taskManager.Write($"Last checkout point: {lastCheckOut.Id} at {lastCheckOut.Date}");

                // This list is only checked for being empty; the session start is found by the
                // walk below.
                var checkInsBeforeCheckOut = orderedPoints
                    .Where(p => p.Type == (int)TimeEntryPointType.CheckIn && p.Date <= lastCheckOut.Date)
                    .OrderBy(p => p.Date)
                    .ToList();

                if (checkInsBeforeCheckOut.Count == 0)
                {
                    _taskManager.Write("No checkin points found before checkout");
                    return TimeSpan.Zero;
                }

                DateTimeOffset? currentSessionStart = null;

                // Only points strictly before the last check-out take part, newest first.
                var orderedDescending = orderedPoints
                    .Where(p => p.Date < lastCheckOut.Date)
                    .OrderByDescending(p => p.Date)
                    .ToList();

                var overtimeOffset = 0;
                var normalCheckOut = 0;

                // Each check-out met going backwards cancels one earlier check-in. Unmatched
                // check-ins overwrite the start, so the oldest unmatched one wins. Example: in
                // 08:00, out 12:00, in 13:00, last out 17:00 gives a 13:00 start (4h). In 08:00,
                // in 13:00, out 17:00 gives 08:00 (9h).
                foreach (var point in orderedDescending)
                {
                    if (point.Type == (int)TimeEntryPointType.CheckOut)
                    {
                        overtimeOffset++;
                    }
                    else if (point.Type == (int)TimeEntryPointType.CheckIn)
                    {
                        if (overtimeOffset > 0)
                        {
                            overtimeOffset--;
                        }
                        else
                        {
                            currentSessionStart = point.Date;
                            normalCheckOut++;
                        }
                    }
                }

                if (currentSessionStart == null)
                {
                    _taskManager.Write("Could not determine session start time");
                    return TimeSpan.Zero;
                }

                var hoursBetween = lastCheckOut.Date - currentSessionStart.Value;

                _taskManager.Write($"Current session: from {currentSessionStart.Value} to {lastCheckOut.Date} = {hoursBetween.TotalHours:F2}h");

                return hoursBetween;
            }
            catch (OperationCanceledException)
            {
                _taskManager.WriteError($"Timeout getting current session hours for point {checkOutPointId}");
                return TimeSpan.Zero;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error getting current session hours for point {checkOutPointId}");
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Steps back to the most recent configured weekday and adds the start time, keeping the
        /// input's offset. Example: Wednesday (3) with a Monday (1) start gives (3−1+7)%7 = 2 days
        /// back; Sunday (0) gives (0−1+7)%7 = 6.
        /// </summary>
        private static DateTimeOffset GetCurrentWorkWeekStart(DateTimeOffset currentDate, DayOfWeek workWeekStartsOn, TimeSpan workWeekStartTime)
        {
            var daysFromWorkWeekStart = ((int)currentDate.DayOfWeek - (int)workWeekStartsOn + 7) % 7;

            var workWeekStartDate = currentDate.Date.AddDays(-daysFromWorkWeekStart);

            return new DateTimeOffset(workWeekStartDate.Add(workWeekStartTime), currentDate.Offset);
        }

        /// <summary>
        /// Returns the time from the given date to the first later non-declined point in collection
        /// order. If there is none, it uses the entry's EndDate, or the current time when that is
        /// also missing.
        /// </summary>
        private static TimeSpan GetHoursForPoint(TimeEntriesEntity timeEntry, DateTimeOffset checkPointDate)
        {
            if (timeEntry?.TimeEntryPoints == null)
            {
                return TimeSpan.Zero;
            }

            var nextPoint = timeEntry.TimeEntryPoints
                .Where(p => p.CheckInApprovalRequests == null || p.CheckInApprovalRequests.Status != nameof(CheckInRequestStatus.Declined))
                .Where(p => p.Date > checkPointDate)
                .FirstOrDefault();

            var endTime = nextPoint?.Date ?? timeEntry.EndDate ?? DateTimeOffset.Now;

            return endTime - checkPointDate;
        }

        /// <summary>
        /// Defaults to counting an open session up to now.
        /// </summary>
        private static TimeSpan GetHoursWithoutLunch(TimeEntriesEntity timeEntry)
        {
            return GetHoursWithoutLunch(timeEntry, true);
        }

        /// <summary>
        /// Walks non-declined points in date order. A lunch break or check-out closes the open
        /// session, and a check-in closes any open session and starts a new one. Example: in 08:00,
        /// lunch 12:00, in 12:30, out 17:00 gives 4h + 4.5h = 8.5h.
        /// </summary>
        private static TimeSpan GetHoursWithoutLunch(TimeEntriesEntity timeEntry, bool includeActiveSession)
        {
            if (timeEntry?.TimeEntryPoints == null)
            {
                return TimeSpan.Zero;
            }

            var points = timeEntry.TimeEntryPoints
                .Where(p => p.CheckInApprovalRequests == null || p.CheckInApprovalRequests.Status != nameof(CheckInRequestStatus.Declined))
                .OrderBy(p => p.Date)
                .ToList();

            var totalHours = TimeSpan.Zero;
            DateTimeOffset? sessionStart = null;

            foreach (var point in points)
            {
                if (point.Type == (int)TimeEntryPointType.LunchBreak)
                {
                    if (sessionStart.HasValue)
                    {
                        totalHours += (point.Date - sessionStart.Value);
                        sessionStart = null;
                    }
                }
                else if (point.Type == (int)TimeEntryPointType.CheckIn)
                {
                    // Two check-ins in a row count continuously, so the time up to the second
                    // check-in is added before the session restarts.
                    if (sessionStart.HasValue)
                    {
                        totalHours += (point.Date - sessionStart.Value);
                    }
                    sessionStart = point.Date;
                }
                else if (point.Type == (int)TimeEntryPointType.CheckOut)
                {
                    if (sessionStart.HasValue)
                    {
                        totalHours += (point.Date - sessionStart.Value);
                        sessionStart = null;
                    }
                }
            }

            // A session still open after the last point counts up to the current time only when
            // requested. Otherwise that running time is left out.
            if (includeActiveSession && sessionStart.HasValue)
            {
                totalHours += (DateTimeOffset.Now - sessionStart.Value);
            }

            return totalHours;
        }

        /// <summary>
        /// The split time is the check-out minus the overtime. With no overtime, the check-out time
        /// is returned unchanged.
        /// </summary>
        private static DateTimeOffset CalculateNormalHoursEndTime(CheckOvertimeModel overtimeInfo, DateTimeOffset checkOutTime)
        {
            if (overtimeInfo.HasOvertime && overtimeInfo.OvertimeHours > TimeSpan.Zero)
            {
                return checkOutTime.Subtract(overtimeInfo.OvertimeHours);
            }

            return checkOutTime;
        }

        /// <summary>
        /// Returns true only when the second-latest non-declined point is a check-in marked
        /// "Overtime check-in" whose approval request is Approved. The latest point is skipped, and
        /// every other case, including errors, gives false.
        /// </summary>
        private async Task<bool> HasActiveApprovedOvertimeCheckIn(int timeEntryId)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "HasActiveApprovedOvertimeCheckIn");

            try
            {
                using var cts = new global::System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(20));

                await using var db = _dbContext.Create();

                var allPoints = await db.TimeEntryPoints
                    .Include(x => x.CheckInApprovalRequests)
                    .Where(x => x.TimeEntryId == timeEntryId)
                    .Where(x => x.CheckInApprovalRequests == null || x.CheckInApprovalRequests.Status != nameof(CheckInRequestStatus.Declined))
                    .OrderBy(x => x.Date)
                    .ToListAsync(cancellationToken: cts.Token);

                if (allPoints.Count == 0)
                {
                    _taskManager.Write($"No points found for TimeEntry {timeEntryId}");
                    return false;
                }

                // With fewer than two points there is no second-to-last point to inspect.
                if (allPoints.Count < 2)
                {
                    _taskManager.Write($"Only one point found for TimeEntry {timeEntryId}, no active check-in possible");
                    return false;
                }

                var secondToLastPoint = allPoints[allPoints.Count - 2];
                _taskManager.Write($"Checking second-to-last point: {secondToLastPoint.Id} (type: {secondToLastPoint.Type}, date: {secondToLastPoint.Date})");

                if (secondToLastPoint.Type == (int)TimeEntryPointType.CheckIn)
                {
                    if (secondToLastPoint.Comment?.Contains("Overtime check-in") == true)
                    {
                        var approvalRequest = secondToLastPoint.CheckInApprovalRequests;
                        // A marked check-in with no request yet is treated as not approved.
                        if (approvalRequest is null)
                        {
                            _taskManager.Write($"Found overtime check-in without approval request (newly created): point {secondToLastPoint.Id}");
                            return false;
                        }

                        if (approvalRequest.Status == nameof(CheckInRequestStatus.Approved))
                        {
                            _taskManager.Write($"Found active approved overtime check-in: point {secondToLastPoint.Id}");
                            return true;
                        }

                        var status = approvalRequest.Status;
                        _taskManager.Write($"Found overtime check-in with status {status}: point {secondToLastPoint.Id}");
                        return false;
                    }

                    _taskManager.Write($"Second-to-last point is check-in but not overtime: point {secondToLastPoint.Id}");
                    return false;
                }

                _taskManager.Write($"Second-to-last point is not check-in: point {secondToLastPoint.Id}, no active overtime check-in");

                return false;
            }
            catch (OperationCanceledException)
            {
                _taskManager.WriteError($"Timeout checking for active overtime check-in in TimeEntry {timeEntryId}");
                return false;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error checking for active overtime check-in in TimeEntry {timeEntryId}");
                return false;
            }
        }
    }
}
