// CheckInService.15 takes its paging, filter and sort options under this name; they are DataQueryOptions' members.
global using SortedGridQueryOptions = TalleRex.EnterpriseServer.Base.Common.DataQueryOptions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// The members of ICheckInService no built part holds under its own name, and the names under which
    /// the parts read the constructor's fields.
    /// </summary>
    public partial class CheckInService
    {
        // The parts read the constructor's fields (CheckInService.cs) under these names too: short names
        // in the order .cs declares them, and the names without the underscore.
        private Data.IDbContextFactory pjw => _dbContextFactory;
        private ICheckInSecurity pjx => _checkInSecurity;
        private ConnectWise.Interfaces.IConnectWiseController pkb => _connectWiseController;
        private Common.SecurityContext pkc => _securityContext;
        private Tasks.ITaskManager pkd => _taskManager;
        private Users.IUserController pkf => _userController;
        private HostedSolution.IOrganizationController pkh => _organizationController;
        private ExchangeServer.IExchangeServerController pki => _exchangeServerController;
        private Servers.IServerController pkj => _serverController;
        private ICheckInOvertimeService pkl => _checkInOvertimeService;
        private Data.IDbContextFactory dbContextFactory => _dbContextFactory;
        private ConnectWise.Interfaces.IConnectWiseController connectWiseController => _connectWiseController;
        private Common.SecurityContext securityContext => _securityContext;
        private Tasks.ITaskManager taskManager => _taskManager;
        private ITimeEntryService timeEntryService => _timeEntryService;

        public Task<List<UsersNotCheckedInReportLetter>> GetUsersNotCheckedIn(DateTimeOffset checkDateTime) => throw new NotImplementedException(); // PROBE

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
    }
}
