/*
 * Builds the check-in view of an account's time for a date range and loads single time entries by
 * id. GetTimeEntries resolves the account through the check-in security service, reads local time
 * entries with their points, links, approval requests and editors, then adds ConnectWise time
 * entries split into work and PTO, locally approved PTO spans, the employee's display name and an
 * hourly-rate flag. GetTimeEntryById loads one entry and checks access to its account only after
 * loading. Each call creates its own database context and disposes it in a finally block. Any
 * exception is logged under a CHECK_IN task named for the method and the current user, and what
 * WriteError returns is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        /// <summary>
        /// Creates a new context per call; the method that creates a context also disposes it.
        /// </summary>
        private Data.IDbContextFactory _dbContextFactory;

		private ICheckInSecurity _checkInSecurity;

		private ILunchService _lunchService;

		private ConnectWise.Interfaces.IAzureIndexConnector _azureIndexConnector;

		private System.ISystemController _systemController;

		private ConnectWise.Interfaces.IConnectWiseController _connectWiseController;

		private Common.SecurityContext _securityContext;

		private Tasks.ITaskManager _taskManager;

		private Common.IMailHelper _mailHelper;

		private Users.IUserController _userController;

		private Packages.IPackageController _packageController;

		private HostedSolution.IOrganizationController _organizationController;

		private ExchangeServer.IExchangeServerController _exchangeServerController;

		private Servers.IServerController _serverController;

		private ITimeEntryService _timeEntryService;

		private ICheckInOvertimeService _checkInOvertimeService;

		/// <summary>
		/// Stores each dependency as given, with no null checks.
		/// </summary>
		public CheckInService(Data.IDbContextFactory dbContext, ICheckInSecurity checkInSecurity, ILunchService lunchService, ConnectWise.Interfaces.IAzureIndexConnector azureIndex, System.ISystemController systemController, ConnectWise.Interfaces.IConnectWiseController connectWiseController, Common.SecurityContext securityContext, Tasks.ITaskManager taskManager, Common.IMailHelper mailHelper, Users.IUserController userController, Packages.IPackageController packageController, HostedSolution.IOrganizationController organizationController, ExchangeServer.IExchangeServerController exchangeServerController, Servers.IServerController serverController, ITimeEntryService timeEntryService, ICheckInOvertimeService checkInOvertimeService)
        {
            _dbContextFactory = dbContext;
			_checkInSecurity = checkInSecurity;
			_lunchService = lunchService;
			_azureIndexConnector = azureIndex;
			_systemController = systemController;
			_connectWiseController = connectWiseController;
			_securityContext = securityContext;
			_taskManager = taskManager;
			_mailHelper = mailHelper;
			_userController = userController;
			_packageController = packageController;
			_organizationController = organizationController;
			_exchangeServerController = exchangeServerController;
			_serverController = serverController;
			_timeEntryService = timeEntryService;
			_checkInOvertimeService = checkInOvertimeService;
		}

		public async global::System.Threading.Tasks.Task<Base.CheckIn.CheckInPeriod> GetTimeEntries(int? accountId, global::System.DateTimeOffset startDate, global::System.DateTimeOffset endDate)
		{
			try
			{
				// The query below filters on this resolved id, not on the caller's accountId,
				// which may be null.
				int accountIdSecurely = await _checkInSecurity.GetAccountIdSecurely(accountId);
				// Checked before any database or ConnectWise work, limiting the range to 365 days.
				_checkInSecurity.MakeSureDateRangeCorrect(startDate, endDate, 365);
				Data.Entity.EnterpriseServerContext db = _dbContextFactory.Create();
				try
				{
					// An entry is kept if it starts in the range or any of its points falls in it.
					// For a 1–7 March range, an entry starting 28 February with a point on 2 March
					// is returned. Declined points are filtered out. All entries are converted
					// concurrently, and WhenAll keeps the StartDate order.
					Base.CheckIn.TimeEntry[] timeEntries = await global::System.Threading.Tasks.Task.WhenAll((await db.TimeEntries.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.Editor)
						.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.TimeEntryPoints)
						.ThenInclude((Data.Entity.Entities.TimeEntryPointsEntity p) => p.Editor)
						.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.TimeEntryPoints)
						.ThenInclude((Data.Entity.Entities.TimeEntryPointsEntity p) => p.TimeEntryLinks)
						.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.TimeEntryPoints)
						.ThenInclude((Data.Entity.Entities.TimeEntryPointsEntity p) => p.CheckInApprovalRequests)
						.Where((Data.Entity.Entities.TimeEntriesEntity t) => t.AccountId == accountIdSecurely && (t.StartDate >= startDate && t.StartDate <= endDate || t.TimeEntryPoints.Any((Data.Entity.Entities.TimeEntryPointsEntity p) => p.Date >= startDate && p.Date <= endDate)))
						.FilterDeclinedTimeEntryPointsQuery()
						.OrderBy((Data.Entity.Entities.TimeEntriesEntity t) => t.StartDate)
						.ToListAsync()).Select(async (Data.Entity.Entities.TimeEntriesEntity x) =>
					{
						return await ToTimeEntry(x);
					}));
					// With no matching member, connectWiseTimeEntries stays null, so both
					// ConnectWise arrays and Employee come back null.
					Base.ConnectWise.ConnectWiseSystemMember employee = await _connectWiseController.GetSystemMemberByExchangeAccountId(accountIdSecurely);
					IEnumerable<Base.ConnectWise.Api.ConnectWiseApiTicketTimeEntry> connectWiseTimeEntries = ((employee == null) ? null : (await _connectWiseController.GetConnectWiseApiClient().GetTimeEntries(employee.Identifier, startDate, endDate)));
					int? linkedPeerIdByOrgUserAccountId = _userController.GetLinkedPeerIdByOrgUserAccountId(accountIdSecurely);
					string rateType = string.Empty;
					// The rate setting is read for the employee whose entries are returned, through
					// the linked peer. With no linked peer, no setting is read.
					Base.Users.UserSettings userSettings = linkedPeerIdByOrgUserAccountId.HasValue ? _userController.GetUserSettings(linkedPeerIdByOrgUserAccountId.Value, Base.Users.UserSettings.RATE_TYPE) : null;
					// With no settings, rateType stays empty and the hourly flag is false. With
					// settings but no stored value, it falls back to "Hourly" and the flag is
					// true.
					if (((userSettings?.SettingsArray) ?? null) != null)
					{
						rateType = userSettings[Base.Users.UserSettings.RATE_TYPE] ?? "Hourly";
					}
					// Matching is ordinal, so case counts: a work type of "vacation" is treated as
					// work, not PTO.
					string[] workTypes = new string[3] { "Personal", "Vacation", "Holiday" };
					Base.CheckIn.ApprovedPtoSpan[] approvedPtoSpans;
					// PTO spans are keyed by the linked peer. With no linked peer, an empty array
					// is returned rather than null.
					if (linkedPeerIdByOrgUserAccountId.HasValue)
					{
						approvedPtoSpans = await GetApprovedPtoSpansAsync(db, startDate, endDate, linkedPeerIdByOrgUserAccountId.Value);
					}
					else
					{
						approvedPtoSpans = Array.Empty<Base.CheckIn.ApprovedPtoSpan>();
					}
					// The name falls back to the Identifier only when both name parts are empty.
					// If just one is empty, the space is still added: "Ann" with no last name
					// gives "Ann ".
					return new Base.CheckIn.CheckInPeriod
					{
						TimeEntries = timeEntries,
						ConnectWiseTimeEntries = connectWiseTimeEntries?.Where((Base.ConnectWise.Api.ConnectWiseApiTicketTimeEntry x) => !((IEnumerable<string>)workTypes).Contains(x.WorkType, StringComparer.Ordinal)).ToArray(),
						ConnectWisePTOTimeEntries = connectWiseTimeEntries?.Where((Base.ConnectWise.Api.ConnectWiseApiTicketTimeEntry x) => ((IEnumerable<string>)workTypes).Contains(x.WorkType, StringComparer.Ordinal)).ToArray(),
						LocalApprovedPto = approvedPtoSpans,
						Employee = (string.IsNullOrEmpty(employee?.FirstName) && string.IsNullOrEmpty(employee?.LastName)) ? employee?.Identifier : (employee.FirstName + " " + employee.LastName),
						IsEmployeeHourlyRateType = rateType == "Hourly"
					};
				}
				finally
				{
					if (db != null)
					{
						await db.DisposeAsync();
					}
				}
			}
			catch (Exception ex)
			{
				// The task exists only while the error is written; the exception is then thrown
				// out of the using block.
				using (_taskManager.StartTask("CHECK_IN", "GetTimeEntries", _securityContext.User.Identity?.Name))
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Returns null when no entry has this id; no access check is made in that case.
		/// </summary>
		public async global::System.Threading.Tasks.Task<Base.CheckIn.TimeEntry> GetTimeEntryById(int id)
		{
			try
			{
				Data.Entity.EnterpriseServerContext db = _dbContextFactory.Create();
				try
				{
					Base.CheckIn.TimeEntry timeEntry = await ToTimeEntry(await db.TimeEntries.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.Editor)
						.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.TimeEntryPoints)
						.ThenInclude((Data.Entity.Entities.TimeEntryPointsEntity p) => p.Editor)
						.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.TimeEntryPoints)
						.ThenInclude((Data.Entity.Entities.TimeEntryPointsEntity p) => p.TimeEntryLinks)
						.Include((Data.Entity.Entities.TimeEntriesEntity t) => t.TimeEntryPoints)
						.ThenInclude((Data.Entity.Entities.TimeEntryPointsEntity p) => p.CheckInApprovalRequests)
						.FilterDeclinedTimeEntryPointsQuery()
						.FirstOrDefaultAsync((Data.Entity.Entities.TimeEntriesEntity t) => t.Id == id));
					if (timeEntry == null)
					{
						return null;
					}
					// Runs only after the entry is loaded, because the account to check comes from
					// the entry itself. The entry is returned only once this call completes.
					await _checkInSecurity.MakeSureHasAccessToUser(timeEntry.AccountId);
					return timeEntry;
				}
				finally
				{
					if (db != null)
					{
						await db.DisposeAsync();
					}
				}
			}
			catch (Exception ex)
			{
				using (_taskManager.StartTask("CHECK_IN", "GetTimeEntryById", _securityContext.User.Identity?.Name))
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}
    }
}
