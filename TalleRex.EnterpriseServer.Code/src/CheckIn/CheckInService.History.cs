// CheckInService.CheckInHistory takes its paging, filter and sort options under this name; they are DataQueryOptions' members.
global using SortedGridQueryOptions = TalleRex.EnterpriseServer.Base.Common.DataQueryOptions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// The members of ICheckInService and the helpers that no built part of CheckInService holds, and
    /// the names under which the parts read the constructor's fields and the stored type numbers.
    /// </summary>
    public partial class CheckInService
    {
        // The parts read the constructor's fields (CheckInService.cs) under these names too.
        private Data.IDbContextFactory dbContextFactory => _dbContextFactory;
        private Data.IDbContextFactory _dbFactory => _dbContextFactory;
        private Data.IDbContextFactory _contextFactory => _dbContextFactory;
        private ConnectWise.Interfaces.IConnectWiseController connectWiseController => _connectWiseController;
        private Common.SecurityContext securityContext => _securityContext;
        private Tasks.ITaskManager taskManager => _taskManager;
        private ITimeEntryService timeEntryService => _timeEntryService;
        private ICheckInOvertimeService _overtimeService => _checkInOvertimeService;
        private Users.IUserController _userSettingsServices => _userController;
        private ICheckInSecurity CheckInSecurity => _checkInSecurity;
        private static readonly string CHECK_IN_POLICY = UserSettings.CHECK_IN_POLICY;

        // The stored numbers the parts name under older names.
        private static class TimeEntriesService
        {
            public const int CheckInType = (int)TimeEntryType.CheckIn;
            public const int CheckOutType = (int)TimeEntryType.CheckOut;
        }

        private static class TimeEntryPointsService
        {
            public const int CheckInType = (int)TimeEntryPointType.CheckIn;
            public const int CheckOutType = (int)TimeEntryPointType.CheckOut;
        }

        private static class CheckInRequestsService
        {
            public const string Declined = nameof(CheckInRequestStatus.Declined);
        }

        private static class EntryType
        {
            public const int CheckIn = (int)TimeEntryType.CheckIn;
        }

        private static class LinkType
        {
            public const int Ticket = (int)TimeEntryLinkType.Ticket;
            public const int Customer = (int)TimeEntryLinkType.Customer;
        }

        private static class TimeEntryLinkTypes
        {
            public const int Ticket = (int)TimeEntryLinkType.Ticket;
            public const int Customer = (int)TimeEntryLinkType.Customer;
        }

        // The history's change kinds (CheckInHistory.ChangeType holds a CheckInType).
        private static class CheckInChangeTypes
        {
            public const int CheckIn = (int)CheckInType.CheckInWasAdded;
        }

        private static class CheckInChangeType
        {
            public const int NewCheckIn = (int)CheckInType.CheckInWasAdded;
            public const int LunchEntered = (int)CheckInType.LunchWasAdded;
        }

        public Task<PagedData<CheckInTrackingHistory>> GetCheckInTrackingHistory(DataQueryOptions queryOptions) => GetCheckInHistory(queryOptions);

        /// <summary>
        /// The start dates of the account's entries that were never checked out, from days before today,
        /// newest first; a day on which the account has an ended entry as well counts as completed.
        /// </summary>
        public async Task<List<DateTimeOffset>> GetMissedCheckoutDates(int? accountId)
        {
            try
            {
                int accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
                await using EnterpriseServerContext db = _dbContextFactory.Create();
                DateTimeOffset today = DateTimeOffset.Now.Date;

                var openEntries = await db.TimeEntries.AsNoTracking()
                    .Where(t => t.AccountId == accountIdSecurely && t.EndDate == null && t.StartDate < today)
                    .OrderByDescending(t => t.StartDate)
                    .ToListAsync();
                if (openEntries.Count == 0)
                    return new List<DateTimeOffset>();

                var openDates = openEntries.Select(t => t.StartDate.Date).Distinct().ToList();
                var closedDates = await db.TimeEntries.AsNoTracking()
                    .Where(t => t.AccountId == accountIdSecurely && t.EndDate != null && openDates.Contains(t.StartDate.Date))
                    .Select(t => t.StartDate.Date)
                    .Distinct()
                    .ToListAsync();

                HashSet<DateTime> completed = closedDates.ToHashSet();
                return openEntries.Where(t => !completed.Contains(t.StartDate.Date)).Select(t => t.StartDate).ToList();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("CHECK_IN", nameof(GetMissedCheckoutDates), _securityContext.User.Identity?.Name))
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// The employees of the partner organization's employee report without a check-in on
        /// <paramref name="checkDateTime" />'s day up to that time, each with the manager their general
        /// settings name (UsersNotCheckedInTask mails them and their managers).
        /// </summary>
        public async Task<List<UsersNotCheckedInReportLetter>> GetUsersNotCheckedIn(DateTimeOffset checkDateTime)
        {
            try
            {
                var employees = await _userController.GetEmployeesIncludedInEmployeeReportFromPartnerOrg();
                DateTimeOffset dayStart = new DateTimeOffset(checkDateTime.Date, checkDateTime.Offset);
                int[] accountIds = employees.Select(e => e.AccountId).ToArray();

                await using EnterpriseServerContext db = _dbContextFactory.Create();
                HashSet<int> checkedIn = (await db.TimeEntries.AsNoTracking()
                    .Where(t => accountIds.Contains(t.AccountId) && t.StartDate >= dayStart && t.StartDate <= checkDateTime)
                    .Select(t => t.AccountId)
                    .Distinct()
                    .ToListAsync()).ToHashSet();

                List<UsersNotCheckedInReportLetter> result = new List<UsersNotCheckedInReportLetter>();
                foreach (var employee in employees.Where(e => !checkedIn.Contains(e.AccountId)))
                {
                    var organizationUser = _organizationController.GetUserGeneralSettings(employee.ItemId, employee.AccountId);
                    result.Add(new UsersNotCheckedInReportLetter
                    {
                        User = GetAccountInfo(employee.AccountId),
                        Manager = organizationUser?.Manager,
                        GenerationTime = checkDateTime
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("CHECK_IN", nameof(GetUsersNotCheckedIn), _securityContext.User.Identity?.Name))
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        private async Task LockWeekForEmployee(int employeeId, DateTime weekDate)
        {
            using var task = _taskManager.StartTask("CHECK_IN", nameof(LockWeekForEmployee), _securityContext.User.Identity?.Name);
            _checkInSecurity.MakeSureIsAdmin();
            DateTime startOfWeek = GetWeekStartFromDate(weekDate);

            await using EnterpriseServerContext db = _dbContextFactory.Create();
            bool locked = await db.EmployeeLockedWeeks.AnyAsync(x => x.AccountId == employeeId && x.WeekStartDate == startOfWeek);
            if (locked)
            {
                _taskManager.Write($"Week already locked for user {employeeId}");
                return;
            }

            await db.EmployeeLockedWeeks.AddAsync(new EmployeeLockedWeeksEntity
            {
                AccountId = employeeId,
                WeekStartDate = startOfWeek,
                LockedByUserId = _securityContext.User.UserId,
                LockedDateTime = DateTime.Now
            });
            await db.SaveChangesAsync();
            _taskManager.Write($"Week was locked for user {employeeId}");
        }

        private async Task UnlockWeekForEmployee(int employeeId, DateTime weekDate)
        {
            using var task = _taskManager.StartTask("CHECK_IN", nameof(UnlockWeekForEmployee), _securityContext.User.Identity?.Name);
            _checkInSecurity.MakeSureIsAdmin();
            DateTime startOfWeek = GetWeekStartFromDate(weekDate);

            await using EnterpriseServerContext db = _dbContextFactory.Create();
            var existingLock = await db.EmployeeLockedWeeks.FirstOrDefaultAsync(x => x.AccountId == employeeId && x.WeekStartDate == startOfWeek);
            if (existingLock == null)
            {
                _taskManager.Write($"Week was not locked for user {employeeId}");
                return;
            }

            db.EmployeeLockedWeeks.Remove(existingLock);
            await db.SaveChangesAsync();
            _taskManager.Write($"Week was unlocked for user {employeeId}");
        }

        /// <summary>
        /// The start of the week holding <paramref name="date" /> when weeks start on
        /// <paramref name="startOfWeekDay" />, at midnight.
        /// </summary>
        private static DateTime GetWeekStartFromDate(DateTime date, DayOfWeek startOfWeekDay)
        {
            int diff = (7 + (date.DayOfWeek - startOfWeekDay)) % 7;
            return date.AddDays(-diff).Date;
        }

        /// <summary>
        /// The approved leave requests overlapping the range, each with the hours it takes on each
        /// day (the part of the request that falls on that calendar day), for all users or for one.
        /// </summary>
        private async Task<ApprovedPtoSpan[]> GetApprovedPtoSpansAsync(EnterpriseServerContext db, DateTimeOffset startDate, DateTimeOffset endDate, int? userId = null)
        {
            DateTime from = startDate.LocalDateTime;
            DateTime to = endDate.LocalDateTime;
            var requests = await db.PtoRequests.AsNoTracking()
                .Where(r => r.Status == (int)PtoRequestStatus.Approved && r.DateFrom <= to && r.DateTo >= from)
                .Where(r => userId == null || r.UserId == userId)
                .ToListAsync();

            Dictionary<int, int> accountIdByUserId = requests.Select(r => r.UserId).Distinct()
                .ToDictionary(id => id, id => _userController.GetLinkedOrgUserByPeerId(id, false)?.AccountId ?? 0);

            return requests.Select(r => new ApprovedPtoSpan
            {
                UserId = r.UserId,
                AccountId = accountIdByUserId[r.UserId],
                Days = Enumerable.Range(0, (r.DateTo.Date - r.DateFrom.Date).Days + 1)
                    .Select(i => r.DateFrom.Date.AddDays(i))
                    .Where(day => day >= from.Date && day <= to.Date)
                    .Select(day => new PtoDayHours
                    {
                        Date = day,
                        Hours = (r.DateTo < day.AddDays(1) ? r.DateTo : day.AddDays(1)) - (r.DateFrom > day ? r.DateFrom : day)
                    })
                    .Where(d => d.Hours > TimeSpan.Zero)
                    .ToArray()
            }).ToArray();
        }

        private static string FormatLocationString(IPGeolocationData geoLocation) =>
            string.IsNullOrEmpty(geoLocation?.Ip) ? "Location is not available" : geoLocation.Ip;
    }
}
