using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;

/// <summary>
/// The recorded change history of the assignments of User Roles to Exchange accounts.
/// Who assigned or removed a User Role, when, how, and why.
/// </summary>
internal sealed class UserRoleHistoryService : IUserRoleHistoryService
{
	/// <summary>
	/// The account type of a deleted Exchange account.
	/// </summary>
	private const int DeletedAccountType = 11;

	private IDbContextFactory DbContextFactory { get; }

	/// <summary>
	/// The current task writes the records of work done.
	/// </summary>
	private ITaskManager TaskManager { get; }

	/// <summary>
	/// Who the change is recorded as having been made by.
	/// </summary>
	private SecurityContext SecurityContext { get; }

	/// <summary>
	/// Where the display name of an account is read from.
	/// </summary>
	private Defer<IOrganizationController> OrganizationController { get; }

	private UserRoleStore Store { get; }

	public UserRoleHistoryService(IDbContextFactory dbContextFactory, ITaskManager taskManager,
		SecurityContext securityContext, Defer<IOrganizationController> organizationController, UserRoleStore store)
	{
		DbContextFactory = dbContextFactory;
		TaskManager = taskManager;
		SecurityContext = securityContext;
		OrganizationController = organizationController;
		Store = store;
	}

	/// <summary>
	/// The actor falls back to "System" in three cases: a scheduled task, a current user that
	/// cannot be read, or a user id of zero or less. The database lookup only ever refines the
	/// name, never the id.
	/// </summary>
	internal HistoryActor GetHistoryActor(EnterpriseServerContext db)
	{
		// The writer of a change is the account the user works through; work done by a scheduled
		// task is the system, not the task's owner.
		HistoryActor actor = new(null, "System");
		bool scheduled;
		try
		{
			scheduled = TaskManager.TopTask?.IsScheduler ?? false;
		}
		catch (Exception ex)
		{
			TaskManager.WriteWarning(ex,
				"User Roles history: the current task could not be read, using the current user");
			scheduled = false;
		}
		if (scheduled)
		{
			return actor;
		}
		int userId;
		try
		{
			userId = SecurityContext.User.UserId;
		}
		catch (Exception)
		{
			return actor;
		}
		// Ids of zero or less are not real users, so such changes are recorded as made by the
		// system.
		if (userId <= 0)
		{
			return actor;
		}
		string name = null;
		try
		{
			name = db.Users.AsNoTracking()
				.Where(u => u.UserID == userId)
				.Select(u => u.Username)
				.FirstOrDefault();
		}
		catch (Exception ex)
		{
			TaskManager.WriteWarning(ex, $"User Roles history: the user name of user {userId} could not be read");
		}
		// A missing or blank user name is shown as "User 42" for user id 42. A name that is
		// present is trimmed.
		return new HistoryActor(userId, string.IsNullOrWhiteSpace(name) ? $"User {userId}" : name.Trim());
	}

