using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
    private readonly IDbContextFactory _dbContext;
    private readonly SecurityContext _securityContext;
    private readonly IUserController _userController;
    private readonly IOrganizationController _organizationController;
    private readonly IPackageController _packageController;
    private readonly IMailHelper _mailHelper;
    private readonly ISystemController _systemController;
    private readonly ITaskManager _taskManager;
    private readonly ICheckInHoursCalculationService _hoursCalculationService;
    private const int OVERTIME_HOURS_THRESHOLD = 40; // Weekly overtime threshold in hours

    public CheckInApprovalService(
        IDbContextFactory dbContext,
        SecurityContext securityContext,
        IUserController userController,
        IOrganizationController organizationController,
        IPackageController packageController,
        IMailHelper mailHelper,
        ISystemController systemController,
        ITaskManager taskManager,
        ICheckInHoursCalculationService hoursCalculationService)
    {
        _dbContext = dbContext;
        _securityContext = securityContext;
        _userController = userController;
        _organizationController = organizationController;
        _packageController = packageController;
        _mailHelper = mailHelper;
        _systemController = systemController;
        _taskManager = taskManager;
        _hoursCalculationService = hoursCalculationService;
    }

    public async Task<PagedData<CheckInApprovalHistoryItem>> GetApprovalHistoryItems(ApprovalRequestFilters filters)
    {
        await using var db = _dbContext.Create();

        var query = db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntry)
            .ThenInclude(x => x.Account)
            .Where(x => x.RequestType == 0); // Only parent/daily requests, not overtime requests

        int parentUserId;
        if (filters.ParentId == null)
            parentUserId = _securityContext.User.EffectiveUserId;
        else
            parentUserId = filters.ParentId.Value;

        query = query.Where(x =>
            x.TimeEntryPoint.TimeEntry.Account.Item.Package.UserID == parentUserId);

        if (filters.Statuses != null && filters.Statuses.Count != 0)
        {
            query = query.Where(x => filters.Statuses.Contains(x.Status));
        }
        else
        {
            query = query.Where(x => x.Status == "Pending" || x.Status == "Approved");
        }

        if (filters.DateFrom.HasValue)
        {
            query = query.Where(x => x.CreatedAt >= filters.DateFrom.Value);
        }

        if (filters.DateTo.HasValue)
        {
            query = query.Where(x => x.CreatedAt <= filters.DateTo.Value);
        }

        var page = filters.Page ?? 1;
        var pageSize = filters.PageSize ?? 50;
        var totalCount = await query.CountAsync();
        var requests = await query
            .OrderByDescending(x => x.CreatedAt)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToArrayAsync();

        return new PagedData<CheckInApprovalHistoryItem>
        {
            Data = requests.Select(x => new CheckInApprovalHistoryItem
            {
                RequestId = x.Id,
                EmployeeName = GetAccountDisplayName(db, x.TimeEntryPoint?.TimeEntry.AccountId),
                Status = x.Status,
                Hours = GetHoursFormatted(x.TimeEntryPoint?.TimeEntry,
                    x.TimeEntryPoint?.Date),
                Date = x.CreatedAt
            }).ToArray(),
            Total = totalCount,
            Page = page,
            PageSize = pageSize
        };
    }

    // Another copy of this member; the fuller one in CheckInApprovalService.ApprovalRequestDetail.cs is built (one copy of each member).
