using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

/// <summary>
/// Service for calculating hours from check-in/check-out pairs and aggregating them.
/// Handles edge cases like declined requests, overtime, week boundaries, and calculates
/// duration based on check-in/check-out pairs from time entry points.
/// </summary>
public class CheckInHoursCalculationService : ICheckInHoursCalculationService
{
    private const int OVERTIME_HOURS_THRESHOLD = 40;

    private const int POINT_TYPE_CHECK_IN = 0;
    private const int POINT_TYPE_CHECK_OUT = 1;
    private const int POINT_TYPE_MEAL_BREAK = 2;

    /// <summary>
    /// Calculates hours for "hours to" value for a head request by aggregating time from all child requests.
    /// Calculates duration based on check-in/check-out pairs from time entry points.
    /// </summary>
    /// <param name="db">Database context.</param>
    /// <param name="headRequest">Head request entity to calculate hours for.</param>
    /// <returns>Tuple containing the hours to and the overtime hours (null if not applicable).</returns>
    public (double? hoursFrom, double? hoursTo) CalculateHoursRange(EnterpriseServerContext db, CheckInApprovalRequestsEntity headRequest)
    {
        // Get all child requests
        List<CheckInApprovalRequestsEntity> childRequests = GetChildRequests(db, headRequest);
        if (childRequests.Count == 0)
            return (null, null);

        // Get child request point IDs
        HashSet<int> childRequestPointIds = GetChildRequestPointIds(childRequests);

        // Get time entries from child requests
        List<TimeEntriesEntity> timeEntries = GetTimeEntries(childRequests);

        // Get all points from time entries, excluding declined requests
        List<TimeEntryPointsEntity> allPoints = GetAllPointsFromTimeEntry(timeEntries, headRequest.RequestType);

        // Get request points
        List<TimeEntryPointsEntity> requestPoints = GetRequestPoints(allPoints, childRequestPointIds);
        if (requestPoints.Count == 0)
            return (null, null);

        // Add complete intervals if needed (includes check-in before intervals)
        List<TimeEntryPointsEntity> pointsForDuration = GetCompleteIntervalPoints(requestPoints, allPoints);

        // Calculate duration using check-in/check-out pairs
        TimeSpan totalDuration = CalculateDuration(pointsForDuration);
        
        // Check if there's an open CHECK-IN before calculating overtime
        bool hasOpenCheckIn = HasOpenCheckIn(requestPoints);
        double? overtimeHours = null;
        if (!hasOpenCheckIn)
        {
            // Overtime is left null while a check-in is still open, because the duration would be
            // incomplete; callers must treat null as not yet known rather than zero.
            overtimeHours = totalDuration > TimeSpan.Zero
                ? Math.Round(totalDuration.TotalHours, 2)
                : 0;
        }

        // Get points to calculate hours_to from
        List<TimeEntryPointsEntity> pointsForHoursTo = GetPointsForHoursFrom(db, headRequest, childRequests, pointsForDuration);
        
        // Calculate hours
        TimeSpan hoursDuration = CalculateDuration(pointsForHoursTo);
        double hoursTo = Math.Round(hoursDuration.TotalHours, 2);
        
        // For OT requests, add 40 hours
        if (headRequest.RequestType == (int)CheckInApprovalRequestTypes.OT)
        {
            // 40 is the default weekly hours allowed
            hoursTo += OVERTIME_HOURS_THRESHOLD;
            // Only shifted when it has a value, so an open check-in still yields null rather than
            // 40.
            if (overtimeHours.HasValue)
            {
                overtimeHours += OVERTIME_HOURS_THRESHOLD;
            }
        }
        
        return (hoursTo, overtimeHours);
    }

