using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Bulk operations: per-user loops over the single-user operations.
	public interface IUserRoleBulkService
	{
		// Applies a library user role to the selected users.
		Task<IList<UserRoleBulkResult>> AssignUserRoleBulk(int itemId, IReadOnlyList<int> accountIds, int userRoleId, bool includeLicenses = false);

		/// <summary>
		/// Removes the role from each selected user and returns one result per user.
		/// </summary>
		Task<IList<UserRoleBulkResult>> UnassignUserRoleBulk(int itemId, IReadOnlyList<int> accountIds, int userRoleId);

		// Preview of the bulk "Fix all" tool for the selected users.
		Task<UserRoleBulkFixPreview> PreviewFixUserRoleIssuesBulk(int itemId, IReadOnlyList<int> accountIds);

		// Applies drift remediation for the selected users, skipping the issue kinds in excludedKinds.
		Task<IList<UserRoleBulkResult>> FixUserRoleIssuesBulk(int itemId, IReadOnlyList<int> accountIds, string[] excludedKinds, bool includeLicenses = false);

		// Records user-role assignments without applying any drift fix ("record only").
		Task<IList<UserRoleBulkResult>> AssignUserRoleRecordOnly(int itemId, IReadOnlyList<int> accountIds, int userRoleId);
	}
}
