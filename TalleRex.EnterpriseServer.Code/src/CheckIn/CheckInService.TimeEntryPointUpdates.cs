/*
 * Saves one time entry point into its parent time entry and writes a history row with the entry's
 * duration before and after the change. After saving, it refreshes the point's links and the
 * entry's type and dates. A new check-out may split the entry in two, and any check-out triggers
 * the cross-day split. Overtime handling is then passed to the overtime service.
 * AddOrUpdateTimeEntryPoint saves first so that the ids passed to the later calls exist.
 * SplitEntryAtCheckOut opens its own context and moves every point up to the check-out into a new
 * entry when the next non-declined point is a check-in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        /// <summary>
        /// Returns the saved point's id, which the database generates for a new point during the
        /// first SaveChangesAsync.
        /// </summary>
        private async Task<int> AddOrUpdateTimeEntryPoint(TimeEntryPoint point)
        {
            var pointEntity = point.ToTimeEntryPointsEntity();

            // Clearing the navigation leaves EditorId as the only link to the editor, so no
            // separate editor object goes into the context with the point.
            pointEntity.Editor = null;
            // A set editor id that belongs to someone else is replaced by the current user, and a
            // null editor id stays null. For example, EditorId 7 saved by user 3 becomes 3.
            if (pointEntity.EditorId != null && pointEntity.EditorId != _securityContext.User.UserId)
            {
                pointEntity.EditorId = _securityContext.User.UserId;
            }

            pointEntity.LastUpdated = DateTimeOffset.Now;

            this._taskManager.Write($"Adding or updating Time Entry Point {point.Id}");
            EnterpriseServerContext db = _dbFactory.Create();

            try
            {
                // The parent entry is loaded with its points, their editors, links and approval
                // requests. Declined points are filtered out. These points are tracked by db,
                // which the Local lookup further down depends on.
                var checkIn = await db.TimeEntries.Include(t => t.TimeEntryPoints).ThenInclude(p => p.Editor)
                     .Include(t => t.TimeEntryPoints).ThenInclude(p => p.TimeEntryLinks)
                     .Include(t => t.TimeEntryPoints).ThenInclude(p => p.CheckInApprovalRequests)
                     .Include(t => t.Editor)
                     .FilterDeclinedTimeEntryPointsQuery().FirstOrDefaultAsync(x => x.Id == point.TimeEntryId);

                // A new Check In on an already closed Time Entry reopens it.
                if (point.Type == TimeEntryPointType.CheckIn && checkIn.EndDate != null)
                {
                    // This is saved at once, before the history row and the point itself are
                    // written.
                    checkIn.EndDate = null;
                    db.TimeEntries.Update(checkIn);
                    await db.SaveChangesAsync();
                }

                // Customers and tickets are recorded with BeforeAfterFlag true, and ticket ids
                // pass through Convert.ToInt32.
                CheckInHistoryEntity newHistoryEntity = new CheckInHistoryEntity()
                {
                    CheckInAccountId = checkIn.AccountId,
                    SiteAfter = (int)point.Site,
                    Date = global::System.DateTime.Now,
                    CheckInDate = point.Date.DateTime,
                    EditorId = checkIn.Editor?.UserID,
                    CheckInHistoryCustomers = point.Customers.Select(x => new CheckInHistoryCustomersEntity()
                    {
                        CustomerId = x.Id,
                        BeforeAfterFlag = true
                    }).ToList(),
                    CheckInHistoryTickets = point.Tickets.Select(x => new CheckInHistoryTicketsEntity()
                    {
                        TicketId = Convert.ToInt32(x.Id),
                        BeforeAfterFlag = true
                    }).ToList(),
                };

                // An id of 0 means the point has not been stored yet.
                bool isNewEntry = pointEntity.Id == 0;
                // Notes get add or update types, manage notes always get UpdateManageNote, and
                // every other type gets the plain add or update type.
                if (pointEntity.Type == TimeEntryPointsEntity.TimeEntryPointType.Note)
                {
                    newHistoryEntity.ChangeType = isNewEntry ? CheckInHistoryEntity.CheckInHistoryChangeType.AddNoteTimeEntryPoint : CheckInHistoryEntity.CheckInHistoryChangeType.UpdateNoteTimeEntryPoint;
                }
                else if (pointEntity.Type == TimeEntryPointsEntity.TimeEntryPointType.ManageNote)
                {
                    newHistoryEntity.ChangeType = CheckInHistoryEntity.CheckInHistoryChangeType.UpdateManageNote;
                }
                else
                {
                    newHistoryEntity.ChangeType = isNewEntry ? CheckInHistoryEntity.CheckInHistoryChangeType.AddTimeEntryPoint : CheckInHistoryEntity.CheckInHistoryChangeType.UpdateTimeEntryPoint;
                }

                // Measured from the points loaded above, before this point's values are applied.
                newHistoryEntity.DurationBefore = (int)GetTimeEntryDuration(checkIn).TotalSeconds;

                // An existing point may already be tracked through the Include. Giving the context
                // a second instance with the same key would conflict, so the values are copied
                // onto the tracked instance instead.
                var trackedPoint = pointEntity.Id > 0 ? db.TimeEntryPoints.Local.FirstOrDefault(p => p.Id == pointEntity.Id) : null;
                if (trackedPoint != null)
                {
                    db.Entry(trackedPoint).CurrentValues.SetValues(pointEntity);
                }
                // There are three cases: a tracked point keeps its entry, an untracked existing
                // point is marked for update, and a new point is added.
                var dbPoint = trackedPoint != null ? db.Entry(trackedPoint) : pointEntity.Id > 0 ? db.TimeEntryPoints.Update(pointEntity) : db.TimeEntryPoints.Add(pointEntity);
                // Taken after the point has been applied to the context, so it can differ from
                // DurationBefore.
                newHistoryEntity.DurationAfter = (int)GetTimeEntryDuration(checkIn).TotalSeconds;
                await db.CheckInHistory.AddAsync(newHistoryEntity);

                // A single save writes the point and the history row together and assigns the new
                // point's id.
                await db.SaveChangesAsync();

                this._taskManager.Write("Add or update Time Entry Links");
                await UpdateTimeEntryLinks(dbPoint.Entity.Id, point.Customers, point.Tickets);

                this._taskManager.Write("Update Time Entry Dates if required");
                await UpdateTimeEntryTypeAndDates(dbPoint.Entity.TimeEntryId, dbPoint.Entity.EditorId);

                // Defaults to the point's own entry and is replaced by the new entry's id if a
                // split happens.
                var checkOutTimeEntryId = dbPoint.Entity.TimeEntryId;
                if (point.Type == TimeEntryPointType.CheckOut && isNewEntry)
                {
                    // Only a newly added check-out can split an entry; editing an existing
                    // check-out never does.
                    checkOutTimeEntryId = await SplitEntryAtCheckOut(dbPoint.Entity.TimeEntryId, dbPoint.Entity.Id);
                }

                if (point.Type == TimeEntryPointType.CheckOut)
                {
                    // Runs for every check-out, new or edited, on whichever entry now holds it.
                    await SplitCrossDayEntries(checkOutTimeEntryId);
                }

                if (point.Type == TimeEntryPointType.CheckOut && isNewEntry)
                {
                    // The latest check-in before the check-out is taken from the points loaded at
                    // the start, not from the data after the split.
                    var correspondingCheckIn = checkIn.TimeEntryPoints
                        .Where(p => p.Type == TimeEntryPointsEntity.TimeEntryPointType.CheckIn && p.Date < dbPoint.Entity.Date)
                        .OrderByDescending(p => p.Date)
                        .FirstOrDefault();

                    // The two branches only change the log message, and both go on to the overtime
                    // check.
                    if (correspondingCheckIn?.CheckInApprovalRequests != null)
                    {
                        this._taskManager.Write($"Corresponding CheckIn point {correspondingCheckIn.Id} has approval request - checking overtime for CheckOut {dbPoint.Entity.Id}");
                    }
                    else
                    {
                        this._taskManager.Write($"CheckOut {dbPoint.Entity.Id} - checking for overtime (no approval request on CheckIn)");
                    }

                    // Accounts without a linked peer return here, and no overtime handling is done
                    // for them.
                    var peerId = this._userController.GetLinkedPeerIdByOrgUserAccountId(checkIn.AccountId);
                    if (peerId == null)
                    {
                        return dbPoint.Entity.Id;
                    }

                    await this._overtimeService.HandlePendingApprovalAndOvertimeRequests(checkOutTimeEntryId, dbPoint.Entity.Id, dbPoint.Entity.Date);
                }

                return dbPoint.Entity.Id;
            }
            finally
            {
                // The context is disposed even when a step above throws.
                if (db != null)
                {
                    await db.DisposeAsync();
                }
            }
        }

        /// <summary>
        /// Returns the id of the entry that holds the check-out afterwards: the new entry after a
        /// split, otherwise timeEntryId.
        /// </summary>
        private async Task<int> SplitEntryAtCheckOut(int timeEntryId, int checkOutPointId)
        {
            var db = _dbFactory.Create();
            try
            {
                // This load uses a fresh context and does not filter out declined points.
                var checkIn = await db.TimeEntries.Include(t => t.TimeEntryPoints).ThenInclude(p => p.CheckInApprovalRequests).FirstOrDefaultAsync(t => t.Id == timeEntryId);
                var checkOutPoint = checkIn?.TimeEntryPoints.FirstOrDefault(p => p.Id == checkOutPointId);

                // A missing entry or check-out point leaves everything unchanged.
                if (checkOutPoint == null) return timeEntryId;

                // Finds the earliest later point whose approval request, if it has one, is not
                // declined.
                var pointAfterCheckOut = checkIn
                    .TimeEntryPoints
                    .Where(p => p.Id != checkOutPointId)
                    .Where(p => p.Date > checkOutPoint.Date)
                    .Where(p => p.CheckInApprovalRequests == null || p.CheckInApprovalRequests.Status != "Declined")
                    .OrderBy(p => p.Date)
                    .FirstOrDefault();

                if (pointAfterCheckOut == null) return timeEntryId;

                // Only a following check-in marks a new course, so any other point leaves the
                // entry whole.
                if (pointAfterCheckOut.Type != TimeEntryPointsEntity.TimeEntryPointType.CheckIn)
                {
                    this._taskManager.Write($"Point {pointAfterCheckOut.Id} after Check Out {checkOutPointId} is not a Check In - skipping Time Entry {timeEntryId} split");
                    return timeEntryId;
                }

                // Includes the check-out itself. Example: with points at 8:00 in, 12:00 out, 13:00
                // in and 17:00 out, a split at 12:00 moves the first two points into a new Course
                // entry from 8:00 to 12:00, and the original keeps the points from 13:00 on.
                var pointsToMove = checkIn.TimeEntryPoints.Where(p => p.Date <= checkOutPoint.Date).ToList();
                var newTimeEntry = new TimeEntriesEntity()
                {
                    AccountId = checkIn.AccountId,
                    Type = TimeEntriesEntity.TimeEntryType.Course,
                    StartDate = pointsToMove.Min(p => p.Date),
                    EndDate = checkOutPoint.Date,
                    EditorId = checkIn.EditorId,
                    LastUpdated = global::System.DateTimeOffset.Now
                };

                db.TimeEntries.Add(newTimeEntry);

                foreach (var point in pointsToMove)
                {
                    // Setting the navigation is enough for the save to point these rows at the new
                    // entry.
                    point.TimeEntry = newTimeEntry;
                }

                // After this save, newTimeEntry.Id holds its generated value, which the log and
                // the return value use.
                await db.SaveChangesAsync();

                this._taskManager.Write($"Check Out {checkOutPointId} at {checkOutPoint.Date.ToLocalString()} is in the middle of Time Entry {timeEntryId} - moved {pointsToMove.Count} point(s) up to it to new Time Entry {newTimeEntry.Id}");

                // Both entries are recalculated, because each has lost or gained points.
                await UpdateTimeEntryTypeAndDates(newTimeEntry.Id, null);
                await UpdateTimeEntryTypeAndDates(timeEntryId, null);

                return newTimeEntry.Id;
            }
            finally
            {
                // Disposed on every path, including the early returns.
                if (db != null)
                {
                    await db.DisposeAsync();
                }
            }
        }
    }
}