    /// <summary>
    /// Calculates total duration from a list of time entry points using check-in and check-out pairs.
    /// Handles Check-in (0), Check-out (1), and Meal Break (2) pairs.
    /// </summary>
    /// <param name="points">List of time entry points to process.</param>
    /// <returns>Total duration as TimeSpan.</returns>
    public TimeSpan CalculateDuration(List<TimeEntryPointsEntity> points)
    {
        TimeSpan totalDuration = TimeSpan.Zero;
        DateTimeOffset? currentCheckIn = null;
        
        // Points are sorted here so callers may pass them in any order.
        foreach (TimeEntryPointsEntity point in points.OrderBy(p => p.Date).ToList())
        {
            switch (point.Type)
            {
                // A second check-in without a check-out in between closes the running period at
                // that point, so no time is lost and none is counted twice.
                case POINT_TYPE_CHECK_IN:
                    // Check in or Meal Break resume - start of work period
                    if (currentCheckIn.HasValue)
                    {
                        // If there's already an active check-in, end it first (shouldn't happen but safety)
                        totalDuration += point.Date - currentCheckIn.Value;
                    }
                    currentCheckIn = point.Date;
                    break;
                    
                case POINT_TYPE_CHECK_OUT:
                // A meal break ends the period just like a check-out; the time after it counts
                // again only from the next check-in.
                case POINT_TYPE_MEAL_BREAK:
                    // End of work period
                    if (currentCheckIn.HasValue)
                    {
                        totalDuration += point.Date - currentCheckIn.Value;
                        currentCheckIn = null;
                    }
                    break;
            }
        }
        
        // A check-in left open at the end is not counted here, unlike SumPortalEntries, which runs
        // it to the entry's end.
        return totalDuration;
    }

    /// <summary>
    /// Calculates overtime hours for the week (Monday to Sunday) based on a specific week range
    /// </summary>
    /// <param name="db">Database context</param>
    /// <param name="accountId">Account ID</param>
    /// <param name="weekStart">Start of the week (Monday, any time - will be normalized to start of day)</param>
    /// <param name="weekEnd">End of the week (Sunday, any time - will be normalized to start of day)</param>
    /// <returns>Tuple containing the overtime hours and whether there's an open check-in</returns>
    public (double overtimeHours, bool hasOpenCheckIn) CalculateOvertimeHours(EnterpriseServerContext db, int accountId, DateTime weekStart, DateTime weekEnd)
    {
        // Calculate total hours for the week (excluding declined requests)
        double totalHours = CalculateTotalWeeklyHours(db, accountId, weekStart, weekEnd);

        // Calculate overtime: hours beyond 40 hours
        double overtimeHours = Math.Max(0, totalHours - OVERTIME_HOURS_THRESHOLD);

        // Check for open CHECK-IN in the week for this account
        List<TimeEntriesEntity> weekEntries = GetWeeklyTimeEntries(db, accountId, weekStart, weekEnd);
        List<TimeEntryPointsEntity> allPoints = weekEntries.SelectMany(te => te.TimeEntryPoints).ToList();
        bool hasOpenCheckIn = HasOpenCheckIn(allPoints);

        return (overtimeHours, hasOpenCheckIn);
    }

    /// <summary>
    /// Calculates approved overtime hours for a week based on approved CheckInApprovalRequests with RequestType = 1 (Overtime)
    /// Returns total overtime hours from approved overtime requests in the week
    /// </summary>
    /// <param name="db">Database context</param>
    /// <param name="accountId">Account ID</param>
    /// <param name="weekStart">Start of the week (Monday)</param>
    /// <param name="weekEnd">End of the week (Sunday)</param>
    /// <returns>Total approved overtime hours as double</returns>
    public double CalculateApprovedOvertimeHours(EnterpriseServerContext db, int accountId, DateTime weekStart, DateTime weekEnd)
    {
        List<TimeEntriesEntity> weekEntries = GetWeeklyTimeEntries(db, accountId, weekStart, weekEnd);
        
        // Get all approved overtime requests (RequestType = 1, Status = "Approved") for this account in the week
        HashSet<int> approvedOvertimePointIds = GetApprovedOvertimePointIds(db, accountId, weekStart, weekEnd);

        if (approvedOvertimePointIds.Count == 0)
            return 0;

        // Calculate hours from approved overtime request points only
        return Math.Round(CalculateHoursFromSpecificPoints(weekEntries, approvedOvertimePointIds).TotalHours, 2);
    }

