/*
 * Validates the preconditions for check-in time-entry operations, throwing
 * InvalidOperationException when any one fails. Access to an account goes through
 * GetAccountIdSecurely. It resolves either the requested account or the caller's own linked
 * account, and naming another account requires check-in admin rights. It then requires that the
 * account's organization item is the partner organization's item. Other checks cover the
 * date-range length, whether referenced tickets and customers exist, overlap with the account's
 * existing time entries, and the order of check-out points within one entry. Every check reads the
 * caller from the shared security context and writes diagnostics through the task manager.
 */
using Microsoft.EntityFrameworkCore;

using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public class CheckInSecurity(IDbContextFactory dbContext,
                             IAzureIndexConnector azureIndex,
                             ISystemController systemController,
                             IUserController userController,
                             IDataProvider dataProvider,
                             SecurityContext securityContext,
                             ITaskManager taskManager) : ICheckInSecurity
{
	private readonly IDbContextFactory _dbContext = dbContext;
	private readonly IAzureIndexConnector _azureIndex = azureIndex;
	private readonly ISystemController _systemController = systemController;
	private readonly IUserController _userController = userController;
	private readonly IDataProvider _dataProvider = dataProvider;
	private readonly SecurityContext _securityContext = securityContext;
	private readonly ITaskManager _taskManager = taskManager;

	/// <summary>
	/// The resolved id is discarded, so this call only throws when access is denied.
	/// </summary>
	public async Task MakeSureHasAccessToUser(int accountId)
	{
		await GetAccountIdSecurely(accountId);
	}

	/// <summary>
	/// The account is resolved first, which may demand admin rights, and only then checked against
	/// the partner organization. For example, a peer linked to account 7 who passes null gets 7,
	/// and 7 is then checked against the partner organization.
	/// </summary>
	public async Task<int> GetAccountIdSecurely(int? accountId)
	{
		int accId = GetRequiredAccountIdOrCurrent(accountId);
		await MakeSureUserFromPartnerOrg(accId);
		return accId;
	}

	public void MakeSureIsAdmin()
	{
		// Reads the check-in administrators setting as an array of user ids and requires the
		// caller's own user id to be in it.
		if (!_userController.GetUserSettings(1, _securityContext.User.UserId, UserSettings.CHECK_IN_POLICY)[UserSettings.CHECK_IN_POLICY_ADMINISTRATORS].ToIntArray().Contains(_securityContext.User.UserId))
		{
			throw new InvalidOperationException("You can edit only your Time Entries. You don't have access to Time Entries of other users because you are not Check In Administrator.");
		}
	}

	public void MakeSureDateRangeCorrect(DateTimeOffset startDate, DateTimeOffset endDate, int maxDays)
	{
		// Only the upper bound is checked. With maxDays 7, a span of exactly 7 days passes, and 7
		// days plus one second throws.
		if (endDate - startDate > TimeSpan.FromDays(maxDays))
		{
			throw new InvalidOperationException($"Time range between startDate {startDate.ToLocalString()} and endDate {endDate.ToLocalString()} can't be more than {maxDays} days");
		}
	}

	public async Task MakeSureUserFromPartnerOrg(int accountId)
	{

		string partnerOrgId = _systemController.GetPartnerOrganizationInternal();
		if(string.IsNullOrEmpty(partnerOrgId))
		{
			throw new InvalidOperationException("Please set Partner Organization to be able to Check In\\Check Out Time Entries.");
		}

		// Zero is treated as "organization not found".
		var orgPartnerItemId = _dataProvider.GetItemIdByOrganizationId(partnerOrgId);
		if(orgPartnerItemId == 0)
		{
			throw new InvalidOperationException($"Can't find partnerOrgId {partnerOrgId}.");
		}

		await using EnterpriseServerContext db = _dbContext.Create();
		// FirstOrDefaultAsync yields 0 when no account row matches, so the zero check below covers
		// a missing account.
		var accountOrgItemId = await db.ExchangeAccounts
										.Where(a=>a.AccountID == accountId)
										.Select(a => a.ItemID)
										.FirstOrDefaultAsync();
		if(accountOrgItemId == 0)
		{
			throw new InvalidOperationException($"Can't find Exchange Account with Id {accountId}.");
		}

		// Compares item ids, because the account row stores an item id rather than the partner
		// organization id string.
		if(accountOrgItemId != orgPartnerItemId)
		{
			throw new InvalidOperationException($"Only users from Partner Organization can Check In\\Check Out Time Entries.");
		}
	}

	public async Task MakeSureCustomersOrTicketsExist(List<int> customers, List<int> tickets)
	{
		// Both lists are logged before validation, so the inputs show up even when a check throws.
		_taskManager.Write($"Tickets: {string.Join(",", tickets)}");
		_taskManager.Write($"Customers: {string.Join(",", customers)}");
		if (tickets.Count == 0 && customers.Count == 0)
		{
			throw new InvalidOperationException("Please set at least one Customer Name or Ticket Id");
		}

		// Each ticket is looked up separately in the Azure index, and the first missing one stops
		// the loop.
		foreach (var ticketId in tickets)
		{
			var dbTicket = await _azureIndex.GetTicket<CheckInTicket>(ticketId.ToString(), CancellationToken.None);
			if (dbTicket == null)
			{
				throw new InvalidOperationException($"Can't check in because there is no passed ticket with Id = {ticketId}");
			}
		}
		await using EnterpriseServerContext db = _dbContext.Create();
		// Loads all customers in one query, and the count comparison then requires every listed id
		// to come back.
		var dbCustomerIds = await db.Users.Where(u => customers.Contains(u.UserID)).Select(c => c.UserID).ToListAsync();
		if (customers.Count != dbCustomerIds.Count)
		{
			// Reports the first listed id that the database did not return. For customers [3, 5]
			// with only 3 found, this reports 5.
			var passedCustomerId = customers.FirstOrDefault(c => c == customers.Except(dbCustomerIds).FirstOrDefault());
			throw new InvalidOperationException($"Can't check in because there is no passed customer with Id = {passedCustomerId}");
		}
	}

	/// <summary>
	/// Works in two phases: first any open check-in of type 0, then overlap with closed entries. An
	/// excludeId of null or 0 turns exclusion off; otherwise the edited entry is not compared with
	/// itself.
	/// </summary>
	public async Task MakeSureDatesCorrect(DateTimeOffset startDate, DateTimeOffset? endDate, int accountId, int? excludeId)
	{
		await using EnterpriseServerContext db = _dbContext.Create();
		List<TimeEntriesEntity> notFinishedCheckIns = await db.TimeEntries
			.Include(t => t.TimeEntryPoints)
					.ThenInclude(p => p.CheckInApprovalRequests)
				   .Where(t => t.AccountId == accountId && t.Type == 0 && (excludeId == null || excludeId == 0 || t.Id != excludeId))
				   .FilterDeclinedTimeEntryPointsQuery()
				   .ToListAsync();

		// More than one open check-in is refused, and the user is asked to check out first.
		if (notFinishedCheckIns.Count > 1)
		{
			throw new InvalidOperationException($"Account {accountId} is Checked In {notFinishedCheckIns.Count} times at {string.Join(", ", notFinishedCheckIns.Select(c => c.StartDate.ToLocalString()))}. Please Checkout from {notFinishedCheckIns.Count - 1} Check In to be able to add/edit.");
		}
		TimeEntriesEntity? currentNotFinishedCheckIn = notFinishedCheckIns.SingleOrDefault();

		if (currentNotFinishedCheckIn != null)
		{
			// A new open check-in later than the existing one is rejected. With an open entry from
			// 09:00, a new open check-in at 10:00 throws, while one at 08:00 passes this test.
			if (endDate == null && currentNotFinishedCheckIn.StartDate < startDate)
			{
				throw new InvalidOperationException($"Can't Check In at {startDate.ToLocalString()} when you are is in Check In state already (started at {currentNotFinishedCheckIn.StartDate.ToLocalString()}, Id {currentNotFinishedCheckIn.Id}).");
			}
			// A lifted comparison with a null endDate is false, so only closed periods reach this
			// test. With an open entry from 09:00, the period 08:00–09:30 throws and 08:00–09:00
			// passes.
			if (endDate > currentNotFinishedCheckIn.StartDate)
			{
				throw new InvalidOperationException($"Can't set Time Entry because Period {startDate.ToLocalString()} - {endDate.ToLocalString()} overlaps with the current Check In (Id {currentNotFinishedCheckIn.Id}) that's started at {currentNotFinishedCheckIn.StartDate.ToLocalString()}.");
			}
		}

		if (endDate != null)
		{
			// Overlap is tested on half-open intervals. An existing 10:00–11:00 entry and a new
			// 11:00–12:00 period do not conflict, because startDate < EndDate is false.
			var dbTimeEntries = await db.TimeEntries
				.Include(t => t.TimeEntryPoints)
					.ThenInclude(p => p.CheckInApprovalRequests)
					.Where(t => t.AccountId == accountId && (excludeId == null || excludeId == 0 || t.Id != excludeId))
					.Where(t => t.EndDate.HasValue)
					.Where(t => startDate < t.EndDate && endDate > t.StartDate)
					.FilterDeclinedTimeEntryPointsQuery()
					.OrderBy(t => t.StartDate)
					.ToListAsync();

			// Sorting by start date makes the reported conflict the earliest overlapping entry.
			var dbConflictEntry = dbTimeEntries.FirstOrDefault();
			if (dbConflictEntry != null)
			{
				throw new InvalidOperationException($"Time Entry with Period {startDate.ToLocalString()} - {endDate?.ToLocalString()} overlaps with the existing Time Entry {dbConflictEntry.StartDate.ToLocalString()} - {dbConflictEntry.EndDate.ToLocalString()} (Id {dbConflictEntry.Id}).");
			}
		}
	}

	/// <summary>
	/// Only check-out points are validated. The point is excluded by Id so that an edited point is
	/// not compared with its stored copy, and points whose approval request was declined are
	/// ignored.
	/// </summary>
	public void MakeSureCheckOutCorrect(TimeEntriesEntity timeEntry, TimeEntryPoint point)
	{
		if (point.Type != TimeEntryPointType.CheckOut)
		{
			return;
		}
		List<TimeEntryPointsEntity> allPoints = timeEntry.TimeEntryPoints
			.Where(x => x.Id != point.Id)
			.Where(x => x.CheckInApprovalRequests == null || x.CheckInApprovalRequests.Status != "Declined")
			.OrderBy(x => x.Date)
			.ToList();

		var checkInBefore = allPoints
			.Where(p => p.Type == (int)TimeEntryPointType.CheckIn && p.Date < point.Date)
			.OrderByDescending(p => p.Date)
			.FirstOrDefault();

		if (checkInBefore == null)
		{
			throw new InvalidOperationException($"Can't Check Out at {point.Date.ToLocalString()} because there is no Check In point before it for Time Entry {timeEntry.Id}");
		}

		// A check-out between the nearest earlier check-in and this point means that check-in is
		// already closed.
		var checkOutBetween = allPoints
			.Where(p => p.Type == (int)TimeEntryPointType.CheckOut && p.Date > checkInBefore.Date && p.Date < point.Date)
			.OrderByDescending(p => p.Date)
			.FirstOrDefault();

		if (checkOutBetween != null)
		{
			throw new InvalidOperationException($"Can't Check Out at {point.Date.ToLocalString()} because there is already a Check Out point at {checkOutBetween.Date.ToLocalString()} between the Check In at {checkInBefore.Date.ToLocalString()} and this Check Out for Time Entry {timeEntry.Id}");
		}

		// A later check-out needs its own check-in after this point, or two check-outs would
		// follow one check-in.
		var checkOutAfter = allPoints
			.Where(p => p.Type == (int)TimeEntryPointType.CheckOut && p.Date > point.Date)
			.OrderBy(p => p.Date)
			.FirstOrDefault();

		if (checkOutAfter != null)
		{
			var checkInAfter = allPoints
				.Where(p => p.Type == (int)TimeEntryPointType.CheckIn && p.Date > point.Date)
				.OrderBy(p => p.Date)
				.FirstOrDefault();

			// Example: with points CI 09:00 and CO 12:00, a new CO at 11:00 finds no check-in
			// after it, so it throws.
			if (checkInAfter == null || checkInAfter.Date > checkOutAfter.Date)
			{
				throw new InvalidOperationException($"Can't Check Out at {point.Date.ToLocalString()} because there is a Check Out point at {checkOutAfter.Date.ToLocalString()} without a Check In point between them for Time Entry {timeEntry.Id}");
			}
		}
	}

	/// <summary>
	/// With a null accountId, the caller's linked account is used, or the call throws. With the
	/// caller's own account, that account is returned. With any other account, the caller must be a
	/// check-in administrator.
	/// </summary>
	private int GetRequiredAccountIdOrCurrent(int? accountId)
	{
		int? currentAccountId = GetCurrentAccountId();
		if (accountId == null)
		{
			if (currentAccountId == null)
			{
				throw new InvalidOperationException($"Your User doesn't have linked Org User (UserId = {_securityContext.User.UserId}) to get null requiredAccountId");
			}
			_taskManager.Write($"Current User is Peer (Id {_securityContext.User.UserId}) with linked account (AccountId {currentAccountId}) so it will be returned.");
			return currentAccountId.Value;
		}

		// When currentAccountId is null and accountId is set, this comparison is false and the
		// admin path is taken.
		if (currentAccountId == accountId)
		{
			_taskManager.Write($"Current User is Peer (Id {_securityContext.User.UserId}) with required linked account (AccountId {accountId})");
			return currentAccountId.Value;
		}

		_taskManager.Write($"Current User should be Admin (currentAccountId {currentAccountId}, requiredAccountId {accountId}, currentUserId {_securityContext.User.UserId})");
		MakeSureIsAdmin();
		return accountId.Value;
	}

	/// <summary>
	/// Returns null for callers that are not peers or have no linked org user.
	/// </summary>
	private int? GetCurrentAccountId()
	{
		if (!_securityContext.User.IsPeer)
		{
			return null;
		}

		var linkedUser = _userController.GetLinkedOrgUserByPeerId(_securityContext.User.UserId, false);
		return linkedUser?.AccountId;
	}
}
