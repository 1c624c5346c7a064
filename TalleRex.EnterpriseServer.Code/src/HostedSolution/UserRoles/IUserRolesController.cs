/*
 * Gathers the whole user role surface into one interface made of eight regions. Each region
 * repeats one shard interface's members with the same signatures and defaults instead of
 * inheriting them. Definition, history, compliance, apply and bulk calls key on itemId. Template
 * push calls key on userId, and the template and template tools regions mix both keys. Compliance,
 * apply and bulk members are asynchronous, while definitions and history are synchronous apart
 * from AssignUserRolesOnCreate.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.Providers.Base.HostedSolution;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// User role library and assignments: per-organization user role definitions,
	// the management CRUD/merge/history reads, the user-role -> user assignment
	// writes, drift checks and fixes, and the user role templates + push workflow.
	public interface IUserRolesController
	{
		#region Implemented on the definitions shard (IUserRoleDefinitionService)
		/// <summary>
		/// This interface redeclares these members rather than inheriting them, so a signature
		/// change on a shard must be copied here by hand. C# takes an optional parameter's default
		/// from the type a call goes through, so mismatched defaults would give callers different
		/// values.
		/// </summary>
		UserRoleDefinition[] GetUserRoles(int itemId);
		UserRoleDefinition GetUserRole(int itemId, int userRoleId);
		UserRoleReference[] GetUserRoleReferences(int itemId);
		int AddOrUpdateUserRole(int itemId, UserRoleDefinition userRole, int? sourceTemplateId = null);
		void RemoveUserRole(int itemId, int userRoleId);
		string[] GetDepartmentsFromUserRoles(int itemId);
		string[] GetJobTitlesFromUserRoles(int itemId);
		void DeleteOrganizationUserRoles(int itemId);
		int[] GetMatchingUserRoleIds(int itemId, string jobTitle, string department, int locationId);
		UserRoleMergeResult MergeUserRoles(int itemId, int[] userRoleIds);
		bool HasUserRoles(int itemId);
		UserRoleReference[] GetUserRoleAssignments(int itemId, int accountId);
		Task AssignUserRolesOnCreate(int itemId, int accountId, int[] userRoleIds, string source, string sourceDetail = null);
		#endregion

		#region Implemented on the history shard (IUserRoleHistoryService)
		/// <summary>
		/// These are the same members as IUserRoleHistoryService in a different order. Only names
		/// and signatures matter to an interface, not order.
		/// </summary>
		UserRoleAssignmentInfo[] GetUserRoleAssignmentDetails(int itemId, int accountId);
		UserRoleAssignedUser[] GetUserRoleAssignedUsers(int itemId, int userRoleId);
		int[] GetUsersWithUserRoleIds(int itemId);
		UserRoleAssignmentHistoryEntry[] GetUserRoleAssignmentHistory(int itemId, int? accountId, int? userRoleId, int top = 100);
		UserRoleDriftReportRow[] GetUserRolesDriftReport(int itemId);
		UserRoleMatchExplanation[] ExplainUserRoleMatch(int itemId, string jobTitle, string department, int locationId);
		int RecordUserRolesRemovedOnDelete(int itemId, int accountId);
		#endregion

		#region Implemented on the compliance shard (IUserRoleComplianceService)
		/// <summary>
		/// The two organization-wide calls take a token that defaults to one that is never
		/// cancelled.
		/// </summary>
		Task<UserRoleComplianceResult> CheckUserCompliance(int itemId, int accountId);
		Task<UserRoleBulkCheckSummary> CheckUserRolesComplianceBulk(int itemId, IReadOnlyList<int> accountIds);
		Task<List<UserRoleComplianceResult>> CheckOrganizationCompliance(int itemId, CancellationToken cancellationToken = default);
		Task<UserRoleComplianceRun> RunOrganizationComplianceCheck(int itemId, CancellationToken cancellationToken = default);
		#endregion

		#region Implemented on the apply shard (IUserRoleApplyService)
		/// <summary>
		/// The previews take no key array. Assign, unassign and fix each take a string key array.
		/// </summary>
		Task<UserRoleChangePreview> PreviewAssignUserRole(int itemId, int accountId, int userRoleId);
		Task<UserRoleChangePreview> PreviewRemoveUserRole(int itemId, int accountId, int userRoleId);
		Task<UserRoleApplyResult> AssignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys);
		Task<UserRoleApplyResult> UnassignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys);
		Task<UserRoleApplyResult> FixUserRoleIssues(int itemId, int accountId, string[] issueKeys);
		Task CompleteUserRolesAfterCreate(int itemId, int accountId, bool applyMissingSettings, string[] excludedIssueKeys = null);
		#endregion

		#region Implemented on the bulk shard (IUserRoleBulkService)
		/// <summary>
		/// Account ids come as IReadOnlyList&lt;int&gt;. includeLicenses defaults to false on the
		/// assign and fix calls, and the fix preview alone returns a single object rather than a
		/// list.
		/// </summary>
		Task<IList<UserRoleBulkResult>> AssignUserRoleBulk(int itemId, IReadOnlyList<int> accountIds, int userRoleId, bool includeLicenses = false);
		Task<IList<UserRoleBulkResult>> UnassignUserRoleBulk(int itemId, IReadOnlyList<int> accountIds, int userRoleId);
		Task<UserRoleBulkFixPreview> PreviewFixUserRoleIssuesBulk(int itemId, IReadOnlyList<int> accountIds);
		Task<IList<UserRoleBulkResult>> FixUserRoleIssuesBulk(int itemId, IReadOnlyList<int> accountIds, string[] excludedKinds, bool includeLicenses = false);
		Task<IList<UserRoleBulkResult>> AssignUserRoleRecordOnly(int itemId, IReadOnlyList<int> accountIds, int userRoleId);
		#endregion

		#region Implemented on the templates shard (IUserRoleTemplateService)
		/// <summary>
		/// These calls key on userId, except the two self-service calls, which take itemId.
		/// </summary>
		UserRoleTemplate[] GetUserRoleTemplates(int userId);
		UserRoleTemplate GetUserRoleTemplate(int userId, int templateId);
		int AddOrUpdateUserRoleTemplate(int userId, UserRoleDefinition template);
		void RemoveUserRoleTemplate(int userId, int templateId);
		int DeleteProviderUserRoleTemplates(int userId);
		UserRoleDefinition[] GetSelfServiceTemplatesForOrg(int itemId);
		UserRoleTemplateResolveResult ResolveSelfServiceTemplateForOrg(int itemId, int templateId);
		#endregion

		#region Implemented on the template push shard (IUserRoleTemplatePushService)
		/// <summary>
		/// allOrganizations and overwriteLocalChanges default to false on both apply and start.
		/// Start also has a preview flag, which defaults to false.
		/// </summary>
		UserRoleTemplateApplyResult ApplyUserRoleTemplate(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false);
		UserRoleTemplateApplyResult PreviewUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations);
		UserRoleTemplatePushStatus StartUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false, bool preview = false);
		/// <summary>
		/// Run repeats the start parameters, all of them required, behind a leading pushId.
		/// </summary>
		void RunUserRoleTemplatePush(string pushId, int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations, bool overwriteLocalChanges, bool preview);
		UserRoleTemplatePushStatus GetUserRoleTemplatePushStatus(int userId, string pushId);
		#endregion

		#region Implemented on the template tools shard (IUserRoleTemplateToolsService)
		/// <summary>
		/// Comparison, detach and adopt key on itemId, and the two organization lookups key on
		/// userId.
		/// </summary>
		UserRoleTemplateComparison GetUserRoleTemplateComparison(int itemId, int userRoleId);
		void DetachUserRoleFromTemplate(int itemId, int userRoleId);
		void AdoptUserRoleTemplate(int itemId, int userRoleId, int templateId);
		UserRoleTemplateOrganization[] GetUserRoleTemplateOrganizations(int userId, int templateId);
		UserRoleTemplateTargetOrganization[] GetUserRoleTemplateTargetOrganizations(int userId);
		#endregion
	}
}