	/// <summary>
	/// Records an assignment, only when the account did not already have the User Role; the change
	/// history is written together with the assignment.
	/// </summary>
	internal bool RecordAssignment(int itemId, int accountId, int userRoleId, string userRoleName,
		string source, string sourceDetail = null)
	{
		using EnterpriseServerContext db = DbContextFactory.Create();
		// This is an early exit only; the unique pair is finally enforced when the change is
		// saved.
		if (db.UserRoleAssignments.Any(a => a.AccountId == accountId && a.UserRoleId == userRoleId))
		{
			return false;
		}
		DateTime date = DateTime.UtcNow;
		HistoryActor actor = GetHistoryActor(db);
		string detail = UserRolesShared.Truncate(sourceDetail, 500);
		// The source is cut to 32 characters and falls back to "Legacy" when the result is null.
		// The same value goes on the assignment row and the history row.
		string sourceKind = UserRolesShared.Truncate(UserRoleAssignmentSources.OrLegacy(source), 32) ?? "Legacy";
		EntityEntry<UserRoleAssignmentsEntity> added = db.UserRoleAssignments.Add(new UserRoleAssignmentsEntity
		{
			AccountId = accountId,
			UserRoleId = userRoleId,
			AssignedDate = date,
			AssignedByUserId = actor.UserId,
			// The name is stored with the row.
			AssignedByName = UserRolesShared.Truncate(actor.Name, 256),
			Source = sourceKind,
			SourceDetail = detail,
		});
		UserRoleAssignmentHistoryEntity history = BuildHistoryRow(db, itemId, accountId, userRoleId, userRoleName,
			"Assigned", sourceKind, detail, actor, date);
		if (history != null)
		{
			db.UserRoleAssignmentHistory.Add(history);
		}
		// The check above does not stop a concurrent insert of the same pair. That race is settled
		// by SaveAssignmentChange, which returns false on a duplicate key or concurrency error.
		// Only a true return reaches the log line below.
		if (!SaveAssignmentChange(db, added.Entity, history,
			$"assigning User Role {userRoleId} to account {accountId}"))
		{
			// A concurrent writer already stored this assignment: the attempted row was detached again,
			// and the stored one carries its own, older history.
			return false;
		}
		TaskManager.Write($"User Roles history: User Role '{history?.UserRoleName ?? userRoleName}' (Id={userRoleId}) " +
			$"assigned to account {accountId} of organization {itemId} by {actor.Name} ({sourceKind}" +
			$"{(string.IsNullOrEmpty(detail) ? string.Empty : ": " + detail)})");
		return true;
	}

	/// <summary>
	/// Records a removal, only when the account had the User Role; the change history is written
	/// together with the removal.
	/// </summary>
	internal bool RecordRemoval(int itemId, int accountId, int userRoleId, string userRoleName,
		string source, string sourceDetail = null)
	{
		using EnterpriseServerContext db = DbContextFactory.Create();
		UserRoleAssignmentsEntity existing = db.UserRoleAssignments.FirstOrDefault(a =>
			a.AccountId == accountId && a.UserRoleId == userRoleId);
		if (existing == null)
		{
			return false;
		}
		DateTime date = DateTime.UtcNow;
		HistoryActor actor = GetHistoryActor(db);
		string detail = UserRolesShared.Truncate(sourceDetail, 500);
		string sourceKind = UserRolesShared.Truncate(UserRoleAssignmentSources.OrLegacy(source), 32) ?? "Legacy";
		// The history row is built before the removal is queued. If building it fails, it is null
		// and the removal still goes ahead without history.
		UserRoleAssignmentHistoryEntity history = BuildHistoryRow(db, itemId, accountId, userRoleId, userRoleName,
			"Removed", sourceKind, detail, actor, date);
		// Every assignment change writes its history row, together with the change.
		db.UserRoleAssignments.Remove(existing);
		if (history != null)
		{
			db.UserRoleAssignmentHistory.Add(history);
		}
		if (!SaveAssignmentChange(db, existing, history,
			$"removing User Role {userRoleId} from account {accountId}"))
		{
			// A concurrent writer already removed it.
			return false;
		}
		TaskManager.Write($"User Roles history: User Role '{history?.UserRoleName ?? userRoleName}' (Id={userRoleId}) " +
			$"removed from account {accountId} of organization {itemId} by {actor.Name} ({sourceKind}" +
			$"{(string.IsNullOrEmpty(detail) ? string.Empty : ": " + detail)})");
		return true;
	}