#if CHECKIN_APPROVAL_OTHER_COPIES
    public async Task<CheckInApprovalRequestDetail> GetApprovalRequestDetailAsync(int headRequestId)
    {
        await using var db = _dbContext.Create();

        // head request
        var head = await db.CheckInApprovalRequests
            .Include(x => x.ApprovedBy)
            .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.TimeEntry)
                .ThenInclude(x => x.TimeEntryUser)
                .ThenInclude(x => x.User)
            .FirstOrDefaultAsync(x => x.Id == headRequestId);
        
        if (head == null)
            throw new Exception("head request no yet created");

        // determine group
        var requests =
            await db.CheckInApprovalRequests
                .Include(x => x.ApprovedBy)
                .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.TimeEntry)
                .ThenInclude(x => x.TimeEntryUser)
                .ThenInclude(x => x.User)
                .ThenInclude(x => x.ProfileImage)
                .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.Type)
                .Where(x =>
                    x.TimeEntryPointId != null && (x.DailyGroupId == headRequestId || x.WeeklyGroupId == headRequestId))
                .ToListAsync();
        
        // A head request has no time entry point; the employee is the one its children's entries belong to.
        var employee = requests.First().TimeEntryPoint.TimeEntry.TimeEntryUser.User;

        return new CheckInApprovalRequestDetail
        {
            EmployeeName = $"{employee.FirstName} {employee.LastName}",
            EmployeePosition = employee.Title,
            EmployeeProfileImageUrl = employee.ProfileImage?.ImageUrl ?? $"{WebServer.URL}/images/user_noavatar.png",
            EmployeePhone = employee.PhoneNumber,
            Date = head.CreatedAt,
            Child = requests.Select(x => new CheckInApprovalRequestDetailChild()
            {
                RequestId = x.Id,
                Hours = GetHoursFormatted(x.TimeEntryPoint.TimeEntry, x.TimeEntryPoint.Date),
                CheckInTime = x.TimeEntryPoint.Date.ToLocalTime().ToString("g"),
                Status = x.Status
            }).OrderBy(x => x.CheckInTime).ToArray(),
            ApprovedBy = head.ApprovedBy == null ? null :  $"{head.ApprovedBy.FirstName} {head.ApprovedBy.LastName}",
            ApprovedDate = head.ApprovalDate,
            DeclinedReason = head.DeclineReason
        };
    }
