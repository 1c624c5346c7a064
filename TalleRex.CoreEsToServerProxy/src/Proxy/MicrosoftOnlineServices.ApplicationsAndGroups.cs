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
    /// <summary>
    /// IMicrosoftOnlineServices calls that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController makes: each posts its arguments
    /// under the provider method's parameter names to the server agent's MicrosoftOnlineServices/<method> route and throws
    /// when the agent reports failure, as the sibling proxy calls do.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public void AddApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials, TenantAppPermissionsScope permissionsScope) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AddApplicationApiPermissions"), new { tenantId, tenantAppCredentials, permissionsScope });

        public void AddApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials, TenantAppPermissionsScope permissionsScope, string tenantAdminRefreshToken) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AddApplicationApiPermissions"), new { tenantId, tenantAppCredentials, permissionsScope, tenantAdminRefreshToken });

        public Task<AutopilotImportedDevice> AddAutopilotImportedDeviceAsync(OrganizationO365Settings settings, AutopilotImportedDevice device) =>
            PostAsync<AutopilotImportedDevice>(EnviromentHelper.MicrosoftOnlineServicesRoute("AddAutopilotImportedDevice"), new { settings, device });

        public Task AddDeviceToGroupAsync(OrganizationO365Settings settings, string groupName, string deviceId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("AddDeviceToGroup"), new { settings, groupName, deviceId });

        public void AddUserToMicrosoft365Group(OrganizationO365Settings settings, string groupId, string userPrincipalName) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AddUserToMicrosoft365Group"), new { settings, groupId, userPrincipalName });

        public void AddUserToO365GroupMember(OrganizationO365Settings settings, string groupName, ExchangeAccount member) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AddUserToO365GroupMember"), new { settings, groupName, member });

        public Task AssignIntuneComplianceProfileAsync(OrganizationO365Settings settings, string profileName, string groupName) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("AssignIntuneComplianceProfile"), new { settings, profileName, groupName });

        public void AssignRolesForTenantApplication(Guid tenantId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AssignRolesForTenantApplication"), new { tenantId });

        public void AssignRolesForTenantApplicationOnBehalfOfTenantAdmin(Guid tenantId, string tenantAdminRefreshToken) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("AssignRolesForTenantApplicationOnBehalfOfTenantAdmin"), new { tenantId, tenantAdminRefreshToken });

        public Task AssignWindowsUpdateRingAsync(OrganizationO365Settings settings, string ringId, string groupId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("AssignWindowsUpdateRing"), new { settings, ringId, groupId });

        public bool CheckApplicationExists(String tenantId, TenantAppCredentials tenantAppCredentials) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("CheckApplicationExists"), new { tenantId, tenantAppCredentials });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelComplianceStatus CheckSensitivityLabelCompliance(OrganizationO365Settings settings, string[] expectedLabelNames) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelComplianceStatus>(EnviromentHelper.MicrosoftOnlineServicesRoute("CheckSensitivityLabelCompliance"), new { settings, expectedLabelNames });

        public AccessAssignment CreateAccessAssignment(string adminRelationshipId, AccessAssignment accessAssignment) =>
            Post<AccessAssignment>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateAccessAssignment"), new { adminRelationshipId, accessAssignment });

        public DelegatedAdminRelationship CreateDelegatedAdminRelationship(DelegatedAdminRelationship delegatedAdminRelationship) =>
            Post<DelegatedAdminRelationship>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateDelegatedAdminRelationship"), new { delegatedAdminRelationship });

        public void CreateDelegatedAdminRelationshipRequest(string adminRelationshipId, AdminRelationshipRequestAction action) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateDelegatedAdminRelationshipRequest"), new { adminRelationshipId, action });

        public string CreateMicrosoft365Group(OrganizationO365Settings settings, string displayName, string description, string mailNickName, string[] ownersUserPrincipalNames) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateMicrosoft365Group"), new { settings, displayName, description, mailNickName, ownersUserPrincipalNames });

        public string CreateO365SecurityGroupIfNotExists(OrganizationO365Settings settings, string displayName, string description, string mailNickName) =>
            Post<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateO365SecurityGroupIfNotExists"), new { settings, displayName, description, mailNickName });

        public TenantAppCredentials CreateOrUpdateApplication(String tenantId, TenantAppCredentials tenantAppCredentials, string[] webRedirectUris) =>
            Post<TenantAppCredentials>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateOrUpdateApplication"), new { tenantId, tenantAppCredentials, webRedirectUris });

        public TenantAppCredentials CreateOrUpdateApplicationByAdminCredentials(string tenantId, TenantAppCredentials tenantAppCredentials, string tenantAdminRefreshToken, string[] webRedirectUris) =>
            Post<TenantAppCredentials>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateOrUpdateApplicationByAdminCredentials"), new { tenantId, tenantAppCredentials, tenantAdminRefreshToken, webRedirectUris });

        public TeamsPresenceAppInfo CreateTeamsPresenceApp(string tenantId, string displayName) =>
            Post<TeamsPresenceAppInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateTeamsPresenceApp"), new { tenantId, displayName });

        public void DeleteAccessAssignments(string adminRelationshipId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteAccessAssignments"), new { adminRelationshipId });

        public void DeleteDelegatedAdminRelationship(DelegatedAdminRelationship delegatedAdminRelationship) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteDelegatedAdminRelationship"), new { delegatedAdminRelationship });

        public Task DeleteIntuneComplianceProfileAsync(OrganizationO365Settings settings, string profileName) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteIntuneComplianceProfile"), new { settings, profileName });

        public void DeleteMicrosoft365Group(OrganizationO365Settings settings, string groupId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteMicrosoft365Group"), new { settings, groupId });

        public void DeleteRolesForTenantApplication(Guid tenantId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteRolesForTenantApplication"), new { tenantId });

        public void DeleteRolesForTenantApplication(Guid tenantId, string tenantAdminRefreshToken) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteRolesForTenantApplication"), new { tenantId, tenantAdminRefreshToken });

        public void DeleteTeamsPresenceAppPasswords(string tenantId, string clientId, string[] keyIds) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DeleteTeamsPresenceAppPasswords"), new { tenantId, clientId, keyIds });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelDeploymentResult DeployDefaultSensitivityLabels(OrganizationO365Settings settings, string tenantDomain, TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelDefinition[] labels, string policyName) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelDeploymentResult>(EnviromentHelper.MicrosoftOnlineServicesRoute("DeployDefaultSensitivityLabels"), new { settings, tenantDomain, labels, policyName });

        public void DismissRiskyUsers(OrganizationO365Settings settings, string[] userIds) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("DismissRiskyUsers"), new { settings, userIds });

        public Task<BprtTokenResult> GenerateBprtTokenAsync(OrganizationO365Settings o365Settings, string authCode, string redirectUri, int expirationDays) =>
            PostAsync<BprtTokenResult>(EnviromentHelper.MicrosoftOnlineServicesRoute("GenerateBprtToken"), new { o365Settings, authCode, redirectUri, expirationDays });

        public AccessAssignment[] GetAccessAssignments(string adminRelationshipId) =>
            Post<AccessAssignment[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAccessAssignments"), new { adminRelationshipId });

        public List<Microsoft365Group> GetAllMicrosoft365Groups(OrganizationO365Settings settings) =>
            Post<List<Microsoft365Group>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAllMicrosoft365Groups"), new { settings });

        public TenantAppPermissionsScope GetApiPermissionsScope(string tenantId, TenantAppCredentials tenantAppCredentials) =>
            Post<TenantAppPermissionsScope>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetApiPermissionsScope"), new { tenantId, tenantAppCredentials });

        public TenantAppPermissionsScope GetApiPermissionsScope(string tenantId, TenantAppCredentials tenantAppCredentials, string tenantAdminRefreshToken) =>
            Post<TenantAppPermissionsScope>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetApiPermissionsScope"), new { tenantId, tenantAppCredentials, tenantAdminRefreshToken });

        public Task<AutopilotImportedDevice> GetAutopilotImportedDeviceAsync(OrganizationO365Settings settings, string id) =>
            PostAsync<AutopilotImportedDevice>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAutopilotImportedDevice"), new { settings, id });

        public Task<DefenderDevicePackageCollection> GetDefenderDevicePackagesAsync(OrganizationO365Settings o365Settings) =>
            PostAsync<DefenderDevicePackageCollection>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDefenderDevicePackages"), new { o365Settings });

        public Task<ExternalLogResult<WindowsDefenderVulnerability[]>> GetDefenderRecommendationVulnerabilitiesAsync(OrganizationO365Settings o365Settings, string recomendationId) =>
            PostAsync<ExternalLogResult<WindowsDefenderVulnerability[]>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDefenderRecommendationVulnerabilities"), new { o365Settings, recomendationId });

        public DelegatedAdminRelationship[] GetDelegatedAdminRelationships() =>
            Post<DelegatedAdminRelationship[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDelegatedAdminRelationships"), new { });

        public DelegatedAdminRelationship[] GetDelegatedAdminRelationships(string tenantId) =>
            Post<DelegatedAdminRelationship[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDelegatedAdminRelationships"), new { tenantId });

        public DirectoryRole[] GetDirectoryRoles() =>
            Post<DirectoryRole[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetDirectoryRoles"), new { });

        public ServiceHealth[] GetHealthOverviews(OrganizationO365Settings settings) =>
            Post<ServiceHealth[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetHealthOverviews"), new { settings });

        public Microsoft365Group GetMicrosoft365Group(OrganizationO365Settings settings, string groupId) =>
            Post<Microsoft365Group>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetMicrosoft365Group"), new { settings, groupId });

        public Task<List<O365OneDriveInfo>> GetO365OneDrivesInfoAsync(OrganizationO365Settings o365Settings, string[] usersPrincipalNames) =>
            PostAsync<List<O365OneDriveInfo>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetO365OneDrivesInfo"), new { o365Settings, usersPrincipalNames });

        public OrganizationSecurityGroup[] GetPartnerSecurityGroups() =>
            Post<OrganizationSecurityGroup[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetPartnerSecurityGroups"), new { });

        public RiskyUsersModel GetRiskyUsers(OrganizationO365Settings settings, string[] userIds) =>
            Post<RiskyUsersModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRiskyUsers"), new { settings, userIds });

        public SiteUser[] GetSiteCollectionAdmins(OrganizationO365Settings settings, string userPrincipalName) =>
            Post<SiteUser[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetSiteCollectionAdmins"), new { settings, userPrincipalName });

        public TeamsPresenceAppInfo GetTeamsPresenceApp(string tenantId, string clientId) =>
            Post<TeamsPresenceAppInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetTeamsPresenceApp"), new { tenantId, clientId });

        public string[] GetTenantApplicationGrantedGraphRoles(string tenantId, TenantAppCredentials tenantAppCredentials) =>
            Post<string[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetTenantApplicationGrantedGraphRoles"), new { tenantId, tenantAppCredentials });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.TenantSensitivityLabel[] GetTenantSensitivityLabels(OrganizationO365Settings settings) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.TenantSensitivityLabel[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetTenantSensitivityLabels"), new { settings });

        public List<O365LicenseServicePlan> GetUserO365ServicePlansByPartnerAPI(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuId) =>
            Post<List<O365LicenseServicePlan>>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetUserO365ServicePlansByPartnerAPI"), new { userPrincipalName, azureObjectId, settings, skuId });

        public UserAccountEnabled[] GetUsersAccountEnabled(OrganizationO365Settings settings, string[] userIds) =>
            Post<UserAccountEnabled[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetUsersAccountEnabled"), new { settings, userIds });

        public Task<bool> IsDeviceAutopilotRegisteredAsync(OrganizationO365Settings settings, string azureAdDeviceId) =>
            PostAsync<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("IsDeviceAutopilotRegistered"), new { settings, azureAdDeviceId });

        public bool IsExchangeOnlinePrincipalExists(string tenantId, string tenantAppId) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("IsExchangeOnlinePrincipalExists"), new { tenantId, tenantAppId });

        public bool IsUserOnPremiseSyncEnabled(OrganizationO365Settings o365Settings, string userIdentity) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("IsUserOnPremiseSyncEnabled"), new { o365Settings, userIdentity });

        public TenantAppCredentials RegenerateApplicationCredentials(string tenantId, TenantAppCredentials tenantAppCredentials) =>
            Post<TenantAppCredentials>(EnviromentHelper.MicrosoftOnlineServicesRoute("RegenerateApplicationCredentials"), new { tenantId, tenantAppCredentials });

        public bool RemoveApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveApplicationApiPermissions"), new { tenantId, tenantAppCredentials });

        public bool RemoveApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials, string tenantAdminRefreshToken) =>
            Post<bool>(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveApplicationApiPermissions"), new { tenantId, tenantAppCredentials, tenantAdminRefreshToken });

        public Task RemoveDeviceFromGroupAsync(OrganizationO365Settings settings, string groupName, string deviceId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveDeviceFromGroup"), new { settings, groupName, deviceId });

        public Task RemoveIntuneComplianceProfileAssignmentAsync(OrganizationO365Settings settings, string profileName, string groupName) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveIntuneComplianceProfileAssignment"), new { settings, profileName, groupName });

        public void RemoveMemberFromO365Group(OrganizationO365Settings settings, string groupName, ExchangeAccount member) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveMemberFromO365Group"), new { settings, groupName, member });

        public void RemoveOneDriveOwner(OrganizationO365Settings o365Settings, string userPrincipalName, string ownerPrincipalName) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveOneDriveOwner"), new { o365Settings, userPrincipalName, ownerPrincipalName });

        public TeamsPresenceAppInfo RotateTeamsPresenceAppSecret(string tenantId, string clientId) =>
            Post<TeamsPresenceAppInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("RotateTeamsPresenceAppSecret"), new { tenantId, clientId });

        public Task SetIntuneComplianceProfileAsync(OrganizationO365Settings settings, IntuneComplianceProfile profile) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("SetIntuneComplianceProfile"), new { settings, profile });

        public Task SetManagedDevicePrimaryUserAsync(OrganizationO365Settings settings, string managedDeviceId, string azureObjectId) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("SetManagedDevicePrimaryUser"), new { settings, managedDeviceId, azureObjectId });

        public void SetO365GroupUsers(OrganizationO365Settings settings, string groupNameOrId, IEnumerable<ExchangeAccount> members, bool throwOnNotFoundUser) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("SetO365GroupUsers"), new { settings, groupNameOrId, members, throwOnNotFoundUser });

        public Task SetO365GroupUsersAsync(OrganizationO365Settings settings, string groupNameOrId, IEnumerable<ExchangeAccount> members, bool throwOnNotFoundUser) =>
            PostAsync(EnviromentHelper.MicrosoftOnlineServicesRoute("SetO365GroupUsersAsync"), new { settings, groupNameOrId, members, throwOnNotFoundUser });

        public void SetOneDriveNewOwner(OrganizationO365Settings o365Settings, string userPrincipalName, string newOwnerPrincipalName) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("SetOneDriveNewOwner"), new { o365Settings, userPrincipalName, newOwnerPrincipalName });

        public Task<string> SetWindowsUpdateRingAsync(OrganizationO365Settings settings, WindowsUpdateRing ring) =>
            PostAsync<string>(EnviromentHelper.MicrosoftOnlineServicesRoute("SetWindowsUpdateRing"), new { settings, ring });

        public TenantAppCredentials UpdateApplicationByTenantAppCredentials(String tenantId, TenantAppCredentials tenantAppCredentials, string[] webRedirectUris) =>
            Post<TenantAppCredentials>(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateApplicationByTenantAppCredentials"), new { tenantId, tenantAppCredentials, webRedirectUris });

        public void UpdateMicrosoft365Group(OrganizationO365Settings settings, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateMicrosoft365Group"), new { settings, groupId, displayName, mailNickname, description, ownersUserPrincipalNames });

        public TeamsPresenceAppInfo ValidateTeamsPresenceApp(string tenantId, string clientId, string clientSecret) =>
            Post<TeamsPresenceAppInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("ValidateTeamsPresenceApp"), new { tenantId, clientId, clientSecret });

        // Calls TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController makes under names the contract does not hold.
        // GetRiskyUsers(settings): every risky user of the tenant (the contract's form with no user ids).
        public List<RiskyUserModel> GetRiskyUsers(OrganizationO365Settings settings) =>
            GetRiskyUsers(settings, null)?.RiskyUsers;

        // The contract's SyncUserAttributesFromOrgUser(orgUser, adUser, ...), called synchronously (parts .8 and .47).
        public void SyncUserAttributesFromOrgUser(OrganizationUser orgUser, OrganizationUser adUser, string userPrincipalName,
            string azureObjectId, string managerPrincipalName, string managerAzureObjectId,
            OrganizationO365Settings settings, bool syncImmutableId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("SyncUserAttributesFromOrgUser"),
                new { orgUser, adUser, userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId, o365Settings = settings, syncImmutableId });

        public AutopilotImportedDevice[] GetAutopilotImportedDevices(OrganizationO365Settings settings) =>
            Post<AutopilotImportedDevice[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAutopilotImportedDevices"), new { settings });

        // The Identity Protection reads the controller's risk lookups (IMicrosoftOnlineServiceUtils) make.
        public RiskDetectionsModel GetRiskDetections(OrganizationO365Settings settings, int? startWithinLastXDays, string[] userIds, string[] riskDetails, string[] riskEventTypes, string[] riskLevels, string[] riskStates) =>
            Post<RiskDetectionsModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRiskDetections"), new { settings, startWithinLastXDays, userIds, riskDetails, riskEventTypes, riskLevels, riskStates });

        public RiskySignInsModel GetRiskySignIns(OrganizationO365Settings settings, int? startWithinLastXDays, RiskySignInRiskState[] riskStates, string[] userIds) =>
            Post<RiskySignInsModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRiskySignIns"), new { settings, startWithinLastXDays, riskStates, userIds });

        public Task<RiskySignIn> GetRiskySignIn(string id, string tenantId) =>
            PostAsync<RiskySignIn>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRiskySignIn"), new { id, tenantId });

        public Task<RiskDetection> GetRiskyDetection(string id, string tenantId) =>
            PostAsync<RiskDetection>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRiskyDetection"), new { id, tenantId });

        public RiskyUserModel GetRiskyUser(string id, string tenantId) =>
            Post<RiskyUserModel>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetRiskyUser"), new { id, tenantId });

        // RemoveOneDriveSharedLinks is the contract's RemoveOneDriveSharedLinksAsync, called synchronously.

        public void RemoveOneDriveSharedLinks(OrganizationO365Settings o365Settings, string userPrincipalName) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("RemoveOneDriveSharedLinksAsync"), new { o365Settings, userPrincipalName });

        // No contract member and no server-agent route exists for these (software subscription state,
        // Teams Direct Routing): they post under the controller's names and parameter names, so they fail
        // with the agent's error until an agent answers them (as the Teams plan calls of MicrosoftOnlineServices.Teams.cs do).
        public void UpdateSoftwareSubscriptionStatus(OrganizationO365Settings settings, Guid subscriptionId, SubscriptionStateAction subscriptionAction) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("UpdateSoftwareSubscriptionStatus"), new { settings, subscriptionId, subscriptionAction });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsTenantVoicePolicySnapshot GetTeamsTenantVoicePolicySnapshot(string tenantId) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsTenantVoicePolicySnapshot>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetTeamsTenantVoicePolicySnapshot"), new { tenantId });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsPstnGatewayInfo CreateTeamsPstnGateway(string tenantId, string sbcDomain) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsPstnGatewayInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateTeamsPstnGateway"), new { tenantId, sbcDomain });

        public void EnsureTeamsPstnUsageUnrestricted(string tenantId) =>
            Post(EnviromentHelper.MicrosoftOnlineServicesRoute("EnsureTeamsPstnUsageUnrestricted"), new { tenantId });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsOnlineVoiceRouteInfo CreateTeamsVoiceRoute(string tenantId, string identity, string sbcDomain, int minDigits) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsOnlineVoiceRouteInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateTeamsVoiceRoute"), new { tenantId, identity, sbcDomain, minDigits });

        public TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsOnlineVoiceRoutingPolicyInfo CreateTeamsVoiceRoutingPolicy(string tenantId, string identity) =>
            Post<TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsOnlineVoiceRoutingPolicyInfo>(EnviromentHelper.MicrosoftOnlineServicesRoute("CreateTeamsVoiceRoutingPolicy"), new { tenantId, identity });
    }
}