	/// <summary>
	/// Records the removal of all User Roles of an account being deleted. Best effort: a failure here
	/// only loses the history, never the delete itself.
	/// </summary>
	/// <returns>The number of User Roles recorded as removed.</returns>
	public int RecordUserRolesRemovedOnDelete(int itemId, int accountId)
	{
		try
		{
			List<(int UserRoleId, string Name)> roles;
			using (EnterpriseServerContext db = DbContextFactory.Create())
			{
				// The tuples are built after ToList, in memory; the query itself projects to an
				// anonymous type. The context is closed before the loop, because each
				// RecordRemoval opens and saves in its own context.
				roles = db.UserRoleAssignments.AsNoTracking()
					.Where(a => a.AccountId == accountId)
					.Select(a => new { a.UserRoleId, Name = (string)a.UserRole.Name })
					.ToList()
					.Select(a => (a.UserRoleId, a.Name))
					.ToList();
			}
			int recorded = 0;
			foreach ((int userRoleId, string name) in roles)
			{
				// Each role is removed and saved separately, so a failure partway leaves the
				// earlier removals in place. A role removed concurrently returns false and is not
				// counted. For example, with 3 roles and 1 already gone, the log reads "2 of 3".
				if (RecordRemoval(itemId, accountId, userRoleId, name, "UserDeleted", "The user was deleted"))
				{
					recorded++;
				}
			}
			if (roles.Count > 0)
			{
				TaskManager.Write($"User Roles history: {recorded} of {roles.Count} User Role(s) of deleted account " +
					$"{accountId} (organization {itemId}) recorded as removed");
			}
			return recorded;
		}
		catch (Exception ex)
		{
			TaskManager.WriteWarning(ex, $"User Roles history: recording the removal of the User Roles of deleted account " +
				$"{accountId} (organization {itemId}) failed; the user is deleted anyway");
			return 0;
		}
	}

	/// <summary>
	/// Saves an assignment change with its history row. When only the history row fails, the change is
	/// saved without it and the row is written on its own afterwards.
	/// </summary>
	/// <returns>False when a concurrent writer already made the same change.</returns>
	private bool SaveAssignmentChange(EnterpriseServerContext db, UserRoleAssignmentsEntity assignment,
		UserRoleAssignmentHistoryEntity history, string what)
	{
		try
		{
			db.SaveChanges();
			return true;
		}
		catch (DbUpdateConcurrencyException)
		{
			return false;
		}
		catch (DbUpdateException ex) when (UserRolesShared.IsDuplicateKey(ex))
		{
			// Both entries are detached so that the context holds no failed insert. A later
			// SaveChanges on this context would otherwise try the duplicate row again.
			db.Entry(assignment).State = EntityState.Detached;
			if (history != null)
			{
				db.Entry(history).State = EntityState.Detached;
			}
			return false;
		}
		catch (Exception ex) when (history != null)
		{
			TaskManager.WriteWarning(ex, "User Roles history row could not be saved together with the assignment while " +
				what + "; saving the assignment without it");
			db.Entry(history).State = EntityState.Detached;
			try
			{
				db.SaveChanges();
			}
			catch (DbUpdateConcurrencyException)
			{
				return false;
			}
			catch (DbUpdateException retryEx) when (UserRolesShared.IsDuplicateKey(retryEx))
			{
				db.Entry(assignment).State = EntityState.Detached;
				return false;
			}
			// The history row is written only after the assignment itself has been saved, so a
			// failure in the history can never undo the assignment.
			SaveHistoryRowAlone(history, what);
			return true;
		}
	}

	/// <summary>
	/// This uses a fresh context and copies every field into a new entity, because the passed row
	/// was detached from a context whose save already failed. Any failure here is logged and
	/// swallowed.
	/// </summary>
	private void SaveHistoryRowAlone(UserRoleAssignmentHistoryEntity history, string what)
	{
		try
		{
			using EnterpriseServerContext db = DbContextFactory.Create();
			db.UserRoleAssignmentHistory.Add(new UserRoleAssignmentHistoryEntity
			{
				OrgItemId = history.OrgItemId,
				AccountId = history.AccountId,
				AccountDisplayName = history.AccountDisplayName,
				UserRoleId = history.UserRoleId,
				UserRoleName = history.UserRoleName,
				Action = history.Action,
				Source = history.Source,
				SourceDetail = history.SourceDetail,
				ByUserId = history.ByUserId,
				ByName = history.ByName,
				Date = history.Date,
			});
			db.SaveChanges();
		}
		catch (Exception ex)
		{
			TaskManager.WriteError(ex, $"The User Roles history row of account {history.AccountId}, User Role {history.UserRoleId} " +
				$"({history.Action}) could not be recorded while {what}; the assignment itself was saved");
		}
	}