    /// <summary>
    /// Checks if there's an open check-in (Check-in without a subsequent Check-out or Meal Break)
    /// </summary>
    /// <param name="points">List of time entry points to check</param>
    /// <returns>True if there's an open check-in, false otherwise</returns>
    public bool HasOpenCheckIn(List<TimeEntryPointsEntity> points)
    {
        // An empty list has no open check-in.
        if (!points.Any())
            return false;

        DateTimeOffset? currentCheckIn = null;
        List<TimeEntryPointsEntity> orderedPoints = points.OrderBy(p => p.Date).ToList();

        foreach (TimeEntryPointsEntity point in orderedPoints)
        {
            switch (point.Type)
            {
                case POINT_TYPE_CHECK_IN:
                    currentCheckIn = point.Date;
                    break;

                case POINT_TYPE_CHECK_OUT:
                case POINT_TYPE_MEAL_BREAK:
                    currentCheckIn = null;
                    break;
            }
        }

        // Only the last state matters: a check-in followed later by a check-out or break is
        // closed.
        return currentCheckIn.HasValue;
    }

    /// <summary>
    /// Calculates total weekly hours for an account in a week (excluding declined requests).
    /// Open check-ins are counted up to the end of their time entry, or up to now if the entry has no end.
    /// </summary>
    /// <param name="db">Database context</param>
    /// <param name="accountId">Account ID</param>
    /// <param name="weekStart">Start of the week (Monday)</param>
    /// <param name="weekEnd">End of the week (Sunday)</param>
    /// <returns>Total hours for the week</returns>
    public double CalculateTotalWeeklyHours(EnterpriseServerContext db, int accountId, DateTime weekStart, DateTime weekEnd)
    {
        // Use weekStart and weekEnd directly (should already be normalized to start of day)
        List<TimeEntriesEntity> weekEntries = GetWeeklyTimeEntries(db, accountId, weekStart, weekEnd);

        return Math.Round(SumPortalEntries(weekEntries).TotalHours, 2);
    }

    /// <summary>
    /// Calculates hours by day for a given date range, returning a dictionary mapping dates to hours worked on that day
    /// </summary>
    /// <param name="db">Database context</param>
    /// <param name="accountId">Account ID</param>
    /// <param name="weekStart">Start of the week (Monday)</param>
    /// <param name="weekEnd">End of the week (Sunday)</param>
    /// <returns>Dictionary mapping date to hours worked on that day</returns>
    public Dictionary<DateTime, double> CalculateDailyHoursBreakdown(EnterpriseServerContext db, int accountId, DateTime weekStart, DateTime weekEnd)
    {
        Dictionary<DateTime, double> dailyHours = new();
        DateTime currentDate = weekStart.Date;
        DateTime endDate = weekEnd.Date;

        // Initialize all days (Monday-Sunday) with 0 hours
        while (currentDate <= endDate)
        {
            dailyHours[currentDate] = 0;
            currentDate = currentDate.AddDays(1);
        }

        // Use weekStart and weekEnd directly (should already be normalized to start of day)
        List<TimeEntriesEntity> weekEntries = GetWeeklyTimeEntries(db, accountId, weekStart, weekEnd);

        // Process each entry and distribute hours across days
        foreach (TimeEntriesEntity entry in weekEntries)
        {
            // Get all points for this entry
            List<TimeEntryPointsEntity> points = entry.TimeEntryPoints.OrderBy(p => p.Date).ToList();

            // Process intervals within the portal entry
            DateTimeOffset? currentCheckIn = null;
            foreach (TimeEntryPointsEntity point in points)
            {
                switch (point.Type)
                {
                    case POINT_TYPE_CHECK_IN:
                        if (currentCheckIn.HasValue)
                        {
                            // If there's already an active check-in, end it first
                            AddTimeToDay(dailyHours, currentCheckIn.Value, point.Date);
                        }
                        currentCheckIn = point.Date;
                        break;
                    case POINT_TYPE_CHECK_OUT:
                        if (currentCheckIn.HasValue)
                        {
                            // Add hours for the interval, distributing across days
                            AddTimeToDay(dailyHours, currentCheckIn.Value, point.Date);
                            currentCheckIn = null;
                        }
                        break;
                    case POINT_TYPE_MEAL_BREAK:
                        if (currentCheckIn.HasValue)
                        {
                            // Add hours before meal break
                            AddTimeToDay(dailyHours, currentCheckIn.Value, point.Date);
                            currentCheckIn = null;
                        }
                        break;
                }
            }

            // If portal entry still has open CHECK-IN at the end, add time to portal end
            if (currentCheckIn.HasValue)
            {
                // An entry left open is counted up to its EndDate, or up to the current time when
                // it has none, so the figure for that day keeps rising until the entry is closed.
                DateTimeOffset portalEnd = entry.EndDate ?? DateTimeOffset.Now;
                AddTimeToDay(dailyHours, currentCheckIn.Value, portalEnd);
            }
        }

        // Round all values to 2 decimal places
        foreach (DateTime date in dailyHours.Keys.ToList())
        {
            // Rounding happens after all intervals are summed, so per-interval rounding errors do
            // not build up.
            dailyHours[date] = Math.Round(dailyHours[date], 2);
        }

        return dailyHours;
    }

