/*
 * Serves the check-in feature: checking a user out, listing customers, employees and open tickets,
 * and keeping one lock row per account and week in EmployeeLockedWeeks. Week-level methods first
 * snap the given date to a week start, so any day of a week maps to the same row. Lock and unlock
 * look the row up by account and week start, then insert or remove it. The status queries read
 * those rows in bulk, and GetPastDueUnlockedWeeksCountAsync compares them with the weeks that hold
 * time entries. Most methods pass failures to _taskManager.WriteError and throw the exception it
 * returns.
 */
using System.Security.Cryptography;
using System.Text;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInService : ICheckInService
{
    /// <summary>
    /// Resolves the effective account through GetAccountIdSecurely, with a null accountId letting
    /// that call choose. It then checks out once and converts the stored entry into the returned
    /// TimeEntry. The task is labelled with the given id, or the caller's identity name when no id
    /// is passed.
    /// </summary>
    public async Task<TimeEntry> CheckOut(int? accountId, DateTimeOffset? checkOutTime = null)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(CheckOut), accountId?.ToString() ?? _securityContext.User.Identity?.Name);

        try
        {
            var userAccountId = await _checkInSecurity.GetAccountIdSecurely(accountId);
            var timeEntry = await CheckOutOnce(userAccountId, checkOutTime);
            return await ToTimeEntry(timeEntry);
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    public async Task<List<CheckInCustomer>> GetCustomers()
    {
        try
        {
            await using var db = _dbContextFactory.Create();
            // The query is deferred, so nothing runs against the database here. The role, peer and
            // ConnectWise company filters decide which users count as customers.
            var customers =  db.Users.Where(u => u.RoleID == 3 && !u.IsPeer && !string.IsNullOrEmpty(u.ConnectWiseCompanyId))
                .Select(c => new CheckInCustomer
                {
                    Id = c.UserID,
                    UserName = c.Username,
                    CompanyName = EnterpriseServerContext.CYNEDEXDecryptString(c.CompanyName)
                });
        
            // The query runs inside the OpenCryptoKey callback, so the CYNEDEXDecryptString
            // projection of CompanyName executes within it.
            return db.OpenCryptoKey(() => customers.ToList());
        }
        catch (Exception e)
        {
            // The task is started only on failure, so the error is recorded under a task named for
            // this method.
            using var task = _taskManager.StartTask("CHECK_IN", nameof(GetCustomers), _securityContext.User.Identity?.Name);
            throw _taskManager.WriteError(e);
        }
    }

    public async Task<List<Employee>> GetEmployees()
    {
        try
        {
            // The admin check runs before any ConnectWise or database work, so a non-admin caller
            // triggers neither.
            _checkInSecurity.MakeSureIsAdmin();
            var members = await _connectWiseController.GetSystemMembers();
            await using var db = _dbContextFactory.Create();
            var employees = new List<Employee>();
            // One hash instance is reused for every member in the loop.
            var sha512 = SHA512.Create();

            foreach (var member in members)
            {
                // The email is lowercased before it is UTF-16LE encoded and hashed, so differing
                // letter case in ConnectWise still produces the same digest as the stored
                // EmailHash.
                var emailHash = sha512.ComputeHash(Encoding.GetEncoding("UTF-16LE").GetBytes(member.Email.ToLowerInvariant()));
                // This runs one query per member. Only active, unlocked users match, and
                // FirstOrDefault takes the first of any duplicates.
                var user = db.OpenCryptoKey(context => context.Users
                    .Where(u => u.EmailHash == emailHash && u.IsActive && !u.IsLocked)
                    .Select(u => new
                    {
                        AccountId = u.UserID,
                        AccountName = EnterpriseServerContext.CYNEDEXDecryptString(u.CompanyName),
                        DisplayName = u.FullName
                    })
                    .FirstOrDefault());

                // Members with no matching user are still added, with null UserId, AccountName and
                // DisplayName.
                employees.Add(new Employee
                {
                    Identifier = member.Identifier,
                    Email = member.Email,
                    UserId = user?.AccountId,
                    AccountName = user?.AccountName,
                    DisplayName = user?.DisplayName
                });
            }

            // Unmatched members have no display name, so they sort by their ConnectWise identifier
            // instead.
            return employees.OrderBy(r => r.DisplayName ?? r.Identifier).ToList();
        }
        catch (Exception e)
        {
            using var task = _taskManager.StartTask("CHECK_IN", nameof(GetEmployees), _securityContext.User.Identity?.Name);
            throw _taskManager.WriteError(e);
        }
    }

    public async Task<List<CheckInTicket>> GetTicketsAsync(int customerId)
    {
        try
        {
            // A customer id of zero is rejected before the index is queried.
            if (customerId == 0)
                throw new ArgumentOutOfRangeException(nameof(customerId));

            var indexes = await _azureIndexConnector.GetOpenedTicketsAsync(customerId, CancellationToken.None);
            if (!indexes.Any())
                return [];

            // DistinctBy keeps the first index entry for each ticket Id and drops later
            // duplicates.
            return indexes.Select(x => new CheckInTicket
                {
                    Id = x.Id,
                    Summary = x.Summary
                })
                .DistinctBy(x => x.Id)
                .ToList();
        }
        catch (Exception e)
        {
            using var task = _taskManager.StartTask("CHECK_IN", nameof(GetTicketsAsync), customerId);
            throw _taskManager.WriteError(e);
        }
    }
    
    /// <summary>
    /// Employees are locked one after another. If one call throws, later ids are skipped, while
    /// earlier locks stay saved.
    /// </summary>
    public async Task LockWeekForEmployees(int[] employeeIds, DateTime weekDate)
    {
        foreach (var employeeId in employeeIds)
        {
            await LockWeekForEmployee(employeeId, weekDate);
        }
    }

    public async Task UnlockWeekForEmployees(int[] employeeIds, DateTime weekDate)
    {
        foreach (var employeeId in employeeIds)
        {
            await UnlockWeekForEmployee(employeeId, weekDate);
        }
    }
    
    /// <summary>
    /// The lock row records two ids: the account resolved by GetAccountIdSecurely, and the
    /// signed-in UserId as the one who locked it.
    /// </summary>
    public async Task LockMyWeekAsync(LockWeekRequest request)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(LockMyWeekAsync), _securityContext.User.Identity?.Name);
        var currentUserId = _securityContext.User.UserId;
        var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely();
        _taskManager.Write($"Account id: {accountIdSecurely}");
        _taskManager.Write($"Week Date: {request.WeekDate}");
        _taskManager.Write($"Acknowledged low utilization: {request.AcknowledgeLowUtilization}");

        try
        {
            // Normalising to the Monday at midnight makes the lookup and the new row use the same
            // key for every day of the week.
            var startOfWeek = GetWeekStartFromDate(request.WeekDate);

            await using var db = _dbContextFactory.Create();
            var existingLock = await db.EmployeeLockedWeeks
                .Where(x => x.AccountId == accountIdSecurely && x.WeekStartDate == startOfWeek)
                .FirstOrDefaultAsync();
            
            // The read-then-insert makes repeat calls a no-op: a week that is already locked keeps
            // its original locker and time.
            if (existingLock == null)
            {
                var lockEntity = new EmployeeLockedWeeksEntity
                {
                    AccountId = accountIdSecurely,
                    WeekStartDate = startOfWeek,
                    LockedByUserId = currentUserId,
                    LockedDateTime = DateTime.Now
                };
                
                await db.EmployeeLockedWeeks.AddAsync(lockEntity);
                await db.SaveChangesAsync();
                _taskManager.Write($"Week was locked for user {accountIdSecurely}");
            }
            else
            {
                _taskManager.Write($"Week already locked for user {accountIdSecurely}");
            }
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }
    
    /// <summary>
    /// Follows the same lookup-then-insert path as the request overload, but without logging an
    /// acknowledgement flag.
    /// </summary>
    public async Task LockMyWeekAsync(DateTime weekDate)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(LockMyWeekAsync), _securityContext.User.Identity?.Name);
        var currentUserId = _securityContext.User.UserId;
        var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely();
        _taskManager.Write($"Account id: {accountIdSecurely}");
        _taskManager.Write($"Week Date: {weekDate}");
        
        try
        {
            var startOfWeek = GetWeekStartFromDate(weekDate);

            await using var db = _dbContextFactory.Create();
            var existingLock = await db.EmployeeLockedWeeks
                .Where(x => x.AccountId == accountIdSecurely && x.WeekStartDate == startOfWeek)
                .FirstOrDefaultAsync();
            
            if (existingLock == null)
            {
                var lockEntity = new EmployeeLockedWeeksEntity
                {
                    AccountId = accountIdSecurely,
                    WeekStartDate = startOfWeek,
                    LockedByUserId = currentUserId,
                    LockedDateTime = DateTime.Now
                };
                
                await db.EmployeeLockedWeeks.AddAsync(lockEntity);
                await db.SaveChangesAsync();
                _taskManager.Write($"Week was locked for user {accountIdSecurely}");
            }
            else
            {
                _taskManager.Write($"Week already locked for user {accountIdSecurely}");
            }
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }
    
    public async Task UnlockMyWeekAsync(DateTime weekDate)
    {
        using var task = _taskManager.StartTask("CHECK_IN", nameof(UnlockMyWeekAsync), _securityContext.User.Identity?.Name);
        var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely();
        _taskManager.Write($"Account id: {accountIdSecurely}");
        _taskManager.Write($"Week Date: {weekDate}");

        try
        {
            var startOfWeek = GetWeekStartFromDate(weekDate);

            await using var db = _dbContextFactory.Create();
            var existingLock = await db.EmployeeLockedWeeks
                .Where(x => x.AccountId == accountIdSecurely && x.WeekStartDate == startOfWeek)
                .FirstOrDefaultAsync();
            
            // A week with no lock row is only logged, not treated as an error.
            if (existingLock != null)
            {
                db.EmployeeLockedWeeks.Remove(existingLock);
                await db.SaveChangesAsync();
                _taskManager.Write($"Week was unlocked for user {accountIdSecurely}");
            }
            else
            {
                _taskManager.Write($"Week was not locked for user {accountIdSecurely}");
            }
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// The result is aligned by index with accountIds. Each slot is true when that account has a
    /// lock row whose date part equals the computed week start. Duplicate ids in the input get the
    /// same value.
    /// </summary>
    public async Task<bool[]> GetLockedWeekStatusForEmployees(int[] accountIds, DateTime weekDate, DayOfWeek startOfWeekDay)
    {
        var startOfWeek = GetWeekStartFromDate(weekDate, startOfWeekDay);
        
        await using var db = _dbContextFactory.Create();
        
        var existingLocks = await db.EmployeeLockedWeeks
            .Where(x => accountIds.Contains(x.AccountId) && x.WeekStartDate.Date == startOfWeek.Date)
            .Select(x => x.AccountId)
            .ToListAsync();
        
        var result = new bool[accountIds.Length];
        for (int i = 0; i < accountIds.Length; i++)
        {
            result[i] = existingLocks.Contains(accountIds[i]);
        }
        
        return result;
    }

    /// <summary>
    /// The result holds only accounts that have a lock row for the week, so callers must treat a
    /// missing key as unapproved. ToDictionaryAsync throws if two rows share an AccountId.
    /// </summary>
    public async Task<Dictionary<int, WeekApprovalInfo>> GetWeekApprovalInfoForEmployees(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay)
    {
        var startOfWeek = GetWeekStartFromDate(weekDate, startOfWeekDay);

        await using var db = _dbContextFactory.Create();
        
        var approvals = await db.EmployeeLockedWeeks
            .Where(x => employeeIds.Contains(x.AccountId) && x.WeekStartDate.Date == startOfWeek.Date)
            .Select(x => new { x.AccountId, x.LockedByUserId, x.LockedDateTime })
            .ToDictionaryAsync(x => x.AccountId, x => new WeekApprovalInfo
            {
                AccountId = x.AccountId,
                LockedByUserId = x.LockedByUserId,
                LockedDateTime = x.LockedDateTime
            });

        return approvals;
    }
    
    public async Task<bool> CheckIfWeekIsUnlocked(int? accountId, DateTime weekDate)
    {
        var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
        // The week is Monday-based here. The single-element array yields one flag, which is
        // negated so that true means no lock row exists.
        return !(await GetLockedWeekStatusForEmployees([accountIdSecurely], weekDate, DayOfWeek.Monday)).FirstOrDefault();
    }

    /// <summary>
    /// Counts the earlier weeks, within roughly four months before the viewed week, that have time
    /// entry points but no lock row. For example, if entries fall in three such weeks and one is
    /// locked, the result is 2.
    /// </summary>
    public async Task<int> GetPastDueUnlockedWeeksCountAsync(int? accountId, DateTime excludeWeekStart)
    {
        try
        {
            var accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
            var viewedWeekMonday = GetWeekStartFromDate(excludeWeekStart);

            // The scan start is four months before the viewed Monday, then snapped back to its own
            // Monday so the first scanned week is whole.
            var scanStartDate = GetWeekStartFromDate(viewedWeekMonday.AddMonths(-4));
            var scanStartDateOffset = new DateTimeOffset(scanStartDate);
            var viewedWeekMondayOffset = new DateTimeOffset(viewedWeekMonday);

            await using var db = _dbContextFactory.Create();

            // Only points from the scan start up to, but excluding, the viewed Monday are loaded,
            // which leaves out the viewed week.
            var timeEntryPointDates = await db.TimeEntries
                .Where(te => te.AccountId == accountIdSecurely)
                .SelectMany(te => te.TimeEntryPoints)
                .Where(tep => tep.Date >= scanStartDateOffset && tep.Date < viewedWeekMondayOffset)
                .Select(tep => tep.Date)
                .ToListAsync();

            // Each point's date is mapped to its week's Monday. Distinct then leaves one entry per
            // week, however many points that week has.
            var weeksWithTimeEntries = timeEntryPointDates
                .Select(d => GetWeekStartFromDate(d.DateTime.Date))
                .Where(weekStart => weekStart < viewedWeekMonday)
                .Distinct()
                .ToList();

            if (weeksWithTimeEntries.Count == 0)
            {
                return 0;
            }

            // Unlike the status queries, this matches WeekStartDate exactly, time part included.
            var lockedWeeksInRange = await db.EmployeeLockedWeeks
                .Where(lw => lw.AccountId == accountIdSecurely && weeksWithTimeEntries.Contains(lw.WeekStartDate))
                .Select(lw => lw.WeekStartDate)
                .ToListAsync();

            var lockedWeeks = lockedWeeksInRange.ToHashSet();

            return weeksWithTimeEntries.Count(weekStart => !lockedWeeks.Contains(weekStart));
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    private static DateTime GetWeekStartFromDate(DateTime date)
    {
        // This is the number of days back to Monday. For a Wednesday it is (7 + 3 - 1) % 7 = 2;
        // for a Sunday it is (7 + 0 - 1) % 7 = 6, giving the Monday before. Adding 7 keeps the
        // value non-negative before the modulo.
        int diff = (7 + (date.DayOfWeek - DayOfWeek.Monday)) % 7;
        return date.AddDays(-diff).Date;
    }
}
