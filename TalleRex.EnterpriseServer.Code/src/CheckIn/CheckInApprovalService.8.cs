/*
 * Runs approval of check-in requests, where member requests point to a head request through
 * DailyGroupId or WeeklyGroupId. Members can be approved or denied one at a time or all at once.
 * After members change, the head's status is recalculated from the statuses of its members. The
 * read methods build a group's time points, a status summary and the pending approval data from
 * the same tables. All methods share the class's db context and userContext, and member statuses
 * must be stored before UpdateHeadStatusAsync reads them.
 */
using System.Data;

using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Users;

using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.CheckIn;
public partial class CheckInApprovalService : ICheckInApprovalService
{
    /// <summary>
    /// Returns a list holding at most one entry, the head request's account details, and no entries
    /// when the head id matches no row. The bulk update, the head query and the member id list run
    /// on the local context created below. The per-member handling and the head recalculation run
    /// through the class's db context.
    /// </summary>
    public async Task<List<RequestResponse>> ApproveAllAsync(int headRequestId)
    {
        var results = new List<RequestResponse>();

        // Passing null for databaseServerFetcher is what this context is built with here, and the
        // await using disposes it when the method returns.
        await using var db = new EnterpriseServerContext(databaseServerFetcher: null);

        // Bulk update that goes straight to the database. It only changes Pending members whose
        // point is not linked, so a request that was already approved, denied or invalid keeps its
        // status and approver.
        await db.CheckInApprovalRequests
            .Where(x => (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId) && x.Status == "Pending" && x.TimeEntryPoint.IsLinked != true)
            .ExecuteUpdateAsync(n => n
            .SetProperty(x => x.Status, "Approved")
            .SetProperty(x => x.ApprovedById, userContext.User.UserId)
            .SetProperty(x => x.ApprovalDate, DateTime.Now)
            .SetProperty(x => x.UpdatedAt, DateTime.Now));

        // The head request is loaded with its point, time entry and account only to fill the
        // returned RequestResponse. Its status is changed later by UpdateHeadStatusAsync, not
        // through this loaded instance.
        var headRequest = await db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntry)
            .ThenInclude(x => x.Account)
            .FirstOrDefaultAsync(x => x.Id == headRequestId);

        if (headRequest is not null)
        {
            results.Add(new RequestResponse
            {
                ApprovalId = headRequest.Id,
                EntryId = headRequest.TimeEntryPoint.TimeEntryId,
                AccountId = headRequest.TimeEntryPoint.TimeEntry.AccountId,
                AccountName = headRequest.TimeEntryPoint.TimeEntry.Account.DisplayName,
                Email = headRequest.TimeEntryPoint.TimeEntry.Account.UserPrincipalName
            });
        }

        // Members are picked by group id alone, so this list also holds the members the bulk
        // update just approved. Those members return early in HandleChildApprovalAsync.
        var childRequests = await db.CheckInApprovalRequests
            .Where(x => x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId)
            .Select(x => x.Id)
            .ToListAsync();

        // Each child runs its own handling, so pending members with a linked point become Invalid.
        // The head's status is then recalculated from all members.
        foreach (var childRequestId in childRequests)
        {
            await HandleChildApprovalAsync(childRequestId);
        }

        // A head with no members is left as it is, because CalculateHeadStatusAsync would return
        // Approved for an empty status list.
        if (childRequests.Any())
        {
            await UpdateHeadStatusAsync(headRequestId);
        }

