/*
 * Deletes a whole check-in time entry, or one point of an entry, and records each deletion as a
 * check-in history row. Both methods follow the same path: open a logged task, load the entity and
 * its related rows through a new context, and throw if it is missing or its week is locked. They
 * then call _checkInSecurity.MakeSureHasAccessToUser for the account and remove rows. The history
 * entry is added in the same SaveChangesAsync as the removals. Deleting a point also measures
 * durations before and after the removal, then calls UpdateTimeEntryTypeAndDates on the parent
 * entry.
 */
using Microsoft.EntityFrameworkCore;
using CI = TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using CM = TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.CheckIn;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Data.SqlClient;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        public async Task DeleteTimeEntry(int id)
        {
            using var t = _taskManager.StartTask("CHECK_IN", nameof(DeleteTimeEntry), _securityContext.User.Identity?.Name + " - " + id);
            try
            {
                _taskManager.Write($"id = {id}");
                await using var db = _dbContextFactory.Create();

                // Points are loaded with their approvals, links and editors because the approvals
                // are deleted below and the start point's links feed the history children.
                var dbTimeEntry = await db.TimeEntries
                    .Include(p => p.TimeEntryPoints).ThenInclude(p => p.CheckInApprovalRequests)
                    .Include(p => p.TimeEntryPoints).ThenInclude(p => p.TimeEntryLinks)
                    .Include(p => p.TimeEntryPoints).ThenInclude(p => p.Editor)
                    .Include(p => p.Editor).FirstOrDefaultAsync(x => x.Id == id);
                if (dbTimeEntry == null)
                    throw new InvalidOperationException($"Can't find Time Entry with Id {id}");

                // The lock check uses the entry's StartDate, so an entry whose week is locked
                // cannot be deleted even by a user with access.
                if (!await CheckIfWeekIsUnlocked(dbTimeEntry.AccountId, dbTimeEntry.StartDate.DateTime))
                    throw new InvalidOperationException($"Date {dbTimeEntry.StartDate.DateTime} is locked for user.");
                dbTimeEntry.WriteObject(_taskManager);

                await _checkInSecurity.MakeSureHasAccessToUser(dbTimeEntry.AccountId);

                // Points with no approval request are filtered out; if none have one, RemoveRange
                // gets an empty list and removes nothing.
                var dbApprovals = dbTimeEntry.TimeEntryPoints.Where(x => x.CheckInApprovalRequests != null)
                    .Select(x => x.CheckInApprovalRequests).ToList();
                db.CheckInApprovalRequests.RemoveRange(dbApprovals);

                // Remove only marks the entry as deleted; its loaded points stay readable in
                // memory for building the history row until SaveChangesAsync runs.
                db.TimeEntries.Remove(dbTimeEntry);

                // First() throws InvalidOperationException if the entry has no points, and that is
                // caught and rethrown below.
                var dbStartPoint = dbTimeEntry.TimeEntryPoints.First();
                var duration = GetTimeEntryDuration(dbTimeEntry);
                // Duration is stored in whole seconds: a duration of 90.7 seconds is cast to 90.
                // Link values that are null become customer or ticket id 0, and every child gets
                // BeforeAfterFlag false.
                var dbHistory = new CI.CheckInHistoryEntity
                {
                    CheckInAccountId = dbTimeEntry.AccountId,
                    ChangeType = (int)CheckInChangeType.NewCheckIn,
                    CheckInDate = dbStartPoint.Date.DateTime,
                    SiteAfter = dbStartPoint.Site,
                    DurationBefore = (int)(duration.TotalSeconds),
                    CheckInHistoryCustomers = dbStartPoint.TimeEntryLinks.Where(x => x.Type == (int)TimeEntryLinkTypes.Customer).Select(x => new CI.CheckInHistoryCustomersEntity
                    {
                        CustomerId = x.Value.GetValueOrDefault(),
                        BeforeAfterFlag = false
                    }).ToList(),
                    CheckInHistoryTickets = dbStartPoint.TimeEntryLinks.Where(x => x.Type == (int)TimeEntryLinkTypes.Ticket).Select(x => new CI.CheckInHistoryTicketsEntity
                    {
                        TicketId = x.Value.GetValueOrDefault(),
                        BeforeAfterFlag = false
                    }).ToList(),
                    Date = DateTime.Now,
                    EditorId = dbTimeEntry.Editor?.UserID
                };
                await db.CheckInHistory.AddAsync(dbHistory);
                // One SaveChangesAsync commits the approval removals, the entry removal and the
                // new history row together.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                // WriteError logs the exception and returns it, so the failure is rethrown to the
                // caller.
                throw _taskManager.WriteError(ex);
            }
        }

        public async Task DeleteTimeEntryPoint(int id)
        {
            using var t = _taskManager.StartTask("CHECK_IN", nameof(DeleteTimeEntryPoint), _securityContext.User.Identity?.Name + " - " + id);
            try
            {
                _taskManager.Write($"id = {id}");
                await using var db = _dbContextFactory.Create();

                // TimeEntry is included because the account id and start date for the lock and
                // access checks come from the parent entry.
                var dbPoint = await db.TimeEntryPoints.Include(p => p.TimeEntry)
                    .Include(p => p.TimeEntryLinks).FirstOrDefaultAsync(p => p.Id == id);
                if (dbPoint == null)
                    throw new InvalidOperationException($"Can't find Time Entry Point with Id {id}");
                if (!await CheckIfWeekIsUnlocked(dbPoint.TimeEntry.AccountId, dbPoint.TimeEntry.StartDate.DateTime))
                    throw new InvalidOperationException($"Date {dbPoint.TimeEntry.StartDate.DateTime} is locked for user.");
                dbPoint.WriteObject(_taskManager);

                await _checkInSecurity.MakeSureHasAccessToUser(dbPoint.TimeEntry.AccountId);

                // The entry and all of its points are loaded in the same context, so the tracked
                // dbPoint instance is the one inside dbTimeEntry.TimeEntryPoints. That is why the
                // collection Remove below finds it.
                var dbTimeEntry = await db.TimeEntries
                    .Include(p => p.TimeEntryPoints).ThenInclude(p => p.Editor)
                    .Include(p => p.TimeEntryPoints).ThenInclude(p => p.TimeEntryLinks)
                    .Include(p => p.Editor).FirstOrDefaultAsync(x => x.Id == dbPoint.TimeEntryId);

                // A lunch point is measured with the lunch duration, and any other point type with
                // the whole entry's duration. ChangeType is chosen by the same test.
                var duration = dbPoint.Type == (int)TimeEntryPointType.Lunch ? GetLunchDuration(dbTimeEntry) : GetTimeEntryDuration(dbTimeEntry);

                var dbHistory = new CI.CheckInHistoryEntity
                {
                    CheckInAccountId = dbTimeEntry.AccountId,
                    ChangeType = dbPoint.Type == (int)TimeEntryPointType.Lunch ? (int)CheckInChangeType.LunchEntered : (int)CheckInChangeType.NewCheckIn,
                    CheckInDate = dbPoint.Date.DateTime,
                    SiteBefore = dbPoint.Site,
                    DurationBefore = (int)(duration.TotalSeconds),
                    CheckInHistoryCustomers = dbPoint.TimeEntryLinks.Where(x => x.Type == (int)TimeEntryLinkTypes.Customer).Select(x => new CI.CheckInHistoryCustomersEntity
                    {
                        CustomerId = x.Value.GetValueOrDefault(),
                        BeforeAfterFlag = false
                    }).ToList(),
                    CheckInHistoryTickets = dbPoint.TimeEntryLinks.Where(x => x.Type == (int)TimeEntryLinkTypes.Ticket).Select(x => new CI.CheckInHistoryTicketsEntity
                    {
                        TicketId = x.Value.GetValueOrDefault(),
                        BeforeAfterFlag = false
                    }).ToList(),
                    Date = DateTime.Now,
                    EditorId = dbTimeEntry.Editor?.UserID
                };

                // DurationAfter is computed right after this Remove and before SaveChangesAsync,
                // so the point is also taken out of the loaded collection before it is measured.
                db.TimeEntryPoints.Remove(dbPoint);
                dbTimeEntry.TimeEntryPoints.Remove(dbPoint);

                // Measured after the point leaves the collection, so the before and after values
                // in the history row differ by that point's effect.
                dbHistory.DurationAfter = dbPoint.Type == (int)TimeEntryPointType.Lunch ? (int)(GetLunchDuration(dbTimeEntry).TotalSeconds) : (int)(GetTimeEntryDuration(dbTimeEntry).TotalSeconds);
                await db.CheckInHistory.AddAsync(dbHistory);

                // The approval is looked up by the deleted point's id and removed only if one
                // exists.
                var dbApproval = await db.CheckInApprovalRequests.FirstOrDefaultAsync(x => x.TimeEntryPointId == id);
                if (dbApproval != null)
                {
                    db.CheckInApprovalRequests.Remove(dbApproval);
                }

                // Saving first means the point and approval are gone before the parent entry's
                // type and dates are recomputed.
                await db.SaveChangesAsync();

                _taskManager.Write("Update Time Entry Type and Dates if required");
                // The ids are read from the in-memory point, which still holds them after
                // deletion.
                await UpdateTimeEntryTypeAndDates(dbPoint.TimeEntryId, dbPoint.EditorId);
            }
            catch (Exception ex)
            {
                // Any failure, including the missing-point and locked-week checks, is logged
                // through WriteError and rethrown.
                throw _taskManager.WriteError(ex);
            }
        }

    }
}
