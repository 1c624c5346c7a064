/*
 * Reads check-in time entries for admins and for the current account, mixing rows from the local
 * database with time entries fetched from ConnectWise. ConnectWise entries are split by their
 * WorkType string into time-off and ticket work. Admin methods check access and the date range
 * before any query runs. Most methods catch any exception, open a "CHECK_IN" task named after the
 * method and throw whatever WriteError returns. Each query method creates its own database context
 * and disposes it when the method ends.
 */
using System.Collections.Concurrent;
using AngleSharp.Text;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using TimeEntry = TalleRex.EnterpriseServer.Base.CheckIn.TimeEntry;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {

        public async Task<CheckInPeriodTotal> GetTotalTimeEntries(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            try
            {
                // These work types count as time off; the match is ordinal, so "holiday" in lower
                // case would be treated as ticket work.
                string[] workTypes = ["Personal", "Vacation", "Holiday"];
                // Both checks sit inside the try, so a rejected caller or a range over 365 days is
                // logged through the catch below like any other failure.
                CheckInSecurity.MakeSureIsAdmin();
                CheckInSecurity.MakeSureDateRangeCorrect(startDate, endDate, maxDaysTotal: 365);

                await using var db = dbContextFactory.Create();
                // StartDate is compared inclusively at both ends, so an entry that started before
                // startDate is left out even if it runs into the range.
                var dbCheckIns = await db.TimeEntries
                    .Include(t => t.TimeEntryPoints)
                    .ThenInclude(p => p.Editor)
                    .Include(x => x.TimeEntryPoints)
                    .ThenInclude(p => p.CheckInApprovalRequests)
                    .Where(t => t.StartDate >= startDate && t.StartDate <= endDate)
                    .FilterDeclinedTimeEntryPointsQuery()
                    .ToListAsync();

                // Passes null as the identifier, where the per-member methods below pass one.
                var connectWiseTimeEntries = await connectWiseController.GetConnectWiseApiClient().GetTimeEntries(null, startDate, endDate);
                // Converts all entities concurrently; Task.WhenAll returns results in the same
                // order as dbCheckIns.
                var timeEntries = await Task.WhenAll(dbCheckIns.Select(async x => await ToTimeEntry(x)));
                timeEntries.ForEach(OrderPoints);
                
                // The two ConnectWise arrays split one list, so each entry lands in exactly one of
                // them; if the client returns null, both arrays are null rather than empty.
                var result = new CheckInPeriodTotal
                {
                    TimeEntries = timeEntries,
                    ConnectWiseTimeEntries = connectWiseTimeEntries?.Where(x => !workTypes.Contains(x.WorkType, StringComparison.Ordinal)).ToArray(),
                    ConnectWisePTOTimeEntries = connectWiseTimeEntries?.Where(x => workTypes.Contains(x.WorkType, StringComparison.Ordinal)).ToArray(),
                    LocalApprovedPto = await GetApprovedPtoSpansAsync(db, startDate, endDate),
                };

                return result;
            }
            catch (Exception e)
            {
                // The task is opened only on failure, so the error is written under this method's
                // name and the current user before the exception propagates.
                using (taskManager.StartTask("CHECK_IN", nameof(GetTotalTimeEntries), securityContext.User.Identity?.Name))
                    throw taskManager.WriteError(e);
            }
        }

        public async Task<Dictionary<string, List<TimeEntry>>> GetTotalTimeEntriesByPeriod(DateTimeOffset? startDate = null, DateTimeOffset? endDate = null)
        {
            // This method itself does no admin check and has no error logging; null dates are
            // passed through unchanged.
            return await timeEntryService.GetTimeEntriesByPeriodAsync(startDate, endDate);
        }

        public async Task<ConnectWiseApiTicketTimeEntry[]> GetPtoTimeEntriesForMember(string identifier, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            try
            {
                CheckInSecurity.MakeSureIsAdmin();
                CheckInSecurity.MakeSureDateRangeCorrect(startDate, endDate, maxDaysTotal: 365);

                var connectWiseTimeEntries = await connectWiseController.GetConnectWiseApiClient().GetTimeEntries(identifier, startDate, endDate);
                // Only Personal and Vacation match here, so a Holiday entry is returned neither by
                // this method nor by GetTicketTimeEntriesForMember. A null client result becomes
                // an empty array.
                return connectWiseTimeEntries?.Where(x => x.WorkType is "Personal" or "Vacation").ToArray() ?? [];
            }
            catch (Exception e)
            {
                using (taskManager.StartTask("CHECK_IN", "GetPTOTimeEntriesForMember", securityContext.User.Identity?.Name))
                    throw taskManager.WriteError(e);
            }
        }

        public async Task<ConnectWiseApiTicketTimeEntry[]> GetTicketTimeEntriesForMember(string identifier, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            try
            {
                CheckInSecurity.MakeSureIsAdmin();
                CheckInSecurity.MakeSureDateRangeCorrect(startDate, endDate, maxDaysTotal: 365);

                var connectWiseTimeEntries = await connectWiseController.GetConnectWiseApiClient().GetTimeEntries(identifier, startDate, endDate);
                string[] ptoWorkTypes = ["Personal", "Vacation", "Holiday"];
                // Same filter as the ticket split in GetTotalTimeEntries; a null client result
                // becomes an empty array.
                return connectWiseTimeEntries?.Where(x => !ptoWorkTypes.Contains(x.WorkType, StringComparison.Ordinal)).ToArray() ?? [];
            }
            catch (Exception e)
            {
                using (taskManager.StartTask("CHECK_IN", nameof(GetTicketTimeEntriesForMember), securityContext.User.Identity?.Name))
                    throw taskManager.WriteError(e);
            }
        }

        public async Task<bool> CanCheckIn()
        {
            // The task stays open for the whole call and is disposed on both the true and the
            // false path.
            using var task = taskManager.StartTask("CHECK_IN", nameof(CanCheckIn), securityContext.User.Identity?.Name);
            try
            {
                // Resolving the account id is the only test; any exception it throws, whatever the
                // cause, becomes false, and its message is written to the task.
                await CheckInSecurity.GetAccountIdSecurely();
                return true;
            }
            catch (Exception e)
            {
                taskManager.Write(e.Message);
                return false;
            }
        }

        public async Task<TimeEntry?> GetCheckIn(int? accountId)
        {
            try
            {
                var accountIdSecurely = await CheckInSecurity.GetAccountIdSecurely(accountId);

                await using var db = dbContextFactory.Create();
                // There is no EndDate filter, so this returns the Type 0 entry with the latest
                // StartDate, whether it is still open or already closed.
                var open = await db.TimeEntries
                    .Include(t => t.TimeEntryPoints)
                    .ThenInclude(p => p.Editor)
                    .Include(t => t.TimeEntryPoints)
                    .ThenInclude(p => p.TimeEntryLinks)
                    .Include(t => t.TimeEntryPoints)
                    .ThenInclude(p => p.CheckInApprovalRequests)
                    .Where(t =>
                        t.AccountId == accountIdSecurely &&
                        t.Type == 0
                    )
                    .FilterDeclinedTimeEntryPointsQuery()
                    .OrderBy(t => t.StartDate)
                    .LastOrDefaultAsync();

                return await ToTimeEntry(open);
            }
            catch (Exception e)
            {
                using (taskManager.StartTask("CHECK_IN", nameof(GetCheckIn), securityContext.User.Identity?.Name))
                    throw taskManager.WriteError(e);
            }
        }

        public async Task<TimeEntry?> GetEffectiveCheckIn(int accountId)
        {
            try
            {
                await using var db = dbContextFactory.Create();
                // Unlike GetCheckIn, there is no security lookup, no points are loaded and nothing
                // is tracked. Only entries with no EndDate are considered, and the newest
                // StartDate comes first.
                var open = await db.TimeEntries
                    .AsNoTracking()
                    .Where(t =>
                        t.AccountId == accountId &&
                        t.EndDate == null &&
                        t.Type == 0)
                    .OrderByDescending(t => t.StartDate)
                    .FirstOrDefaultAsync();

                // Returning early means ToTimeEntry is only called when an open entry exists.
                if (open is null)
                    return null;

                return await ToTimeEntry(open);
            }
            catch (Exception e)
            {
                // Logs under the account id instead of the user name, because this method never
                // reads the security context.
                using (taskManager.StartTask("CHECK_IN", nameof(GetEffectiveCheckIn), accountId.ToString()))
                    throw taskManager.WriteError(e);
            }
        }
    }
}
