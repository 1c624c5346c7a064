using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.CheckIn.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class TimesheetLockReminderService
{
    /// <summary>
    /// The employees of the partner organization's employee report that have weeks before
    /// <paramref name="currentWeekStart" /> with time entered but not locked, looking back
    /// TIMESHEET_LOCK_SCAN_MONTHS months (the rule CheckInService.GetPastDueUnlockedWeeksCountAsync applies
    /// to one account). Weeks start on Monday; each employee's weeks are oldest first.
    /// </summary>
    private async Task<List<EmployeeUnlockedWeeksInfo>> GetEmployeesWithUnlockedWeeksAsync(DateTime currentWeekStart)
    {
        DateTime scanStart = GetMonday(currentWeekStart.AddMonths(-TIMESHEET_LOCK_SCAN_MONTHS));
        DateTimeOffset scanStartOffset = new DateTimeOffset(scanStart);
        DateTimeOffset currentWeekStartOffset = new DateTimeOffset(currentWeekStart);

        List<ExchangeAccount> employees = await _userController.Value.GetEmployeesIncludedInEmployeeReportFromPartnerOrg();
        await using EnterpriseServerContext db = _dbContextFactory.Value.Create();
        List<EmployeeUnlockedWeeksInfo> result = new List<EmployeeUnlockedWeeksInfo>();

        foreach (ExchangeAccount employee in employees)
        {
            List<DateTimeOffset> pointDates = await db.TimeEntries
                .Where(te => te.AccountId == employee.AccountId)
                .SelectMany(te => te.TimeEntryPoints)
                .Where(p => p.Date >= scanStartOffset && p.Date < currentWeekStartOffset)
                .Select(p => p.Date)
                .ToListAsync();

            List<DateTime> weeks = pointDates
                .Select(d => GetMonday(d.DateTime.Date))
                .Where(weekStart => weekStart < currentWeekStart)
                .Distinct()
                .OrderBy(weekStart => weekStart)
                .ToList();
            if (weeks.Count == 0)
                continue;

            HashSet<DateTime> lockedWeeks = (await db.EmployeeLockedWeeks
                .Where(lw => lw.AccountId == employee.AccountId && weeks.Contains(lw.WeekStartDate))
                .Select(lw => lw.WeekStartDate)
                .ToListAsync()).ToHashSet();

            List<UnlockedWeekInfo> unlockedWeeks = weeks
                .Where(weekStart => !lockedWeeks.Contains(weekStart))
                .Select(weekStart => new UnlockedWeekInfo
                {
                    WeekStart = weekStart.ToString("yyyy-MM-dd"),
                    WeekEnd = weekStart.AddDays(6).ToString("yyyy-MM-dd")
                })
                .ToList();
            if (unlockedWeeks.Count == 0)
                continue;

            // The account's general settings carry its manager, whom the digests group by.
            OrganizationUser user = _organizationController.Value.GetUserGeneralSettings(employee.ItemId, employee.AccountId);
            user.PeerId = _userController.Value.GetLinkedPeerIdByOrgUserAccountId(employee.AccountId);
            result.Add(new EmployeeUnlockedWeeksInfo { Employee = user, UnlockedWeeks = unlockedWeeks });
        }

        return result;
    }

    private static DateTime GetMonday(DateTime date)
    {
        int diff = (7 + (date.DayOfWeek - DayOfWeek.Monday)) % 7;
        return date.AddDays(-diff).Date;
    }
}
