/*
 * Records check-ins and edits to time entries and their points. CheckIn resolves the account,
 * rejects locked weeks and any earlier entry of type 0, and then takes one of two paths. If an
 * entry already exists for that day, it adds a check-in point through AddTimeEntryPoint. Otherwise
 * it builds a new entry with one point and a history record, and saves them together. AddTimeEntry
 * and AddTimeEntryPoint discard the caller's Id and delegate to their Edit counterparts, which run
 * access and date checks before AddOrUpdate. Every method runs inside a _taskManager task and
 * rethrows failures through WriteError.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Notifications;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInService : ICheckInService
{
    /// <inheritdoc />
    public async Task<TimeEntry> CheckIn(int? accountId, AddCheckIn checkIn)
    {
        var accountIdSecurely = 0;
        // The task is labelled with the given account id, or with the current user's name when
        // none is passed. The using declaration disposes it when the method exits, whichever path
        // it takes.
        using var task = _taskManager.StartTask("CHECK_IN", "CheckIn", accountId?.ToString() ?? _securityContext.User.Identity?.Name);
        try
        {
            // The account queries and the new entities below use this resolved id.
            accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
            // The lock is checked against the date part of the requested start, before any
            // database work.
            if (!await CheckIfWeekIsUnlocked(accountIdSecurely, checkIn.StartDate.DateTime))
            {
                throw new InvalidOperationException($"Date {checkIn.StartDate.DateTime} is locked for user.");
            }
            // This runs before the context is opened, so a lunch rejection ends the call without
            // any query.
            await _lunchService.MakeSureLunchReserveCorrect(accountIdSecurely, checkIn.LunchStartDate, checkIn.LunchEndDate);
            await using var db = _dbContextFactory.Create();

            // This query is not limited to the day. Any type-0 entry of the account that starts
            // strictly before the new start blocks the check-in. Example: with an entry at 08:00
            // Monday, a check-in at 09:00 Tuesday is rejected. A check-in at 07:00 Monday passes,
            // because 08:00 < 07:00 is false.
            var existingCheckIn = await db.TimeEntries
                .Include(x => x.TimeEntryPoints)
                    .ThenInclude(x => x.CheckInApprovalRequests)
                .FilterDeclinedTimeEntryPointsQuery()
                .FirstOrDefaultAsync(t => t.AccountId == accountIdSecurely &&
                                          t.Type == 0 &&
                                          t.StartDate < checkIn.StartDate);
            
            if (existingCheckIn != null)
            {
                throw new InvalidOperationException(
                    $"You have already checked in earlier at {existingCheckIn.StartDate.ToLocalString()}, please Check Out first to Check In again. Or Check In before {existingCheckIn.StartDate.ToLocalString()}");
            }

            // Null lists become empty, so the later MakeSure call and the Select projections do
            // not throw.
            checkIn.Customers ??= [];
            checkIn.Tickets ??= [];
            await _checkInSecurity.MakeSureCustomersOrTicketsExist(checkIn.Customers, checkIn.Tickets);

            // Both bounds are inclusive in the query below.
            DateTimeOffset dayStart = checkIn.StartDate.DateTime.GetDayStart();
            DateTimeOffset dayEnd = checkIn.StartDate.DateTime.GetDayEnd();
            // The earlier check has already thrown for any type-0 entry starting before the new
            // start. So a match here is a same-day entry starting at or after it.
            var existingTimeEntry = await db.TimeEntries
                .Include(x => x.TimeEntryPoints)
                    .ThenInclude(p => p.CheckInApprovalRequests)
                .FilterDeclinedTimeEntryPointsQuery()
                .FirstOrDefaultAsync(t => t.AccountId == accountIdSecurely &&
                                          t.StartDate >= dayStart &&
                                          t.StartDate <= dayEnd &&
                                          t.Type == 0);
            
            if (existingTimeEntry != null)
            {
                _taskManager.Write($"Found existing TimeEntry {existingTimeEntry.Id} for day {checkIn.StartDate.DateTime.ToShortDateString()}, adding new TimeEntryPoint");
                
                // The point is built as a model and sent through AddTimeEntryPoint. That way it
                // gets the same access, lock, date, lunch and check-out validation as a direct
                // edit. EditorId is set only in edit mode.
                var timeEntryPoint = new TimeEntryPoint
                {
                    TimeEntryId = existingTimeEntry.Id,
                    EditorId = checkIn.EditMode ? _securityContext.User.UserId : null,
                    Date = checkIn.StartDate,
                    IpAddress = checkIn.IpAddress,
                    Site = checkIn.Site,
                    Type = TimeEntryPointType.CheckIn,
                    Comment = checkIn.Comment,
                    Customers = checkIn.Customers.Select(c => new CheckInCustomer { Id = c }).ToList(),
                    Tickets = checkIn.Tickets.Select(t => new CheckInTicket { Id = t.ToString() }).ToList()
                };
                
                // AddTimeEntryPoint resets the Id to 0, and the returned id is used for logging
                // and the overtime check.
                var pointId = await AddTimeEntryPoint(timeEntryPoint);
                _taskManager.Write($"Added new TimeEntryPoint {pointId} to existing TimeEntry {existingTimeEntry.Id}");

                // The lunch reserve is added only after the point is stored, so a failed point
                // leaves no reserve.
                if (checkIn.LunchStartDate != null)
                    await _lunchService.AddLunchReserve(accountId, checkIn.LunchStartDate.Value);

                if (checkIn.EditMode)
                {
                    // The overtime check runs only for edits.
                    await _overtimeService.HandleOvertimeCheckOnCheckIn(pointId, checkIn.StartDate, calledFromEditMode: true);
                }

                // The point was written through AddTimeEntryPoint, which opens its own context.
                // The entry is therefore re-queried without tracking, giving a fresh graph for the
                // result instead of the instance this context loaded earlier.
                var existingTimeEntryId = existingTimeEntry.Id;
                existingTimeEntry = await db.TimeEntries
                    .AsNoTracking()
                    .Include(x => x.TimeEntryPoints)
                        .ThenInclude(p => p.CheckInApprovalRequests)
                    .FilterDeclinedTimeEntryPointsQuery()
                    .FirstAsync(t => t.Id == existingTimeEntryId);

                return await ToTimeEntry(existingTimeEntry);
            }

            // A new entry is validated with only a start date and no existing id.
            await _checkInSecurity.MakeSureDatesCorrect(checkIn.StartDate, null, accountIdSecurely, null);
            // The entry, its single point and that point's ticket and customer links form one
            // graph. Adding the root entity inserts all of them.
            var timeEntryEntity = new TimeEntriesEntity
            {
                AccountId = accountIdSecurely,
                EditorId = checkIn.EditMode ? _securityContext.User.UserId : null,
                Type = (int)EntryType.CheckIn,
                LastUpdated = DateTimeOffset.Now,
                StartDate = checkIn.StartDate,
                TimeEntryPoints =
                [
                    new TimeEntryPointsEntity
                    {
                        // Editor ids on the entry, point and history are all set only in edit
                        // mode.
                        EditorId = checkIn.EditMode ? _securityContext.User.UserId : null,
                        Date = checkIn.StartDate,
                        IpAddress = checkIn.IpAddress,
                        Site = (int)checkIn.Site,
                        Comment = checkIn.Comment,
                        TimeEntryLinks = checkIn.Tickets.Select(t => new TimeEntryLinksEntity() { Type = (int)LinkType.Ticket, Value = t })
                            .Union(checkIn.Customers.Select(t => new TimeEntryLinksEntity() { Type = (int)LinkType.Customer, Value = t }))
                            .ToList()
                    }
                ]
            };
            
            _taskManager.Write($"User {timeEntryEntity.AccountId} will be Checked In at {timeEntryEntity.StartDate}, {timeEntryEntity.TimeEntryPoints.GetString()}");
            // The returned entry gives access to the generated Id. It is logged only after
            // SaveChangesAsync, once the database has assigned it.
            var dbTimeEntry = db.TimeEntries.Add(timeEntryEntity);
            // Each customer and ticket is recorded with BeforeAfterFlag true, marking it as a
            // value after the change.
            var checkInHistoryEntity = new CheckInHistoryEntity
            {
                CheckInAccountId = accountIdSecurely,
                EditorId = checkIn.EditMode ? _securityContext.User.UserId : null,
                ChangeType = (int?)CheckInChangeTypes.CheckIn,
                CheckInDate = checkIn.StartDate.DateTime,
                SiteAfter = (int) checkIn.Site,
                CheckInHistoryCustomers = checkIn.Customers.Select(t => new CheckInHistoryCustomersEntity
                {
                    CustomerId = t, BeforeAfterFlag = true
                }).ToList(),
                CheckInHistoryTickets = checkIn.Tickets.Select(t => new CheckInHistoryTicketsEntity
                {
                    TicketId = t, BeforeAfterFlag = true
                }).ToList(),
                Date = DateTime.Now
            };
            await db.CheckInHistory.AddAsync(checkInHistoryEntity);
            // A single SaveChangesAsync writes the entry, its point, its links and the history
            // record together.
            await db.SaveChangesAsync();
            
            _taskManager.Write($"Time entry {dbTimeEntry.Entity.Id} has been added to the database.");
            _taskManager.Write($"Time Entry Point Ids: {dbTimeEntry.Entity.TimeEntryPoints?.GetString()}");
            _taskManager.Write($"CheckInHistory record created with Id: {checkInHistoryEntity.Id}");

            // As on the existing-entry path, the lunch reserve is added after the data is stored.
            if (checkIn.LunchStartDate != null)
                await _lunchService.AddLunchReserve(accountId, checkIn.LunchStartDate.Value);

            return await ToTimeEntry(dbTimeEntry.Entity);
        }
        catch (Exception e)
        {
            // WriteError returns the exception that is thrown here, so the validation failures
            // above also pass through it.
            throw _taskManager.WriteError(e, "Could Check In user {@Data}");
        }
    }

    /// <inheritdoc />
    public async Task<int> AddTimeEntry(TimeEntry timeEntry)
    {
        // A non-positive AccountId means no account was given, and the user's name labels the task
        // instead.
        using var task = _taskManager.StartTask("CHECK_IN", "AddTimeEntry", timeEntry.AccountId > 0 ? timeEntry.AccountId : _securityContext.User.Identity?.Name);
        try
        {
            timeEntry.WriteObject(_taskManager);
            // A non-positive AccountId is passed as null, so GetAccountIdSecurely decides the
            // account.
            var accountId = await _checkInSecurity.GetAccountIdSecurely(timeEntry.AccountId > 0 ? timeEntry.AccountId : null);
            // The Id is forced to 0, so a caller-supplied id never reaches the date check or
            // AddOrUpdateTimeEntry.
            timeEntry.Id = 0;
            timeEntry.AccountId = accountId;
            return await EditTimeEntry(timeEntry);
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e, "Could add TimeEntry {@Data} for user {@User}");
        }
    }

    /// <inheritdoc />
    public async Task<int> EditTimeEntry(TimeEntry timeEntry)
    {
        using var task = _taskManager.StartTask("CHECK_IN", "EditTimeEntry", timeEntry.AccountId);
        try
        {
            timeEntry.WriteObject(_taskManager);
            // Access is checked before dates, so an unauthorized caller fails without date
            // validation running.
            await _checkInSecurity.MakeSureHasAccessToUser(timeEntry.AccountId);
            // The entry's own Id is passed along; it is 0 when the call comes from AddTimeEntry.
            await _checkInSecurity.MakeSureDatesCorrect(timeEntry.StartDate, timeEntry.EndDate, timeEntry.AccountId, timeEntry.Id);
            return await AddOrUpdateTimeEntry(timeEntry);
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e, "Could store TimeEntry {@Data} for user {@User}");
        }
    }

    /// <inheritdoc />
    public async Task<int> AddTimeEntryPoint(TimeEntryPoint timeEntryPoint)
    {
        using var task = _taskManager.StartTask("CHECK_IN", "AddTimeEntryPoint", _securityContext.User.Identity?.Name);
        try
        {
            timeEntryPoint.WriteObject(_taskManager);
            // Zeroing the Id separates adding from editing; all validation happens in
            // EditTimeEntryPoint.
            timeEntryPoint.Id = 0;
            return await EditTimeEntryPoint(timeEntryPoint);
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }
    

    /// <inheritdoc />
    public async Task<int> EditTimeEntryPoint(TimeEntryPoint timeEntryPoint)
    {
        using var task = _taskManager.StartTask("CHECK_IN", "EditTimeEntryPoint", _securityContext.User.Identity?.Name);
        try
        {
            timeEntryPoint.WriteObject(_taskManager);
            await using var db = _dbContextFactory.Create();

            // The parent entry is loaded to get the owning account and start date for the checks
            // below.
            var dbTimeEntry = await db.TimeEntries
                .Include(t => t.TimeEntryPoints)
                .ThenInclude(x => x.CheckInApprovalRequests)
                .FilterDeclinedTimeEntryPointsQuery()
                .FirstOrDefaultAsync(t => t.Id == timeEntryPoint.TimeEntryId);

            await _checkInSecurity.MakeSureHasAccessToUser(dbTimeEntry.AccountId);

            // Only check-in points have their customers and tickets validated. Ticket ids are
            // strings converted with Convert.ToInt32, which throws FormatException on a
            // non-numeric id.
            if (timeEntryPoint.Type == TimeEntryPointType.CheckIn)
            {
                await _checkInSecurity.MakeSureCustomersOrTicketsExist(timeEntryPoint.Customers.Select(c => c.Id).ToList(),
                    timeEntryPoint.Tickets.Select(c => Convert.ToInt32(c.Id)).ToList());
            }

            // Cehck lock
            if (!await CheckIfWeekIsUnlocked(dbTimeEntry.AccountId, dbTimeEntry.StartDate.DateTime))
            {
                // The lock is checked against the parent entry's start date, not the point's own
                // date.
                throw new InvalidOperationException($"Date {dbTimeEntry.StartDate.DateTime} is locked for user.");
            }

            // The entry's start and the point's date are checked as a start/end pair for this
            // entry's account and id.
            await _checkInSecurity.MakeSureDatesCorrect(dbTimeEntry.StartDate, timeEntryPoint.Date, dbTimeEntry.AccountId, dbTimeEntry.Id);
            await _lunchService.CheckLunchRules(timeEntryPoint, dbTimeEntry.AccountId);
            // This is synchronous and runs last, after the lunch rules, right before the point is
            // stored.
            _checkInSecurity.MakeSureCheckOutCorrect(dbTimeEntry, timeEntryPoint);

            return await AddOrUpdateTimeEntryPoint(timeEntryPoint);
        }
        catch (Exception e)
        {
            // Every failure here, including the lock exception, is logged and rethrown through
            // WriteError.
            throw _taskManager.WriteError(e, "Could store TimeEntryPoint {@Data} for user {@User}");
        }
    }
}