	private UserRoleAssignmentHistoryEntity BuildHistoryRow(EnterpriseServerContext db, int itemId, int accountId,
		int userRoleId, string userRoleName, string action, string source, string sourceDetail, HistoryActor actor,
		DateTime date)
	{
		try
		{
			// When no name is passed, it is read from the User Roles table. It stays null when the
			// role row no longer exists.
			if (string.IsNullOrWhiteSpace(userRoleName))
			{
				userRoleName = db.UserRoles.AsNoTracking()
					.Where(r => r.Id == userRoleId)
					.Select(r => r.Name)
					.FirstOrDefault();
			}
			return new UserRoleAssignmentHistoryEntity
			{
				OrgItemId = itemId,
				AccountId = accountId,
				AccountDisplayName = UserRolesShared.Truncate(ReadAccountDisplayName(itemId, accountId), 256),
				UserRoleId = userRoleId,
				UserRoleName = UserRolesShared.Truncate(userRoleName, 256),
				Action = action,
				Source = source,
				SourceDetail = sourceDetail,
				ByUserId = actor.UserId,
				ByName = UserRolesShared.Truncate(actor.Name, 256),
				Date = date,
			};
		}
		catch (Exception ex)
		{
			TaskManager.WriteError(ex, $"The User Roles history row of account {accountId}, User Role {userRoleId} ({action}) " +
				"could not be prepared; the change is made without it");
			return null;
		}
	}

	private string ReadAccountDisplayName(int itemId, int accountId)
	{
		try
		{
			return OrganizationController.Value.GetExchangeAccountDisplayName(itemId, accountId);
		}
		catch (Exception ex)
		{
			TaskManager.WriteWarning(ex, $"User Roles history: the display name of account {accountId} could not be read");
			return null;
		}
	}

	/// <summary>
	/// Deletes the whole User Role history of an organization.
	/// </summary>
	/// <returns>The number of history rows deleted.</returns>
	internal int PurgeOrganizationHistory(EnterpriseServerContext db, int itemId)
	{
		// ExecuteDelete runs as one statement on relational providers and bypasses the change
		// tracker, so no SaveChanges is needed. Other providers load the rows and delete them
		// through the tracker.
		if (db.Database.IsRelational())
		{
			return db.UserRoleAssignmentHistory.Where(h => h.OrgItemId == itemId).ExecuteDelete();
		}
		List<UserRoleAssignmentHistoryEntity> rows = db.UserRoleAssignmentHistory
			.Where(h => h.OrgItemId == itemId)
			.ToList();
		db.UserRoleAssignmentHistory.RemoveRange(rows);
		db.SaveChanges();
		return rows.Count;
	}

	/// <summary>
	/// The User Roles assigned to an account of the organization, with who assigned them, when and how.
	/// </summary>
	public UserRoleAssignmentInfo[] GetUserRoleAssignmentDetails(int itemId, int accountId)
	{
		using EnterpriseServerContext db = DbContextFactory.Create();
		Store.EnsureAccountInOrganization(db, itemId, accountId);
		return EsMapper.ToArray<UserRoleAssignmentsEntity, UserRoleAssignmentInfo>(db.UserRoleAssignments.AsNoTracking()
			.Include(a => a.UserRole)
			.Where(a => a.AccountId == accountId && a.UserRole.OrgItemId == itemId)
			.OrderBy(a => a.UserRole.Name)
			.ToList(), EsMapper.ToUserRoleAssignmentInfo);
	}

