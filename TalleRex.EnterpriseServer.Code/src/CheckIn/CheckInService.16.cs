/*
 * Reads check-in and check-out data. It finds open check-in entries from earlier days, checks
 * whether accounts have a status row for a given week, returns a paged history of weekly statuses,
 * and reports mailbox users with check-in entries on a given day, grouped by who they report to.
 * Each method opens its own entity context from the factory, and most resolve incoming account ids
 * through the HTTP client service before querying. Every method catches any exception, starts a
 * CHECK_IN task item labelled with the method name and current user name, and throws the exception
 * returned by WriteError.
 */
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInService : ICheckInService
{
    #region Get

    /// <summary>
    /// Returns the start timestamps of check-in-and-out entries left without an end on earlier
    /// days, skipping any day on which the account has at least one ended entry.
    /// </summary>
    public async Task<List<DateTimeOffset>> GetMissedCheckoutDates(int? accountId)
    {
        try
        {
            var accountIdSecurely = await _httpClientService.GetAccountIdSecurely(accountId);
            await using var entities = _enterpriseServerContextFactory.Create();

            // This is local midnight, so entries started today are excluded and a still-open
            // current day is not reported.
            var today = DateTimeOffset.Now.Date;

            var openEntries = await entities.TimeEntries.AsNoTracking()
                .Where(t => t.AccountId == accountIdSecurely
                && t.Type == (int)TimeEntryType.CheckInAndOut
                && t.EndDate == null
                && t.StartDate < today)
                .OrderByDescending(t => t.StartDate)
                .ToListAsync();

            if (openEntries.Count == 0)
                return new List<DateTimeOffset>();

            // Collapses the entries to calendar days, so two open entries on the same day become
            // one date for the lookup below.
            var openDates = openEntries.Select(t => t.StartDate.Date).Distinct().ToList();

            // Any ended entry of the account on that day counts, whatever its type, so a day with
            // one closed entry is treated as completed.
            var closedDates = await entities.TimeEntries.AsNoTracking()
                .Where(t => t.AccountId == accountIdSecurely
                && t.EndDate != null
                && openDates.Contains(t.StartDate.Date))
                .Select(t => t.StartDate.Date)
                .Distinct()
                .ToListAsync();

            var completedDateSet = closedDates.ToHashSet();

            // Keeps the descending order and one timestamp per open entry, so a day with two open
            // entries and no closed one yields two items.
            return openEntries
                .Where(t => !completedDateSet.Contains(t.StartDate.Date))
                .Select(t => t.StartDate)
                .ToList();
        }
        catch (Exception ex)
        {
            // The task item only carries the error log and is disposed as the throw leaves the
            // catch block.
            using var taskItem = _runningBackgroundTaskProvider.StartTask(
                "CHECK_IN", nameof(GetMissedCheckoutDates),
                _contextAccessor.HttpContext?.User.Identity?.Name);
            throw _runningBackgroundTaskProvider.WriteError(ex);
        }
    }

    #endregion Get

    #region Admin Check-In Tracking

    /// <summary>
    /// Returns one flag per resolved account id, true when the account has a status row whose week
    /// start date and start-of-week day both match; the row's IsWeekSubmitted value is not checked.
    /// </summary>
    public async Task<bool[]> CheckUsersWeekStatus(int[] accountIds, DateTime weekDate, DayOfWeek startOfWeekDay)
    {
        try
        {
            await using var entityContext = _enterpriseServerContextFactory.Create();
            var ids = await _httpClientService.GetAccountIdsSecurely(accountIds);

            // All statuses for the accounts are loaded once, then filtered per account in memory.
            var checkInStatuses = entityContext.CheckInStatuses
                .Where(s => ids.Contains(s.AccountId))
                .ToList();

            // Sized from the resolved ids rather than the input array, so index i matches ids[i].
            var result = new bool[ids.Length];

            for (var i = 0; i < ids.Length; i++)
            {
                var accountStatuses = checkInStatuses.Where(s => s.AccountId == ids[i]).ToList();
                if (accountStatuses.Count == 0)
                {
                    result[i] = false;
                    continue;
                }

                // Only the date parts are compared, so a weekDate carrying a time of day still
                // matches. A row with the right date but a different StartOfWeekDay does not
                // match.
                var weekSubmitted = accountStatuses.Any(s =>
                    s.StartOfWeekDate.Date == weekDate.Date &&
                    s.StartOfWeekDay == startOfWeekDay);

                result[i] = weekSubmitted;
            }

            return result;
        }
        catch (Exception ex)
        {
            using var taskItem = _runningBackgroundTaskProvider.StartTask(
                "CHECK_IN", nameof(CheckUsersWeekStatus),
                _contextAccessor.HttpContext?.User.Identity?.Name);
            throw _runningBackgroundTaskProvider.WriteError(ex);
        }
    }

    /// <summary>
    /// Returns one page of the account's weekly status rows plus the unpaged count. Each row gets
    /// the display name and primary email of its filter account when that account can be found.
    /// </summary>
    public async Task<PagedData<CheckInTrackingHistory>> GetCheckInTrackingHistory(CheckInTrackingFilter filter)
    {
        try
        {
            var accountIdSecurely = await _httpClientService.GetAccountIdSecurely(filter.AccountId);
            using var entityContext = _enterpriseServerContextFactory.Create();
            var query = entityContext.CheckInStatuses.AsNoTracking()
                .Where(s => s.AccountId == accountIdSecurely);

            if (filter.StartOfWeekDayType.HasValue)
                query = query.Where(s => s.StartOfWeekDay == filter.StartOfWeekDayType.Value);

            // Counted after the optional start-of-week filter but before paging, so TotalRecords
            // covers every matching row.
            int totalRecords = await query.CountAsync();

            // Submitted weeks come first, and within each group the later of UpdatedDate (or
            // SubmittedDate when unset) leads. For example, StartRowIndex 20 with MaximumRows 10
            // returns rows 21 to 30 of that order.
            var statuses = await query
                .OrderByDescending(s => s.IsWeekSubmitted)
                .ThenByDescending(s => s.UpdatedDate ?? s.SubmittedDate)
                .Skip(filter.StartRowIndex)
                .Take(filter.MaximumRows)
                .ToListAsync();

            // Only the filter accounts on the current page are looked up.
            var filterAccountIds = statuses.Select(s => s.FilterAccountId).Distinct().ToArray();
            List<ExchangeAccount> exchangeAccounts = new();

            if (filterAccountIds.Length > 0)
            {
                // The corporate id comes from the requesting account's user row; if none exists,
                // the exchange list stays empty and no names are filled.
                var users = await entityContext.Users.AsNoTracking()
                    .Where(u => u.Id == accountIdSecurely)
                    .ToListAsync();

                if (users.Count > 0)
                    exchangeAccounts = await _exchangeController.GetExchangeAccountsByCorporateId(users[0].CorporateIdSecurely.ToInt());

                exchangeAccounts = exchangeAccounts
                    .Where(ea => filterAccountIds.Contains(ea.AccountId))
                    .ToList();
            }

            var records = statuses.Select(dto =>
            {
                var record = new CheckInTrackingHistory
                {
                    Id = dto.Id,
                    AccountId = dto.AccountId,
                    NumWeek = dto.NumWeek,
                    Year = dto.Year,
                    StartOfWeekDateTime = dto.StartOfWeekDate.ToString("o"),
                    EndOfWeekDateTime = dto.EndOfWeekDate.ToString("o"),
                    SubmittedDateTime = dto.SubmittedDate.ToString("o"),
                    UpdatedDateTime = dto.UpdatedDate?.ToString("o"),
                    IsWeekSubmitted = dto.IsWeekSubmitted,
                    StartOfWeekType = dto.StartOfWeekDay.ToString(),
                    TrackingData = dto.TrackingData,
                    Notes = dto.Notes
                };

                // Rows whose filter account was not found keep FilterAccountName and
                // FilterAccountPrimaryEmailAddress unset.
                var filterAccount = exchangeAccounts.Find(t => t.AccountId == dto.FilterAccountId);
                if (filterAccount is not null)
                {
                    record.FilterAccountName = filterAccount.DisplayName;
                    record.FilterAccountPrimaryEmailAddress = filterAccount.PrimaryEmailAddress;
                }

                return record;
            }).ToList();

            return new PagedData<CheckInTrackingHistory>
            {
                Items = records,
                TotalRecords = totalRecords
            };
        }
        catch (Exception ex)
        {
            using var taskItem = _runningBackgroundTaskProvider.StartTask(
                "CHECK_IN", nameof(GetCheckInTrackingHistory),
                _contextAccessor.HttpContext?.User.Identity?.Name);
            throw _runningBackgroundTaskProvider.WriteError(ex);
        }
    }

    #endregion Admin Check-In Tracking

    /// <summary>
    /// Lists mailbox users that lack an exchange account entry yet have check-in-and-out entries on
    /// the day of checkDateTime. Each main-list user is followed by the users grouped under their
    /// name.
    /// </summary>
    public async Task<List<UsersNotCheckedInReportLetter>> GetCheckButNotCheckInReport(DateTimeOffset checkDateTime)
    {
        try
        {
            await using var entityContext = _enterpriseServerContextFactory.Create();

            var exchangeAccounts = await _exchangeController.GetExchangeUserAccounts(new[] { 0 }, checkDateTime)
                .ConfigureAwait(false);

            var connectWiseSystemMember = await _connectWiseProxyService.GetConnectWiseSystemMembers(new()).ConfigureAwait(false);

            var userEntities = await entityContext.Users.AsNoTracking()
                .Where(t => t.UserType == (int)ExchangeUserType.Mailbox)
                .Select(t => t.Id)
                .ToListAsync();

            HashSet<int> IdsWithInOutEntries = [];

            Dictionary<int, OrganizationUser> organizationUserByAccountId = [];
            foreach (var exchangeAccount in exchangeAccounts)
            {
                // TryAdd keeps the first account when an id repeats, so duplicates do not throw.
                organizationUserByAccountId.TryAdd(exchangeAccount.AccountId, new OrganizationUser(exchangeAccount));
            }

            // Holds the mailbox user ids absent from the exchange account map; only these are
            // searched for time entries.
            var accountIdsNotCheckedIn = userEntities.Where(id => !organizationUserByAccountId.ContainsKey(id)).ToList();
            while (accountIdsNotCheckedIn.Count > 0)
            {
                // The day runs from midnight in checkDateTime's own offset up to, but not
                // including, the next midnight in that offset.
                IdsWithInOutEntries.UnionWith(await entityContext.TimeEntries
                                        .AsNoTracking()
                                        .Where(t => accountIdsNotCheckedIn.Any(id => t.AccountId.Equals(id)) &&
                                                    t.StartDate >= new DateTimeOffset(checkDateTime.Year, checkDateTime.Month, checkDateTime.Day, 0, 0,
                                                     0, checkDateTime.Offset) &&
                                                    t.StartDate < new DateTimeOffset(checkDateTime.Year, checkDateTime.Month, checkDateTime.Day, 0, 0,
                                                     0, checkDateTime.Offset).AddDays(1) &&
                                                    t.Type == (int)TimeEntryType.CheckInAndOut &&
                                                    t.AccountId != null)
                                        .Select(t => t.AccountId)
                                        .Distinct()
                                        .ToListAsync());
                // Each pass searches only ids not yet found, and the loop ends when the list is
                // empty or a pass finds no new id. For example, 10 ids with 3 found leave 7, and a
                // second pass finding none stops it.
                var remainingIds = accountIdsNotCheckedIn.Except(IdsWithInOutEntries).ToList();
                if (remainingIds.Count == accountIdsNotCheckedIn.Count)
                    break;
                accountIdsNotCheckedIn = remainingIds;
            }

            // Only users with entries on that day reach the report, sorted by preferred name.
            var usersWithTimeEntriesWithoutDirectReports = await entityContext.Users.AsNoTracking()
                .Where(t => t.UserType == (int)ExchangeUserType.Mailbox && IdsWithInOutEntries.Contains(t.Id))
                .OrderBy(t => t.PreferredName)
                .ToListAsync();

            List<UsersNotCheckedInReportLetter> usersNotCheckInMain = [];
            Dictionary<string, List<UsersNotCheckedInReportLetter>> usersNotCheckInDirectReports = [];
            foreach (var users in usersWithTimeEntriesWithoutDirectReports)
            {
                ConnectWiseSystemMember? directReport;
                // A user whose own identifier equals their direct report identifier, ignoring
                // case, goes to the main list without a member lookup.
                directReport = string.Equals(users.IdentifierSecurely, users.DirectReportIdentifier, StringComparison.OrdinalIgnoreCase)
                    ? null
                    : connectWiseSystemMember.FirstOrDefault(t =>
                        string.Equals(t.Identifier, users.DirectReportIdentifier, StringComparison.CurrentCultureIgnoreCase));

                var usersNotCheckIn = new UsersNotCheckedInReportLetter()
                {
                    FullName = users.PreferredName ?? $"{users.FirstName} {users.LastName}",
                    NickName = users.PreferredName ?? $"{users.FirstName} {users.LastName}"
                };
                // Users with no matching ConnectWise member go to the main list, and the rest are
                // grouped by DirectReportIdentifier, which the dictionary compares
                // case-sensitively.
                if (directReport == null)
                {
                    usersNotCheckInMain.Add(usersNotCheckIn);
                }
                else
                {
                    if (usersNotCheckInDirectReports.ContainsKey(users.DirectReportIdentifier))
                    {
                        usersNotCheckInDirectReports[users.DirectReportIdentifier].Add(usersNotCheckIn);
                    }
                    else
                    {
                        usersNotCheckInDirectReports.Add(users.DirectReportIdentifier, [usersNotCheckIn]);
                    }
                }
            }

            // Each main entry is followed by the group whose key exactly equals its NickName.
            // Groups whose key matches no main NickName are left out of the result.
            List<UsersNotCheckedInReportLetter> usersNotCheckIn = [];
            foreach (var user in usersNotCheckInMain)
            {
                usersNotCheckIn.Add(user);
                if (usersNotCheckInDirectReports.TryGetValue(user.NickName, out var report))
                    usersNotCheckIn.AddRange(report);
            }

            return usersNotCheckIn;
        }
        catch (Exception ex)
        {
            using var taskItem = _runningBackgroundTaskProvider.StartTask(
                "CHECK_IN", nameof(GetCheckButNotCheckInReport),
                _contextAccessor.HttpContext?.User.Identity?.Name);
            throw _runningBackgroundTaskProvider.WriteError(ex);
        }
    }
}
