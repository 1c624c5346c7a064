using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// History reads and cleanup recording: the read-only assignment queries
	// (details, users, history feed, drift report, match explanation) and the
	// delete-time cleanup record.
	public interface IUserRoleHistoryService
	{
		/// <summary>
		/// Records that a deleted user's roles were removed, and returns a count.
		/// </summary>
		int RecordUserRolesRemovedOnDelete(int itemId, int accountId);
		UserRoleAssignmentInfo[] GetUserRoleAssignmentDetails(int itemId, int accountId);
		UserRoleAssignedUser[] GetUserRoleAssignedUsers(int itemId, int userRoleId);
		/// <summary>
		/// Null accountId or userRoleId leaves that filter off; top caps the number of entries, 100
		/// by default.
		/// </summary>
		UserRoleAssignmentHistoryEntry[] GetUserRoleAssignmentHistory(int itemId, int? accountId, int? userRoleId, int top = 100);
		UserRoleDriftReportRow[] GetUserRolesDriftReport(int itemId);
		/// <summary>
		/// Explains why each role does or does not match the given job title, department and
		/// location.
		/// </summary>
		UserRoleMatchExplanation[] ExplainUserRoleMatch(int itemId, string jobTitle, string department, int locationId);
		int[] GetUsersWithUserRoleIds(int itemId);
	}
}