	/// <summary>
	/// The accounts a User Role of the organization is assigned to, with their last checked state.
	/// </summary>
	public UserRoleAssignedUser[] GetUserRoleAssignedUsers(int itemId, int userRoleId)
	{
		using EnterpriseServerContext db = DbContextFactory.Create();
		// The role must belong to the organization; a role of another organization is rejected
		// with the same code as an unknown one.
		if (!db.UserRoles.Any(r => r.Id == userRoleId && r.OrgItemId == itemId))
		{
			throw BusinessErrorCodes.Exception(-5311);
		}
		var assignments = db.UserRoleAssignments.AsNoTracking()
			.Where(a => a.UserRoleId == userRoleId && a.Account.ItemID == itemId)
			.Select(a => new
			{
				a.AccountId,
				a.Account.AccountType,
				a.AssignedDate,
				a.AssignedByUserId,
				a.AssignedByName,
				a.Source,
				a.SourceDetail,
			})
			.ToList();
		if (assignments.Count == 0)
		{
			return Array.Empty<UserRoleAssignedUser>();
		}
		// The statuses and names are each read in one batch for all accounts. Accounts with no
		// cached status report zero counts and a null CheckedDate.
		List<int> accountIds = assignments.Select(a => a.AccountId).ToList();
		var statuses = db.UserRoleComplianceStatus.AsNoTracking()
			.Where(s => accountIds.Contains(s.AccountId))
			.Select(s => new { s.AccountId, s.IssueCount, s.WarningCount, s.CheckedDate })
			.ToDictionary(s => s.AccountId);
		Dictionary<int, AccountNames> names = ReadAccountNames(itemId, accountIds);
		return assignments
			.Select(a =>
			{
				statuses.TryGetValue(a.AccountId, out var status);
				names.TryGetValue(a.AccountId, out AccountNames name);
				return new UserRoleAssignedUser
				{
					AccountId = a.AccountId,
					DisplayName = name?.DisplayName,
					UserPrincipalName = name?.UserPrincipalName,
					IsDeleted = a.AccountType == DeletedAccountType,
					AssignedDate = a.AssignedDate,
					AssignedBy = a.AssignedByName,
					AssignedByUserId = a.AssignedByUserId,
					Source = UserRoleAssignmentSources.OrLegacy(a.Source),
					SourceDetail = a.SourceDetail,
					IssueCount = status?.IssueCount ?? 0,
					WarningCount = status?.WarningCount ?? 0,
					CheckedDate = status?.CheckedDate,
					Status = UserRolesGridStatus.Get(true, status?.IssueCount, status?.WarningCount ?? 0),
				};
			})
			.OrderBy(u => u.DisplayName ?? u.UserPrincipalName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
			.ThenBy(u => u.AccountId)
			.ToArray();
	}

	/// <summary>
	/// The User Role history of an organization, optionally of one account and of one User Role: who assigned
	/// or removed a User Role, when, how, and why. Newest first. Read only.
	/// </summary>
	public UserRoleAssignmentHistoryEntry[] GetUserRoleAssignmentHistory(int itemId, int? accountId, int? userRoleId,
		int top = 100)
	{
		using EnterpriseServerContext db = DbContextFactory.Create();
		if (accountId.HasValue)
		{
			// Only ids that exist in another organization are rejected. An unknown id passes and
			// simply yields an empty result.
			if (db.ExchangeAccounts.Any(a => a.AccountID == accountId.Value && a.ItemID != itemId))
			{
				throw BusinessErrorCodes.Exception(-5314);
			}
		}
		if (userRoleId.HasValue)
		{
			if (db.UserRoles.Any(r => r.Id == userRoleId.Value && r.OrgItemId != itemId))
			{
				throw BusinessErrorCodes.Exception(-5311);
			}
		}
		// A top of zero or less means 100, and the result is capped at 500. For example, top =
		// 1000 takes 500, and top = -1 takes 100.
		int take = top <= 0 ? 100 : Math.Min(top, 500);
		IQueryable<UserRoleAssignmentHistoryEntity> query = db.UserRoleAssignmentHistory.AsNoTracking()
			.Where(h => h.OrgItemId == itemId);
		if (accountId.HasValue)
		{
			query = query.Where(h => h.AccountId == accountId.Value);
		}
		if (userRoleId.HasValue)
		{
			query = query.Where(h => h.UserRoleId == userRoleId.Value);
		}
		return EsMapper.ToArray<UserRoleAssignmentHistoryEntity, UserRoleAssignmentHistoryEntry>(query
			.OrderByDescending(h => h.Date)
			.ThenByDescending(h => h.Id)
			.Take(take)
			.ToList(), EsMapper.ToUserRoleAssignmentHistoryEntry);
	}

	/// <summary>
	/// The drift export of an organization: one row per open issue of each account with User Roles, and one
	/// row per account whose settings could not all be verified, from the cached status of the last check.
	/// </summary>
	public UserRoleDriftReportRow[] GetUserRolesDriftReport(int itemId)
	{
		try
		{
			using EnterpriseServerContext db = DbContextFactory.Create();
			var statuses = db.UserRoleComplianceStatus.AsNoTracking()
				.Where(s => s.Account.ItemID == itemId && s.Account.AccountType != DeletedAccountType)
				.Select(s => new { s.AccountId, s.CheckedDate, s.Issues, s.Warnings, s.WarningCount })
				.ToList();
			// Only assignments where both the account and the role belong to this organization
			// count. The role names are joined in case-insensitive order, for example "Admin,
			// sales".
			Dictionary<int, string> roleNames = db.UserRoleAssignments.AsNoTracking()
				.Where(a => a.Account.ItemID == itemId && a.UserRole.OrgItemId == itemId)
				.Select(a => new { a.AccountId, a.UserRole.Name })
				.ToList()
				.GroupBy(a => a.AccountId)
				.ToDictionary(g => g.Key,
					g => string.Join(", ", g.Select(x => x.Name).OrderBy(n => n, StringComparer.OrdinalIgnoreCase)));
			// Names are read only for accounts that have a role here, because only those produce
			// rows.
			Dictionary<int, AccountNames> names = ReadAccountNames(itemId,
				statuses.Select(s => s.AccountId).Where(roleNames.ContainsKey).ToList());
			List<UserRoleDriftReportRow> rows = new();
			int issueRows = 0;
			int unverifiedRows = 0;
			foreach (var status in statuses
				.Where(s => roleNames.ContainsKey(s.AccountId))
				.OrderBy(s => names.TryGetValue(s.AccountId, out AccountNames n) ? n.DisplayName ?? string.Empty : string.Empty,
					StringComparer.OrdinalIgnoreCase)
				.ThenBy(s => s.AccountId))
			{
				names.TryGetValue(status.AccountId, out AccountNames name);

				UserRoleDriftReportRow NewRow() => new UserRoleDriftReportRow
				{
					AccountId = status.AccountId,
					DisplayName = name?.DisplayName,
					UserPrincipalName = name?.UserPrincipalName,
					UserRoles = roleNames[status.AccountId],
					CheckedDate = DateTime.SpecifyKind(
						DateTime.SpecifyKind(status.CheckedDate, DateTimeKind.Utc).ToLocalTime(), DateTimeKind.Unspecified),
				};

				// Pending issues are skipped here, so every issue row has IsPending false.
				foreach (UserRoleIssue issue in UserRoleStatusSerializer.DeserializeIssues(status.Issues).Where(i => !i.IsPending))
				{
					UserRoleDriftReportRow row = NewRow();
					row.IssueKind = issue.Kind;
					row.IssueDescription = issue.Description;
					row.CanFix = issue.CanFix;
					row.CannotFixReason = issue.CannotFixReason;
					row.IsConflict = issue.IsConflict;
					row.IsPending = issue.IsPending;
					row.Status = "Issues";
					rows.Add(row);
					issueRows++;
				}
				List<string> warnings = UserRoleStatusSerializer.DeserializeWarnings(status.Warnings);
				// A single row is added per account even when there are several warnings, which
				// are joined with "; ". When WarningCount is positive but no warning text was
				// stored, a generic message is used instead.
				if (status.WarningCount > 0 || warnings.Count > 0)
				{
					UserRoleDriftReportRow row = NewRow();
					row.IssueDescription = warnings.Count > 0
						? string.Join("; ", warnings)
						: "Some settings could not be verified during the last check.";
					row.Status = "CouldNotVerify";
					rows.Add(row);
					unverifiedRows++;
				}
			}
			TaskManager.Write($"User Roles drift export for organization {itemId}: {statuses.Count} cached status(es) read, " +
				$"{issueRows} issue row(s), {unverifiedRows} could-not-verify row(s)");
			return rows.ToArray();
		}
		catch (Exception ex)
		{
			// The error is logged and rethrown, so the caller sees the failure rather than a
			// partial export.
			throw TaskManager.WriteError(ex, $"Building the User Roles drift export of organization {itemId} failed");
		}
	}

	/// <summary>
	/// Evaluates the organization rules against the job title, department and location of a user and returns
	/// every User Role that matched, each with why it matched. Modifies nothing.
	/// </summary>
	public UserRoleMatchExplanation[] ExplainUserRoleMatch(int itemId, string jobTitle, string department, int locationId)
	{
		UserRoleDefinition[] matches = UserRoleMatcher.FindMatches(Store.LoadRoleConditions(itemId), jobTitle,
			department, locationId);
		if (matches.Length == 0)
		{
			return Array.Empty<UserRoleMatchExplanation>();
		}
		Dictionary<int, string> locationNames = new();
		// Only positive location ids are looked up. The database is opened only when at least one
		// such id exists.
		List<int> locationIds = matches
			.Where(m => m.LocationId > 0)
			.Select(m => m.LocationId.Value)
			.Distinct()
			.ToList();
		if (locationIds.Count > 0)
		{
			using EnterpriseServerContext db = DbContextFactory.Create();
			locationNames = db.OrganizationLocations.AsNoTracking()
				.Where(l => l.ItemId == itemId && locationIds.Contains(l.Id))
				.Select(l => new { l.Id, l.LocationName })
				.ToList()
				.ToDictionary(l => l.Id, l => l.LocationName);
		}
		// A location missing from this organization's list is passed to the explainer as a null
		// name.
		return UserRoleMatchExplainer.Explain(matches, id => locationNames.GetValueOrDefault(id));
	}

	/// <summary>
	/// The names of the Exchange accounts. On a relational database they are read through the decrypted
	/// ExchangeAccountsDecrypted view with the encryption key open; otherwise straight from ExchangeAccounts.
	/// </summary>
	internal Dictionary<int, AccountNames> ReadAccountNames(int itemId, IReadOnlyCollection<int> accountIds)
	{
		Dictionary<int, AccountNames> result = new();
		if (accountIds.Count == 0)
		{
			return result;
		}
		using EnterpriseServerContext db = DbContextFactory.Create();
		// Duplicate ids are removed before the query. The indexer below keeps the last row per id
		// instead of throwing on a repeat.
		List<int> ids = accountIds.Distinct().ToList();
		List<AccountNames> names = db.Database.IsRelational()
			? db.OpenCryptoKey(() => db.ExchangeAccountsDecrypted.AsNoTracking()
				.Where(a => a.ItemID == itemId && ids.Contains(a.AccountID))
				.Select(a => new AccountNames(a.AccountID, a.DisplayName, a.UserPrincipalName, a.AccountType))
				.ToList())
			: db.ExchangeAccounts.AsNoTracking()
				.Where(a => a.ItemID == itemId && ids.Contains(a.AccountID))
				.Select(a => new AccountNames(a.AccountID, a.DisplayName, a.UserPrincipalName, a.AccountType))
				.ToList();
		foreach (AccountNames account in names)
		{
			result[account.AccountId] = account;
		}
		return result;
	}

	/// <summary>
	/// The Ids of all Exchange accounts of the organization that have at least one of its User Roles assigned.
	/// Deleted accounts are skipped. Read only.
	/// </summary>
	/// <returns>The account Ids, in id order; empty when no account of the organization has a User Role.</returns>
	public int[] GetUsersWithUserRoleIds(int itemId)
	{
		using EnterpriseServerContext db = DbContextFactory.Create();
		return db.UserRoleAssignments.AsNoTracking()
			.Where(a => a.Account.ItemID == itemId && a.UserRole.OrgItemId == itemId
				&& a.Account.AccountType != DeletedAccountType)
			.Select(a => a.AccountId)
			.Distinct()
			.OrderBy(id => id)
			.ToArray();
	}
}
