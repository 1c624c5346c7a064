using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Assignments;
using TalleRex.Providers.Base.Intune.Configs;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.SharePointOnlineServices;
using O365Profile = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Profile;
using CreateO365UserResult = TalleRex.Providers.HostedSolution.CreateO365UserResult;
using MosSubscription = TalleRex.Providers.MicrosoftOnlineServices.MosSubscription;
using MsolUserPasswordExpiryInfo = TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo;
using O365CreateCustomer = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer;
using O365DomainInfo = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo;
using User = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User;
using UtilizationRecordAzurePlan = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Network;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Copilot;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement;
using TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth;
using TalleRex.Providers.Base.MicrosoftOnlineServices.VerifiedId;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.LogAnalytics;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    // The contract's results are Base.ResultObjects; the project-wide ResultObject alias (Providers.Common) would hide it.
    using ResultObject = TalleRex.Providers.Base.ResultObjects.ResultObject;

    /// <summary>
    /// IMicrosoftOnlineServices calls that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController makes: each posts its arguments
    /// under the provider method's parameter names to the server agent's MicrosoftOnlineServices/<method> route and throws
    /// when the agent reports failure, as the sibling proxy calls do.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public void ActivateEligibleRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("ActivateEligibleRoleAssignment"), new { settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });

        public void AddConditionalAccessPolicy(OrganizationO365Settings settings, AadConditionalAccessPolicy policy) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AddConditionalAccessPolicy"), new { settings, policy });

        public Task<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange> AddEntraGroupMemberAsync(OrganizationO365Settings settings, string groupId, string memberId) =>
            PostAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange>(EnviromentHelper.MicrosoftOnlineServicesRoute("AddEntraGroupMember"), new { settings, groupId, memberId });

        public void AddMicrosoftDefenderIncidentComment(OrganizationO365Settings o365Settings, long incidentId, string comment) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AddMicrosoftDefenderIncidentComment"), new { o365Settings, incidentId, comment });

        public Task AssignIntuneDevicesProfileAsync(OrganizationO365Settings settings, string profileName, string groupName) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("AssignIntuneDevicesProfile"), new { settings, profileName, groupName });

        public Task<AssociateDataCollectionRuleResponse> AssociateDataCollectionRuleAsync(OrganizationO365Settings o365Settings, AssociateDataCollectionRuleRequest request, string subscriptionId) =>
            PostAsync<AssociateDataCollectionRuleResponse>(EnviromentHelper.MicrosoftOnlineServicesRoute("AssociateDataCollectionRule"), new { o365Settings, request, subscriptionId });

        public Task CancelOrder(string tenantId, string orderId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("CancelOrder"), new { tenantId, orderId });

        public Task CancelPendingOrders(string tenantId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("CancelPendingOrders"), new { tenantId });

        public void CheckAsposeEmailLicense() =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("CheckAsposeEmailLicense"), new { });

        public AuditLogQuery CreateAuditLogQuery(string tenantId, AuditLogQuery auditLogQuery) =>
            Post<AuditLogQuery>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateAuditLogQuery"), new { tenantId, auditLogQuery });

        public IntuneEnrollmentStatusPage CreateEnrollmentStatusPage(OrganizationO365Settings settings, IntuneEnrollmentStatusPage profile) =>
            Post<IntuneEnrollmentStatusPage>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateEnrollmentStatusPage"), new { settings, profile });

        public IntuneEnrollmentStatusPageAssignment CreateEnrollmentStatusPageAssignment(OrganizationO365Settings settings, string profileId, IntuneEnrollmentStatusPageAssignment assignment) =>
            Post<IntuneEnrollmentStatusPageAssignment>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateEnrollmentStatusPageAssignment"), new { settings, profileId, assignment });

        public Task<IntuneEnrollmentStatusPageAssignment> CreateEnrollmentStatusPageAssignmentAsync(OrganizationO365Settings settings, string profileId, IntuneEnrollmentStatusPageAssignment assignment) =>
            PostAsync<IntuneEnrollmentStatusPageAssignment>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateEnrollmentStatusPageAssignment"), new { settings, profileId, assignment });

        public void CreateGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateGroupAssignment"), new { settings, userPrincipalId, groupId, justification, startDateTime, endDateTime });

        public void CreateGroupEligibility(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateGroupEligibility"), new { settings, userPrincipalId, groupId, justification, startDateTime, endDateTime });

        public DiagnosticSettingsModel CreateOrUpdateDiagnosticSettings(OrganizationO365Settings o365Settings, CreateOrUpdateDiagnosticSettingsRequest request) =>
            Post<DiagnosticSettingsModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateOrUpdateDiagnosticSettings"), new { o365Settings, request });

        public SentinelWatchlist CreateOrUpdateSentinelWatchList(OrganizationO365Settings o365Settings, CreateOrUpdateSentinelWatchlistRequest request) =>
            Post<SentinelWatchlist>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateOrUpdateSentinelWatchList"), new { o365Settings, request });

        public void CreateRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateRoleAssignment"), new { settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });

        public void CreateRoleEligibility(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateRoleEligibility"), new { settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });

        public IntuneWindowsAutopilotProfile CreateWindowsAutopilotProfile(OrganizationO365Settings settings, IntuneWindowsAutopilotProfile profile) =>
            Post<IntuneWindowsAutopilotProfile>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateWindowsAutopilotProfile"), new { settings, profile });

        public IntuneWindowsAutopilotProfileAssignment CreateWindowsAutopilotProfileAssignment(OrganizationO365Settings settings, string windowsAutopilotProfileId, IntuneWindowsAutopilotProfileAssignment assignment) =>
            Post<IntuneWindowsAutopilotProfileAssignment>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateWindowsAutopilotProfileAssignment"), new { settings, windowsAutopilotProfileId, assignment });

        public Task DeleteAuditLogQuery(string tenantId, string queryId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteAuditLogQuery"), new { tenantId, queryId });

        public Task DeleteAutopilotDeviceAsync(OrganizationO365Settings settings, string deviceId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteAutopilotDevice"), new { settings, deviceId });

        public void DeleteConditionalAccessPolicy(OrganizationO365Settings settings, string policyId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteConditionalAccessPolicy"), new { settings, policyId });

        public void DeleteEnrollmentStatusPage(OrganizationO365Settings settings, string profileId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteEnrollmentStatusPage"), new { settings, profileId });

        public void DeleteEnrollmentStatusPageAssignment(OrganizationO365Settings settings, string profileId, string assignmentId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteEnrollmentStatusPageAssignment"), new { settings, profileId, assignmentId });

        public Task DeleteEnrollmentStatusPageAssignmentAsync(OrganizationO365Settings settings, string profileId, string assignmentId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteEnrollmentStatusPageAssignment"), new { settings, profileId, assignmentId });

        public Task DeleteIntuneDevicesProfileAsync(OrganizationO365Settings settings, string profileName) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteIntuneDevicesProfile"), new { settings, profileName });

        public Task DeleteIntuneManagedDeviceAsync(OrganizationO365Settings settings, string azureAdDeviceId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteIntuneManagedDevice"), new { settings, azureAdDeviceId });

        public Task DeleteManagedDeviceAsync(OrganizationO365Settings settings, string deviceId, string objectId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteManagedDevice"), new { settings, deviceId, objectId });

        public void DeleteSentinelWatchList(OrganizationO365Settings o365Settings, DeleteSentinelWatchlistRequest request) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteSentinelWatchList"), new { o365Settings, request });

        public void DeleteSentinelWatchListItem(OrganizationO365Settings o365Settings, DeleteSentinelWatchlistItemRequest request) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteSentinelWatchListItem"), new { o365Settings, request });

        public void DeleteTenantApplication(string tenantId, string appId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteTenantApplication"), new { tenantId, appId });

        public void DeleteWindowsAutopilotProfile(OrganizationO365Settings settings, string windowsAutopilotProfileId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteWindowsAutopilotProfile"), new { settings, windowsAutopilotProfileId });

        public void DeleteWindowsAutopilotProfileAssignment(OrganizationO365Settings settings, string windowsAutopilotProfileId, string windowsAutopilotProfileAssignmentId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteWindowsAutopilotProfileAssignment"), new { settings, windowsAutopilotProfileId, windowsAutopilotProfileAssignmentId });

        public Task DeleteWindowsUpdateRingAsync(OrganizationO365Settings settings, string ringId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteWindowsUpdateRing"), new { settings, ringId });

        public void ExcludeUserFromConditionalAccessPolicy(OrganizationO365Settings settings, string policyId, string userObjectId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("ExcludeUserFromConditionalAccessPolicy"), new { settings, policyId, userObjectId });

        public string ExecuteDefenderHuntingQuery(OrganizationO365Settings o365Settings, string query) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("ExecuteDefenderHuntingQuery"), new { o365Settings, query });

        public Task<string> FindManagedDeviceIdByAzureAdDeviceIdAsync(OrganizationO365Settings settings, string azureAdDeviceId) =>
            PostAsync<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("FindManagedDeviceIdByAzureAdDeviceId"), new { settings, azureAdDeviceId });

        public Task<byte[]> GenerateJoinAadProvisioningPackageAsync(string token) =>
            PostAsync<byte[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GenerateJoinAadProvisioningPackage"), new { token });

        public List<MsolRoleMember> GetAADRoleMembersById(OrganizationO365Settings settings, Guid roleObjectId) =>
            Post<List<MsolRoleMember>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAADRoleMembersById"), new { settings, roleObjectId });

        public UserStrongAuthentication GetAADUserStrongAuthenticationData(OrganizationO365Settings settings, string azureObjectId) =>
            Post<UserStrongAuthentication>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAADUserStrongAuthenticationData"), new { settings, azureObjectId });

        public DeviceRegistrationServicePolicy GetADDDeviceRegistrationServicePolicy(OrganizationO365Settings settings) =>
            Post<DeviceRegistrationServicePolicy>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetADDDeviceRegistrationServicePolicy"), new { settings });

        public AzureActivityLogEvent[] GetActivityLog(OrganizationO365Settings o365Settings, DateTime fromUtc, DateTime toUtc) =>
            Post<AzureActivityLogEvent[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetActivityLog"), new { o365Settings, fromUtc, toUtc });

        public List<AadConditionalAccessPolicy> GetAllConditionalAccessPolicies(OrganizationO365Settings settings) =>
            Post<List<AadConditionalAccessPolicy>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAllConditionalAccessPolicies"), new { settings });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.AnalyzedEmailsResult GetAnalyzedEmails(OrganizationO365Settings settings, string networkMessageId, DateTime startUtc, DateTime endUtc) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.AnalyzedEmailsResult>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAnalyzedEmails"), new { settings, networkMessageId, startUtc, endUtc });

        public AzureAppServiceCertificateItem[] GetAppServiceCertificates(OrganizationO365Settings o365Settings) =>
            Post<AzureAppServiceCertificateItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAppServiceCertificates"), new { o365Settings });

        public AzureApplicationGatewayItem[] GetApplicationGateways(OrganizationO365Settings o365Settings) =>
            Post<AzureApplicationGatewayItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetApplicationGateways"), new { o365Settings });

        public AuditLogQuery GetAuditLogQuery(string tenantId, string queryId) =>
            Post<AuditLogQuery>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAuditLogQuery"), new { tenantId, queryId });

        public AuditLogRecord[] GetAuditLogRecords(string tenantId, string queryId) =>
            Post<AuditLogRecord[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAuditLogRecords"), new { tenantId, queryId });

        public AuditLogRecordsPage GetAuditLogRecordsPage(string tenantId, string queryId, int pageSize, string pageToken) =>
            Post<AuditLogRecordsPage>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAuditLogRecordsPage"), new { tenantId, queryId, pageSize, pageToken });

        public AuthorizationPolicy GetAuthorizationPolicy(OrganizationO365Settings settings) =>
            Post<AuthorizationPolicy>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAuthorizationPolicy"), new { settings });

        public AzureCostQueryResult GetAzureCosts(OrganizationO365Settings o365Settings, DateTime from, DateTime to, string groupDimension, string groupTagKey, bool daily, bool amortized) =>
            Post<AzureCostQueryResult>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAzureCosts"), new { o365Settings, from, to, groupDimension, groupTagKey, daily, amortized });

        public AzureMetricQueryResult GetAzureResourceMetrics(OrganizationO365Settings o365Settings, string resourceId, string metricNames, string aggregation, DateTime from, DateTime to, string interval, string filter, int top, string orderBy) =>
            Post<AzureMetricQueryResult>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAzureResourceMetrics"), new { o365Settings, resourceId, metricNames, aggregation, from, to, interval, filter, top, orderBy });

        public AzureResourcesPage GetAzureResourcesPage(OrganizationO365Settings o365Settings, int pageSize, int pageIndex) =>
            Post<AzureResourcesPage>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAzureResourcesPage"), new { o365Settings, pageSize, pageIndex });

        public List<AzureSubscriptionModel> GetAzureSubscriptions(OrganizationO365Settings o365Settings) =>
            Post<List<AzureSubscriptionModel>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAzureSubscriptions"), new { o365Settings });

        public List<AzureOMSWorkspace> GetAzureWorkspacesSimplify(OrganizationO365Settings o365Settings, string subscriptionId) =>
            Post<List<AzureOMSWorkspace>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAzureWorkspacesSimplify"), new { o365Settings, subscriptionId });

        public AzureBackupVaultConfig GetBackupVaultConfig(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName) =>
            Post<AzureBackupVaultConfig>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetBackupVaultConfig"), new { o365Settings, resourceGroupName, vaultName });

        public AzureBackupVaultItem[] GetBackupVaults(OrganizationO365Settings o365Settings) =>
            Post<AzureBackupVaultItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetBackupVaults"), new { o365Settings });

        public AzureBastionHostItem[] GetBastionHosts(OrganizationO365Settings o365Settings) =>
            Post<AzureBastionHostItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetBastionHosts"), new { o365Settings });

        public AzureCognitiveServicesAccountItem[] GetCognitiveServicesAccounts(OrganizationO365Settings o365Settings) =>
            Post<AzureCognitiveServicesAccountItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetCognitiveServicesAccounts"), new { o365Settings });

        public AzureCognitiveServicesDeploymentItem[] GetCognitiveServicesDeployments(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName) =>
            Post<AzureCognitiveServicesDeploymentItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetCognitiveServicesDeployments"), new { o365Settings, resourceGroupName, accountName });

        public CopilotUsageUserDetailItem[] GetCopilotUsageUserDetail(OrganizationO365Settings o365Settings, string period) =>
            Post<CopilotUsageUserDetailItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetCopilotUsageUserDetail"), new { o365Settings, period });

        public string GetCopilotUserCountSummary(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetCopilotUserCountSummary"), new { o365Settings, period });

        public string GetCopilotUserCountTrend(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetCopilotUserCountTrend"), new { o365Settings, period });

        public AzureCosmosDbAccountItem[] GetCosmosDbAccounts(OrganizationO365Settings o365Settings) =>
            Post<AzureCosmosDbAccountItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetCosmosDbAccounts"), new { o365Settings });

        public CustomerSnapshotReportScoresModel GetCustomerSnapshotReportData(OrganizationO365Settings o365Settings) =>
            Post<CustomerSnapshotReportScoresModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetCustomerSnapshotReportData"), new { o365Settings });

        public AzureDataCollectionEndpointItem[] GetDataCollectionEndpoints(OrganizationO365Settings o365Settings) =>
            Post<AzureDataCollectionEndpointItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDataCollectionEndpoints"), new { o365Settings });

        public Task<DataCollectionRuleModel[]> GetDataCollectionRulesAsync(OrganizationO365Settings o365Settings, string resourceGroup, string subscriptionId) =>
            PostAsync<DataCollectionRuleModel[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDataCollectionRules"), new { o365Settings, resourceGroup, subscriptionId });

        public AzureDefenderPlanItem[] GetDefenderPlans(OrganizationO365Settings o365Settings) =>
            Post<AzureDefenderPlanItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDefenderPlans"), new { o365Settings });

        public AzureDefenderSecureScore GetDefenderSecureScore(OrganizationO365Settings o365Settings) =>
            Post<AzureDefenderSecureScore>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDefenderSecureScore"), new { o365Settings });

        public AzureDefenderSecurityContactItem[] GetDefenderSecurityContacts(OrganizationO365Settings o365Settings) =>
            Post<AzureDefenderSecurityContactItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDefenderSecurityContacts"), new { o365Settings });

        public Task<IntuneConfigurationSettingDefinition[]> GetDeviceConfigurationSettingsDefinitionsAsync(OrganizationO365Settings settings) =>
            PostAsync<IntuneConfigurationSettingDefinition[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDeviceConfigurationSettingsDefinitions"), new { settings });

        public Task<DeviceUpdateRingState[]> GetDeviceUpdateRingStatesAsync(OrganizationO365Settings settings, string azureAdDeviceId) =>
            PostAsync<DeviceUpdateRingState[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDeviceUpdateRingStates"), new { settings, azureAdDeviceId });

        public DiagnosticSettingsModel[] GetDiagnosticSettings(OrganizationO365Settings o365Settings, string workspaceId) =>
            Post<DiagnosticSettingsModel[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDiagnosticSettings"), new { o365Settings, workspaceId });

        public DiagnosticSettingsModel GetDiagnosticSettingsByName(OrganizationO365Settings o365Settings, string workspaceId, string name) =>
            Post<DiagnosticSettingsModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDiagnosticSettingsByName"), new { o365Settings, workspaceId, name });

        public DirectoryRole[] GetDirectoryRoleTemplates(OrganizationO365Settings settings) =>
            Post<DirectoryRole[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDirectoryRoleTemplates"), new { settings });

        public AzureDnsRecordSetItem[] GetDnsZoneRecordSets(OrganizationO365Settings o365Settings, string resourceGroupName, string zoneName) =>
            Post<AzureDnsRecordSetItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDnsZoneRecordSets"), new { o365Settings, resourceGroupName, zoneName });

        public AzureDnsZoneItem[] GetDnsZones(OrganizationO365Settings o365Settings) =>
            Post<AzureDnsZoneItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDnsZones"), new { o365Settings });

        public string GetEmailActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEmailActivityUserDetailCsv"), new { o365Settings, period });

        public IntuneEnrollmentStatusPageAssignment[] GetEnrollmentStatusPageAssignments(OrganizationO365Settings settings, string profileId) =>
            Post<IntuneEnrollmentStatusPageAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEnrollmentStatusPageAssignments"), new { settings, profileId });

        public Task<IntuneEnrollmentStatusPageAssignment[]> GetEnrollmentStatusPageAssignmentsAsync(OrganizationO365Settings settings, string profileId) =>
            PostAsync<IntuneEnrollmentStatusPageAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEnrollmentStatusPageAssignments"), new { settings, profileId });

        public IntuneEnrollmentStatusPage[] GetEnrollmentStatusPages(OrganizationO365Settings settings) =>
            Post<IntuneEnrollmentStatusPage[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEnrollmentStatusPages"), new { settings });

        public EnterpriseStateRoaming GetEnterpriseStateRoamingModel(OrganizationO365Settings settings) =>
            Post<EnterpriseStateRoaming>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEnterpriseStateRoamingModel"), new { settings });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMember[] GetEntraGroupDirectMembers(OrganizationO365Settings settings, string groupId) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMember[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEntraGroupDirectMembers"), new { settings, groupId });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo GetEntraGroupInfo(OrganizationO365Settings settings, string groupId) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEntraGroupInfo"), new { settings, groupId });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo[] GetEntraSecurityGroupsForAccess(OrganizationO365Settings settings) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetEntraSecurityGroupsForAccess"), new { settings });

        public EntraRoleAssignment[] GetExpiredRoleAssignments(OrganizationO365Settings settings, string userPrincipalId) =>
            Post<EntraRoleAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetExpiredRoleAssignments"), new { settings, userPrincipalId });

        public DefenderApiResponse GetGraphSecurityResource(OrganizationO365Settings o365Settings, string relativePath) =>
            Post<DefenderApiResponse>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetGraphSecurityResource"), new { o365Settings, relativePath });

        public GroupAssignment GetGroupAssignmentInstance(OrganizationO365Settings settings, string groupId, string userPrincipalId) =>
            Post<GroupAssignment>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetGroupAssignmentInstance"), new { settings, groupId, userPrincipalId });

        public GroupAssignment[] GetGroupAssignmentInstances(OrganizationO365Settings settings, string groupId) =>
            Post<GroupAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetGroupAssignmentInstances"), new { settings, groupId });

        public IntuneApplePushNotificationCertificate GetIntuneApplePushNotificationCertificate(OrganizationO365Settings settings) =>
            Post<IntuneApplePushNotificationCertificate>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetIntuneApplePushNotificationCertificate"), new { settings });

        public IntuneAppleVppTokensModel GetIntuneAppleVppTokens(OrganizationO365Settings settings) =>
            Post<IntuneAppleVppTokensModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetIntuneAppleVppTokens"), new { settings });

        public Task<IntuneDevicesProfile[]> GetIntuneDevicesProfilesAsync(OrganizationO365Settings settings) =>
            PostAsync<IntuneDevicesProfile[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetIntuneDevicesProfiles"), new { settings });

        public AzureKeyVaultObjectItem[] GetKeyVaultKeysMetadata(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName) =>
            Post<AzureKeyVaultObjectItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetKeyVaultKeysMetadata"), new { o365Settings, resourceGroupName, vaultName });

        public AzureKeyVaultObjectItem[] GetKeyVaultSecretsMetadata(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName) =>
            Post<AzureKeyVaultObjectItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetKeyVaultSecretsMetadata"), new { o365Settings, resourceGroupName, vaultName });

        public AzureKeyVaultItem[] GetKeyVaults(OrganizationO365Settings o365Settings) =>
            Post<AzureKeyVaultItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetKeyVaults"), new { o365Settings });

        public LegacyAuthSignInSummaryItem[] GetLegacyAuthSignInSummary(string tenantId, int days) =>
            Post<LegacyAuthSignInSummaryItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetLegacyAuthSignInSummary"), new { tenantId, days });

        public AzureLogAnalyticsTableItem[] GetLogAnalyticsWorkspaceTables(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName) =>
            Post<AzureLogAnalyticsTableItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetLogAnalyticsWorkspaceTables"), new { o365Settings, resourceGroupName, workspaceName });

        public LoginTenantBrandings GetLoginTenantBrandingsDefault(OrganizationO365Settings settings) =>
            Post<LoginTenantBrandings>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetLoginTenantBrandingsDefault"), new { settings });

        public AzureMachineLearningWorkspaceItem[] GetMachineLearningWorkspaces(OrganizationO365Settings o365Settings) =>
            Post<AzureMachineLearningWorkspaceItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMachineLearningWorkspaces"), new { o365Settings });

        public string GetMailboxUsageDetailCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMailboxUsageDetailCsv"), new { o365Settings, period });

        public Task<ManagedDevicePrimaryUser> GetManagedDevicePrimaryUserAsync(OrganizationO365Settings settings, string managedDeviceId) =>
            PostAsync<ManagedDevicePrimaryUser>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetManagedDevicePrimaryUser"), new { settings, managedDeviceId });

        public ManagedDeviceInfo[] GetManagedDevices(OrganizationO365Settings settings) =>
            Post<ManagedDeviceInfo[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetManagedDevices"), new { settings });

        public Task<ManagedDeviceInfo[]> GetManagedDevicesAsync(OrganizationO365Settings settings) =>
            PostAsync<ManagedDeviceInfo[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetManagedDevices"), new { settings });

        public AzureManagedDiskItem[] GetManagedDisks(OrganizationO365Settings o365Settings) =>
            Post<AzureManagedDiskItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetManagedDisks"), new { o365Settings });

        public MdmApplicationModel GetMdmApplication(OrganizationO365Settings o365Settings, string appId) =>
            Post<MdmApplicationModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMdmApplication"), new { o365Settings, appId });

        public Task<List<Microsoft365Group>> GetMicrosoft365GroupsByDisplayNameAsync(OrganizationO365Settings settings, string displayName) =>
            PostAsync<List<Microsoft365Group>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMicrosoft365GroupsByDisplayName"), new { settings, displayName });

        public MicrosoftDefenderIncidents GetMicrosoftDefenderIncidents(OrganizationO365Settings o365Settings, int? startWithinLastXDays) =>
            Post<MicrosoftDefenderIncidents>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMicrosoftDefenderIncidents"), new { o365Settings, startWithinLastXDays });

        public MicrosoftDefenderIncidents GetMicrosoftDefenderResolvedIncidents(OrganizationO365Settings o365Settings) =>
            Post<MicrosoftDefenderIncidents>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMicrosoftDefenderResolvedIncidents"), new { o365Settings });

        public MicrosoftDefenderIncidents GetMicrosoftDefenderUnresolvedIncidents(OrganizationO365Settings o365Settings) =>
            Post<MicrosoftDefenderIncidents>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMicrosoftDefenderUnresolvedIncidents"), new { o365Settings });

        public MicrosoftDefenderIncidentsCountModel GetMicrosoftDefenderUnresolvedIncidentsCount(OrganizationO365Settings o365Settings) =>
            Post<MicrosoftDefenderIncidentsCountModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMicrosoftDefenderUnresolvedIncidentsCount"), new { o365Settings });

        public AzureDbFirewallRuleItem[] GetMySqlFlexibleServerFirewallRules(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName) =>
            Post<AzureDbFirewallRuleItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMySqlFlexibleServerFirewallRules"), new { o365Settings, resourceGroupName, serverName });

        public AzureMySqlServerItem[] GetMySqlFlexibleServers(OrganizationO365Settings o365Settings) =>
            Post<AzureMySqlServerItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMySqlFlexibleServers"), new { o365Settings });

        public AzureNetworkInterfaceItem[] GetNetworkInterfaces(OrganizationO365Settings o365Settings) =>
            Post<AzureNetworkInterfaceItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetNetworkInterfaces"), new { o365Settings });

        public AzureNetworkSecurityGroupItem[] GetNetworkSecurityGroups(OrganizationO365Settings o365Settings) =>
            Post<AzureNetworkSecurityGroupItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetNetworkSecurityGroups"), new { o365Settings });

        public IList<O365DomainDependencyInfo> GetO365DomainDependencies(OrganizationO365Settings settings, string domainName) =>
            Post<IList<O365DomainDependencyInfo>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetO365DomainDependencies"), new { settings, domainName });

        public string GetO365UserAzureObjectId(OrganizationO365Settings settings, string userPrincipalName) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetO365UserAzureObjectId"), new { settings, userPrincipalName });

        public OAuth2PermissionGrantReportItem[] GetOAuth2PermissionGrantsReport(OrganizationO365Settings o365Settings) =>
            Post<OAuth2PermissionGrantReportItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetOAuth2PermissionGrantsReport"), new { o365Settings });

        public OAuth2PermissionGrantsPage GetOAuth2PermissionGrantsReportPage(OrganizationO365Settings o365Settings, int pageSize, string pageToken) =>
            Post<OAuth2PermissionGrantsPage>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetOAuth2PermissionGrantsReportPage"), new { o365Settings, pageSize, pageToken });

        public string GetOffice365ActiveUserDetailCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetOffice365ActiveUserDetailCsv"), new { o365Settings, period });

        public string GetOffice365ServicesUserCountsCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetOffice365ServicesUserCountsCsv"), new { o365Settings, period });

        public string GetOneDriveActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetOneDriveActivityUserDetailCsv"), new { o365Settings, period });

        public OrganizationBranding GetOrganizationBrandingDefault(OrganizationO365Settings o365Settings) =>
            Post<OrganizationBranding>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetOrganizationBrandingDefault"), new { o365Settings });

        public O365Profile GetOrganizationDetails(Guid tenantId) =>
            Post<O365Profile>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetOrganizationDetails"), new { tenantId });

        public AzureReservationUtilizationItem[] GetPartnerReservationUtilization(OrganizationO365Settings o365Settings, string reservationOrderId, string reservationId, bool daily, DateTime from, DateTime to) =>
            Post<AzureReservationUtilizationItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPartnerReservationUtilization"), new { o365Settings, reservationOrderId, reservationId, daily, from, to });

        public AzureReservationItem[] GetPartnerReservations(OrganizationO365Settings o365Settings) =>
            Post<AzureReservationItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPartnerReservations"), new { o365Settings });

        public PasswordResetPoliciesModel GetPasswordResetPoliciesModel(OrganizationO365Settings settings) =>
            Post<PasswordResetPoliciesModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPasswordResetPoliciesModel"), new { settings });

        public AzureDbFirewallRuleItem[] GetPostgreSqlFlexibleServerFirewallRules(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName) =>
            Post<AzureDbFirewallRuleItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPostgreSqlFlexibleServerFirewallRules"), new { o365Settings, resourceGroupName, serverName });

        public AzurePostgreSqlServerItem[] GetPostgreSqlFlexibleServers(OrganizationO365Settings o365Settings) =>
            Post<AzurePostgreSqlServerItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPostgreSqlFlexibleServers"), new { o365Settings });

        public O365Profile GetProfileByTenantIdForInDirectPartner(Guid tenantId) =>
            Post<O365Profile>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetProfileByTenantIdForInDirectPartner"), new { tenantId });

        public int GetPstFolderItemsCount(string pstFileName, string folderIdFromPst) =>
            Post<int>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPstFolderItemsCount"), new { pstFileName, folderIdFromPst });

        public AzurePublicIpAddressItem[] GetPublicIpAddresses(OrganizationO365Settings o365Settings) =>
            Post<AzurePublicIpAddressItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPublicIpAddresses"), new { o365Settings });

        public AzureBackupJobItem[] GetRecoveryServicesBackupJobs(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName) =>
            Post<AzureBackupJobItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRecoveryServicesBackupJobs"), new { o365Settings, resourceGroupName, vaultName });

        public AzureRecoveryServicesVaultConfig GetRecoveryServicesVaultBackupConfig(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName) =>
            Post<AzureRecoveryServicesVaultConfig>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRecoveryServicesVaultBackupConfig"), new { o365Settings, resourceGroupName, vaultName });

        public AzureRecoveryServicesVaultItem[] GetRecoveryServicesVaults(OrganizationO365Settings o365Settings) =>
            Post<AzureRecoveryServicesVaultItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRecoveryServicesVaults"), new { o365Settings });

        public bool GetReportNamesConcealed(OrganizationO365Settings o365Settings) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetReportNamesConcealed"), new { o365Settings });

        public AzureReservationRecommendationItem[] GetReservationRecommendations(OrganizationO365Settings o365Settings, string lookBackPeriod) =>
            Post<AzureReservationRecommendationItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetReservationRecommendations"), new { o365Settings, lookBackPeriod });

        public AzureResourceLockItem[] GetResourceLocks(OrganizationO365Settings o365Settings) =>
            Post<AzureResourceLockItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetResourceLocks"), new { o365Settings });

        public EntraRoleAssignment[] GetRoleAssignmentInstances(OrganizationO365Settings settings, string userPrincipalId) =>
            Post<EntraRoleAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRoleAssignmentInstances"), new { settings, userPrincipalId });

        public EntraRoleAssignment[] GetRoleAssignmentInstancesSimple(OrganizationO365Settings settings, string userPrincipalId) =>
            Post<EntraRoleAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRoleAssignmentInstancesSimple"), new { settings, userPrincipalId });

        public EntraRoleAssignment[] GetRoleEligibilityInstances(OrganizationO365Settings settings, string userPrincipalId, bool simpleVersion) =>
            Post<EntraRoleAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRoleEligibilityInstances"), new { settings, userPrincipalId, simpleVersion });

        public SecureScoresModel GetSecureScores(OrganizationO365Settings o365Settings, int? top) =>
            Post<SecureScoresModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSecureScores"), new { o365Settings, top });

        public SecurityAlert GetSecurityAlertById(OrganizationO365Settings settings, string alertId) =>
            Post<SecurityAlert>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSecurityAlertById"), new { settings, alertId });

        public SecurityAlertsModel GetSecurityAlerts(OrganizationO365Settings settings, int? startWithinLastXDays, string vendorProvider, SecurityAlertStatus? status) =>
            Post<SecurityAlertsModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSecurityAlerts"), new { settings, startWithinLastXDays, vendorProvider, status });

        public SecurityDefaultsPolicy GetSecurityDefaultsPolicy(OrganizationO365Settings settings) =>
            Post<SecurityDefaultsPolicy>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSecurityDefaultsPolicy"), new { settings });

        public List<SentinelWatchlistItem> GetSentinelWatchListItems(OrganizationO365Settings o365Settings, GetSentinelWatchlistItemsRequest request) =>
            Post<List<SentinelWatchlistItem>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSentinelWatchListItems"), new { o365Settings, request });

        public List<SentinelWatchlist> GetSentinelWatchLists(OrganizationO365Settings o365Settings, GetSentinelWatchlistsRequest request) =>
            Post<List<SentinelWatchlist>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSentinelWatchLists"), new { o365Settings, request });

        public string GetSharePointActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSharePointActivityUserDetailCsv"), new { o365Settings, period });

        public string GetSharePointSiteUsageDetailCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSharePointSiteUsageDetailCsv"), new { o365Settings, period });

        public SharePointTenantSettingsModel GetSharePointTenantSettings(OrganizationO365Settings o365Settings) =>
            Post<SharePointTenantSettingsModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSharePointTenantSettings"), new { o365Settings });

        public AzureSqlDatabaseBackupPolicy[] GetSqlDatabaseBackupPolicies(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName) =>
            Post<AzureSqlDatabaseBackupPolicy[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSqlDatabaseBackupPolicies"), new { o365Settings, resourceGroupName, serverName });

        public AzureSqlDatabaseSecurityItem[] GetSqlDatabaseSecurity(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName) =>
            Post<AzureSqlDatabaseSecurityItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSqlDatabaseSecurity"), new { o365Settings, resourceGroupName, serverName });

        public AzureSqlServerAuditingSettings GetSqlServerAuditingSettings(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName) =>
            Post<AzureSqlServerAuditingSettings>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSqlServerAuditingSettings"), new { o365Settings, resourceGroupName, serverName });

        public AzureSqlFirewallRuleItem[] GetSqlServerFirewallRules(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName) =>
            Post<AzureSqlFirewallRuleItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSqlServerFirewallRules"), new { o365Settings, resourceGroupName, serverName });

        public AzureSqlServerItem[] GetSqlServers(OrganizationO365Settings o365Settings) =>
            Post<AzureSqlServerItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSqlServers"), new { o365Settings });

        public AzureStorageAccountsItem[] GetStorageAccounts(OrganizationO365Settings o365Settings) =>
            Post<AzureStorageAccountsItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetStorageAccounts"), new { o365Settings });

        public AzureStorageContainerItem[] GetStorageContainers(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName) =>
            Post<AzureStorageContainerItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetStorageContainers"), new { o365Settings, resourceGroupName, accountName });

        public AzureStorageDataProtection GetStorageDataProtection(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName) =>
            Post<AzureStorageDataProtection>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetStorageDataProtection"), new { o365Settings, resourceGroupName, accountName });

        public AzureStorageTierUsage GetStorageTierUsage(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName) =>
            Post<AzureStorageTierUsage>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetStorageTierUsage"), new { o365Settings, resourceGroupName, accountName });

        public SystemPreferredMfaPolicy GetSystemPreferredMfaPolicy(OrganizationO365Settings settings) =>
            Post<SystemPreferredMfaPolicy>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSystemPreferredMfaPolicy"), new { settings });

        public string GetTeamsUserActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetTeamsUserActivityUserDetailCsv"), new { o365Settings, period });

        public SignInLogsPage GetTenantSignInLogsPage(string tenantId, TenantSignInLogQuery query, int pageSize, string pageToken) =>
            Post<SignInLogsPage>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetTenantSignInLogsPage"), new { tenantId, query, pageSize, pageToken });

        public TenantSkuInfoModel GetTenantSkuInfo(OrganizationO365Settings settings) =>
            Post<TenantSkuInfoModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetTenantSkuInfo"), new { settings });

        public GroupAssignment[] GetUserGroupEligibilityInstances(OrganizationO365Settings settings, string azureObjectId) =>
            Post<GroupAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetUserGroupEligibilityInstances"), new { settings, azureObjectId });

        public UserMfaStateEnum? GetUserMfaState(OrganizationO365Settings settings, string azureObjectId) =>
            Post<UserMfaStateEnum?>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetUserMfaState"), new { settings, azureObjectId });

        public UserSettingsModel GetUserSettingsModel(OrganizationO365Settings settings) =>
            Post<UserSettingsModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetUserSettingsModel"), new { settings });

        public byte[] GetUserThumbnailPhoto(OrganizationO365Settings settings, string objectId, string userPrincipalName) =>
            Post<byte[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetUserThumbnailPhoto"), new { settings, objectId, userPrincipalName });

        public AzureVmExtensionItem[] GetVirtualMachineExtensions(OrganizationO365Settings o365Settings, string resourceGroupName, string vmName) =>
            Post<AzureVmExtensionItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetVirtualMachineExtensions"), new { o365Settings, resourceGroupName, vmName });

        public AzureVirtualMachineItem[] GetVirtualMachines(OrganizationO365Settings o365Settings) =>
            Post<AzureVirtualMachineItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetVirtualMachines"), new { o365Settings });

        public AzureVpnGatewayItem[] GetVpnGateways(OrganizationO365Settings o365Settings) =>
            Post<AzureVpnGatewayItem[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetVpnGateways"), new { o365Settings });

        public IntuneWindowsAutopilotProfileAssignment[] GetWindowsAutopilotProfileAssignments(OrganizationO365Settings settings, string windowsAutopilotProfileId) =>
            Post<IntuneWindowsAutopilotProfileAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetWindowsAutopilotProfileAssignments"), new { settings, windowsAutopilotProfileId });

        public IntuneWindowsAutopilotProfile GetWindowsAutopilotProfileById(OrganizationO365Settings settings, string profileId) =>
            Post<IntuneWindowsAutopilotProfile>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetWindowsAutopilotProfileById"), new { settings, profileId });

        public IntuneWindowsAutopilotProfile[] GetWindowsAutopilotProfiles(OrganizationO365Settings settings, bool includeAssignments) =>
            Post<IntuneWindowsAutopilotProfile[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetWindowsAutopilotProfiles"), new { settings, includeAssignments });

        public WindowsAutopilotProfilesCountModel GetWindowsAutopilotProfilesCount(OrganizationO365Settings settings) =>
            Post<WindowsAutopilotProfilesCountModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetWindowsAutopilotProfilesCount"), new { settings });

        public WindowsDefenderRecommendations GetWindowsDefenderRecommendations(OrganizationO365Settings o365Settings, WindowsDefenderRecommendationStatusEnum? status) =>
            Post<WindowsDefenderRecommendations>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetWindowsDefenderRecommendations"), new { o365Settings, status });

        public void InstallPowershellModule(string name) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("InstallPowershellModule"), new { name });

        public Task<bool> IsAzureAdDeviceExistsAsync(OrganizationO365Settings settings, string azureAdDeviceId) =>
            PostAsync<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("IsAzureAdDeviceExists"), new { settings, azureAdDeviceId });

        public bool IsPowershellModuleInstalled(string name) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("IsPowershellModuleInstalled"), new { name });

        public bool IsServicePrincipalConsented(OrganizationO365Settings settings, string appId) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("IsServicePrincipalConsented"), new { settings, appId });

        public bool IsTenantOnPremiseSyncEnabled(Guid tenantId) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("IsTenantOnPremiseSyncEnabled"), new { tenantId });

        public Task<bool> OffboardMdeDeviceAsync(OrganizationO365Settings o365Settings, string aadDeviceId) =>
            PostAsync<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("OffboardMdeDevice"), new { o365Settings, aadDeviceId });

        public void ProvisionWcdBulkEnrollmentConsent(OrganizationO365Settings settings) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("ProvisionWcdBulkEnrollmentConsent"), new { settings });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.EmailRemediationOutcome RemediateAnalyzedEmails(OrganizationO365Settings settings, TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.EmailRemediationRequest request) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.EmailRemediationOutcome>(EnviromentHelper.MicrosoftOnlineServicesRoute("RemediateAnalyzedEmails"), new { settings, request });

        public Task RemoveDataCollectionRuleAssociationAsync(OrganizationO365Settings o365Settings, string objectId, string subscriptionId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveDataCollectionRuleAssociation"), new { o365Settings, objectId, subscriptionId });

        public Task RemoveDataCollectionRuleAssociationsAsync(OrganizationO365Settings o365Settings, string resourceGroupName, string subscriptionId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveDataCollectionRuleAssociations"), new { o365Settings, resourceGroupName, subscriptionId });

        public Task RemoveDataCollectionRuleAsync(OrganizationO365Settings o365Settings, string ruleName, string resourceGroupName, string subscriptionId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveDataCollectionRule"), new { o365Settings, ruleName, resourceGroupName, subscriptionId });

        public Task<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange> RemoveEntraGroupMemberAsync(OrganizationO365Settings settings, string groupId, string memberId) =>
            PostAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange>(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveEntraGroupMember"), new { settings, groupId, memberId });

        public void RemoveGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveGroupAssignment"), new { settings, userPrincipalId, groupId });

        public void RemoveGroupEligibility(OrganizationO365Settings settings, string userPrincipalId, string groupId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveGroupEligibility"), new { settings, userPrincipalId, groupId });

        public Task RemoveIntuneDevicesProfileAssignmentAsync(OrganizationO365Settings settings, string profileName, string groupName) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveIntuneDevicesProfileAssignment"), new { settings, profileName, groupName });

        public void RemoveRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveRoleAssignment"), new { settings, userPrincipalId, roleDefinitionId });

        public void RemoveRoleEligibility(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveRoleEligibility"), new { settings, userPrincipalId, roleDefinitionId });

        public Task RenameGroupByIdAsync(OrganizationO365Settings settings, string groupId, string newGroupName) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("RenameGroupById"), new { settings, groupId, newGroupName });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery.PstSearchChunkResult SearchPstArchiveChunk(FileNameContainer sourcePstPath, FileNameContainer resultPstPath, FileNameContainer checkpointFilePath, TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery.PstSearchFilters filters, int timeBudgetSeconds) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery.PstSearchChunkResult>(EnviromentHelper.MicrosoftOnlineServicesRoute("SearchPstArchiveChunk"), new { sourcePstPath, resultPstPath, checkpointFilePath, filters, timeBudgetSeconds });

        public void SetDeviceRegistrationQuota(OrganizationO365Settings settings, int quota) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("SetDeviceRegistrationQuota"), new { settings, quota });

        public Task<DeviceGroupOperationResult> SetGroupDevicesAsync(OrganizationO365Settings settings, string groupName, string[] devicesIds) =>
            PostAsync<DeviceGroupOperationResult>(EnviromentHelper.MicrosoftOnlineServicesRoute("SetGroupDevices"), new { settings, groupName, devicesIds });

        public Task SetIntuneDevicesProfileAsync(OrganizationO365Settings settings, IntuneDevicesProfile profile) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("SetIntuneDevicesProfile"), new { settings, profile });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission.EmailThreatSubmissionOutcome SubmitEmailThreat(OrganizationO365Settings settings, TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission.EmailThreatSubmissionRequest request) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission.EmailThreatSubmissionOutcome>(EnviromentHelper.MicrosoftOnlineServicesRoute("SubmitEmailThreat"), new { settings, request });

        public void SyncUserOffice(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string office) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("SyncUserOffice"), new { o365Settings = settings, userPrincipalName, azureObjectId, office });

        public void UpdateAuthorizationPolicyUserConsent(OrganizationO365Settings settings, AuthorizationPolicyUserConsent userConsent) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateAuthorizationPolicyUserConsent"), new { settings, userConsent });

        public Task<string> UpdateDataCollectionRuleAsync(OrganizationO365Settings o365Settings, UpdateDataCollectionRuleRequest request, string subscriptionId) =>
            PostAsync<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateDataCollectionRule"), new { o365Settings, request, subscriptionId });

        public bool UpdateDirectoriesProperties(OrganizationO365Settings settings, DirectoriesPropertiesUpdateModel updateModel) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateDirectoriesProperties"), new { settings, updateModel });

        public IntuneEnrollmentStatusPage UpdateEnrollmentStatusPage(OrganizationO365Settings settings, IntuneEnrollmentStatusPage profile) =>
            Post<IntuneEnrollmentStatusPage>(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateEnrollmentStatusPage"), new { settings, profile });

        public void UpdateGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateGroupAssignment"), new { settings, userPrincipalId, groupId, justification, startDateTime, endDateTime });

        public void UpdateGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, int durationInMinutes) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateGroupAssignment"), new { settings, userPrincipalId, groupId, justification, durationInMinutes });

        public void UpdateMicrosoftDefenderIncidentStatus(OrganizationO365Settings o365Settings, long incidentId, MicrosoftDefenderIncidentStatusEnum status) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateMicrosoftDefenderIncidentStatus"), new { o365Settings, incidentId, status });

        public bool UpdatePasswordResetPolicy(OrganizationO365Settings settings, PasswordResetPoliciesUpdateModel updateModel) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdatePasswordResetPolicy"), new { settings, updateModel });

        public ResultObject UpdateProfileForIndirectPartner(Guid tenantId, O365Profile profile) =>
            Post<ResultObject>(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateProfileForIndirectPartner"), new { tenantId, profile });

        public void UpdateRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateRoleAssignment"), new { settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime });

        public void UpdateRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, int durationInMinutes) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateRoleAssignment"), new { settings, userPrincipalId, roleDefinitionId, justification, durationInMinutes });

        public void UpdateSecurityAlertStatus(OrganizationO365Settings settings, SecurityAlertUpdateStatusModel securityAlertUpdateStatusModel) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateSecurityAlertStatus"), new { settings, securityAlertUpdateStatusModel });

        public void UpdateSecurityDefaultsPolicy(OrganizationO365Settings settings, SecurityDefaultsPolicy policy) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateSecurityDefaultsPolicy"), new { settings, policy });

        public void UpdateSystemPreferredMfaPolicy(OrganizationO365Settings settings, SystemPreferredMfaPolicy policy) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateSystemPreferredMfaPolicy"), new { settings, policy });

        public Task UpdateUserMfaState(OrganizationO365Settings settings, string azureObjectId, UserMfaStateEnum mfaState) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateUserMfaState"), new { settings, azureObjectId, mfaState });

        public void UpdateUserThumbnailPhoto(OrganizationO365Settings settings, string objectId, string userPrincipalName, byte[] photo) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateUserThumbnailPhoto"), new { settings, objectId, userPrincipalName, photo });

        public void WriteLocalFileChunk(FileNameContainer path, byte[] data, bool append) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("WriteLocalFileChunk"), new { path, data, append });
    }
}
