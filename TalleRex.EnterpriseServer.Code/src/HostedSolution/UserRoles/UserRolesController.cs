/*
 * Exposes the user-role operations of the interface as a single object by forwarding every call,
 * unchanged, to one of eight services supplied at construction. The class holds no state of its
 * own beyond those service references, and it adds no validation, caching or error handling.
 * Methods that take an itemId are scoped to one organization, while the template methods in the
 * last group are keyed by a userId instead. Any ordering between calls, such as starting a
 * template push before asking for its status, is left to the callers and to the services
 * themselves.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// Because the class is sealed and every member is a one-line forward, a behaviour change
    /// belongs in the matching service, not in a subclass.
    /// </summary>
    public sealed class UserRolesController : IUserRolesController
    {
        /// <summary>
        /// The eight fields are assigned only in the constructor and are readonly, so the service
        /// that handles each method is fixed for the lifetime of this instance.
        /// </summary>
        private readonly IUserRoleDefinitionService definitions;
        private readonly IUserRoleComplianceService complianceService;
        private readonly IUserRoleApplyService apply;
        private readonly IUserRoleBulkService bulk;
        private readonly IUserRoleTemplateService templates;
        private readonly IUserRoleTemplatePushService push;
        /// <summary>
        /// Filled from the constructor parameter named tools. The field name differs from the
        /// parameter name, so this assignment is not a plain this-dot copy.
        /// </summary>
        private readonly IUserRoleTemplateToolsService templateTools;
        private readonly IUserRoleHistoryService history;

        /// <summary>
        /// None of the arguments is checked for null. A null service therefore raises a
        /// NullReferenceException only when a method that forwards to it is called, not when the
        /// object is built.
        /// </summary>
        public UserRolesController(
            IUserRoleDefinitionService definitions,
            IUserRoleComplianceService complianceService,
            IUserRoleApplyService apply,
            IUserRoleBulkService bulk,
            IUserRoleTemplateService templates,
            IUserRoleTemplatePushService push,
            IUserRoleTemplateToolsService tools,
            IUserRoleHistoryService history)
        {
            this.definitions = definitions;
            this.complianceService = complianceService;
            this.apply = apply;
            this.bulk = bulk;
            this.templates = templates;
            this.push = push;
            this.templateTools = tools;
            this.history = history;
        }

        /// <summary>
        /// From here, most organization lookups and edits go to definitions, but a few
        /// history-related reads go to history even though they sit in this block.
        /// </summary>
        public UserRoleDefinition[] GetUserRoles(int itemId) => definitions.GetUserRoles(itemId);
        public UserRoleDefinition GetUserRole(int itemId, int userRoleId) => definitions.GetUserRole(itemId, userRoleId);
        public UserRoleReference[] GetUserRoleReferences(int itemId) => definitions.GetUserRoleReferences(itemId);
        /// <summary>
        /// The optional sourceTemplateId is passed through as given, so null reaches the
        /// definitions service when the caller omits it.
        /// </summary>
        public int AddOrUpdateUserRole(int itemId, UserRoleDefinition userRole, int? sourceTemplateId = null)
            => definitions.AddOrUpdateUserRole(itemId, userRole, sourceTemplateId);
        public void RemoveUserRole(int itemId, int userRoleId) => definitions.RemoveUserRole(itemId, userRoleId);
        public string[] GetDepartmentsFromUserRoles(int itemId) => definitions.GetDepartmentsFromUserRoles(itemId);
        public string[] GetJobTitlesFromUserRoles(int itemId) => definitions.GetJobTitlesFromUserRoles(itemId);
        public void DeleteOrganizationUserRoles(int itemId) => definitions.DeleteOrganizationUserRoles(itemId);
        /// <summary>
        /// This deletion-related record goes to the history service, not to definitions. The int it
        /// returns is whatever that service reports.
        /// </summary>
        public int RecordUserRolesRemovedOnDelete(int itemId, int accountId) => history.RecordUserRolesRemovedOnDelete(itemId, accountId);
        public int[] GetMatchingUserRoleIds(int itemId, string jobTitle, string department, int locationId)
            => definitions.GetMatchingUserRoleIds(itemId, jobTitle, department, locationId);
        public UserRoleMergeResult MergeUserRoles(int itemId, int[] userRoleIds) => definitions.MergeUserRoles(itemId, userRoleIds);
        public bool HasUserRoles(int itemId) => definitions.HasUserRoles(itemId);
        public UserRoleReference[] GetUserRoleAssignments(int itemId, int accountId) => definitions.GetUserRoleAssignments(itemId, accountId);
        public Task AssignUserRolesOnCreate(int itemId, int accountId, int[] userRoleIds, string source, string sourceDetail = null)
            => definitions.AssignUserRolesOnCreate(itemId, accountId, userRoleIds, source, sourceDetail);
        /// <summary>
        /// These four read-only queries, together with the drift report and ExplainUserRoleMatch
        /// below, all go to the history service.
        /// </summary>
        public UserRoleAssignmentInfo[] GetUserRoleAssignmentDetails(int itemId, int accountId) => history.GetUserRoleAssignmentDetails(itemId, accountId);
        public UserRoleAssignedUser[] GetUserRoleAssignedUsers(int itemId, int userRoleId) => history.GetUserRoleAssignedUsers(itemId, userRoleId);
        public int[] GetUsersWithUserRoleIds(int itemId) => history.GetUsersWithUserRoleIds(itemId);
        /// <summary>
        /// Default values such as top = 100 are bound by the compiler from the type the caller
        /// uses. A call made through IUserRoleHistoryService or through the interface this class
        /// implements can therefore receive a different default.
        /// </summary>
        public UserRoleAssignmentHistoryEntry[] GetUserRoleAssignmentHistory(int itemId, int? accountId, int? userRoleId, int top = 100)
            => history.GetUserRoleAssignmentHistory(itemId, accountId, userRoleId, top);
        public UserRoleDriftReportRow[] GetUserRolesDriftReport(int itemId) => history.GetUserRolesDriftReport(itemId);
        public UserRoleMatchExplanation[] ExplainUserRoleMatch(int itemId, string jobTitle, string department, int locationId)
            => history.ExplainUserRoleMatch(itemId, jobTitle, department, locationId);

        /// <summary>
        /// Each Task-returning method hands back the service's task without awaiting it. As a
        /// result, an exception the service throws before returning its task surfaces directly at
        /// the call site.
        /// </summary>
        public Task<UserRoleComplianceResult> CheckUserCompliance(int itemId, int accountId)
            => complianceService.CheckUserCompliance(itemId, accountId);

        /// <summary>
        /// The cancellation token is passed straight through, so cancellation depends entirely on
        /// how the compliance service observes it.
        /// </summary>
        public Task<List<UserRoleComplianceResult>> CheckOrganizationCompliance(int itemId, CancellationToken cancellationToken = default)
            => complianceService.CheckOrganizationCompliance(itemId, cancellationToken);

        public Task<UserRoleComplianceRun> RunOrganizationComplianceCheck(int itemId, CancellationToken cancellationToken = default)
            => complianceService.RunOrganizationComplianceCheck(itemId, cancellationToken);

        /// <summary>
        /// Both preview methods and both apply methods, along with FixUserRoleIssues and
        /// CompleteUserRolesAfterCreate, go to the apply service. The changeKeys array is passed
        /// along untouched.
        /// </summary>
        public Task<UserRoleChangePreview> PreviewAssignUserRole(int itemId, int accountId, int userRoleId)
            => apply.PreviewAssignUserRole(itemId, accountId, userRoleId);

        public Task<UserRoleChangePreview> PreviewRemoveUserRole(int itemId, int accountId, int userRoleId)
            => apply.PreviewRemoveUserRole(itemId, accountId, userRoleId);

        public Task<UserRoleApplyResult> AssignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys)
            => apply.AssignUserRole(itemId, accountId, userRoleId, changeKeys);

        public Task<UserRoleApplyResult> UnassignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys)
            => apply.UnassignUserRole(itemId, accountId, userRoleId, changeKeys);

        /// <summary>
        /// Passes the account list and the includeLicenses flag, which defaults to false, to the
        /// bulk service. The controller neither copies nor validates the list.
        /// </summary>
        public Task<IList<UserRoleBulkResult>> AssignUserRoleBulk(int itemId, IReadOnlyList<int> accountIds, int userRoleId, bool includeLicenses = false)
            => bulk.AssignUserRoleBulk(itemId, accountIds, userRoleId, includeLicenses);

        public Task<IList<UserRoleBulkResult>> UnassignUserRoleBulk(int itemId, IReadOnlyList<int> accountIds, int userRoleId)
            => bulk.UnassignUserRoleBulk(itemId, accountIds, userRoleId);

        /// <summary>
        /// This single-account fix uses the apply service, while its multi-account counterpart
        /// further down uses bulk.
        /// </summary>
        public Task<UserRoleApplyResult> FixUserRoleIssues(int itemId, int accountId, string[] issueKeys)
            => apply.FixUserRoleIssues(itemId, accountId, issueKeys);

        /// <summary>
        /// This bulk compliance check goes to the compliance service, not to the bulk service that
        /// handles the bulk fix preview and the bulk fix.
        /// </summary>
        public Task<UserRoleBulkCheckSummary> CheckUserRolesComplianceBulk(int itemId, IReadOnlyList<int> accountIds)
            => complianceService.CheckUserRolesComplianceBulk(itemId, accountIds);

        public Task<UserRoleBulkFixPreview> PreviewFixUserRoleIssuesBulk(int itemId, IReadOnlyList<int> accountIds)
            => bulk.PreviewFixUserRoleIssuesBulk(itemId, accountIds);

        /// <summary>
        /// excludedKinds and includeLicenses are forwarded unchanged. Which kinds are recognized is
        /// defined by the bulk service.
        /// </summary>
        public Task<IList<UserRoleBulkResult>> FixUserRoleIssuesBulk(int itemId, IReadOnlyList<int> accountIds, string[] excludedKinds, bool includeLicenses = false)
            => bulk.FixUserRoleIssuesBulk(itemId, accountIds, excludedKinds, includeLicenses);

        /// <summary>
        /// Goes to the same bulk service as AssignUserRoleBulk but through a separate method.
        /// </summary>
        public Task<IList<UserRoleBulkResult>> AssignUserRoleRecordOnly(int itemId, IReadOnlyList<int> accountIds, int userRoleId)
            => bulk.AssignUserRoleRecordOnly(itemId, accountIds, userRoleId);

        /// <summary>
        /// excludedIssueKeys defaults to null, and that null is passed on as is.
        /// </summary>
        public Task CompleteUserRolesAfterCreate(int itemId, int accountId, bool applyMissingSettings, string[] excludedIssueKeys = null)
            => apply.CompleteUserRolesAfterCreate(itemId, accountId, applyMissingSettings, excludedIssueKeys);

        /// <summary>
        /// The template methods take a userId rather than an organization itemId. The two
        /// self-service methods further down are the exception, taking an itemId.
        /// </summary>
        public UserRoleTemplate[] GetUserRoleTemplates(int userId) => templates.GetUserRoleTemplates(userId);
        public UserRoleTemplate GetUserRoleTemplate(int userId, int templateId) => templates.GetUserRoleTemplate(userId, templateId);

        public int AddOrUpdateUserRoleTemplate(int userId, UserRoleDefinition template)
            => templates.AddOrUpdateUserRoleTemplate(userId, template);

        public void RemoveUserRoleTemplate(int userId, int templateId) => templates.RemoveUserRoleTemplate(userId, templateId);

        /// <summary>
        /// Returns the service's int result directly.
        /// </summary>
        public int DeleteProviderUserRoleTemplates(int userId) => templates.DeleteProviderUserRoleTemplates(userId);

        /// <summary>
        /// The push service receives all five selection arguments. The two flags default to false
        /// here.
        /// </summary>
        public UserRoleTemplateApplyResult ApplyUserRoleTemplate(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false)
            => push.ApplyUserRoleTemplate(userId, templateId, serviceLevelIds, orgItemIds, allOrganizations, overwriteLocalChanges);

        public UserRoleTemplateApplyResult PreviewUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations)
            => push.PreviewUserRoleTemplatePush(userId, templateId, serviceLevelIds, orgItemIds, allOrganizations);

        /// <summary>
        /// This method, the status query and RunUserRoleTemplatePush all go to the push service.
        /// Status is looked up by userId plus the string pushId.
        /// </summary>
        public UserRoleTemplatePushStatus StartUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false, bool preview = false)
            => push.StartUserRoleTemplatePush(userId, templateId, serviceLevelIds, orgItemIds, allOrganizations, overwriteLocalChanges, preview);

        public UserRoleTemplatePushStatus GetUserRoleTemplatePushStatus(int userId, string pushId)
            => push.GetUserRoleTemplatePushStatus(userId, pushId);

        /// <summary>
        /// Unlike the other push methods, this one takes the pushId as its first argument and has
        /// no default values, so every flag must be supplied.
        /// </summary>
        public void RunUserRoleTemplatePush(string pushId, int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations, bool overwriteLocalChanges, bool preview)
            => push.RunUserRoleTemplatePush(pushId, userId, templateId, serviceLevelIds, orgItemIds, allOrganizations, overwriteLocalChanges, preview);

        /// <summary>
        /// These two self-service queries are keyed by organization itemId but still go to the
        /// templates service.
        /// </summary>
        public UserRoleDefinition[] GetSelfServiceTemplatesForOrg(int itemId) => templates.GetSelfServiceTemplatesForOrg(itemId);
        public UserRoleTemplateResolveResult ResolveSelfServiceTemplateForOrg(int itemId, int templateId) => templates.ResolveSelfServiceTemplateForOrg(itemId, templateId);

        /// <summary>
        /// Comparison, detach and adopt work on a single role in one organization and go to the
        /// template tools service.
        /// </summary>
        public UserRoleTemplateComparison GetUserRoleTemplateComparison(int itemId, int userRoleId)
            => templateTools.GetUserRoleTemplateComparison(itemId, userRoleId);

        public void DetachUserRoleFromTemplate(int itemId, int userRoleId)
            => templateTools.DetachUserRoleFromTemplate(itemId, userRoleId);

        public void AdoptUserRoleTemplate(int itemId, int userRoleId, int templateId)
            => templateTools.AdoptUserRoleTemplate(itemId, userRoleId, templateId);

        /// <summary>
        /// These last two template-tools queries are keyed by userId, unlike the three methods
        /// above them.
        /// </summary>
        public UserRoleTemplateOrganization[] GetUserRoleTemplateOrganizations(int userId, int templateId)
            => templateTools.GetUserRoleTemplateOrganizations(userId, templateId);

        public UserRoleTemplateTargetOrganization[] GetUserRoleTemplateTargetOrganizations(int userId)
            => templateTools.GetUserRoleTemplateTargetOrganizations(userId);
    }
}