        return results;
    }

    /// <summary>
    /// Throws InvalidOperationException through GetRequestAsync when the id does not exist. A
    /// request that is already Approved is left unchanged and its head is not rechecked. Any other
    /// status, including Denied or Invalid, goes on to the checks below.
    /// </summary>
    public async Task ApproveAsync(int requestId)
    {
        var request = await GetRequestAsync(requestId);

        if(request.Status == CheckInStatus.Approved)
        {
            return;
        }

        // A request whose point is linked is stored as Invalid rather than Approved, and its head
        // is not rechecked.
        if (request.TimeEntryPoint.IsLinked == true)
        {
            request.Status =  CheckInStatus.Invalid;
            await db.DbSaveChangesAsync();
            return;
        }

        // The request is saved as approved. A grouped one then updates its head; a standalone
        // one has no head id, so the head handling returns straight away.
        request.Status = CheckInStatus.Approved;
        // The save comes before the head check so that CalculateHeadStatusAsync, which reads
        // member statuses from the database, counts this request as Approved.
        await db.DbSaveChangesAsync();
        await HandleHeadRequestOnChildApprovalAsync(requestId, request.DailyGroupId ?? request.WeeklyGroupId);
    }

    /// <summary>
    /// Only a request with neither a DailyGroupId nor a WeeklyGroupId is set to Approved here. A
    /// grouped request keeps its current status and only triggers the head check.
    /// </summary>
    private async Task HandleChildApprovalAsync(int childRequestId)
    {
        var childRequest = await GetRequestAsync(childRequestId);

        if (childRequest.Status == CheckInStatus.Approved)
        {
            return;
        }

        if (childRequest.TimeEntryPoint.IsLinked == true)
        {
            childRequest.Status = CheckInStatus.Invalid;
            await db.DbSaveChangesAsync();
            return;
        }

        if (childRequest.DailyGroupId == null && childRequest.WeeklyGroupId == null)
        {
            childRequest.Status = CheckInStatus.Approved;
        }

        int? headRequestId = childRequest.DailyGroupId ?? childRequest.WeeklyGroupId;

        // The head check runs before this request's own change is saved, so the head calculation
        // reads the status already stored for this request.
        await HandleHeadRequestOnChildApprovalAsync(childRequestId, headRequestId);
        await db.DbSaveChangesAsync();
    }

    /// <summary>
    /// A null head id means the request is standalone, so nothing is done.
    /// </summary>
    private async Task HandleHeadRequestOnChildApprovalAsync(int childRequestId, int? headRequestId)
    {
        if (headRequestId is null)
        {
            return;
        }

        // The request itself is excluded, and AllAsync returns true on an empty set. If request 12
        // is the only member of head 5, allApproved is true and head 5 is updated at once. If
        // another member of head 5 is still Pending, the head is left untouched.
        bool allApproved = await db.CheckInApprovalRequests
            .Where(x => (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId) && x.Id != childRequestId)
            .AllAsync(x => x.Status == CheckInStatus.Approved);

        if (allApproved)
        {
            await UpdateHeadStatusAsync((int)headRequestId);
        }
    }

    /// <summary>Sets the head's status from its members, with the current user as approver.</summary>
    private async Task UpdateHeadStatusAsync(int headRequestId)
    {
        string newHeadStatus = await CalculateHeadStatusAsync(headRequestId);

        // ExecuteUpdateAsync writes straight to the database and does not go through the change
        // tracker, so a head entity already loaded in the context keeps its old values.
        await db.CheckInApprovalRequests
            .Where(x => x.Id == headRequestId)
            .ExecuteUpdateAsync(n => n
                .SetProperty(x => x.Status, newHeadStatus)
                .SetProperty(x => x.ApprovedById, userContext.User.UserId)
                .SetProperty(x => x.ApprovalDate, DateTime.Now)
                .SetProperty(x => x.UpdatedAt, DateTime.Now));
    }

    /// <summary>
    /// Every row whose DailyGroupId or WeeklyGroupId equals the id is set to Denied, whatever its
    /// current status, with the current user as approver. The head row is matched only if one of
    /// its own group columns holds that value, and no head recalculation follows.
    /// </summary>
    public async Task DenyAllAsync(int headRequestId)
    {
        await db.CheckInApprovalRequests
            .Where(x => x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId)
            .ExecuteUpdateAsync(n => n
            .SetProperty(x => x.Status, CheckInStatus.Denied)
            .SetProperty(x => x.ApprovedById, userContext.User.UserId)
            .SetProperty(x => x.ApprovalDate, DateTime.Now)
            .SetProperty(x => x.UpdatedAt, DateTime.Now));
    }

    public async Task DenyAsync(int requestId)
    {
        var result = await GetRequestAsync(requestId);

        // Only Pending requests can be denied. Any other status throws, and nothing is saved.
        if (result.Status != CheckInStatus.Pending)
        {
            throw new InvalidOperationException("Cannot Deny Entry that is not Pending");
        }

        result.Status = CheckInStatus.Denied;

        await db.DbSaveChangesAsync();
    }

    /// <summary>
    /// Loads every Pending grouped request into memory and returns the distinct head ids they point
    /// to. DailyGroupId takes precedence over WeeklyGroupId.
    /// </summary>
    public async Task<int[]> GetHeadRequestIds()
    {
        var children = await db.CheckInApprovalRequests
            .Where(x => x.Status == CheckInStatus.Pending && (x.DailyGroupId != null || x.WeeklyGroupId != null))
            .ToListAsync();

        // For example, rows with (Daily 5), (Weekly 9) and (Daily 5, Weekly 9) map to 5, 9 and 5,
        // and the result is [5, 9].
        return children
            .Select(c => (int)(c.DailyGroupId ?? c.WeeklyGroupId)!)
            .Distinct()
            .ToArray();
    }

    /// <summary>
    /// The values in timeEntryIds are compared with TimeEntryPointId and with the point Id, so they
    /// act as point ids. The requests matched are the head itself and its members.
    /// </summary>
    public async Task<List<TimeEntryPointsEntity>> GetFilteredGroupTimePointsAsync(int headRequestId, List<int> timeEntryIds)
    {
        var checkpoints = await db.CheckInApprovalRequests
            .Where(x => timeEntryIds.Contains(x.TimeEntryPointId)
                        && (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId || x.Id == headRequestId))
            .ToListAsync();

        // When the head is among the matches and belongs to no group itself, only its own point is
        // returned, or an empty list if that point row is missing.
        var headRequest = checkpoints.FirstOrDefault(x => x.Id == headRequestId && (x.DailyGroupId == null && x.WeeklyGroupId == null));

        if (headRequest != null)
        {
            var headPoint = await db.TimeEntryPoints
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == headRequest.TimeEntryPointId);

            if (headPoint != null)
            {
                return new List<TimeEntryPointsEntity> { headPoint };
            }

            return new List<TimeEntryPointsEntity>();
        }

        if (!checkpoints.Any())
        {
            return new List<TimeEntryPointsEntity>();
        }

        IEnumerable<DateTimeOffset?> dates = checkpoints.Select(c => (DateTimeOffset?)c.CreatedAt);

        // The latest CreatedAt among the matched requests is the cutoff for point dates.
        var checkPointDate = dates.Max();

        // The points of the requests created at that latest moment are excluded. For example,
        // requests for points 1, 2 and 3 created at 09:00, 10:00 and 10:00 give a cutoff of 10:00.
        // Points 2 and 3 are then dropped, and point 1 is kept if its Date is at or before 10:00
        // and IsLinked is false.
        var selectedEntryIds = checkpoints
            .Where(x => x.CreatedAt == checkPointDate)
            .Select(x => x.TimeEntryPointId);

        var points = await db.TimeEntryPoints
            .AsNoTracking()
            .Where(p => timeEntryIds.Contains(p.Id) && p.Date <= checkPointDate && p.IsLinked == false && !selectedEntryIds.Contains(p.Id))
            .OrderBy(p => p.TimeEntryId)
            .ThenBy(p => p.Date)
            .ToListAsync();

        return points;
    }

    /// <summary>
    /// Works the same way as GetFilteredGroupTimePointsAsync, but keeps the points of the most
    /// recently created requests. It still applies the same date cutoff and the unlinked filter.
    /// </summary>
    public async Task<List<TimeEntryPointsEntity>> GetGroupTimePointsAsync(int headRequestId, List<int> timeEntryIds)
    {
        var checkpoints = await db.CheckInApprovalRequests
            .Where(x => timeEntryIds.Contains(x.TimeEntryPointId)
                        && (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId || x.Id == headRequestId))
            .ToListAsync();

        var headRequest = checkpoints.FirstOrDefault(x => x.Id == headRequestId && (x.DailyGroupId == null && x.WeeklyGroupId == null));

        if (headRequest != null)
        {
            var headPoint = await db.TimeEntryPoints
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == headRequest.TimeEntryPointId);

            if (headPoint != null)
            {
                return new List<TimeEntryPointsEntity> { headPoint };
            }

            return new List<TimeEntryPointsEntity>();
        }

        if (!checkpoints.Any())
        {
            return new List<TimeEntryPointsEntity>();
        }

        IEnumerable<DateTimeOffset?> dates = checkpoints.Select(c => (DateTimeOffset?)c.CreatedAt);

        var checkPointDate = dates.Max();

        var points = await db.TimeEntryPoints
            .AsNoTracking()
            .Where(p => timeEntryIds.Contains(p.Id) && p.Date <= checkPointDate && p.IsLinked == false)
            .OrderBy(p => p.TimeEntryId)
            .ThenBy(p => p.Date)
            .ToListAsync();

        return points;
    }

    /// <summary>
    /// Covers every member of the head regardless of status, not only Pending ones. The approver's
    /// display value is built from the first name only.
    /// </summary>
    public async Task<List<TimeEntrySummaryData>> GetPendingSummaryDataAsync(int headRequestId)
    {
        var query = db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntry)
            .ThenInclude(x => x.Account)
            .Where(x => x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId);

        // Names are decrypted with EnterpriseServerContext.CYNEDEXDecryptString only when the
        // approver row exists and the name is not empty. Otherwise the value is null.
        var results = await query
            .Select(x => new
            {
                Request = x,
                ApprovedByFirstName = (x.ApprovedBy != null && !String.IsNullOrEmpty(x.ApprovedBy.FirstName)) ? EnterpriseServerContext.CYNEDEXDecryptString(x.ApprovedBy.FirstName) : null,
                ApprovedByLastName = (x.ApprovedBy != null && !String.IsNullOrEmpty(x.ApprovedBy.LastName)) ? EnterpriseServerContext.CYNEDEXDecryptString(x.ApprovedBy.LastName) : null,
                ApproverExists = x.ApprovedBy != null
            })
            .ToListAsync();

        // These are approver ids that are set on a request but no longer have a matching
        // ApprovedBy row. Their names come from DeletedAuthorNames.Get instead.
        var deletedApproverIds = results.Where(x => !x.ApproverExists && x.Request.ApprovedById != null).Select(x => (int)x.Request.ApprovedById!).Distinct().ToArray();

        var deletedApproverLookup = DeletedAuthorNames.Get(db, deletedApproverIds);

        // ApprovedBy is null when no approver id is set. Otherwise the decrypted first name is
        // used, then the lookup entry, then an empty string. For example, with ApprovedById 7 and
        // no user 7 row, the name found for 7 is used, or "" when the lookup has no 7.
        return results.Select(x => new TimeEntrySummaryData
        {
            ApprovalId = x.Request.Id,
            EntryId = x.Request.TimeEntryPoint.TimeEntryId,
            AccountId = x.Request.TimeEntryPoint.TimeEntry.AccountId,
            AccountName = x.Request.TimeEntryPoint.TimeEntry.Account.DisplayName,
            Email = x.Request.TimeEntryPoint.TimeEntry.Account.UserPrincipalName,
            Type = x.Request.Type,
            CreatedAt = x.Request.CreatedAt,
            Reason = x.Request.TimeEntryPoint.TimeEntry.Reason,
            Customer = x.Request.TimeEntryPoint.TimeEntry.Customer,
            Project = x.Request.TimeEntryPoint.TimeEntry.Project,
            Task = x.Request.TimeEntryPoint.TimeEntry.Task,
            Date = x.Request.TimeEntryPoint.Date,
            Link = x.Request.TimeEntryPoint.Link,
            Reference = x.Request.TimeEntryPoint.Reference,
            WorkItem = x.Request.TimeEntryPoint.WorkItem,
            IsRunning = x.Request.TimeEntryPoint.IsRunning,
            IsHidden = x.Request.TimeEntryPoint.IsHidden,
            IsBillable = x.Request.TimeEntryPoint.IsBillable,
            IsChangedEntry = x.Request.TimeEntryPoint.IsChangedEntry,
            IsLinked = x.Request.TimeEntryPoint.IsLinked,
            Status = x.Request.Status,
            ApprovedBy = x.Request.ApprovedById == null ? null : (x.ApprovedByFirstName ?? deletedApproverLookup.GetValueOrDefault((int)x.Request.ApprovedById) ?? String.Empty),
        }).ToList();
    }

    /// <summary>
    /// Returns only the Pending members, ordered by CreatedAt, together with the customers,
    /// projects, tasks and parameters of their time entries.
    /// </summary>
    public async Task<TimeEntryApprovalData> GetTimeEntryApprovalDataAsync(int headRequestId)
    {
        var query = db.CheckInApprovalRequests.Where(x => x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId);

        // The Select reads the point, time entry and account columns itself to build each
        // TimeApprovalInformation.
        var children = await query
            .OrderBy(x => x.CreatedAt)
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntry)
            .ThenInclude(x => x.Account)
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntryLinks)
            .Where(x => x.Status == CheckInStatus.Pending)
            .Select(c => new TimeApprovalInformation { EntityType = c.Type, TimeEntryId = c.TimeEntryPoint.TimeEntry.Id, UserPrincipalName = c.TimeEntryPoint.TimeEntry.Account.UserPrincipalName, IsHidden = c.TimeEntryPoint.IsHidden, EntryTimeId = c.TimeEntryPoint.Id, EntryDate = c.TimeEntryPoint.Date, EntryLink = c.TimeEntryPoint.Link, EntryReference = c.TimeEntryPoint.Reference, EntryWorkItem = c.TimeEntryPoint.WorkItem, EntryDuration = c.TimeEntryPoint.Duration, EntryRunning = c.TimeEntryPoint.IsRunning, EntryBillable = c.TimeEntryPoint.IsBillable, EntryIsChangedEntry = c.TimeEntryPoint.IsChangedEntry, EntryIsLinked = c.TimeEntryPoint.IsLinked, })
            .ToListAsync();

        var timeEntryIds = children.Select(x => x.TimeEntryId).Distinct().ToList();

        var Customers = new List<TimeEntryCustomer>();

        var Projects = new List<TimeEntryProject>();

        var Tasks = new List<TimeEntryTask>();

        var Parameters = new List<TimeEntryParameters>();

        // With no pending members the four lists stay empty and no further queries run.
        if (timeEntryIds.Any())
        {
            Customers = await db.TimeEntryCustomers
                .Where(x => timeEntryIds.Contains(x.TimeEntryId))
                .AsNoTracking()
                .ToListAsync();

            Projects = await db.TimeEntryProjects
                .Where(x => timeEntryIds.Contains(x.TimeEntryId))
                .AsNoTracking()
                .ToListAsync();

            Tasks = await db.TimeEntryTasks
                .Where(x => timeEntryIds.Contains(x.TimeEntryId))
                .AsNoTracking()
                .ToListAsync();

            Parameters = await db.TimeEntryParameters
                .Where(x => timeEntryIds.Contains(x.TimeEntryId))
                .AsNoTracking()
                .ToListAsync();
        }

        return new TimeEntryApprovalData
        {
            Requests = children,
            Customers = Customers,
            Projects = Projects,
            Tasks = Tasks,
            Parameters = Parameters,
        };
    }

    /// <summary>
    /// Loads a tracked request with its user, its point's links, its time entry and its account, so
    /// that later DbSaveChangesAsync calls store status changes. Throws InvalidOperationException
    /// for an unknown id.
    /// </summary>
    private async Task<CheckInApprovalRequestsEntity> GetRequestAsync(int requestId)
    {
        var result = await db.CheckInApprovalRequests
            .Include(x => x.User)
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntryLinks)
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntry)
            .ThenInclude(x => x.Account)
            .FirstOrDefaultAsync(x => x.Id == requestId);

        if (result == null)
        {
            throw new InvalidOperationException($"CheckInApprovalRequest with id {requestId} not found");
        }

        return result;
    }

    /// <summary>
    /// Reads the distinct member statuses and picks the result by precedence: Rejected first, then
    /// Denied. Any other mix, including Pending, Invalid or no members at all, gives Approved. For
    /// example, {Approved, Denied, Invalid} gives Denied, and {Pending, Approved} gives Approved.
    /// </summary>
    private async Task<string> CalculateHeadStatusAsync(int requestId)
    {
        List<string?> statuses = await db.CheckInApprovalRequests
            .Where(x => x.DailyGroupId == requestId || x.WeeklyGroupId == requestId)
            .Select(x => x.Status)
            .Distinct()
            .ToListAsync();

        if (statuses.Any(x => x == CheckInStatus.Rejected))
        {
            return CheckInStatus.Rejected;
        }
        else if (statuses.Any(x => x == CheckInStatus.Denied))
        {
            return CheckInStatus.Denied;
        }

        return CheckInStatus.Approved;
    }
}
