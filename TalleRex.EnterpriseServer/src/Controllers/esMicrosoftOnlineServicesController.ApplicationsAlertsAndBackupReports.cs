/*
 * Exposes HTTP POST endpoints for the Azure application catalog and tenant links, Azure alert
 * templates and rules, and Microsoft 365 backup reports. Each action forwards its arguments to one
 * of three backend controllers held in fields: _azureApplicationsController,
 * _azureAlertsController or _microsoftOnlineServicesController. Every action carries a
 * PeerRolesSecurity.Access attribute naming the permission and access type it needs. Some actions
 * add their own checks: link edits first resolve the link's organization through
 * DemandAccessToApplicationLink; several alert template reads and rule creation go through
 * CanReadAlertTemplate. Backup report calls pass BackupReportActorId, which depends on whether the
 * caller is an administrator.
 */
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using WindowsAgent = TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        /// <summary>
        /// Needs Delete access on ManageAzureApps and returns the backend task directly, so any
        /// exception from the delete surfaces to the caller when the task is awaited.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.Delete)]
        public Task DeleteApplicationGroup(int id)
        {
            return _azureApplicationsController.DeleteApplicationGroup(id);
        }
        /// <summary>
        /// Reads only, with View access. The caller supplies paging, search, ordering and the
        /// optional filter keyword. excludeGroupId and excludeApplicationIds are passed through
        /// unchanged for the backend to leave those entries out, for example applications already
        /// in a group.
        /// </summary>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Application Registration Management — Returns a paged list of the Azure application catalog, optionally narrowed to one security finding. Use this to find an application available for assignment, or to list the applications behind a dashboard count (filter: Orphaned, InsecureRedirect, LongLivedSecret, ImplicitGrant, PublicClient, ConsentRiskHigh/Medium/Low, OrgWideConsent, ThirdPartyConsented, DormantHighRisk, Stale, NeverSignedIn, Verified/UnverifiedPublisher, Risk*, Approved/Review/Blocked, NewlyDiscovered, Consent*).")]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.View)]
        public Task<PagedData<AzureApplicationCatalogInfo>> GetApplicationCatalogPaged(int? excludeGroupId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy, string filter, int[] excludeApplicationIds = null)
        {
            return _azureApplicationsController.GetApplicationCatalogPaged(excludeGroupId, pageSize, pageIndex, searchColumn, searchInput, orderBy, filter, excludeApplicationIds);
        }

        /// <summary>
        /// riskLevel is a raw int passed straight to the backend; no range check is made here.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.Edit)]
        public Task SetApplicationRiskLevel(int applicationId, int riskLevel)
        {
            return _azureApplicationsController.SetApplicationRiskLevel(applicationId, riskLevel);
        }

        /// <summary>
        /// Lists the customers linked to one catalog application; View access is enough.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public Task<AzureApplicationCustomerInfo[]> GetApplicationCustomers(int applicationId)
        {
            return _azureApplicationsController.GetApplicationCustomers(applicationId);
        }

        /// <summary>
        /// Takes no arguments and returns the backend's array as is, so the result is the same for
        /// every caller who holds View access.
        /// </summary>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Application Registration Management — Lists all global Azure application groups. Use this to populate group selectors or summarise the catalog structure.")]
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.View)]
        public Task<AzureApplicationGroupInfo[]> GetAllApplicationGroups()
        {
            return _azureApplicationsController.GetAllApplicationGroups();
        }

        /// <summary>
        /// groupIds is forwarded as given, presumably as the full set for the application; null or
        /// duplicate handling is left to the backend.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.Edit)]
        public Task SetApplicationGroups(int applicationId, int[] groupIds)
        {
            return _azureApplicationsController.SetApplicationGroups(applicationId, groupIds);
        }

        /// <summary>
        /// Organization-scoped and guarded by ManageCustomersApps, not ManageAzureApps. orgItemId
        /// carries the OrgItemId parameter attribute.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageCustomersApps, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public Task<PagedData<AzureApplicationTenantLinkInfo>> GetOrganizationApplicationsPaged([OrgItemId] int orgItemId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
        {
            return _azureApplicationsController.GetOrganizationApplicationsPaged(orgItemId, pageSize, pageIndex, searchColumn, searchInput, orderBy);
        }

        /// <summary>
        /// The link id alone does not show which organization it belongs to. The access check is
        /// therefore awaited before the update, and a failed check throws, so the status is never
        /// written for a link outside the caller's organizations.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageCustomersApps, RoleAccessType.Edit)]
        public async Task SetApplicationLinkStatus(int linkId, int status)
        {
            await DemandAccessToApplicationLink(linkId);
            await _azureApplicationsController.SetApplicationLinkStatus(linkId, status);
        }

        /// <summary>
        /// Follows the same order as SetApplicationLinkStatus: access is checked first, then the
        /// justification text is stored as given.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageCustomersApps, RoleAccessType.Edit)]
        public async Task SetApplicationLinkJustification(int linkId, string justification)
        {
            await DemandAccessToApplicationLink(linkId);
            await _azureApplicationsController.SetApplicationLinkJustification(linkId, justification);
        }

        /// <summary>
        /// Resolves the link to its organization item id and requires the security context to grant
        /// access to that organization. A result of 0 is read as no such link. Both a missing link
        /// and a forbidden one throw the same "not found" message, so a caller cannot use the error
        /// to learn whether a link id exists.
        /// </summary>
        private async Task DemandAccessToApplicationLink(int linkId)
        {
            var orgItemId = await _azureApplicationsController.GetApplicationLinkOrgItemId(linkId);
            // The 0 test comes first, so HasAccessToOrganization is only consulted for a resolved
            // organization.
            if (orgItemId == 0 || !_securityContext.HasAccessToOrganization(orgItemId))
                throw new InvalidOperationException($"Application tenant link {linkId} not found.");
        }
        /// <summary>
        /// Returns the aggregate dashboard for the application catalog; the counts it shows line up
        /// with the filter keywords accepted by GetApplicationCatalogPaged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public Task<AzureAppDashboardInfo> GetAppDashboard()
        {
            return _azureApplicationsController.GetAppDashboard();
        }

        /// <summary>
        /// Runs synchronously and returns the raw bytes of a report file that covers all customers.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureApps, RoleAccessType.View)]
        public byte[] GetAzureAppsReportFile()
        {
            return _azureApplicationsController.GenerateAllCustomersAppsReportFile();
        }

        /// <summary>
        /// Same report for a single organization, guarded by ManageCustomersApps View access and
        /// the OrgItemId parameter attribute.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageCustomersApps, RoleAccessType.View)]
        public byte[] GetOrganizationAzureAppsReportFile([OrgItemId] int orgItemId)
        {
            return _azureApplicationsController.GenerateOrganizationAppsReportFile(orgItemId);
        }

        /// <summary>
        /// Shared read rule for alert templates. A null template fails, so a missing template and a
        /// forbidden one look the same to callers. A template whose UserId equals 1 passes without
        /// the user check; any other template passes only if the security context grants access to
        /// its owner's user id.
        /// </summary>
        private bool CanReadAlertTemplate(AlertTemplate template)
        {
            return template != null && (template.UserId == 1 || _securityContext.HasAccessToUserId(template.UserId));
        }

        /// <summary>
        /// Returns the templates the backend holds for userId; the UserId parameter attribute marks
        /// the value as a user id.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public List<AlertTemplate> GetAzureAlertTemplates([UserId] int userId)
        {
            return _azureAlertsController.GetAzureAlertTemplates(userId);
        }

        /// <summary>
        /// Loads by id, then returns null rather than throwing when CanReadAlertTemplate fails.
        /// Callers therefore cannot tell "not found" from "not permitted".
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AlertTemplate GetAzureAlertTemplate(int id)
        {
            var template = _azureAlertsController.GetAzureAlertTemplate(id);
            return CanReadAlertTemplate(template) ? template : null;
        }

        /// <summary>
        /// Needs Delete access on ManageAzureAlerts; both the owner user id and the template id are
        /// passed to the backend.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.Delete)]
        public void DeleteAzureAlertTemplate([UserId] int userId, int id)
        {
            _azureAlertsController.DeleteAzureAlertTemplate(userId, id);
        }

        /// <summary>
        /// Looks up a template by name within userId's templates and returns the backend result
        /// unchanged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AlertTemplate GetAzureAlertTemplateByName([UserId] int userId, string name)
        {
            return _azureAlertsController.GetAzureAlertTemplateByName(userId, name);
        }

        /// <summary>
        /// These typed templates wrap a base AlertTemplate, and the read rule runs against that
        /// inner object. The null-conditional operator sends a missing typed template into
        /// CanReadAlertTemplate as null, so the result is null.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id)
        {
            var template = _azureAlertsController.GetAzureActivityLogAlertTemplate(id);
            return CanReadAlertTemplate(template?.AlertTemplate) ? template : null;
        }

        /// <summary>
        /// Same pattern for metric templates: a null wrapper or a null inner template both yield
        /// null.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public MetricAlertTemplate GetAzureMetricAlertTemplate(int id)
        {
            var template = _azureAlertsController.GetAzureMetricAlertTemplate(id);
            return CanReadAlertTemplate(template?.AlertTemplate) ? template : null;
        }

        /// <summary>
        /// Same pattern for log alert action templates.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id)
        {
            var template = _azureAlertsController.GetAzureLogAlertActionTemplate(id);
            return CanReadAlertTemplate(template?.AlertTemplate) ? template : null;
        }

        /// <summary>
        /// startRow and maximumRows give an offset-and-count window, unlike the pageIndex and
        /// pageSize used by the application endpoints. The filter and sort strings are forwarded as
        /// given.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public Base.Azure.AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged([UserId] int userId, [OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _azureAlertsController.GetAzureAlertTemplatesPaged(userId, itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Reports whether the template can be published to the organization item. With
        /// onlyActiveUsers the backend is asked to consider active users only.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public PublishingResult CheckPublishingOfAzureAlertTemplate([UserId] int userId, [OrgItemId] int itemId, int templateId, bool onlyActiveUsers)
        {
            return _azureAlertsController.CheckPublishingOfAzureAlertTemplate(userId, itemId, templateId, onlyActiveUsers);
        }

        /// <summary>
        /// Lists the Azure resource type names found across the tenants behind userId and itemId,
        /// as strings.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public string[] GetAllAzureResourcesTypesOfTenants([UserId] int userId, [OrgItemId] int itemId)
        {
            return _azureAlertsController.GetAllAzureResourcesTypesOfTenants(userId, itemId);
        }

        /// <summary>
        /// Returns tenant identifiers for userId as plain strings.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public string[] GetAzureTenants([UserId] int userId)
        {
            return _azureAlertsController.GetAzureTenants(userId);
        }

        /// <summary>
        /// A single endpoint both creates and updates, guarded by Create access. Which path runs is
        /// decided by the backend from templateId. Every field is forwarded positionally in the
        /// same order as the parameters.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.Create)]
        public AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate([UserId] int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string category, string operationName, string eventLevel, string status, string caller)
        {
            return _azureAlertsController.AddOrUpdateAzureActivityLogAlertTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, resourceType, name, description, emailAddresses, savedSearchQuery, savedSearchId, category, operationName, eventLevel, status, caller);
        }

        /// <summary>
        /// Metric variant of the create-or-update endpoint; metricCriterias carries the conditions,
        /// and severity is a raw int.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.Create)]
        public AlertTemplate AddOrUpdateAzureMetricAlertTemplate([UserId] int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string searchQuery, string savedSearchId, int severity, string evaluationFrequency, string windowSize, MetricCriteriaObject[] metricCriterias)
        {
            return _azureAlertsController.AddOrUpdateAzureMetricAlertTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, resourceType, name, description, emailAddresses, searchQuery, savedSearchId, severity, evaluationFrequency, windowSize, metricCriterias);
        }

        /// <summary>
        /// Needs Edit access. The template must pass the read rule before any rules are built; a
        /// missing template also throws UnauthorizedAccessException here.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.Edit)]
        public void CreateOrUpdateAzureAlertRules([OrgItemId] int itemId, string resourceGroup, string locationForNewResourceGroup, int alertTemplateId)
        {
            if (!CanReadAlertTemplate(_azureAlertsController.GetAzureAlertTemplate(alertTemplateId)))
                throw new UnauthorizedAccessException("Access to the alert template is denied.");
            // The backend takes alertTemplateId before locationForNewResourceGroup, so this call's
            // argument order differs from the action's own parameter list.
            _azureAlertsController.CreateOrUpdateAzureAlertRules(itemId, resourceGroup, alertTemplateId, locationForNewResourceGroup);
        }

        /// <summary>
        /// Lists activity log operations available for resourceType under userId.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public ActivityLogOperation[] GetAzureActivityLogOperations([UserId] int userId, string resourceType)
        {
            return _azureAlertsController.GetAzureActivityLogOperations(userId, resourceType);
        }

        /// <summary>
        /// Lists metric definitions for a resource type within the given user and organization
        /// item.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public MetricDefinition[] GetAzureMetricDefinitions([UserId] int userId, [OrgItemId] int itemId, string resourceType)
        {
            return _azureAlertsController.GetAzureMetricDefinitions(userId, itemId, resourceType);
        }

        /// <summary>
        /// Returns the saved log searches that the alert template forms can pick from.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public SavedSearch[] GetAzureSavedSearches([UserId] int userId)
        {
            return _azureAlertsController.GetAzureSavedSearches(userId);
        }

        /// <summary>
        /// Pulls the current alert rules from Azure for one organization item and returns the
        /// backend's ResultObject, so any errors come back in the result.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.Edit)]
        public Providers.Base.ResultObjects.ResultObject SyncAlertRulesFromAzure([OrgItemId] int itemId)
        {
            return _azureAlertsController.SyncAlertRulesFromAzure(itemId);
        }

        /// <summary>
        /// Log alert action variant of the create-or-update endpoint, guarded by Edit rather than
        /// Create access. Threshold, schedule and evaluation-period values are forwarded without
        /// range checks.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ManageAzureAlerts, RoleAccessType.Edit)]
        public AlertTemplate AddOrUpdateAzureLogAlertActionTemplate([UserId] int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, decimal thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan, string timeAggregation, string metricMeasureColumn, int numberOfEvaluationPeriods, int minFailingPeriodsToAlert)
        {
            return _azureAlertsController.AddOrUpdateAzureLogAlertActionTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, name, description, emailAddresses, savedSearchQuery, savedSearchId, thresholdOperator, thresholdValue, customEmailSubject, severity, scheduleInterval, scheduleQueryTimeSpan, timeAggregation, metricMeasureColumn, numberOfEvaluationPeriods, minFailingPeriodsToAlert);
        }

        /// <summary>
        /// Yields null for an administrator and the caller's effective user id otherwise. The
        /// backup calls receive it as their last argument, so the backend can tell which
        /// non-administrator is asking.
        /// </summary>
        private int? BackupReportActorId => _securityContext.IsAdministrator ? null : (int?)_securityContext.User.EffectiveUserId;

        /// <summary>
        /// Lists backup users, passing only the actor id.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ViewBackupUsageReport, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public List<EnterpriseServer.Base.Users.UserInfo> GetAzureBackupUsers()
        {
            return _microsoftOnlineServicesController.GetAzureBackupUsers(BackupReportActorId);
        }

        /// <summary>
        /// userId may be null or 0 because of AllowZero; the date range and view type go through as
        /// given.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ViewBackupReports, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Microsoft 365 (Azure) backup — Returns backup report events within the specified date range for the given view type and optional user. Use this to display backup history or generate backup status reports.")]
        public WindowsAgent.BackupReportEvent[] GetBackupReportEvents(WindowsAgent.BackupReportViewType viewType, [UserId(AllowZero = true)] int? userId, DateTime start, DateTime end)
        {
            return _microsoftOnlineServicesController.GetBackupReportEvents(viewType, userId, start, end, BackupReportActorId);
        }

        /// <summary>
        /// Same as GetBackupReportEvents with an extra optional excludeType, which is forwarded as
        /// given.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ViewBackupReports, RoleAccessType.View)]
        public WindowsAgent.BackupReportEvent[] GetScopedBackupReportEvents(WindowsAgent.BackupReportViewType viewType, [UserId(AllowZero = true)] int? userId, DateTime start, DateTime end, int? excludeType)
        {
            return _microsoftOnlineServicesController.GetScopedBackupReportEvents(viewType, userId, start, end, excludeType, BackupReportActorId);
        }

        /// <summary>
        /// Reads notification settings for a specific user id; no actor id is passed.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ViewBackupUsageReport, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public WindowsAgent.BackupReportNotificationSettings GetBackupNotificationSettings([UserId] int userId)
        {
            return _microsoftOnlineServicesController.GetBackupNotificationSettings(userId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ViewBackupUsageReport, RoleAccessType.View)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public DataTable GetAzureBackupMetrics([UserId(AllowZero = true)] int? userId)
        {
            // AllowZero on the UserId attribute lets a 0 or null user id through here. No actor id
            // is passed on this call, so for a non-administrator an empty user id is narrowed to
            // the caller's effective user id.
            if (userId.GetValueOrDefault() == 0 && BackupReportActorId != null)
                userId = BackupReportActorId;
            // A non-administrator with effective id 42 who sends null or 0 queries 42, but one who
            // sends 7 keeps 7. An administrator's null or 0 is passed through unchanged.
            return _microsoftOnlineServicesController.GetAzureBackupMetrics(userId);
        }

        /// <summary>
        /// Needs Edit access on ViewBackupUsageReport and stores the settings object for userId as
        /// given.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.ViewBackupUsageReport, RoleAccessType.Edit)]
        public void SetBackupNotificationSettings([UserId] int userId, WindowsAgent.BackupReportNotificationSettings settings)
        {
            _microsoftOnlineServicesController.SetBackupNotificationSettings(userId, settings);
        }
    }
}
