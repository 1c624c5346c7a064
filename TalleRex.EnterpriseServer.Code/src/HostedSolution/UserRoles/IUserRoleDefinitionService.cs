/*
 * Declares the organization-scoped library calls, each keyed by itemId: reads, add-or-update
 * returning an int id, removal, merge, match lookup and assignment reads. All of them are
 * synchronous except AssignUserRolesOnCreate, which returns a Task.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// Library definitions and assignments: CRUD/merge of org user roles, matching,
	// and on-create assignment writes.
	public interface IUserRoleDefinitionService
	{
		UserRoleDefinition[] GetUserRoles(int itemId);
		UserRoleDefinition GetUserRole(int itemId, int userRoleId);
		UserRoleReference[] GetUserRoleReferences(int itemId);
		/// <summary>
		/// sourceTemplateId is nullable and is null when omitted.
		/// </summary>
		int AddOrUpdateUserRole(int itemId, UserRoleDefinition userRole, int? sourceTemplateId = null);
		void RemoveUserRole(int itemId, int userRoleId);
		string[] GetDepartmentsFromUserRoles(int itemId);
		string[] GetJobTitlesFromUserRoles(int itemId);
		void DeleteOrganizationUserRoles(int itemId);
		int[] GetMatchingUserRoleIds(int itemId, string jobTitle, string department, int locationId);
		UserRoleMergeResult MergeUserRoles(int itemId, int[] userRoleIds);
		bool HasUserRoles(int itemId);
		UserRoleReference[] GetUserRoleAssignments(int itemId, int accountId);
		/// <summary>
		/// source has no default and must be passed, while sourceDetail is null when omitted.
		/// </summary>
		Task AssignUserRolesOnCreate(int itemId, int accountId, int[] userRoleIds, string source, string sourceDetail = null);
	}
}
