/*
 * Declares the per-user apply operations, and every one is asynchronous. The two previews return
 * UserRoleChangePreview. The three writes take string key arrays and return UserRoleApplyResult.
 * CompleteUserRolesAfterCreate returns a bare Task.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.Providers.Base.HostedSolution;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Per-user assign/remove previews, assign/unassign, issue fixing and the
	// after-create completion hook.
	public interface IUserRoleApplyService
	{
		Task<UserRoleChangePreview> PreviewAssignUserRole(int itemId, int accountId, int userRoleId);
		Task<UserRoleChangePreview> PreviewRemoveUserRole(int itemId, int accountId, int userRoleId);
		Task<UserRoleApplyResult> AssignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys);
		Task<UserRoleApplyResult> UnassignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys);
		Task<UserRoleApplyResult> FixUserRoleIssues(int itemId, int accountId, string[] issueKeys);
		/// <summary>
		/// An omitted excludedIssueKeys arrives as null, not as an empty array.
		/// </summary>
		Task CompleteUserRolesAfterCreate(int itemId, int accountId, bool applyMissingSettings, string[] excludedIssueKeys = null);
	}
}
