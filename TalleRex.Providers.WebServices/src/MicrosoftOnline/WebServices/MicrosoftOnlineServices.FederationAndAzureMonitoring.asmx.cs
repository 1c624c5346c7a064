/*
 * Publishes federation, Azure AD Domain Services, Azure Resource Manager, Azure Monitor alert, Log
 * Analytics workspace, role assignment, Exchange distribution group and SharePoint Online
 * operations as endpoints of the MicrosoftOnlineServices web service. Each method body is one call
 * to the method of the same name on MicrosoftOnlineProvider, with the arguments in the same order
 * and the provider's result returned as is; the only exception is the SharePoint site collection
 * list, which is turned into an array. Every method is published on three stacks at once: ASMX
 * through [WebMethod], WCF through [OperationContract], and the WCF web model through [WebGet] or
 * [WebInvoke] with an HTTP verb. Both SoapHeader attributes name the member Settings as the target
 * of the incoming header. This part of the class keeps no fields, and the code here sets no order
 * between calls.
 */
using Microsoft.Web.Services3;
using TalleRex.Core.Web.WCF;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web.Services;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService,
        IMicrosoftOnlineServices,
        ISharePointOnlineService,
        IExchangeOnlineServer,
        IAzureService,
        ISkypeOnlineService,
        IAzureInformationProtectionService
    {
        /// <summary>
        /// When adding an endpoint, copy all five attributes. A method without [WebMethod] or
        /// [OperationContract] does not appear on that stack, and one without the SoapHeader
        /// attributes does not declare the Settings header there. Attribute order differs from
        /// method to method and has no effect.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public FederationDomain[] SetFederationExternalAccessType(OrganizationO365Settings o365Settings, FederationExternalAccessType accessType)
        {
            // The cast to IMicrosoftOnlineServices is checked at run time, so a provider that lacks
            // this interface only fails when the call is made, with InvalidCastException. The
            // updated domain array is returned as the provider gives it.
            return MicrosoftOnlineProvider.SetFederationExternalAccessType(o365Settings, accessType);
        }
        [SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        [OperationContract]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void SetFederationAllowPublicUsers(OrganizationO365Settings o365Settings, bool allowPublicUsers)
        {
            // Nothing here catches exceptions, so any failure in the provider reaches the hosting
            // ASMX or WCF stack and becomes the fault the caller sees; the void return gives no
            // other signal of success.
            MicrosoftOnlineProvider.SetFederationAllowPublicUsers(o365Settings, allowPublicUsers);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public FederationDomain[] GetFederationDomains(OrganizationO365Settings o365Settings)
        {
            // A read-only call exposed over GET; the domain array comes straight from the
            // provider.
            return MicrosoftOnlineProvider.GetFederationDomains(o365Settings);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        public FederationDomain[] AddFederationDomain(OrganizationO365Settings o365Settings, string domainName)
        {
            // domainName is not checked here, so null, empty or duplicate names reach the provider
            // unchanged, and any rejection comes from the provider.
            return MicrosoftOnlineProvider.AddFederationDomain(o365Settings, domainName);
        }
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public FederationDomain[] RemoveFederationDomain(OrganizationO365Settings o365Settings, FederationDomain domain)
        {
            // The domain to remove is passed as a whole FederationDomain object rather than by
            // name, so over REST it arrives in the DELETE request body.
            return MicrosoftOnlineProvider.RemoveFederationDomain(o365Settings, domain);
        }
        [WebMethod]
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [WebGet]
        public FederationDomain[] ChangeFederationDomain(OrganizationO365Settings o365Settings, string domainOld, string domainNew, DomainStatus status)
        {
            // domainOld and domainNew are both strings and sit next to each other; swapping them
            // at this call would still compile but would reverse the change, so keep the order
            // matching the provider signature.
            return MicrosoftOnlineProvider.ChangeFederationDomain(o365Settings, domainOld, domainNew, status);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        public void CreateAzureADDomainService(
            OrganizationO365Settings o365Settings,
            string azureLocation,
            string managedDomain,
            string resourceGroupName,
            string virtualNetworkName,
            string virtualNetworkAddressSpace,
            string domainServiceSubnetName,
            string workloadSubnetName,
            string domainServiceSubnetAddressRange,
            string workloadSubnetAddressRange)
        {
            // The call passes nine string parameters in a row by position. Reordering any two, for
            // example virtualNetworkAddressSpace and domainServiceSubnetAddressRange, compiles
            // without warning but sends an address range into the wrong slot. Check the provider's
            // parameter order whenever this list changes.
            MicrosoftOnlineProvider.CreateAzureADDomainService(o365Settings, azureLocation, managedDomain, resourceGroupName, virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName, workloadSubnetName, domainServiceSubnetAddressRange, workloadSubnetAddressRange);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void UpdateDistributionGroupMembers(
            ExchangeOnlineCredentials credentials,
            string identity,
            ExchangeOnlineAccount[] members,
            Base.Common.Enums.UpdateType updateType)
        {
            // Unlike the other endpoints here, this one authenticates with
            // ExchangeOnlineCredentials instead of OrganizationO365Settings. The partly qualified
            // Base.Common.Enums.UpdateType is resolved by searching outward from this namespace,
            // so a type or namespace named Base declared closer in would change what it binds to.
            MicrosoftOnlineProvider.UpdateDistributionGroupMembers(credentials, identity, members, updateType);
        }
        [WebInvoke(Method = "DELETE")]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        public void RemoveAzureADDomainService(OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup)
        {
            // The boolean decides only how much the provider removes alongside the domain service;
            // it is passed through without interpretation here.
            MicrosoftOnlineProvider.RemoveAzureADDomainService(o365Settings, removeVirtualNetworkAndResourceGroup);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureDomainServiceLocations(OrganizationO365Settings o365Settings)
        {
            // The AzureRM return types in this file are written fully qualified, which ties them
            // to the AzureRM types no matter what same-named types the other imported namespaces
            // contain.
            return MicrosoftOnlineProvider.GetAzureDomainServiceLocations(o365Settings);
        }
        [WebGet]
        [SoapHeader("Settings")]
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureLocationsForResourceType(OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName)
        {
            // providerNameSpace and resourceTypeName are passed as free text, so a misspelt
            // namespace or type reaches the provider and its lookup decides the result.
            return MicrosoftOnlineProvider.GetAzureLocationsForResourceType(o365Settings, providerNameSpace, resourceTypeName);
        }
        [WebGet]
        [WebMethod]
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[] GetAzureResourceGroups(OrganizationO365Settings o365Settings)
        {
            // Lists resource groups for the organization given by o365Settings; later calls such
            // as GetAzureVirtualNetworks take one of these names as resourceGroupName.
            return MicrosoftOnlineProvider.GetAzureResourceGroups(o365Settings);
        }
        [WebGet]
        [SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[] GetAzureVirtualNetworks(
            OrganizationO365Settings o365Settings,
            string resourceGroupName)
        {
            // resourceGroupName limits the query to a single group; it is not checked here.
            return MicrosoftOnlineProvider.GetAzureVirtualNetworks(o365Settings, resourceGroupName);
        }
        [WebGet]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebMethod]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource GetAzureADDomainService(OrganizationO365Settings o365Settings)
        {
            // Returns one AzureResource rather than an array, so when the domain service is
            // absent, what the caller gets is whatever the provider returns for that case.
            return MicrosoftOnlineProvider.GetAzureADDomainService(o365Settings);
        }
        [WebGet]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        public AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(
            OrganizationO365Settings o365Settings,
            string resourceGroupName,
            string workspaceName)
        {
            // resourceGroupName and workspaceName together pick the workspace; the keys object is
            // returned exactly as the provider builds it.
            return MicrosoftOnlineProvider.GetAzureOmsWorkspaceSharedKeys(o365Settings, resourceGroupName, workspaceName);
        }
        [WebInvoke(Method = "PATCH")]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        public void SetupAzureOmsWorkspaceEventLog(
            OrganizationO365Settings o365Settings,
            string resourceGroupName,
            string workspaceName,
            string eventLog,
            bool on)
        {
            // The boolean on chooses whether the named event log is switched on or off for the
            // workspace. Each call covers a single eventLog, so several logs need several calls.
            MicrosoftOnlineProvider.SetupAzureOmsWorkspaceEventLog(o365Settings, resourceGroupName, workspaceName, eventLog, on);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        [OperationContract]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace(OrganizationO365Settings o365Settings,
            string resourceGroupName,
            string workspaceName,
            string azureLocation,
            int retentionInDays,
            string[] windowsEventLogNames,
            SkuNameEnum skuName)
        {
            // retentionInDays, windowsEventLogNames and skuName are passed unchecked, so a zero or
            // negative retention or a null log array reaches the provider as given. The same
            // endpoint covers both create and update.
            return MicrosoftOnlineProvider.CreateOrUpdateAzureOMSWorkspace(o365Settings, resourceGroupName, workspaceName, azureLocation, retentionInDays, windowsEventLogNames, skuName);
        }
        [WebMethod]
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "DELETE")]
        public void RemoveAzureOMSWorkspace(
            OrganizationO365Settings o365Settings,
            string resourceGroupName,
            string workspaceName)
        {
            // The workspace to delete is identified by resourceGroupName and workspaceName, the
            // same pair used by the other workspace calls.
            MicrosoftOnlineProvider.RemoveAzureOMSWorkspace(o365Settings, resourceGroupName, workspaceName);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[] GetAzureOMSWorkspaces(OrganizationO365Settings o365Settings)
        {
            // Lists every workspace the provider reports for the organization, with no filter
            // applied here.
            return MicrosoftOnlineProvider.GetAzureOMSWorkspaces(o365Settings);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public AzureActivityItem[] QueryAzureActivityAlerts(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName)
        {
            // Alerts are looked up by the same resource group and workspace pair that identifies a
            // workspace in CreateOrUpdateAzureOMSWorkspace.
            return MicrosoftOnlineProvider.QueryAzureActivityAlerts(o365Settings, resourceGroupName, workspaceName);
        }
        [WebGet]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        public void AssignRequiredRolesIfNotExists(OrganizationO365Settings o365Settings)
        {
            // The call returns nothing, so whether any role was assigned shows only through the
            // absence of an exception.
            MicrosoftOnlineProvider.AssignRequiredRolesIfNotExists(o365Settings);
        }
        [SoapHeader("Settings")]
        [OperationContract]
        [WebMethod]
        [WebGet]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void AssignAzureRoleToUser(
            OrganizationO365Settings o365Settings,
            string userPrincipalName,
            string objectId,
            string roleName,
            string subscriptionId)
        {
            // userPrincipalName and objectId both refer to the user and are passed side by side
            // with roleName and subscriptionId. All four are strings, so their order must match
            // the provider exactly.
            MicrosoftOnlineProvider.AssignAzureRoleToUser(o365Settings, userPrincipalName, objectId, roleName, subscriptionId);
        }
        [SoapHeader("Settings")]
        [WebInvoke(Method = "DELETE")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        public void DeleteAzureRoleFromUser(
            OrganizationO365Settings o365Settings,
            string userPrincipalName,
            string objectId,
            string roleName,
            string subscriptionId)
        {
            // Takes the same five arguments in the same order as AssignAzureRoleToUser, which lets
            // a caller undo an assignment with the values it used to make it.
            MicrosoftOnlineProvider.DeleteAzureRoleFromUser(o365Settings, userPrincipalName, objectId, roleName, subscriptionId);
        }
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        [WebMethod]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[] GetAzureRoleDefinitions(OrganizationO365Settings o365Settings, string subscriptionId)
        {
            // Role definitions are scoped by subscriptionId; the roleName values used when
            // assigning roles come from this scope.
            return MicrosoftOnlineProvider.GetAzureRoleDefinitions(o365Settings, subscriptionId);
        }
        [SoapHeader("Settings")]
        [WebGet]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[] GetAzureUserRoleAssignments(OrganizationO365Settings o365Settings, string subscriptionId)
        {
            // Uses the same subscriptionId scope as GetAzureRoleDefinitions.
            return MicrosoftOnlineProvider.GetAzureUserRoleAssignments(o365Settings, subscriptionId);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        public ActionGroupEntity CreateOrUpdateAzureEmailActionGroup(
            OrganizationO365Settings o365Settings,
            string resourceGroup,
            string locationForNewResourceGroup,
            ActionGroupEntity actionGroup)
        {
            // locationForNewResourceGroup is passed with resourceGroup, so the provider has a
            // location to use if the group has to be created. The returned ActionGroupEntity is
            // the provider's result, not the object that was passed in.
            return MicrosoftOnlineProvider.CreateOrUpdateAzureEmailActionGroup(o365Settings, resourceGroup, locationForNewResourceGroup, actionGroup);
        }
        [WebInvoke(Method = "POST")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert(
            OrganizationO365Settings o365Settings,
            string resourceGroup,
            string locationForNewResourceGroup,
            string name,
            string description,
            string resourceId,
            AlertCategory category,
            string operationName,
            AlertEventLevel eventLevel,
            AlertStatus status,
            string caller,
            string actionGroupId,
            bool enabled)
        {
            // Thirteen positional arguments, several of them adjacent strings such as name,
            // description, resourceId and operationName, are forwarded in declaration order; keep
            // that order in step with the provider.
            return MicrosoftOnlineProvider.CreateOrUpdateAzureActivityLogAlert(o365Settings, resourceGroup, locationForNewResourceGroup, name, description, resourceId, category, operationName, eventLevel, status, caller, actionGroupId, enabled);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "DELETE")]
        public void DeleteAzureActivityLogAlert(
            OrganizationO365Settings o365Settings,
            string resourceGroup,
            string templateName,
            string resourceType)
        {
            // Has the same parameter shape as DeleteAzureMetrisAlert, so calling the wrong one
            // compiles; the method name alone decides which kind of alert is targeted.
            MicrosoftOnlineProvider.DeleteAzureActivityLogAlert(o365Settings, resourceGroup, templateName, resourceType);
        }
        [WebInvoke(Method = "POST")]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        public MetricAlertTemplate CreateOrUpdateAzureMetricAlert(
            OrganizationO365Settings o365Settings,
            string resourceGroup,
            string locationForNewResourceGroup,
            string name,
            string description,
            string resourceId,
            string actionGroupId,
            bool enabled,
            int severity,
            string evaluationFrequency,
            string windowSize,
            MetricCriteria[] metricCriterias)
        {
            // severity is an int, while evaluationFrequency and windowSize are strings forwarded
            // as text without parsing. metricCriterias is passed as given, including when it is
            // null or empty.
            return MicrosoftOnlineProvider.CreateOrUpdateAzureMetricAlert(o365Settings, resourceGroup, locationForNewResourceGroup, name, description, resourceId, actionGroupId, enabled, severity, evaluationFrequency, windowSize, metricCriterias);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebInvoke(Method = "DELETE")]
        public void DeleteAzureMetrisAlert(
            OrganizationO365Settings o365Settings,
            string resourceGroup,
            string templateName,
            string resourceType)
        {
            // The name is forwarded exactly as written to the provider method of the same name.
            MicrosoftOnlineProvider.DeleteAzureMetrisAlert(o365Settings, resourceGroup, templateName, resourceType);
        }
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public ActivityLogAlertTemplate GetAzureActivityLogAlert(
            OrganizationO365Settings o365Settings,
            string resourceGroup,
            string name)
        {
            // Looks up one activity log alert by resource group and name and returns the
            // provider's template.
            return MicrosoftOnlineProvider.GetAzureActivityLogAlert(o365Settings, resourceGroup, name);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public AlertTemplate[] GetAzureAlertRules(OrganizationO365Settings o365Settings)
        {
            // Returns the alert rules as AlertTemplate values; the next endpoint returns the same
            // rules as AzureAlertRuleDetails.
            return MicrosoftOnlineProvider.GetAzureAlertRules(o365Settings);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AzureAlertRuleDetails[] GetAzureAlertRulesWithDetails(OrganizationO365Settings o365Settings)
        {
            // A separate endpoint from GetAzureAlertRules that returns the detailed rule type;
            // both take only o365Settings.
            return MicrosoftOnlineProvider.GetAzureAlertRulesWithDetails(o365Settings);
        }
        [OperationContract]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [WebGet]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource[] GetAzureResources(OrganizationO365Settings o365Settings)
        {
            // Lists the organization's resources; their identifiers are what the alert endpoints
            // take as resourceId.
            return MicrosoftOnlineProvider.GetAzureResources(o365Settings);
        }
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public ActivityLogOperation[] GetAzureActivityLogOperations(
            OrganizationO365Settings o365Settings,
            string resourceType)
        {
            // resourceType narrows the operations to one kind of resource; the result feeds the
            // operationName parameter of CreateOrUpdateAzureActivityLogAlert.
            return MicrosoftOnlineProvider.GetAzureActivityLogOperations(o365Settings, resourceType);
        }
        [WebGet]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        public MetricDefinition[] GetAzureMetricDefinitions(OrganizationO365Settings o365Settings, string resourceType)
        {
            // Metric definitions for resourceType; they describe what the metricCriterias of
            // CreateOrUpdateAzureMetricAlert can refer to.
            return MicrosoftOnlineProvider.GetAzureMetricDefinitions(o365Settings, resourceType);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public SavedSearch[] GetAzureSavedSearches(OrganizationO365Settings o365Settings, string workspaceResourceId)
        {
            // Saved searches are read through workspaceResourceId, the same identifier that
            // CreateOrUpdateAzureLogAlertAction takes.
            return MicrosoftOnlineProvider.GetAzureSavedSearches(o365Settings, workspaceResourceId);
        }
        [WebInvoke(Method = "POST")]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        public LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(
            OrganizationO365Settings o365Settings,
            string workspaceResourceId,
            string name,
            string description,
            string thresholdOperator,
            int thresholdValue,
            string actionGroupId,
            string customEmailSubject,
            string severity,
            string savedSearchName,
            string savedSearchQuery,
            int scheduleInterval,
            int scheduleQueryTimeSpan,
            bool enabled)
        {
            // Fourteen arguments are forwarded in order. thresholdValue, scheduleInterval and
            // scheduleQueryTimeSpan are ints and severity and thresholdOperator are strings, all
            // passed without range checks, so their meaning and limits are set by the provider.
            return MicrosoftOnlineProvider.CreateOrUpdateAzureLogAlertAction(o365Settings, workspaceResourceId, name, description, thresholdOperator, thresholdValue, actionGroupId, customEmailSubject, severity, savedSearchName, savedSearchQuery, scheduleInterval, scheduleQueryTimeSpan, enabled);
        }
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebInvoke(Method = "DELETE")]
        [SoapHeader("Settings")]
        [WebMethod]
        public void DeleteAzureAzureLogAlertAction(OrganizationO365Settings o365Settings, string templateName)
        {
            // The alert action is identified by templateName alone, with no resource group.
            MicrosoftOnlineProvider.DeleteAzureAzureLogAlertAction(o365Settings, templateName);
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public bool VerifySharePointOnlineSiteAvailability(OrganizationO365Settings o365Settings)
        {
            // Returns the provider's availability answer as a plain boolean over GET.
            return MicrosoftOnlineProvider.VerifySharePointOnlineSiteAvailability(o365Settings);
        }
        [SoapHeader("Settings")]
        [WebGet]
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(OrganizationO365Settings o365Settings, bool withDetails)
        {
            // ToArray copies the provider's result into the array type the contract declares, so
            // callers on every stack receive a fixed array. withDetails is passed through and only
            // affects what the provider fills in.
            return MicrosoftOnlineProvider.GetAllSharePointOnlineSiteCollections(o365Settings, withDetails).ToArray();
        }
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [SoapHeader("Settings")]
        [WebGet]
        public int[] GetSharePointOnlineSupportedLanguages(OrganizationO365Settings o365Settings)
        {
            // Returns the supported languages as plain integers, exactly as the provider gives
            // them.
            return MicrosoftOnlineProvider.GetSharePointOnlineSupportedLanguages(o365Settings);
        }
    }
}
