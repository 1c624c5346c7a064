/*
 * Splits time entries whose check-in and check-out fall on different calendar dates into one entry
 * per day, and recalculates an entry's start date, end date and type from its non-declined points.
 * SplitCrossDayEntries pairs each check-in with the next later check-out. For each night a pair
 * crosses, it closes the current entry at 23:59:59, opens a new entry at midnight with a
 * continuation check-in, and copies the check-in's links. The original check-out then moves to the
 * last entry. UpdateTimeEntryTypeAndDates runs UpdateStartDate and then UpdateSessionState on a
 * loaded entry, and saves only if change tracking reports an edit. Each of the two async methods
 * creates its own context and disposes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInService : ICheckInService
{

    /// <summary>
    /// Worked example: a check-in on Mon 22:00 and a check-out on Wed 06:00, both at +02:00, give
    /// daysDifference 2. The entry gets a check-out at Mon 23:59:59. A new entry starts Tue 00:00
    /// and ends Tue 23:59:59, and another starts Wed 00:00. The original check-out moves to the Wed
    /// entry, which then ends at 06:00, giving 3 entries.
    /// </summary>
    private async Task SplitCrossDayEntries(int timeEntryId)
    {
        // A fresh context per call means the entities changed here are tracked only by this
        // context, and it is released in the finally block even if a save throws.
        EnterpriseServerContext db = _dbContextFactory.Create();
        try
        {
            // First, check if this TimeEntry has points that cross day boundaries
            TimeEntriesEntity? timeEntry = await db.TimeEntries
                .Include(t => t.TimeEntryPoints)
                .ThenInclude(p => p.TimeEntryLinks)
                .Include(t => t.TimeEntryPoints)
                .ThenInclude(p => p.CheckInApprovalRequests)
                .FilterDeclinedTimeEntryPointsQuery()
                .FirstOrDefaultAsync(t => t.Id == timeEntryId);

            // An unknown id is ignored silently here, whereas UpdateTimeEntryTypeAndDates throws.
            if (timeEntry == null)
                return;

            // Get all valid points ordered by date
            List<TimeEntryPointsEntity> validPoints = timeEntry.TimeEntryPoints
                .Where(p => p.CheckInApprovalRequests == null || p.CheckInApprovalRequests.Status != CheckInRequestsService.Declined)
                .OrderBy(p => p.Date)
                .ToList();

            // With fewer than two points the span check is skipped, but the pair loop below then
            // finds nothing to pair, because Count - 1 is 0 or -1.
            if (validPoints.Count >= 2)
            {
                // Check if the entry spans multiple days
                DateTime firstDate = validPoints.First().Date.Date;
                DateTime lastDate = validPoints.Last().Date.Date;
                // Both ends are truncated to dates first, so Mon 23:00 to Tue 01:00 gives 1 day
                // even though only two hours pass.
                int totalDays = (lastDate - firstDate).Days;

                if (totalDays == 0)
                {
                    _taskManager.Write("All points are within single day - skipping cross-day split check");
                    return; // All points within same day, no split needed
                }

                _taskManager.Write($"Points span {totalDays} day(s) - checking for cross-day entries to split");
            }

            // Only entries of accounts with a linked peer are split
            int? linkedPeerId = _userController.GetLinkedPeerIdByOrgUserAccountId(timeEntry.AccountId);
            // Entries whose account has no linked peer are never split, even if they cross
            // midnight.
            if (linkedPeerId == null)
                return;
            
            // If we have CheckIn -> CheckOut pairs that cross day boundaries, split them
            // Work with a copy of the list to avoid "Collection was modified" error
            List<TimeEntryPointsEntity> pointsToProcess = new List<TimeEntryPointsEntity>(validPoints);
            
            // The loop stops one short of the end because the last point has no later point to
            // pair with. It walks a snapshot, so points added during splitting are not revisited.
            for (int i = 0; i < pointsToProcess.Count - 1; i++)
            {
                TimeEntryPointsEntity checkInPoint = pointsToProcess[i];
                
                // Only check-in points start a pair. Check-out points are reached through the
                // search below.
                if (checkInPoint.Type != TimeEntryPointsService.CheckInType)
                    continue;

                // Check if this is an auto-created split point - skip it to avoid infinite loops
                if (checkInPoint.Comment?.Contains("Auto-split") == true)
                    continue;

                // Find the next CheckOut
                TimeEntryPointsEntity? checkOutPoint = pointsToProcess.Skip(i + 1)
                    .FirstOrDefault(p => p.Type == TimeEntryPointsService.CheckOutType && p.Date > checkInPoint.Date);

                // A check-in with no later check-out is an open session and is left unsplit.
                if (checkOutPoint == null)
                    continue;

                // Check if CheckIn and CheckOut cross day boundary
                int daysDifference = (checkOutPoint.Date.Date - checkInPoint.Date.Date).Days;
                
                // The dates compared are those in each point's own offset.
                if (daysDifference == 0)
                    continue; // Same day, no split needed
                
                _taskManager.Write($"Found cross-day entry spanning {daysDifference} day(s): CheckIn {checkInPoint.Date.ToLocalString()} -> CheckOut {checkOutPoint.Date.ToLocalString()}");

                // Check if original entry has approval requests that need overtime checking
                bool originalHasApprovalRequest = checkInPoint.CheckInApprovalRequests != null;
                
                // The check-in's approval flag is captured before any changes and decides whether
                // each generated end-of-day check-out and continuation check-in goes through
                // overtime handling.
                if(originalHasApprovalRequest)
                {
                    _taskManager.Write($"Original CheckIn point has approval request - will create approval requests for auto-split points");
                }

                // The check-out's flag is used only if the check-out is later moved to a new
                // entry.
                bool checkOutHasApprovalRequest = checkOutPoint.CheckInApprovalRequests != null;

                if (checkOutHasApprovalRequest)
                {
                    _taskManager.Write("Original CheckOut point has approval request - will create approval request for moved CheckOut");
                }

                // Get checkIn links before splitting
                List<TimeEntryLinksEntity> checkInLinks = await db.TimeEntryLinks
                    .Where(l => l.TimeEntryId == checkInPoint.Id)
                    .ToListAsync();

                // For multi-day entries: split into multiple complete CheckIn/CheckOut pairs
                // Day 1: original CheckIn + auto "end of day" CheckOut
                // Day 2: new TimeEntry with auto "continuation" CheckIn + auto "end of day" CheckOut
                // Day N: new TimeEntry with auto "continuation" CheckIn + original CheckOut
                
                DateTime currentDate = checkInPoint.Date.Date;
                DateTime lastDateInRange = checkOutPoint.Date.Date;
                // The current entry id names the entry that receives the next end-of-day
                // check-out. It starts as the original entry and is replaced by each entry created
                // in the loop.
                int currentTimeEntryId = timeEntryId;
                
                // Runs once for each midnight crossed, so twice for daysDifference 2. Every
                // boundary uses the check-in's offset, so all generated times are in that offset.
                while (currentDate < lastDateInRange)
                {
                    // Create auto CheckOut at end of current day
                    DateTimeOffset endOfDay = new DateTimeOffset(currentDate.Year, currentDate.Month, currentDate.Day, 
                        23, 59, 59, checkInPoint.Date.Offset);
                    
                    // The end-of-day check-out copies site, IP address and editor from the
                    // original check-out, while the continuation check-in below copies them from
                    // the original check-in.
                    TimeEntryPointsEntity endOfDayCheckOut = new TimeEntryPointsEntity()
                    {
                        TimeEntryId = currentTimeEntryId,
                        Date = endOfDay,
                        Type = TimeEntryPointsService.CheckOutType,
                        Site = checkOutPoint.Site,
                        Comment = "Auto-split: End of day",
                        IpAddress = checkOutPoint.IpAddress,
                        EditorId = checkOutPoint.EditorId,
                        LastUpdated = DateTimeOffset.Now
                    };

                    db.TimeEntryPoints.Add(endOfDayCheckOut);
                    // Saving here lets the store assign endOfDayCheckOut.Id, which the overtime
                    // call needs.
                    await db.SaveChangesAsync();

                    // Handle overtime for end-of-day auto-split check-out point
                    if (originalHasApprovalRequest)
                    {
                        await _checkInOvertimeService.HandlePendingApprovalAndOvertimeRequests(currentTimeEntryId, endOfDayCheckOut.Id, endOfDayCheckOut.Date);
                        _taskManager.Write($"Handled overtime check for auto CheckOut point {endOfDayCheckOut.Id}");
                    }

                    // Update current time entry to END at end of current day
                    TimeEntriesEntity? currentTimeEntry = await db.TimeEntries.FindAsync(currentTimeEntryId);
                    // FindAsync returns the already-tracked instance when there is one. On the
                    // first pass this is the entry loaded at the top.
                    if (currentTimeEntry != null)
                    {
                        // The entry is closed at the day boundary, not at the real check-out time,
                        // which only the last entry receives.
                        currentTimeEntry.EndDate = endOfDay;
                        currentTimeEntry.Type = TimeEntriesService.CheckOutType;
                        currentTimeEntry.LastUpdated = DateTimeOffset.Now;
                        db.TimeEntries.Update(currentTimeEntry);
                        await db.SaveChangesAsync();
                    }

                    _taskManager.Write($"Added auto CheckOut at {endOfDayCheckOut.Date.ToLocalString()} to TimeEntry {currentTimeEntryId}");

                    // Create new TimeEntry for next day
                    currentDate = currentDate.AddDays(1);
                    DateTimeOffset startOfNextDay = new DateTimeOffset(currentDate.Year, currentDate.Month, currentDate.Day, 
                        0, 0, 0, checkInPoint.Date.Offset);

                    // The new entry starts open, with type CheckIn and no EndDate. It is closed
                    // either by the next loop pass or by the final-entry step after the loop.
                    TimeEntriesEntity newTimeEntry = new TimeEntriesEntity()
                    {
                        AccountId = timeEntry.AccountId,
                        Type = TimeEntriesService.CheckInType,
                        StartDate = startOfNextDay,
                        EndDate = null,
                        EditorId = timeEntry.EditorId,
                        LastUpdated = DateTimeOffset.Now,
                    };

                    db.TimeEntries.Add(newTimeEntry);
                    await db.SaveChangesAsync();
                    
                    // The Id is read only after SaveChangesAsync, when the store has assigned it.
                    // The continuation check-in and later passes attach to it.
                    currentTimeEntryId = newTimeEntry.Id;
                    _taskManager.Write($"Created new TimeEntry {currentTimeEntryId} for {startOfNextDay.ToLocalString()}");

                    // Create auto CheckIn at start of next day
                    TimeEntryPointsEntity nextDayCheckIn = new TimeEntryPointsEntity()
                    {
                        TimeEntryId = currentTimeEntryId,
                        Date = startOfNextDay,
                        Type = TimeEntryPointsService.CheckInType,
                        Site = checkInPoint.Site,
                        Comment = "Auto-split: Continuation from previous day",
                        IpAddress = checkInPoint.IpAddress,
                        EditorId = checkInPoint.EditorId,
                        LastUpdated = DateTimeOffset.Now
                    };

                    db.TimeEntryPoints.Add(nextDayCheckIn);
                    await db.SaveChangesAsync();
                    
                    _taskManager.Write($"Added auto CheckIn at {nextDayCheckIn.Date.ToLocalString()} to TimeEntry {currentTimeEntryId}");

                    // Handle overtime for auto-split check-in point
                    if (originalHasApprovalRequest)
                    {
                        // Receives the generated check-in's own id and midnight timestamp, not the
                        // original check-in's.
                        await _checkInOvertimeService.HandleOvertimeCheckOnCheckIn(nextDayCheckIn.Id, nextDayCheckIn.Date, true);
                        _taskManager.Write($"Handled overtime check for auto CheckIn point {nextDayCheckIn.Id}");
                    }

                    // Copy links to new CheckIn
                    foreach (TimeEntryLinksEntity link in checkInLinks)
                    {
                        // The links were read by matching TimeEntryId against the original
                        // check-in point's id, and the copies put the new check-in point's id in
                        // that same column.
                        TimeEntryLinksEntity newLink = new TimeEntryLinksEntity()
                        {
                            TimeEntryId = nextDayCheckIn.Id,
                            Type = link.Type,
                            Value = link.Value
                        };
                        db.TimeEntryLinks.Add(newLink);
                    }
                    // One save covers all links copied for this day. With no links, nothing new is
                    // written.
                    await db.SaveChangesAsync();
                    
                    _taskManager.Write($"Copied {checkInLinks.Count} customer/ticket link(s) to new CheckIn");
                }

                // The original CheckOut stays in the last TimeEntry we created
                // But make sure it's pointing to the correct TimeEntry
                if (checkOutPoint.TimeEntryId != currentTimeEntryId)
                {
                    // Once the loop has run, the current entry id points to the newest entry. The
                    // check-out is reattached there, so it leaves the entry that now ends at the
                    // first midnight.
                    checkOutPoint.TimeEntryId = currentTimeEntryId;
                    db.TimeEntryPoints.Update(checkOutPoint);
                    await db.SaveChangesAsync();
                    
                    _taskManager.Write($"Moved original CheckOut to TimeEntry {currentTimeEntryId}");
                    
                    // Handle approval requests for the moved CheckOut point
                    if (checkOutHasApprovalRequest)
                    {
                        // Handled with the check-out's real timestamp, now under the entry it was
                        // moved to.
                        await _checkInOvertimeService.HandlePendingApprovalAndOvertimeRequests(currentTimeEntryId, checkOutPoint.Id, checkOutPoint.Date);
                        _taskManager.Write($"Handled overtime check for moved CheckOut point {checkOutPoint.Id}");
                    }
                }

                // Close the last TimeEntry at the orginal CheckOut time
                TimeEntriesEntity? finalTimeEntry = await db.TimeEntries.FindAsync(currentTimeEntryId);
                if (finalTimeEntry != null)
                {
                    // Unlike the intermediate entries, the last entry ends at the actual check-out
                    // time.
                    finalTimeEntry.EndDate = checkOutPoint.Date;
                    finalTimeEntry.Type = TimeEntriesService.CheckOutType;
                    finalTimeEntry.LastUpdated = DateTimeOffset.Now;
                    db.TimeEntries.Update(finalTimeEntry);
                    await db.SaveChangesAsync();
                }

                // The reported count assumes one entry per calendar date from check-in to
                // check-out, that is, daysDifference + 1.
                _taskManager.Write($"Successfully split cross-day entry into {daysDifference + 1} separate TimeEntry records");
            }
        }
        finally
        {
            if (db != null)
                await db.DisposeAsync();
        }
    }

    /// <summary>
    /// Recalculates one entry from its points that are not declined. A missing entry throws
    /// InvalidOperationException. A null pointEditorId leaves the editor as it is, and a different
    /// non-null value replaces it.
    /// </summary>
    private async Task UpdateTimeEntryTypeAndDates(int id, int? pointEditorId)
    {
        EnterpriseServerContext db = _dbContextFactory.Create();
        try
        {
            //load up the DB version of the TimeEntry
            TimeEntriesEntity dbTimeEntry = await db.TimeEntries.Include(t => t.TimeEntryPoints)
            .ThenInclude(p => p.CheckInApprovalRequests)
            .FirstOrDefaultAsync(t => t.Id == id) ?? throw new InvalidOperationException($"Can't find Time Entry with id {id}");

            // Get all valid (non-declined) time entry points
            List<TimeEntryPointsEntity> validPoints = dbTimeEntry.TimeEntryPoints.Where(p => p.CheckInApprovalRequests == null ||
            p.CheckInApprovalRequests.Status != CheckInRequestsService.Declined).ToList();

            // Update start date, state (end date and type), and editor of time entry
            UpdateStartDate(dbTimeEntry, validPoints);
            // The start date is set first, then the end date and type. Both steps only change the
            // tracked entity in memory, and nothing is written until the check below.
            UpdateSessionState(dbTimeEntry, validPoints);
            if (pointEditorId != null && dbTimeEntry.EditorId != pointEditorId)
            {
                _taskManager.Write($"Change Time Entry Editor Id from {dbTimeEntry.EditorId} to {pointEditorId}.");
                dbTimeEntry.EditorId = pointEditorId;
            }

            // Save changes if the entry was modified
            if (db.Entry(dbTimeEntry).State != EntityState.Unchanged)
            {
                // Update starts tracking every entity reachable from the entry. Clearing the
                // Editor navigation keeps a loaded editor object out of that graph, so EditorId
                // alone carries the editor.
                dbTimeEntry.Editor = null;
                dbTimeEntry.LastUpdated = DateTimeOffset.Now;
                db.TimeEntries.Update(dbTimeEntry);
                await db.SaveChangesAsync();
            }
        }
        finally
        {
            if (db != null)
                await db.DisposeAsync();
        }
    }

    /// <summary>
    /// Takes the earliest valid point regardless of type. For points at 09:00 (check-out) and 08:30
    /// (check-in), the start becomes 08:30. With no points, the start date is left unchanged.
    /// </summary>
    private void UpdateStartDate(TimeEntriesEntity dbTimeEntry, List<TimeEntryPointsEntity> validPoints)
    {
        // Find the earliest point date for proper start date synchronization
        TimeEntryPointsEntity? earliestPoint = validPoints.OrderBy(p => p.Date).FirstOrDefault();

        // A point whose date already equals StartDate causes no assignment, so the entry stays
        // unmodified.
        if (earliestPoint != null && earliestPoint.Date != dbTimeEntry.StartDate)
        {
            _taskManager.Write("Changing Time Entry start date from " + dbTimeEntry.StartDate.ToLocalString() + " to " + earliestPoint.Date.ToLocalString());
            dbTimeEntry.StartDate = earliestPoint.Date;
        }
    }

    /// <summary>
    /// Decides the state from the latest check-in and check-out. No points, or no check-out, means
    /// open. Only check-outs means closed at the latest check-out. Otherwise, the later of the two
    /// wins, and on equal timestamps the check-out is not later, so the entry stays open.
    /// </summary>
    private void UpdateSessionState(TimeEntriesEntity dbTimeEntry, List<TimeEntryPointsEntity> validPoints)
    {
        if (!validPoints.Any())
        {
            SetCheckInState(dbTimeEntry, "no valid points");
            return;
        }

        TimeEntryPointsEntity? lastCheckOut = validPoints.Where(p => p.Type == TimeEntryPointsService.CheckOutType).OrderByDescending(p => p.Date).FirstOrDefault();
        TimeEntryPointsEntity? lastCheckIn = validPoints.Where(p => p.Type == TimeEntryPointsService.CheckInType).OrderByDescending(p => p.Date).FirstOrDefault();

        if (lastCheckOut == null)
        {
            SetCheckInState(dbTimeEntry, "no checkout points");
            return;
        }

        if (lastCheckIn == null)
        {
            // Only checkout points - this is inconsistent state that should be auto-corrected
            SetCheckOutState(dbTimeEntry, lastCheckOut.Date, "only checkout points");
            return;
        }

        // Determine session state based on chronological order
        if (lastCheckOut.Date > lastCheckIn.Date)
        {
            SetCheckOutState(dbTimeEntry, lastCheckOut.Date, "last point is checkout");
        }
        else
        {
            SetCheckInState(dbTimeEntry, "last point is checkin");
        }
    }

    /// <summary>
    /// Opens the entry by clearing EndDate and setting type CheckIn. It writes each field and its
    /// log line only when the field differs, which keeps the entry Unchanged when it is already
    /// open.
    /// </summary>
    private void SetCheckInState(TimeEntriesEntity dbTimeEntry, string reason)
    {
        if (dbTimeEntry.EndDate != null)
        {
            _taskManager.Write("Changing Time Entry end date to null because " + reason);
            dbTimeEntry.EndDate = null;
        }
        if (dbTimeEntry.Type != TimeEntriesService.CheckInType)
        {
            _taskManager.Write("Changing Time Entry type to CheckIn because " + reason);
            dbTimeEntry.Type = TimeEntriesService.CheckInType;
        }
    }
}
