/*
 * Computes an account's worked hours for a week from its portal time entries.
 * CalculateTotalWeeklyHours loads the entries that start inside the week, with their points and
 * approval requests, and passes them to SumPortalWithoutDeclinedFilter. SumPortalExcludingPoints
 * runs the same walk but first drops points by id. Each walk goes through an entry's points in
 * date order and adds the span from each Clock In to the next stop point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
    /// <summary>
    /// Sums the worked time of the given portal entries, ignoring the points whose ids are excluded.
    /// An open Clock In runs until the entry's end date, or until now if the entry has none.
    /// </summary>
    private static TimeSpan SumPortalExcludingPoints(List<TimeEntriesEntity> portalEntries,
        HashSet<int> excludePointIds)
    {
        var totalPortalTime = TimeSpan.Zero;

        foreach (var entry in portalEntries)
        {
            // Points are excluded before sorting, so dropping a Clock Out lets the Clock In before
            // it run on to the next stop point or, if there is none, to the entry's end.
            var pointsAll = entry.TimeEntryPoints
                .Where(p => !excludePointIds.Contains(p.Id))
                .OrderBy(p => p.Date)
                .ToList();

            DateTimeOffset? clockInTime = null;
            foreach (var point in pointsAll)
            {
                if (point.Type == 2) // Clock Out
                {
                    // A Clock Out with no open Clock In, such as one that comes first, adds
                    // nothing.
                    if (clockInTime.HasValue)
                    {
                        totalPortalTime += point.Date - clockInTime.Value;
                        clockInTime = null;
                    }
                }
                else if (point.Type == 0) // Clock In
                {
                    // A second Clock In without a stop closes the open span first: In 9:00, In
                    // 10:00, Out 12:00 adds 1h and then 2h, for 3h in all.
                    if (clockInTime.HasValue)
                        totalPortalTime += point.Date - clockInTime.Value;
                    clockInTime = point.Date;
                }
                else if (point.Type == 1) // End
                {
                    if (clockInTime.HasValue)
                    {
                        totalPortalTime += point.Date - clockInTime.Value;
                        clockInTime = null;
                    }
                }
            }

            // An unclosed Clock In is counted up to EndDate or to the current time, so a running
            // entry's total grows on each call.
            if (clockInTime.HasValue)
                totalPortalTime += (entry.EndDate ?? DateTimeOffset.Now) - clockInTime.Value;
        }

        return totalPortalTime;
    }

    private static double CalculateTotalWeeklyHours(EnterpriseServerContext db, int accountId, DateTime weekStart, DateTime weekEnd)
    {
        // The week bounds use the server's current UTC offset, not the offset stored on each
        // entry.
        var serverOffset = DateTimeOffset.Now.Offset;
        var weekStartOffset = new DateTimeOffset(weekStart.Date, serverOffset);
        // The end bound is the day after weekEnd and is exclusive, so a Monday to Sunday week
        // includes entries that start at any time on Sunday.
        var weekEndOffset = new DateTimeOffset(weekEnd.Date.AddDays(1), serverOffset);

        var allPortalEntriesInWeek = db.TimeEntries
            .Include(t => t.TimeEntryPoints)
                .ThenInclude(x => x.CheckInApprovalRequests)
            .Where(t => t.AccountId == accountId && t.StartDate >= weekStartOffset && t.StartDate < weekEndOffset)
            .FilterDeclinedTimeEntryPointsQuery()
            .ToList();

        var totalPortalTime = SumPortalWithoutDeclinedFilter(allPortalEntriesInWeek);
        // Rounds to two decimals: 7h 20min is 7.3333 hours and returns 7.33.
        return Math.Round(totalPortalTime.TotalHours, 2);
    }

    /// <summary>Sums the worked time of portal entries that are already filtered and have their points loaded.</summary>
    private static TimeSpan SumPortalWithoutDeclinedFilter(List<TimeEntriesEntity> portalEntries)
    {
        var totalPortalTime = TimeSpan.Zero;

        foreach (var entry in portalEntries)
        {
            // No point is removed here, so every point left in TimeEntryPoints by the caller's
            // query is counted.
            var pointsAll = entry.TimeEntryPoints
                .OrderBy(p => p.Date)
                .ToList();

            DateTimeOffset? clockInTime = null;
            foreach (var point in pointsAll)
            {
                if (point.Type == 2)
                {
                    if (clockInTime.HasValue)
                    {
                        totalPortalTime += point.Date - clockInTime.Value;
                        clockInTime = null;
                    }
                }
                else if (point.Type == 0)
                {
                    if (clockInTime.HasValue)
                        totalPortalTime += point.Date - clockInTime.Value;
                    clockInTime = point.Date;
                }
                else if (point.Type == 1)
                {
                    if (clockInTime.HasValue)
                    {
                        totalPortalTime += point.Date - clockInTime.Value;
                        clockInTime = null;
                    }
                }
            }

            if (clockInTime.HasValue)
                totalPortalTime += (entry.EndDate ?? DateTimeOffset.Now) - clockInTime.Value;
        }

        return totalPortalTime;
    }
}