    /// <summary>
    /// Gets all child requests for the head request
    /// </summary>
    private static List<CheckInApprovalRequestsEntity> GetChildRequests(EnterpriseServerContext db, CheckInApprovalRequestsEntity headRequest)
    {
        return db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntry)
            .ThenInclude(x => x.TimeEntryPoints)
            .ThenInclude(x => x.CheckInApprovalRequests)
            .Where(x => headRequest.RequestType == (int)CheckInApprovalRequestTypes.PTO_OR_HOLIDAY 
                ? x.DailyGroupId == headRequest.Id
                : x.WeeklyGroupId == headRequest.Id)
            .Where(x => x.RequestType == headRequest.RequestType)
            .Where(x => x.TimeEntryPoint != null && x.TimeEntryPoint.TimeEntry != null)
            // Exclude declined requests from hours calculations
            .Where(x => x.Status != "Declined")
            .ToList();
    }

    /// <summary>
    /// Gets time entry point IDs from child requests
    /// </summary>
    private static HashSet<int> GetChildRequestPointIds(List<CheckInApprovalRequestsEntity> childRequests)
    {
        return childRequests
            .Where(x => x.TimeEntryPointId.HasValue)
            .Select(x => x.TimeEntryPointId!.Value)
            .ToHashSet();
    }

    /// <summary>
    /// Gets time entries from child requests
    /// </summary>
    private static List<TimeEntriesEntity> GetTimeEntries(List<CheckInApprovalRequestsEntity> childRequests)
    {
        // Several children can share one time entry; Distinct keeps each entry once so its points
        // are not listed twice.
        return childRequests
            .Select(x => x.TimeEntryPoint!.TimeEntry!)
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// Gets all points from all time entries, excluding declined requests and requests of other types
    /// </summary>
    private static List<TimeEntryPointsEntity> GetAllPointsFromTimeEntry(List<TimeEntriesEntity> timeEntries, int requestType)
    {
        return timeEntries
            .SelectMany(te => te.TimeEntryPoints)
            // Exclude points from declined requests
            .Where(p => p.CheckInApprovalRequests == null || 
                       p.CheckInApprovalRequests.Status != "Declined")
            // Exclude points from requests of a different request type
            .Where(p => p.CheckInApprovalRequests == null || p.CheckInApprovalRequests.RequestType == requestType)
            .OrderBy(p => p.Date)
            .ToList();
    }

    /// <summary>
    /// Gets request points that belong to this request
    /// </summary>
    private static List<TimeEntryPointsEntity> GetRequestPoints(List<TimeEntryPointsEntity> allPoints, HashSet<int> childRequestPointIds)
    {
        return allPoints
            .Where(p => childRequestPointIds.Contains(p.Id))
            .OrderBy(p => p.Date)
            .ToList();
    }

    /// <summary>
    /// Gets all time entries for a specific week from the database
    /// </summary>
    /// <param name="db">Database context</param>
    /// <param name="accountId">Account ID</param>
    /// <param name="weekStart">Start of the week</param>
    /// <param name="weekEnd">End of the week</param>
    /// <returns>List of time entries for the week</returns>
    private List<TimeEntriesEntity> GetWeeklyTimeEntries(EnterpriseServerContext db, int accountId, DateTime weekStart, DateTime weekEnd)
    {
        // Convert dates to DateTimeOffset for timezone-aware comparison
        // Assume dates are in server's local timezone
        TimeSpan serverOffset = DateTimeOffset.Now.Offset;
        // Week bounds are read in the server's current offset; entries stored at another offset
        // are compared by instant, so an entry near midnight can fall into the neighbouring week.
        DateTimeOffset weekStartOffset = new DateTimeOffset(weekStart.Date, serverOffset);
        // Upper bound is exclusive at the start of the day after weekEnd, so weekEnd's whole day
        // is included.
        DateTimeOffset weekEndOffset = new DateTimeOffset(weekEnd.Date.AddDays(1), serverOffset); // Include full last day

        // Filter by StartDate to compare against weekStart/weekEnd range - only include entries whose StartDate falls within the week
        return db.TimeEntries
            .Include(x => x.TimeEntryPoints)
                .ThenInclude(x => x.CheckInApprovalRequests)
            .Where(t => t.AccountId == accountId &&
                       t.StartDate >= weekStartOffset &&
                       t.StartDate < weekEndOffset)
            .FilterDeclinedTimeEntryPointsQuery()
            .ToList();
    }

    /// <summary>
    /// Gets IDs of approved overtime time entry points for a specific week
    /// </summary>
    private static HashSet<int> GetApprovedOvertimePointIds(EnterpriseServerContext db, int accountId, DateTime weekStart, DateTime weekEnd)
    {
        return db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.TimeEntry)
            .Where(x => x.TimeEntryPointId != null &&
                       x.RequestType == (int)CheckInApprovalRequestTypes.OT &&
                       x.Status == "Approved" &&
                       x.TimeEntryPoint!.TimeEntry!.AccountId == accountId &&
                       x.TimeEntryPoint!.Date.Date >= weekStart.Date &&
                       x.TimeEntryPoint!.Date.Date <= weekEnd.Date)
            .Select(x => x.TimeEntryPointId!.Value)
            .ToHashSet();
    }

    /// <summary>
    /// Gets points to calculate hours from for Regular requests, excluding pending children.
    /// For OT requests, uses approved overtime requests for the entire week.
    /// </summary>
    private List<TimeEntryPointsEntity> GetPointsForHoursFrom(EnterpriseServerContext db, CheckInApprovalRequestsEntity headRequest, List<CheckInApprovalRequestsEntity> childRequests, List<TimeEntryPointsEntity> pointsForHoursTo)
    {
        // For OT requests, use approved overtime for the entire week
        if (headRequest.RequestType == (int)CheckInApprovalRequestTypes.OT)
        {
            // OT hours come from every approved overtime point in the same week range, not only
            // this head's children.
            return GetApprovedOvertimePointsForWeek(db, headRequest, childRequests);
        }

        // For Regular requests with pending children, only include points from completed child requests
        if (childRequests.Any(r => r.Status == "Pending"))
        {
            // A pending child here always has a point id, because GetChildRequests kept only
            // children with a time entry point.
            HashSet<int> pendingPointIds = childRequests
                .Where(r => r.Status == "Pending")
                .Select(r => r.TimeEntryPointId!.Value)
                .ToHashSet();

            return pointsForHoursTo
                .Where(p => !pendingPointIds.Contains(p.Id))
                .ToList();
        }

        // For Regular (not reactivated - otherwise all child request statuses will be PENDING), 
        // exclude points from the interval that matches the approved request time entry point
        CheckInApprovalRequestsEntity? approvedChildRequest = childRequests
            .Where(r => r.Status == "Approved")
            .OrderByDescending(r => r.TimeEntryPoint!.Date)
            .FirstOrDefault();

        if (approvedChildRequest != null)
        {
            TimeEntryPointsEntity approvedPoint = approvedChildRequest.TimeEntryPoint!;
            HashSet<int> intervalPointIds = GetIntervalPointIds(pointsForHoursTo, approvedPoint);
            return pointsForHoursTo
                .Where(p => !intervalPointIds.Contains(p.Id))
                .ToList();
        }

        // With no pending and no approved child, no points are used and hoursTo is 0.
        return new List<TimeEntryPointsEntity>();
    }

    /// <summary>
    /// Gets approved overtime points for the entire week, grouped by weekly request
    /// </summary>
    /// <param name="db">Database context</param>
    /// <param name="headRequest">Head request entity</param>
    /// <param name="currentChildRequests">Current child requests</param>
    /// <returns>List of time entry points for approved overtime in the week</returns>
    private static List<TimeEntryPointsEntity> GetApprovedOvertimePointsForWeek(EnterpriseServerContext db, CheckInApprovalRequestsEntity headRequest, List<CheckInApprovalRequestsEntity> currentChildRequests)
    {
        if (!headRequest.WeekRangeStart.HasValue || !headRequest.WeekRangeEnd.HasValue)
            return new List<TimeEntryPointsEntity>();

        // Get account ID from current child requests
        int accountId = currentChildRequests
            .Where(r => r.TimeEntryPoint?.TimeEntry != null)
            .Select(r => r.TimeEntryPoint!.TimeEntry!.AccountId)
            .FirstOrDefault();

        if (accountId == 0)
        {
            accountId = headRequest.AccountId ?? 0;
        }

        if (accountId == 0)
            return new List<TimeEntryPointsEntity>();

        // Get pending request point IDs to filter them out
        HashSet<int> pendingPointIds = currentChildRequests
            .Where(r => r.Status == "Pending" && r.TimeEntryPointId.HasValue)
            .Select(r => r.TimeEntryPointId!.Value)
            .ToHashSet();

        // Query approved overtime requests for the week across all weekly requests
        return db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.TimeEntry)
            .Where(x => x.RequestType == (int)CheckInApprovalRequestTypes.OT &&
                       x.Status == "Approved" &&
                       x.TimeEntryPoint != null &&
                       x.TimeEntryPoint.TimeEntry != null &&
                       x.TimeEntryPoint.TimeEntry.AccountId == accountId &&
                       x.WeeklyGroupId != null)
            .ToList()
            .Where(x =>
            {
                // Runs one query per matching request to load its weekly head; rows whose head has
                // a different week range are dropped.
                CheckInApprovalRequestsEntity? parentRequest = db.CheckInApprovalRequests
                    .FirstOrDefault(h => h.Id == x.WeeklyGroupId);
                return parentRequest != null && 
                       parentRequest.WeekRangeStart == headRequest.WeekRangeStart &&
                       parentRequest.WeekRangeEnd == headRequest.WeekRangeEnd;
            })
            .Where(r => r.TimeEntryPoint != null)
            .Where(r => !pendingPointIds.Contains(r.TimeEntryPointId!.Value))
            .Select(r => r.TimeEntryPoint!)
            .OrderBy(p => p.Date)
            .ToList();
    }

    /// <summary>
    /// Adds complete intervals (check-in/check-out pairs) to points list.
    /// If there's a check-out but no matching check-in for a point, looks for the check-in before the point.
    /// </summary>
    private static List<TimeEntryPointsEntity> GetCompleteIntervalPoints(List<TimeEntryPointsEntity> requestPoints, List<TimeEntryPointsEntity> allPoints)
    {
        List<TimeEntryPointsEntity> pointsForDuration = new List<TimeEntryPointsEntity>(requestPoints);
        HashSet<int> requestPointIds = requestPoints.Select(p => p.Id).ToHashSet();
        List<TimeEntryPointsEntity> orderedAllPoints = allPoints.OrderBy(p => p.Date).ToList();

        // Only check if there are endpoint points (Check-out = 1 or Break = 2)
        foreach (TimeEntryPointsEntity point in requestPoints.Where(p => p.Type == POINT_TYPE_CHECK_OUT || p.Type == POINT_TYPE_MEAL_BREAK))
        {
            // Check if this check-out has a matching check-in within requestPoints
            bool hasMatchingCheckIn = requestPoints.Where(p => p.Date < point.Date).OrderByDescending(p => p.Date).FirstOrDefault()?.Type == POINT_TYPE_CHECK_IN;

            if (!hasMatchingCheckIn)
            {
                // This check-out doesn't have a check-in in requestPoints - look for the check-in before it
                TimeEntryPointsEntity? matchingCheckIn = orderedAllPoints
                    .Where(p => p.Type == POINT_TYPE_CHECK_IN && 
                               p.Date < point.Date &&
                               !requestPointIds.Contains(p.Id))
                    .OrderByDescending(p => p.Date)
                    .FirstOrDefault();

                // The same check-in can precede several endpoints; it is added only once.
                if (matchingCheckIn != null && !pointsForDuration.Any(p => p.Id == matchingCheckIn.Id))
                {
                    pointsForDuration.Add(matchingCheckIn);
                }
            }
        }

        return pointsForDuration.OrderBy(p => p.Date).ToList();
    }

    /// <summary>
    /// Gets points that belong to approved request's time entry
    /// </summary>
    private static HashSet<int> GetIntervalPointIds(List<TimeEntryPointsEntity> allPoints, TimeEntryPointsEntity targetPoint)
    {
        HashSet<int> requestPointIds = new();
        List<TimeEntryPointsEntity> orderedPoints = allPoints.OrderBy(p => p.Date).ToList();
        List<List<TimeEntryPointsEntity>> intervals = new();
        List<TimeEntryPointsEntity>? currentInterval = null;

        foreach (TimeEntryPointsEntity p in orderedPoints)
        {
            // Consecutive check-ins without an endpoint are joined into one interval.
            if (p.Type == POINT_TYPE_CHECK_IN)
            {
                if (currentInterval == null)
                {
                    currentInterval = new List<TimeEntryPointsEntity> { p };
                }
                else
                {
                    currentInterval.Add(p);
                }
            }
            else if (p.Type == POINT_TYPE_CHECK_OUT || p.Type == POINT_TYPE_MEAL_BREAK)
            {
                // An endpoint with no open interval is not placed in any interval.
                if (currentInterval != null)
                {
                    currentInterval.Add(p);
                    intervals.Add(currentInterval);
                    currentInterval = null;
                }
            }
        }
        // A trailing open interval is kept so a target point inside it can still be matched.
        if (currentInterval != null && currentInterval.Any())
        {
            intervals.Add(currentInterval);
        }

        List<TimeEntryPointsEntity>? matchingInterval = intervals.FirstOrDefault(interval =>
            interval.Any(p => p.Id == targetPoint.Id));
        
        if (matchingInterval != null)
        {
            foreach (TimeEntryPointsEntity p in matchingInterval)
            {
                requestPointIds.Add(p.Id);
            }
        }
        else
        {
            // When the target point belongs to no interval, only that point itself is excluded.
            requestPointIds.Add(targetPoint.Id);
        }

        return requestPointIds;
    }

    /// <summary>
    /// Calculates hours from specific point IDs, using check-in/check-out pairs.
    /// </summary>
    private TimeSpan CalculateHoursFromSpecificPoints(List<TimeEntriesEntity> portalEntries, HashSet<int> pointIdsToInclude)
    {
        TimeSpan totalDuration = TimeSpan.Zero;
        foreach (TimeEntriesEntity entry in portalEntries)
        {
            // Only the chosen points of each entry are paired, so an approved check-out with no
            // approved check-in adds nothing.
            List<TimeEntryPointsEntity> points = entry.TimeEntryPoints
                .Where(p => pointIdsToInclude.Contains(p.Id))
                .OrderBy(p => p.Date)
                .ToList();

            totalDuration += CalculateDuration(points);
        }

        return totalDuration;
    }

    /// <summary>
    /// Calculates total hours from portal entries (excluding declined requests)
    /// Handles check-in/check-out pairs the same way as CalculateDuration
    /// </summary>
    private TimeSpan SumPortalEntries(List<TimeEntriesEntity> portalEntries)
    {
        TimeSpan totalDuration = TimeSpan.Zero;
        foreach (TimeEntriesEntity entry in portalEntries)
        {
            List<TimeEntryPointsEntity> points = entry.TimeEntryPoints.OrderBy(p => p.Date).ToList();
            
            // Use same logic as CalculateDuration to handle check-in/check-out pairs correctly
            DateTimeOffset? currentCheckIn = null;
            foreach (TimeEntryPointsEntity point in points)
            {
                switch (point.Type)
                {
                    case POINT_TYPE_MEAL_BREAK:
                        // Break start - end current check-in period
                        if (currentCheckIn.HasValue)
                        {
                            totalDuration += point.Date - currentCheckIn.Value;
                            currentCheckIn = null;
                        }
                        break;

                    case POINT_TYPE_CHECK_IN:
                        // Check in or Meal Break resume - start of work period
                        if (currentCheckIn.HasValue)
                        {
                            // If there's already an active check-in, end it first (shouldn't happen but safety)
                            totalDuration += point.Date - currentCheckIn.Value;
                        }
                        currentCheckIn = point.Date;
                        break;

                    case POINT_TYPE_CHECK_OUT:
                        // Check out - end of work period
                        if (currentCheckIn.HasValue)
                        {
                            totalDuration += point.Date - currentCheckIn.Value;
                            currentCheckIn = null;
                        }
                        break;
                }
            }
            
            // If portal entry still has open CHECK-IN at the end, add time to portal end
            if (currentCheckIn.HasValue)
            {
                // Same open-entry rule as the daily breakdown, so the weekly total and the sum of
                // the daily values agree for the same entries.
                DateTimeOffset portalEnd = entry.EndDate ?? DateTimeOffset.Now;
                totalDuration += portalEnd - currentCheckIn.Value;
            }
        }
        
        return totalDuration;
    }

    /// <summary>
    /// Adds time to the appropriate day(s), distributing across days if time crosses midnight
    /// </summary>
    /// <param name="result">Dictionary to store hours by date</param>
    /// <param name="startTime">Start time</param>
    /// <param name="endTime">End time</param>
    private static void AddTimeToDay(Dictionary<DateTime, double> result, DateTimeOffset startTime, DateTimeOffset endTime)
    {
        DateTimeOffset currentTime = startTime;

        // Distribute time across days if it spans multiple days
        while (currentTime.Date < endTime.Date)
        {
            // Calculate hours until end of day
            DateTime endOfDay = currentTime.Date.AddDays(1);
            // Convert to DateTimeOffset with same offset as currentTime for proper comparison
            DateTimeOffset endOfDayOffset = new DateTimeOffset(endOfDay, currentTime.Offset);
            
            TimeSpan timeUntilEndOfDay = endOfDayOffset - currentTime;
            double hoursUntilEndOfDay = timeUntilEndOfDay.TotalHours;

            // Add to current day
            if (result.ContainsKey(currentTime.Date))
            {
                result[currentTime.Date] += hoursUntilEndOfDay;
            }

            // Move to next day
            currentTime = endOfDayOffset;
        }

        // Add remaining time to the final day
        if (currentTime.Date == endTime.Date)
        {
            TimeSpan remainingTime = endTime - currentTime;
            double remainingHours = remainingTime.TotalHours;

            if (result.ContainsKey(currentTime.Date))
            {
                result[currentTime.Date] += remainingHours;
            }
        }
    }

    /// <summary>
    /// The entry starts at its earliest point and is closed at its last check-out when that comes after its last
    /// check-in, else open (as CheckInService keeps an entry); an entry without points is left as it is.
    /// </summary>
    public async Task CalculateTimeEntryHoursAsync(EnterpriseServerContext db, int timeEntryId)
    {
        var timeEntry = await db.TimeEntries.Include(x => x.TimeEntryPoints).FirstOrDefaultAsync(x => x.Id == timeEntryId);
        if (timeEntry == null || timeEntry.TimeEntryPoints.Count == 0)
            return;
        var lastCheckIn = timeEntry.TimeEntryPoints.Where(p => p.Type == POINT_TYPE_CHECK_IN).OrderByDescending(p => p.Date).FirstOrDefault();
        var lastCheckOut = timeEntry.TimeEntryPoints.Where(p => p.Type == POINT_TYPE_CHECK_OUT).OrderByDescending(p => p.Date).FirstOrDefault();
        var closed = lastCheckOut != null && (lastCheckIn == null || lastCheckOut.Date > lastCheckIn.Date);
        timeEntry.StartDate = timeEntry.TimeEntryPoints.Min(p => p.Date);
        timeEntry.EndDate = closed ? lastCheckOut.Date : null;
        timeEntry.Type = (int)(closed ? global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryType.CheckOut : global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryType.CheckIn);
        timeEntry.LastUpdated = DateTimeOffset.Now;
        await db.SaveChangesAsync();
    }
}
