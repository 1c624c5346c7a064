using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	public static class UserRolesGridFilter
	{
		/// <summary>
		/// These values share the range of the standard user status filters, so they must not
		/// collide with an existing one.
		/// </summary>
		public const int ByUserRole = 28;
		public const int ByUserRolesStatus = 29;
		public const string StatusSortColumn = "UserRolesStatus";

		/// <summary>Whether a standard user filter is one of our status options.</summary>
		public static bool IsUserRolesFilter(int userStatus) => userStatus == ByUserRole || userStatus == ByUserRolesStatus;

		/// <summary>
		/// Parses the filter. Returns false if the value isn't usable, and the caller shows no users.
		/// The "By Role" parameter is a role ID, optionally followed by a status.
		///   28 = a role  29 = a status
		/// </summary>
		public static bool TryParse(int userStatus, string? userStatusParam, out Criteria criteria)
		{
			// Every false return leaves criteria at its default, so callers must check the result
			// before reading it.
			criteria = default;
			var text = (userStatusParam ?? string.Empty).Trim();

			if (userStatus == ByUserRolesStatus)
			{
				if (!TryNormalizeStatus(text, out var only))
				{
					return false;
				}

				criteria = new Criteria(null, only);
				return true;
			}

			if (userStatus != ByUserRole)
			{
				return false;
			}

			// "12" or "12:Issues" — the role ID, optionally followed by a status
			var parts = text.Split(':', 2);
			// A missing or non-numeric role ID, and zero or a negative ID, all reject the filter
			// rather than matching every role.
			if (!int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var roleId) || roleId <= 0)
			{
				return false;
			}

			string? status = null;
			// A colon with nothing usable after it rejects the filter; "12:" gives an empty
			// status, which matches no candidate.
			if (parts.Length == 2 && !TryNormalizeStatus(parts[1].Trim(), out status))
			{
				return false;
			}

			criteria = new Criteria(roleId, status);
			return true;
		}

		/// <summary>Resolves a status to the value stored by the status helper.</summary>
		public static bool TryNormalizeStatus(string? text, out string status)
		{
			// The canonical spelling is returned, so later equality checks against stored statuses
			// can be case-sensitive.
			foreach (var candidate in new[] { "NotChecked", "UpToDate", "Issues", "CouldNotVerify" })
			{
				if (string.Equals(candidate, (text ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
				{
					status = candidate;
					return true;
				}
			}

			status = string.Empty;
			return false;
		}

		/// <summary>
		/// Filters users. A user can hold more than one role, so a user is shown once,
		/// against the status and the role set for the role you chose.
		/// </summary>
		public static List<OrganizationUser> Apply(EnterpriseServerContext db, int itemId, IEnumerable<OrganizationUser> users, int userStatus, string? userStatusParam)
		{
			if (!TryParse(userStatus, userStatusParam, out var criteria))
			{
				return [];
			}

			// One query for the users holding the chosen role, instead of dozens
			HashSet<int>? holders = null;
			if (criteria.UserRoleId is { } userRoleId)
			{
				holders = db.UserRoleAssignments
					.Where(a => a.UserRoleId == userRoleId && a.UserRole.OrgItemId == itemId && a.Account.ItemID == itemId)
					.Select(a => a.AccountId)
					.ToHashSet();
			}

			// No status: it's just those who hold the role
			if (criteria.Status == null)
			{
				// Criteria from ByUserRole always has a role ID, so holders is set whenever the
				// status is null here.
				return users.Where(u => holders.Contains(u.AccountId)).ToList();
			}

			// One query for the users who hold a role at all
			var withRoles = db.UserRoleAssignments
				.Where(a => a.Account.ItemID == itemId)
				.Select(a => a.AccountId)
				.Distinct()
				.ToHashSet();

			// And one for their stored counts
			var statusAccounts = db.UserRoleComplianceStatus.Where(s => s.Account.ItemID == itemId);
			// A user has at most one stored row; a duplicate AccountId would make ToDictionary
			// throw.
			var statuses = statusAccounts
				.Select(s => new { s.AccountId, s.IssueCount, s.WarningCount })
				.AsEnumerable() // The status is computed here; it can't be translated to SQL
				.ToDictionary(s => s.AccountId, s => s);

			// Users come from the caller, so the result keeps their order and includes only users
			// passed in.
			return users.Where(u =>
			{
				// With a role chosen, only the users who hold it
				if (holders != null && !holders.Contains(u.AccountId))
				{
					return false;
				}

				// And only the users who hold a role, since a user with none has nothing stored
				if (!withRoles.Contains(u.AccountId))
				{
					return false;
				}

				statuses.TryGetValue(u.AccountId, out var saved);

				// It's stored, so there's no need to compare the roles here
				var status = UserRolesGridStatus.Get(true, saved?.IssueCount, saved?.WarningCount ?? 0);
				return status == criteria.Status;
			}).ToList();
		}

		/// <summary>
		/// Whether this grid's sort column is our status column.
		/// The grid may append ' asc' or ' desc' to the column name.
		/// </summary>
		public static bool TryParseSort(string? sortColumn, out bool descending)
		{
			descending = false;
			var text = (sortColumn ?? string.Empty).Trim();
			if (!text.StartsWith(StatusSortColumn, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			// The prefix match also accepts longer column names, but any text left over other than
			// ASC or DESC rejects the sort.
			var rest = text[StatusSortColumn.Length..].Trim();
			if (rest.Length == 0 || rest.Equals("ASC", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			if (rest.Equals("DESC", StringComparison.OrdinalIgnoreCase))
			{
				descending = true;
				return true;
			}

			return false;
		}

		/// <summary>So the most serious are listed first.</summary>
		public static int Rank(string? status)
		{
			return status switch
			{
				"Issues" => 0,
				"CouldNotVerify" => 1,
				"NotChecked" => 2,
				"UpToDate" => 3,
				_ => 4 // Unknown sorts last
			};
		}

		/// <summary>Sorts by the stored status, then by name.</summary>
		public static OrganizationUser[] SortByStatus(IEnumerable<OrganizationUser> users, bool descending)
		{
			// Descending reverses only the rank; names and account IDs stay ascending, so ties
			// keep a stable order.
			var sorted = descending
				? users.OrderByDescending(u => Rank(u.UserRolesStatus))
				: users.OrderBy(u => Rank(u.UserRolesStatus));

			// The account ID is the last key, so users with the same status and name always come
			// out in the same order.
			return sorted.ThenBy(u => u.DisplayName ?? string.Empty, StringComparer.OrdinalIgnoreCase).ThenBy(u => u.AccountId).ToArray();
		}

		public readonly record struct Criteria(int? UserRoleId, string? Status);
	}
}
