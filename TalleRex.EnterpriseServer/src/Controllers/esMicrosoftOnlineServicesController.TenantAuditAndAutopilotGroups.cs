/*
 * Exposes tenant-level Microsoft cloud operations as POST actions, covering audit log queries, AI
 * and machine learning resources, SharePoint, Key Vault, App Service and Azure resource
 * inventories, Log Analytics workspaces, data collection rules, MFA policy, snapshot scores,
 * software quotas, and Windows Autopilot and device group operations. Each action's attributes
 * name the permission and access level a caller needs, and mark which parameters identify an
 * organization item, package or device. Each body forwards the same arguments to one of three
 * controllers held by the class, mostly _microsoftOnlineServicesController. Apart from one array
 * conversion, no action validates, transforms or caches anything, so handling of empty, null or
 * unknown ids rests with the backing controllers.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.DataBase;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using System.Threading.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Base.MvcWebApi.Attributes;

namespace TalleRex.EnterpriseServer.Controllers;

public partial class esMicrosoftOnlineServicesController : ControllerBase
{
    /// <summary>
    /// Reports the state of an audit log query by its queryId. The two record actions below take
    /// the same id, so a query's status and its results are read through one shared key. Like every
    /// action up to the paged resource listing, it is gated by Read on Entra view.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AuditLogQuery GetTenantAuditLogQueryStatus(
        [OrgItemId] int itemId,
        string queryId)
    {
        return _microsoftOnlineServicesController.GetTenantAuditLogQueryStatus(itemId, queryId);
    }

    /// <summary>
    /// Returns all records of the query in one array, while the next action splits them into pages;
    /// both forward queryId untouched.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AuditLogRecord[] GetTenantAuditLogQueryRecords(
        [OrgItemId] int itemId,
        string queryId)
    {
        return _microsoftOnlineServicesController.GetTenantAuditLogQueryRecords(itemId, queryId);
    }

    /// <summary>
    /// Pages by a string token rather than the numeric index that GetTenantAzureResourcesPage uses.
    /// pageSize and pageToken reach the backing controller unchanged, so any handling of zero,
    /// negative or null values happens there.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AuditLogRecordsPage GetTenantAuditLogQueryRecordsPage(
        [OrgItemId] int itemId,
        string queryId,
        int pageSize,
        string pageToken)
    {
        return _microsoftOnlineServicesController.GetTenantAuditLogQueryRecordsPage(itemId, queryId, pageSize, pageToken);
    }

    /// <summary>
    /// The deployments action below is addressed by a resource group and an account name, so this
    /// listing is the first step of a two-level lookup.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureCognitiveServicesAccountItem[] GetTenantCognitiveServicesAccounts([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetTenantCognitiveServicesAccounts(itemId);
    }

    /// <summary>
    /// Deployments are scoped to one account, named by resource group and account name, and both
    /// strings pass through as given.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureCognitiveServicesDeploymentItem[] GetTenantCognitiveServicesDeployments(
        [OrgItemId] int itemId,
        string resourceGroupName,
        string accountName)
    {
        return _microsoftOnlineServicesController.GetTenantCognitiveServicesDeployments(itemId, resourceGroupName, accountName);
    }

    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureMachineLearningWorkspaceItem[] GetTenantMachineLearningWorkspaces(
        [OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetTenantMachineLearningWorkspaces(itemId);
    }

    /// <summary>
    /// Returns the usage detail as a raw string rather than a model, and period goes through
    /// unchecked, so its accepted values are set by the backing controller.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public string GetTenantSharePointSiteUsageDetail(
        [OrgItemId] int itemId,
        string period)
    {
        return _microsoftOnlineServicesController.GetTenantSharePointSiteUsageDetail(itemId, period);
    }

    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public SharePointTenantSettingsModel GetTenantSharePointTenantSettings([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetTenantSharePointTenantSettings(itemId);
    }

    /// <summary>
    /// This vault listing and the two metadata actions below form a drill-down, in which secrets
    /// and keys are addressed by resource group and vault name.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureKeyVaultItem[] GetTenantKeyVaults([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetTenantKeyVaults(itemId);
    }

    /// <summary>
    /// Secrets and keys share the AzureKeyVaultObjectItem result type and the same three arguments;
    /// the two actions differ only in the backing method they call.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureKeyVaultObjectItem[] GetTenantKeyVaultSecretsMetadata(
        [OrgItemId] int itemId,
        string resourceGroupName,
        string vaultName)
    {
        return _microsoftOnlineServicesController.GetTenantKeyVaultSecretsMetadata(itemId, resourceGroupName, vaultName);
    }

    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureKeyVaultObjectItem[] GetTenantKeyVaultKeysMetadata(
        [OrgItemId] int itemId,
        string resourceGroupName,
        string vaultName)
    {
        return _microsoftOnlineServicesController.GetTenantKeyVaultKeysMetadata(itemId, resourceGroupName, vaultName);
    }

    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureAppServiceCertificateItem[] GetTenantAppServiceCertificates([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetTenantAppServiceCertificates(itemId);
    }

    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureAppServiceItem[] GetTenantAppServices([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetTenantAppServices(itemId);
    }

    /// <summary>
    /// Backups are addressed by resource group and site name, the same pair pattern as the vault
    /// and cognitive services drill-downs.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureAppServiceBackupItem[] GetTenantAppServiceBackups(
        [OrgItemId] int itemId,
        string resourceGroupName,
        string siteName)
    {
        return _microsoftOnlineServicesController.GetTenantAppServiceBackups(itemId, resourceGroupName, siteName);
    }

    /// <summary>
    /// Whole-list counterpart of the paged action below, under the same Entra view permission.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureResource[] GetTenantAzureResources([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetTenantAzureResources(itemId);
    }

    /// <summary>
    /// Pages by pageSize and a numeric pageIndex; whether the index starts at zero or one is
    /// decided by the backing controller.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraView, RoleAccessType.Read)]
    [AiExposed]
    public AzureResourcesPage GetTenantAzureResourcesPage(
        [OrgItemId] int itemId,
        int pageSize,
        int pageIndex)
    {
        return _microsoftOnlineServicesController.GetTenantAzureResourcesPage(itemId, pageSize, pageIndex);
    }


    /// <summary>
    /// Gated by Sentinel view rather than Entra view. It names its organization item itemId, while
    /// the subscription-scoped variant below names it orgItemId.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftSentinelView, RoleAccessType.Read)]
    [AiExposed]
    public AzureOMSWorkspace[] GetAzureWorkspacesSimplify(
        [OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetAzureWorkspacesSimplify(itemId);
    }

    /// <summary>
    /// Calls the same backing method name as the action above with an extra subscription argument,
    /// then copies the result into an array with LINQ's ToArray. It is the only result in this
    /// class converted before it is returned. The parameter binds under the spelling subcriptionId.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftAzureSubscriptions, RoleAccessType.Read)]
    [AiExposed]
    public AzureOMSWorkspace[] GetAzureWorkspacesBySubscriptionSimplify(
        [OrgItemId] int orgItemId,
        string subcriptionId)
    {
        return _microsoftOnlineServicesController.GetAzureWorkspacesSimplify(orgItemId, subcriptionId).ToArray();
    }


    /// <summary>
    /// Always passes false as the second argument, so callers of this action cannot set that flag.
    /// It reads under Sentinel view, and the update below needs Write on the same permission.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftSentinelView, RoleAccessType.Read)]
    [AiExposed]
    public SystemPreferredMfaPolicy GetSystemPreferredMfaPolicy(
        [OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetSystemPreferredMfaPolicy(itemId, false);
    }

    /// <summary>
    /// Forwards the policy object as received and returns nothing; like every changing action here,
    /// it carries no AiExposed marker.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftSentinelView, RoleAccessType.Write)]
    public void UpdateSystemPreferredMfaPolicy(
        [OrgItemId] int itemId,
        SystemPreferredMfaPolicy policy)
    {
        _microsoftOnlineServicesController.UpdateSystemPreferredMfaPolicy(itemId, policy);
    }

    /// <summary>
    /// Looks a rule up by an integer workspaceId, whereas the update, removal and listing actions
    /// below identify the workspace by the string azureWorkspaceId.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftAzureSubscriptions, RoleAccessType.Read)]
    [AiExposed]
    public DataCollectionRuleModel GetDataCollectionRule(
        [OrgItemId] int orgItemId,
        int workspaceId)
    {
        return _microsoftOnlineServicesController.GetDataCollectionRule(orgItemId, workspaceId);
    }

    /// <summary>
    /// Needs Write, while removing a rule below needs Full. The rule model comes first in the
    /// signature and is forwarded in the same argument order.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftAzureSubscriptions, RoleAccessType.Write)]
    public async Task UpdateDataCollectionRule(
        DataCollectionRuleModel dataCollectionRule,
        string azureWorkspaceId,
        [OrgItemId] int orgItemId,
        string subscriptionId)
    {
        await _microsoftOnlineServicesController.UpdateDataCollectionRule(dataCollectionRule, azureWorkspaceId, orgItemId, subscriptionId);
    }


    /// <summary>
    /// Removes a rule by name, scoped by workspace, organization item and subscription; it is the
    /// only action in this class that asks for Full access.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftAzureSubscriptions, RoleAccessType.Full)]
    public async Task RemoveDataCollectionRule(
        string ruleName,
        string azureWorkspaceId,
        [OrgItemId] int orgItemId,
        string subscriptionId)
    {
        await _microsoftOnlineServicesController.RemoveDataCollectionRule(ruleName, azureWorkspaceId, orgItemId, subscriptionId);
    }

    /// <summary>
    /// Listing is awaited asynchronously, unlike GetDataCollectionRule above, which returns
    /// synchronously.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftAzureSubscriptions, RoleAccessType.Read)]
    [AiExposed]
    public async Task<DataCollectionRuleModel[]> GetDataCollectionRules(
        [OrgItemId] int orgItemId,
        string azureWorkspaceId,
        string subscriptionId)
    {
        return await _microsoftOnlineServicesController.GetDataCollectionRules(orgItemId, azureWorkspaceId, subscriptionId);
    }

    /// <summary>
    /// Associates a data collection rule for the device and is gated by Write on subscriptions,
    /// the same level that removing an association needs.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftAzureSubscriptions, RoleAccessType.Write)]
    public async Task<AssociateDataCollectionRuleResponse> AssociateDataCollectionRule(
        [DeviceGuid]
        Guid deviceGuid)
    {
        return await _microsoftOnlineServicesController.AssociateDataCollectionRule(deviceGuid);
    }

    /// <summary>
    /// The device is named by deviceGuid and the association by objectId, which passes through as a
    /// plain string.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftAzureSubscriptions, RoleAccessType.Write)]
    public async Task RemoveDataCollectionRuleAssociation(
        [DeviceGuid]
        Guid deviceGuid,
        string objectId)
    {
        await _microsoftOnlineServicesController.RemoveDataCollectionRuleAssociation(deviceGuid, objectId);
    }

    /// <summary>
    /// Served by _entraAuthenticationController rather than the main backing controller, and gated
    /// by the Entra users view permission. The user is selected by userPrincipalName within the
    /// organization item.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraUsersView, RoleAccessType.Read)]
    [AiExposed]
    public async Task<AuthMethod[]> GetUserAuthMethods(
        [OrgItemId] int orgItemId,
        string userPrincipalName)
    {
        return await _entraAuthenticationController.GetUserAuthMethods(orgItemId, userPrincipalName);
    }

    /// <summary>
    /// The only action routed to _azurePlanSubscriptionsController. It combines Edit and Write with
    /// a bitwise OR, and how that combined value is checked is up to the Access attribute. The
    /// friendly name and alias pass through unchanged.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EnTMicrosoftEntraCreateSubscriptions, RoleAccessType.Edit | RoleAccessType.Write)]
    public async Task<NewCreatedSubscription> CreateSubscriptionInAzurePlan(
        [OrgItemId] int orgItemId, string subscriptionFriendlyName, string aliasForNewSubscription)
    {
        return await _azurePlanSubscriptionsController.CreateSubscriptionInAzurePlan(orgItemId, subscriptionFriendlyName, aliasForNewSubscription);
    }

    /// <summary>
    /// This action and the widget action below return the same score model from two different
    /// backing methods, both under Entra report view.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraReportView, RoleAccessType.Read)]
    [AiExposed]
    public CustomerSnapshotReportScoresModel GetCustomerSnapshotReportData([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetCustomerSnapshotReportData(itemId);
    }

    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraReportView, RoleAccessType.Read)]
    [AiExposed]
    public CustomerSnapshotReportScoresModel GetSecurityScoresForWidget([OrgItemId] int itemId)
    {
        return _microsoftOnlineServicesController.GetSecurityScoresForWidget(itemId);
    }

    /// <summary>
    /// Carries no permission check of its own; access rests on the PackageId attribute on
    /// packageId.
    /// </summary>
    [HttpPost]
    [UnrestrictedAccess("Secured by PackageId attribute and returns only quotas")]
    [AiExposed]
    public QuotaValueInfo[] GetPackageSoftwareQuotas([PackageId(false)] int packageId)
    {
        return _microsoftOnlineServicesController.GetPackageSoftwareQuotas(packageId);
    }

    /// <summary>
    /// Unlike the package variant above, packageAddonId has no id attribute, so the PackageAddons
    /// Read permission is the only gate shown.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.PackageAddons, RoleAccessType.Read)]
    [AiExposed]
    public QuotaValueInfo[] GetPackageAddonSoftwareQuotas(int packageAddonId)
    {
        return _microsoftOnlineServicesController.GetPackageAddonSoftwareQuotas(packageAddonId);
    }

    /// <summary>
    /// packageId and orgItemId each carry their own id attribute and are forwarded in that order.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntAMicrosoftEntraReportView, RoleAccessType.Read)]
    [AiExposed]
    public IncidentsCountModel GetMicrosoftDefenderIncidentsCount([PackageId(false)] int packageId, [OrgItemId] int orgItemId)
    {
        return _microsoftOnlineServicesController.GetMicrosoftDefenderIncidentsCount(packageId, orgItemId);
    }

    /// <summary>
    /// Names no permission; the class-level attribute ties access to the orgItemId parameter, and
    /// the result is a plain bool.
    /// </summary>
    [HttpPost]
    [UnrestrictedAccessSecuredByOrgItemId]
    [AiExposed]
    public bool HasMicrosoftOnlineService([OrgItemId] int orgItemId)
    {
        return _microsoftOnlineServicesController.HasMicrosoftOnlineService(orgItemId);
    }

    /// <summary>
    /// orgItemId is optional, defaults to null and sets AllowZero, so a caller may omit it or send
    /// zero. The nullable value reaches the backing controller as is, and this action is gated only
    /// at Read.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntIntuneWindowsEnrollment, RoleAccessType.Read)]
    public async Task<string> SyncDeviceWithWindowsAutopilot(
        [DeviceGuid]
        Guid deviceGuid,
        [OrgItemId(AllowZero = true)] int? orgItemId = null)
    {
        return await _microsoftOnlineServicesController.SyncDeviceWithWindowsAutopilot(deviceGuid, orgItemId);
    }

    /// <summary>
    /// Deletes the Autopilot record and requires Write access on Windows enrollment, above the
    /// Read level of the sync action above.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntIntuneWindowsEnrollment, RoleAccessType.Write)]
    public async Task DeleteAutopilotDevice(
        [DeviceGuid]
        Guid deviceGuid)
    {
        await _microsoftOnlineServicesController.DeleteAutopilotDevice(deviceGuid);
    }

    /// <summary>
    /// This action and the next two share Write on device profiles and target a group by orgItemId
    /// and templateId. Creating and the two deletions differ only in the backing method called.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntIntuneDeviceProfiles, RoleAccessType.Write)]
    public async Task DeleteDevicesGroup([OrgItemId] int orgItemId, int templateId)
    {
        await _microsoftOnlineServicesController.DeleteDevicesGroup(orgItemId, templateId);
    }

    [HttpPost]
    [Access(PeerPerm.EntIntuneDeviceProfiles, RoleAccessType.Write)]
    public async Task DeleteDeviceProfileGroups([OrgItemId] int orgItemId, int templateId)
    {
        await _microsoftOnlineServicesController.DeleteDeviceProfileGroups(orgItemId, templateId);
    }

    /// <summary>
    /// Returns nothing to the caller, so the created group is not reported back through this
    /// action.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.EntIntuneDeviceProfiles, RoleAccessType.Write)]
    public async Task CreateDevicesGroup([OrgItemId] int orgItemId, int templateId)
    {
        await _microsoftOnlineServicesController.CreateDevicesGroup(orgItemId, templateId);
    }
}