#endif

    public async Task CreateApprovalRequestAsync(int timeEntryPointId)
    {
        if (timeEntryPointId == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(timeEntryPointId));
        }

        await using var db = _dbContext.Create();

        var timeEntryPoint = await db.TimeEntryPoints.Include(x => x.TimeEntry).FirstOrDefaultAsync(x => x.Id == timeEntryPointId);
        if (timeEntryPoint == null)
        {
            throw new Exception($"TimeEntryPoint with id {timeEntryPointId} not found");
        }

        var exists = await db.CheckInApprovalRequests
                         .FirstOrDefaultAsync(x => x.TimeEntryPointId == timeEntryPointId)
                     != null;
        
        if (!exists)
        {
            var headRequest = await GetOrCreateDailyHeadRequestAsync(db, timeEntryPoint);
            var isAuthorizer = IsCurrentUserAuthorizer();
            var timestamp = DateTime.Now;

            // Create child request
            var request = new CheckInApprovalRequestsEntity
            {
                CreatedAt = timestamp,
                UpdatedAt = timestamp,
                TimeEntryPointId = timeEntryPointId,
                Status = isAuthorizer ? "Approved" : "Pending",
                RequestType = 0, // Daily request (child)
                DailyGroupId = headRequest.Id,
                WeeklyGroupId = null,
                ApprovedById = isAuthorizer ? _securityContext.User.UserId : null,
                ApprovalDate = isAuthorizer ? timestamp : null
            };

            // Update head request status if current user is authorizer
            var newHeadRequestStatus = isAuthorizer ? "Approved" : "Pending";
            if (headRequest.Status != newHeadRequestStatus)
            {
                headRequest.Status = newHeadRequestStatus;
                headRequest.UpdatedAt = timestamp;
                if (isAuthorizer)
                {
                    headRequest.ApprovedById = _securityContext.User.UserId;
                    headRequest.ApprovalDate = timestamp;
                }
            }

            db.CheckInApprovalRequests.Add(request);
            await db.SaveChangesAsync();
        }
    }

    public async Task<int> CreateOvertimeApprovalRequestAsync(int timeEntryPointId, DateTime weekStart, DateTime weekEnd)
    {
        if (timeEntryPointId == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(timeEntryPointId));
        }

        await using var db = _dbContext.Create();

        // Check if a request already exists for this time_entry_point
        var existingRequest = await db.CheckInApprovalRequests
            .FirstOrDefaultAsync(x => x.TimeEntryPointId == timeEntryPointId);

        if (existingRequest != null)
        {
            return existingRequest.Id;
        }

        // Get TimeEntryPoint with TimeEntry to get account_id
        var timeEntryPoint = await db.TimeEntryPoints
            .Include(x => x.TimeEntry)
            .FirstOrDefaultAsync(x => x.Id == timeEntryPointId);

        if (timeEntryPoint?.TimeEntry == null)
        {
            throw new InvalidOperationException($"TimeEntryPoint or TimeEntry not found for id {timeEntryPointId}");
        }

        var accountId = timeEntryPoint.TimeEntry.AccountId;

        // Find or create head request for the week
        var headRequest = await GetOrCreateWeeklyHeadRequestAsync(db, weekStart, weekEnd, accountId);

        var isAuthorizer = IsCurrentUserAuthorizer();
        var timestamp = DateTime.Now;

        // Create child request
        var request = new CheckInApprovalRequestsEntity
        {
            CreatedAt = timestamp,
            UpdatedAt = timestamp,
            TimeEntryPointId = timeEntryPointId,
            Status = isAuthorizer ? "Approved" : "Pending",
            RequestType = 1, // Overtime request (child)
            WeekRangeStart = weekStart,
            WeekRangeEnd = weekEnd,
            DailyGroupId = null,
            WeeklyGroupId = headRequest.Id,
            ApprovedById = isAuthorizer ? _securityContext.User.UserId : null,
            ApprovalDate = isAuthorizer ? timestamp : null
        };

        // Update head request status if current user is authorizer
        var newHeadRequestStatus = isAuthorizer ? "Approved" : "Pending";
        if (headRequest.Status != newHeadRequestStatus)
        {
            headRequest.Status = newHeadRequestStatus;
            headRequest.UpdatedAt = timestamp;
            if (isAuthorizer)
            {
                headRequest.ApprovedById = _securityContext.User.UserId;
                headRequest.ApprovalDate = timestamp;
            }
        }
  
        db.CheckInApprovalRequests.Add(request);
        await db.SaveChangesAsync();
        
        return headRequest.Id;
    }

    public async Task<bool> ApproveTimeEntryPointAsync(int[] ids)
    {
        await using var db = _dbContext.Create();

        var timestamp = DateTime.Now;

        // Update head rows (TimeEntryPointId is null)
        await db.CheckInApprovalRequests
            .Where(x => ids.Contains(x.Id) && x.TimeEntryPointId == null)
            .ExecuteUpdateAsync(x => x
                .SetProperty(p => p.Status, p => "Approved")
                .SetProperty(p => p.ApprovedById, p => _securityContext.User.UserId)
                .SetProperty(p => p.UpdatedAt, p => timestamp)
                .SetProperty(p => p.ApprovalDate, p => DateTime.Now)
            );

        // Update child rows (TimeEntryPointId is NOT null)
        await db.CheckInApprovalRequests
            .Where(x =>
                (x.DailyGroupId != null && ids.Contains(x.DailyGroupId.Value))
                || (x.WeeklyGroupId != null && ids.Contains(x.WeeklyGroupId.Value))
            )
            .ExecuteUpdateAsync(x => x
                .SetProperty(p => p.Status, p => "Approved")
                .SetProperty(p => p.ApprovedById, p => (int?)_securityContext.User.UserId)
                .SetProperty(p => p.UpdatedAt, p => timestamp)
                .SetProperty(p => p.ApprovalDate, p => DateTime.Now)
            );

        await db.SaveChangesAsync();

        return true;
    }

    public async Task<bool> DeclineTimeEntryPointAsync(int[] ids)
    {
        await using var db = _dbContext.Create();

        var timestamp = DateTime.Now;


        // Update head rows (TimeEntryPointId is null)
        await db.CheckInApprovalRequests
            .Where(x => ids.Contains(x.Id) && x.TimeEntryPointId == null)
            .ExecuteUpdateAsync(x => x
                .SetProperty(p => p.Status, p => "Declined")
                .SetProperty(p => p.ApprovedById, p => _securityContext.User.UserId)
                .SetProperty(p => p.UpdatedAt, p => timestamp)
                .SetProperty(p => p.ApprovalDate, p => DateTime.Now)
            );

        // Update child rows (TimeEntryPointId is NOT null)
        await db.CheckInApprovalRequests
            .Where(x =>
                (x.DailyGroupId != null && ids.Contains(x.DailyGroupId.Value))
                || (x.WeeklyGroupId != null && ids.Contains(x.WeeklyGroupId.Value))
            )
            .ExecuteUpdateAsync(x => x
                .SetProperty(p => p.Status, p => "Declined")
                .SetProperty(p => p.ApprovedById, p => (int?)_securityContext.User.UserId)
                .SetProperty(p => p.UpdatedAt, p => timestamp)
                .SetProperty(p => p.ApprovalDate, p => DateTime.Now)
            );

        // After updating, delete declined CCTV/Mobile Check-In time entries (TimeEntryTypeId == 4 or 5)
        await DeleteDeclinedTimeEntryPointsAsync(ids);

        await db.SaveChangesAsync();

        return true;
    }

    /// <summary>
    /// Deletes declined TimeEntryPoint rows with type CCTV (4) or Mobile Check-In (5) after decline.
    /// When a TimeEntryPoint has TypeId 4 or 5, the request may have TimeEntryPointId null (head request),
    /// so we resolve child requests from DailyGroupId/WeeklyGroupId first.
    /// </summary>
    private async Task DeleteDeclinedTimeEntryPointsAsync(int[] headRequestIds)
    {
        if (headRequestIds == null || headRequestIds.Length == 0)
        {
            return;
        }

        await using var db = _dbContext.Create();

        var childRows = await db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
            .Where(x =>
                x.TimeEntryPointId != null
                && (
                    (x.DailyGroupId != null && headRequestIds.Contains(x.DailyGroupId.Value))
                    || (x.WeeklyGroupId != null && headRequestIds.Contains(x.WeeklyGroupId.Value))
                )
                && x.TimeEntryPoint != null
                && (x.TimeEntryPoint.Type == 4 || x.TimeEntryPoint.Type == 5)
            )
            .ToListAsync();

        if (childRows.Count == 0)
        {
            return;
        }

        var timeEntryPointIds = childRows
            .Where(x => x.TimeEntryPointId != null)
            .Select(x => x.TimeEntryPointId.Value)
            .Distinct()
            .ToList();

        if (timeEntryPointIds.Count == 0)
        {
            return;
        }

        // Get time_entry_ids from time_entry_point rows before we mutate/delete them.
        // We'll use these to delete empty time_entries afterwards.
        var timeEntryIds = await db.TimeEntryPoints
            .Where(x => timeEntryPointIds.Contains(x.Id))
            .Select(x => x.TimeEntryId)
            .Distinct()
            .ToListAsync();

        // Clear dependents that use delete restrict (e.g. check_in_approval_requests.TimeEntryPointId)
        await db.CheckInApprovalRequests
            .Where(x => x.TimeEntryPointId != null && timeEntryPointIds.Contains(x.TimeEntryPointId.Value))
            .ExecuteUpdateAsync(x => x.SetProperty(p => p.TimeEntryPointId, p => (int?)null));

        // Delete declined CCTV/Mobile time entry points
        await db.TimeEntryPoints
            .Where(x => timeEntryPointIds.Contains(x.Id))
            .ExecuteDeleteAsync();

        // Rebuild FirstLogin/LastLogin for all affected time_entry_ids (so TimeEntries grid hides them when needed)
        foreach (var timeEntryId in timeEntryIds)
        {
            await _hoursCalculationService.CalculateTimeEntryHoursAsync(db, timeEntryId);
        }

        // Delete empty time_entries after declined approval (TimeEntryPoints removed/nulled).
        await DeleteEmptyTimeEntriesAsync(db, timeEntryIds);

        // Update head request statuses based on remaining child requests
        await UpdateHeadRequestStatusesAfterDeletionAsync(db, headRequestIds);

        await db.SaveChangesAsync();
    }

    private static async Task DeleteEmptyTimeEntriesAsync(EnterpriseServerContext db, List<int> timeEntryIds)
    {
        if (timeEntryIds == null || timeEntryIds.Count == 0)
        {
            return;
        }

        // Only delete time_entries that no longer have any TimeEntryPoints (empty time entries).
        var emptyTimeEntryIds = await db.TimeEntries
            .Where(x => timeEntryIds.Contains(x.Id) && x.TimeEntryPoints.Count == 0)
            .Select(x => x.Id)
            .ToListAsync();

        if (emptyTimeEntryIds.Count == 0)
        {
            return;
        }

        // The account sits on the time entry itself (TimeEntries.AccountId): no time entry users to remove first.

        await db.TimeEntries
            .Where(x => emptyTimeEntryIds.Contains(x.Id))
            .ExecuteDeleteAsync();
    }

    private static async Task UpdateHeadRequestStatusesAfterDeletionAsync(EnterpriseServerContext db, int[] headRequestIds)
    {
        foreach (var headId in headRequestIds)
        {
            var childRequests = await db.CheckInApprovalRequests
                .Where(x =>
                    (x.DailyGroupId == headId || x.WeeklyGroupId == headId)
                    && x.TimeEntryPointId != null
                )
                .ToListAsync();

            if (!childRequests.Any())
            {
                continue;
            }

            string newStatus;
            if (childRequests.Any(x => x.Status == "Pending"))
            {
                newStatus = "Pending";
            }
            else if (childRequests.All(x => x.Status == "Approved"))
            {
                newStatus = "Approved";
            }
            else
            {
                continue; // Keep Declined
            }

            await db.CheckInApprovalRequests
                .Where(x => x.Id == headId && x.TimeEntryPointId == null)
                .ExecuteUpdateAsync(x => x
                    .SetProperty(p => p.Status, newStatus)
                    .SetProperty(p => p.UpdatedAt, DateTime.Now)
                );
        }

        await db.SaveChangesAsync();
    }

    public string GetPortalUrl()
    {
        try
        {
            var settings = _systemController.GetSystemSettings("AccountSettings");
            var portalUrl = settings?["PortalUrl"];
            if (!string.IsNullOrEmpty(portalUrl))
            {
                return portalUrl.TrimEnd('/');
            }
            return WebServer.URL;
        }
        catch (Exception)
        {
            return WebServer.URL;
        }
    }

  private static TimeSpan GetHours(TimeEntriesEntity timeEntry, DateTimeOffset? checkPointDate)
  {
      if (timeEntry == null || checkPointDate == null)
      {
          return TimeSpan.Zero;
      }

      var searchDate = timeEntry.TimeEntryPoints.OrderBy(x => x.Date).FirstOrDefault(p => p.Date > (checkPointDate ?? DateTimeOffset.Now));
      var date = searchDate?.Date ?? timeEntry.EndDate ?? DateTimeOffset.Now;

      return date - checkPointDate.Value;
  }
  
  internal static string GetHoursFormatted(TimeEntriesEntity timeEntry, DateTimeOffset? checkPointDate)
  {
      var hours = GetHours(timeEntry, checkPointDate);
      return $"{(int)hours.TotalHours:00}:{hours.Minutes:00}:{hours.Seconds:00}";
  }

  public async Task<bool> ApproveChildRequestAsync(int childRequestId)
    {
        await using var db = _dbContext.Create();

        var timestamp = DateTime.Now;

        // Update child row only (don't affect parent)
        await db.CheckInApprovalRequests
            .Where(x => x.Id == childRequestId)
            .ExecuteUpdateAsync(x => x
                .SetProperty(p => p.Status, p => "Approved")
                .SetProperty(p => p.ApprovedById, p => (int?)_securityContext.User.UserId)
                .SetProperty(p => p.UpdatedAt, p => timestamp)
                .SetProperty(p => p.ApprovalDate, p => DateTime.Now)
            );

        await db.SaveChangesAsync();
        return true;
    }

    public async Task<bool> DeclineChildRequestAsync(int childRequestId)
    {
        await using var db = _dbContext.Create();

        var timestamp = DateTime.Now;

        // Update child row only (don't affect parent)
        await db.CheckInApprovalRequests
            .Where(x => x.Id == childRequestId)
            .ExecuteUpdateAsync(x => x
                .SetProperty(p => p.Status, p => "Declined")
                .SetProperty(p => p.ApprovedById, p => (int?)_securityContext.User.UserId)
                .SetProperty(p => p.UpdatedAt, p => timestamp)
                .SetProperty(p => p.ApprovalDate, p => DateTime.Now)
            );

        await db.SaveChangesAsync();
        return true;
    }

    /// <summary>
    /// Loops through daily approval requests with the given IDs and sends email notifications to approval authorizers.
    /// </summary>
    public async Task SendApprovalNotificationMessageAsync(int[] headRequestIds)
    {
        await using var db = _dbContext.Create();

        var headRequests = await db.CheckInApprovalRequests
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntry)
            .ThenInclude(x => x.Account)
            .Where(x =>
                headRequestIds.Contains(x.Id))
            .ToListAsync();
        
        await SendGroupedDailyApprovalRequestForAuthorizersAsync(headRequests.ToArray().Select(x => x.Id).ToArray());
    }

    
    public async Task SendAllPendingDailyApprovalRequestsAsync()
    {
        _taskManager.Write("SendAllPendingDailyApprovalRequestsAsync: Starting");

        await using var db = _dbContext.Create();

        var requestIdsToSend = await db.CheckInApprovalRequests
            .Where(x => x.TimeEntryPointId == null && x.Status == "Pending" && x.RequestType == 0)
            .Select(x => x.Id)
            .ToArrayAsync();

        _taskManager.Write($"SendAllPendingDailyApprovalRequestsAsync: Found {requestIdsToSend.Length} pending change request(s)");

        if (requestIdsToSend.Any())
        {
            await SendGroupedDailyApprovalRequestForAuthorizersAsync(requestIdsToSend);
        }
    }
}
