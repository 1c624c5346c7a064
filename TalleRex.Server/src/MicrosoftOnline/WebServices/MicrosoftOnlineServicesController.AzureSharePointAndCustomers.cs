/*
 * Exposes Azure monitoring and role management, SharePoint Online sites and storage, partner
 * customers, domains, Azure AD users, API client credentials and file checks as Web API actions.
 * Every action forwards to the controller's _service and returns that call's result unchanged.
 * Actions that need only a settings object or a customer record take it as the whole JSON body.
 * Actions that need several values bind one Args class from the body and pass its public fields to
 * the service as positional arguments. Identifier-only actions read their values from URL
 * segments. No action here validates, converts or caches input; the only thing they share is
 * _service.
 */
using System;
using System.CodeDom.Compiler;
using System.Web.Http;
using System.Web.Http.Description;
using System.Collections.Generic;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.Core.Web;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServicesController : ApiController
    {
        /// <summary>
        /// The settings object is the entire JSON body, not a member of a wrapper, so a client
        /// sends the settings' own properties at the top level.
        /// </summary>
        [Route("GetAzureOMSWorkspaces")]
        [HttpPost]
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces([FromBody] OrganizationO365Settings o365Settings)
        {
            // Returns the service's array as is; Web API serializes it as a JSON array in the
            // response body.
            return _service.GetAzureOMSWorkspaces(o365Settings);
        }

        /// <summary>
        /// Takes settings, a resource group and a workspace name in one body, because Web API binds
        /// at most one action parameter from the request body.
        /// </summary>
        [Route("QueryAzureActivityAlerts")]
        [HttpPost]
        public AzureActivityItem[] QueryAzureActivityAlerts([FromBody] QueryAzureActivityAlertsArgs body)
        {
            // If a request arrives with no body, body binds as null and reading body.o365Settings
            // throws before _service is called; the same holds for every Args-based action below.
            return _service.QueryAzureActivityAlerts(body.o365Settings, body.resourceGroupName, body.workspaceName);
        }

        /// <summary>
        /// The public field names are the JSON property names a client must send, matched without
        /// regard to case, for example {"o365Settings": {...}, "resourceGroupName": "rg1",
        /// "workspaceName": "ws1"}.
        /// </summary>
        public class QueryAzureActivityAlertsArgs {
            public OrganizationO365Settings o365Settings;
            public String resourceGroupName;
            /// <summary>
            /// A property missing from the JSON leaves its field at the default, null for these
            /// strings, and that null is forwarded unchanged.
            /// </summary>
            public String workspaceName;
        }

        /// <summary>
        /// A void action: when _service returns normally, Web API answers 204 No Content with an
        /// empty body; failures reach the client only as exceptions.
        /// </summary>
        [HttpPost]
        [Route("AssignRequiredRolesIfNotExists")]
        public void AssignRequiredRolesIfNotExists([FromBody] OrganizationO365Settings o365Settings)
        {
            // Settings are forwarded as received, with no role names or other arguments added at
            // this layer.
            _service.AssignRequiredRolesIfNotExists(o365Settings);
        }

        [HttpPost]
        [Route("AssignAzureRoleToUser")]
        public void AssignAzureRoleToUser([FromBody] AssignAzureRoleToUserArgs body)
        {
            // The user is identified both by principal name and by object id; both are forwarded
            // as given, with no check here that either is set or that they match.
            _service.AssignAzureRoleToUser(body.o365Settings, body.userPrincipalName, body.objectId, body.roleName, body.subscriptionId);
        }

        /// <summary>
        /// Has exactly the same fields as DeleteAzureRoleFromUserArgs, so one JSON shape serves
        /// both assigning and removing a role.
        /// </summary>
        public class AssignAzureRoleToUserArgs {
            public OrganizationO365Settings o365Settings;
            public String userPrincipalName;
            public String objectId;
            public String roleName;
            public String subscriptionId;
        }

        [Route("DeleteAzureRoleFromUser")]
        [HttpPost]
        public void DeleteAzureRoleFromUser([FromBody] DeleteAzureRoleFromUserArgs body)
        {
            // Mirrors AssignAzureRoleToUser argument for argument; only the service method called
            // differs.
            _service.DeleteAzureRoleFromUser(body.o365Settings, body.userPrincipalName, body.objectId, body.roleName, body.subscriptionId);
        }

        public class DeleteAzureRoleFromUserArgs {
            public OrganizationO365Settings o365Settings;
            public String userPrincipalName;
            public String objectId;
            public String roleName;
            public String subscriptionId;
        }

        /// <summary>
        /// Shares AzureSubscriptionArgs with GetAzureUserRoleAssignments, so both routes accept the
        /// same request body.
        /// </summary>
        [Route("GetAzureRoleDefinitions")]
        [HttpPost]
        public AzureRoleDefinition[] GetAzureRoleDefinitions([FromBody] AzureSubscriptionArgs body)
        {
            return _service.GetAzureRoleDefinitions(body.o365Settings, body.subscriptionId);
        }

        /// <summary>
        /// The settings and the subscription a call is about (null: the organization's own).
        /// </summary>
        public class AzureSubscriptionArgs {
            public OrganizationO365Settings o365Settings;
            /// <summary>
            /// Leaving subscriptionId out of the JSON is how a client sends the null case described
            /// above.
            /// </summary>
            public String subscriptionId;
        }

        [HttpPost]
        [Route("GetAzureUserRoleAssignments")]
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments([FromBody] AzureSubscriptionArgs body)
        {
            // Returns the assignment array serialized as JSON; the action itself neither filters
            // nor sorts it.
            return _service.GetAzureUserRoleAssignments(body.o365Settings, body.subscriptionId);
        }

        [HttpPost]
        [Route("CreateOrUpdateAzureEmailActionGroup")]
        public ActionGroupEntity CreateOrUpdateAzureEmailActionGroup([FromBody] CreateOrUpdateAzureEmailActionGroupArgs body)
        {
            // The ActionGroupEntity that the service returns is written back to the caller as the
            // response body.
            return _service.CreateOrUpdateAzureEmailActionGroup(body.o365Settings, body.resourceGroup, body.locationForNewResourceGroup, body.actionGroup);
        }

        public class CreateOrUpdateAzureEmailActionGroupArgs {
            public OrganizationO365Settings o365Settings;
            public string resourceGroup;
            public String locationForNewResourceGroup;
            /// <summary>
            /// Deserialized from a nested JSON object into a full ActionGroupEntity before the
            /// action runs.
            /// </summary>
            public ActionGroupEntity actionGroup;
        }

        [HttpPost]
        [Route("CreateOrUpdateAzureActivityLogAlert")]
        public ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert([FromBody] CreateOrUpdateAzureActivityLogAlertArgs body)
        {
            // Forwards thirteen fields positionally. This argument order must track the service's
            // parameter list, because swapping two string fields such as name and description
            // would still compile.
            return _service.CreateOrUpdateAzureActivityLogAlert(body.o365Settings, body.resourceGroup, body.locationForNewResourceGroup, body.name, body.description, body.resourceId, body.category, body.operationName, body.eventLevel, body.status, body.caller, body.actionGroupId, body.enabled);
        }

        public class CreateOrUpdateAzureActivityLogAlertArgs {
            public OrganizationO365Settings o365Settings;
            public string resourceGroup;
            public String locationForNewResourceGroup;
            public String name;
            public String description;
            public String resourceId;
            /// <summary>
            /// If these are absent from the JSON, category, eventLevel and status each take their
            /// enum type's zero value.
            /// </summary>
            public AlertCategory category;
            public String operationName;
            public AlertEventLevel eventLevel;
            public AlertStatus status;
            public String caller;
            public String actionGroupId;
            /// <summary>
            /// Binds as false when omitted, so a request without enabled forwards false.
            /// </summary>
            public Boolean enabled;
        }

        [Route("DeleteAzureActivityLogAlert")]
        [HttpPost]
        public void DeleteAzureActivityLogAlert([FromBody] DeleteAzureActivityLogAlertArgs body)
        {
            // This delete names the alert by templateName and resourceType, not by the name used
            // to create or fetch it.
            _service.DeleteAzureActivityLogAlert(body.o365Settings, body.resourceGroup, body.templateName, body.resourceType);
        }

        public class DeleteAzureActivityLogAlertArgs {
            public OrganizationO365Settings o365Settings;
            public string resourceGroup;
            public String templateName;
            public String resourceType;
        }

        [Route("CreateOrUpdateAzureMetricAlert")]
        [HttpPost]
        public MetricAlertTemplate CreateOrUpdateAzureMetricAlert([FromBody] CreateOrUpdateAzureMetricAlertArgs body)
        {
            // Forwards twelve fields positionally. metricCriterias arrives as the deserialized
            // array: null when the JSON omits it and empty when it sends [].
            return _service.CreateOrUpdateAzureMetricAlert(body.o365Settings, body.resourceGroup, body.locationForNewResourceGroup, body.name, body.description, body.resourceId, body.actionGroupId, body.enabled, body.severity, body.evaluationFrequency, body.windowSize, body.metricCriterias);
        }

        public class CreateOrUpdateAzureMetricAlertArgs {
            public OrganizationO365Settings o365Settings;
            public string resourceGroup;
            public String locationForNewResourceGroup;
            public String name;
            public String description;
            public String resourceId;
            public String actionGroupId;
            public Boolean enabled;
            /// <summary>
            /// An omitted severity binds as 0 and is forwarded as 0.
            /// </summary>
            public Int32 severity;
            /// <summary>
            /// evaluationFrequency and windowSize are strings passed through verbatim; nothing here
            /// parses or checks their format.
            /// </summary>
            public String evaluationFrequency;
            public String windowSize;
            public  MetricCriteria[] metricCriterias;
        }

        [Route("DeleteAzureMetrisAlert")]
        [HttpPost]
        public void DeleteAzureMetrisAlert([FromBody] DeleteAzureMetrisAlertArgs body)
        {
            // Same argument shape as DeleteAzureActivityLogAlert, forwarded to the metric alert
            // delete on _service.
            _service.DeleteAzureMetrisAlert(body.o365Settings, body.resourceGroup, body.templateName, body.resourceType);
        }

        public class DeleteAzureMetrisAlertArgs {
            public OrganizationO365Settings o365Settings;
            public string resourceGroup;
            public String templateName;
            public String resourceType;
        }

        [Route("GetAzureActivityLogAlert")]
        [HttpPost]
        public ActivityLogAlertTemplate GetAzureActivityLogAlert([FromBody] GetAzureActivityLogAlertArgs body)
        {
            // Fetches one activity log alert by resource group and name; the template is returned
            // as the service gives it.
            return _service.GetAzureActivityLogAlert(body.o365Settings, body.resourceGroup, body.name);
        }

        public class GetAzureActivityLogAlertArgs {
            public OrganizationO365Settings o365Settings;
            public string resourceGroup;
            public String name;
        }

        /// <summary>
        /// Like the other list endpoints that take only settings, this sends the settings object as
        /// the bare body.
        /// </summary>
        [Route("GetAzureAlertRules")]
        [HttpPost]
        public AlertTemplate[] GetAzureAlertRules([FromBody] OrganizationO365Settings o365Settings)
        {
            return _service.GetAzureAlertRules(o365Settings);
        }

        /// <summary>
        /// Qualifying the return type fully pins it to the AzureMonitor AzureAlertRuleDetails,
        /// whatever other imported namespace declares a type of that name.
        /// </summary>
        [Route("GetAzureAlertRulesWithDetails")]
        [HttpPost]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AzureAlertRuleDetails[] GetAzureAlertRulesWithDetails([FromBody] OrganizationO365Settings o365Settings)
        {
            return _service.GetAzureAlertRulesWithDetails(o365Settings);
        }

        [Route("GetAzureResources")]
        [HttpPost]
        public AzureResource[] GetAzureResources([FromBody] OrganizationO365Settings o365Settings)
        {
            // Returns the resource array as JSON, with no paging at this layer.
            return _service.GetAzureResources(o365Settings);
        }

        [HttpPost]
        [Route("GetAzureActivityLogOperations")]
        public ActivityLogOperation[] GetAzureActivityLogOperations([FromBody] GetAzureActivityLogOperationsArgs body)
        {
            // GetAzureActivityLogOperations and GetAzureMetricDefinitions each have their own Args
            // class, but the two classes are identical: settings plus a resource type string.
            return _service.GetAzureActivityLogOperations(body.o365Settings, body.resourceType);
        }

        public class GetAzureActivityLogOperationsArgs {
            public OrganizationO365Settings o365Settings;
            public String resourceType;
        }

        [HttpPost]
        [Route("GetAzureMetricDefinitions")]
        public MetricDefinition[] GetAzureMetricDefinitions([FromBody] GetAzureMetricDefinitionsArgs body)
        {
            return _service.GetAzureMetricDefinitions(body.o365Settings, body.resourceType);
        }

        public class GetAzureMetricDefinitionsArgs {
            public OrganizationO365Settings o365Settings;
            public String resourceType;
        }

        [HttpPost]
        [Route("GetAzureSavedSearches")]
        public SavedSearch[] GetAzureSavedSearches([FromBody] GetAzureSavedSearchesArgs body)
        {
            // The workspace is identified here by workspaceResourceId, while
            // QueryAzureActivityAlerts takes a resource group and a workspace name separately.
            return _service.GetAzureSavedSearches(body.o365Settings, body.workspaceResourceId);
        }

        public class GetAzureSavedSearchesArgs {
            public OrganizationO365Settings o365Settings;
            public String workspaceResourceId;
        }

        [HttpPost]
        [Route("CreateOrUpdateAzureLogAlertAction")]
        public LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction([FromBody] CreateOrUpdateAzureLogAlertActionArgs body)
        {
            // Forwards fourteen fields positionally, in the order the service parameters expect.
            return _service.CreateOrUpdateAzureLogAlertAction(body.o365Settings, body.workspaceResourceId, body.name, body.description, body.thresholdOperator, body.thresholdValue, body.actionGroupId, body.customEmailSubject, body.severity, body.savedSearchName, body.savedSearchQuery, body.scheduleInterval, body.scheduleQueryTimeSpan, body.enabled);
        }

        public class CreateOrUpdateAzureLogAlertActionArgs {
            public OrganizationO365Settings o365Settings;
            public String workspaceResourceId;
            public String name;
            public String description;
            public String thresholdOperator;
            public Int32 thresholdValue;
            public String actionGroupId;
            public String customEmailSubject;
            /// <summary>
            /// Here severity is a String, while CreateOrUpdateAzureMetricAlertArgs declares it as
            /// Int32; the two alert endpoints do not share one severity type.
            /// </summary>
            public String severity;
            public String savedSearchName;
            public String savedSearchQuery;
            /// <summary>
            /// scheduleInterval and scheduleQueryTimeSpan are plain Int32 values with no unit
            /// stated here; when omitted they bind and are forwarded as 0.
            /// </summary>
            public Int32 scheduleInterval;
            public Int32 scheduleQueryTimeSpan;
            public Boolean enabled;
        }

        [Route("DeleteAzureAzureLogAlertAction")]
        [HttpPost]
        public void DeleteAzureAzureLogAlertAction([FromBody] DeleteAzureAzureLogAlertActionArgs body)
        {
            // Only settings and the template name are sent; unlike the other alert deletes, no
            // resource group or resource type is passed.
            _service.DeleteAzureAzureLogAlertAction(body.o365Settings, body.templateName);
        }

        public class DeleteAzureAzureLogAlertActionArgs {
            public OrganizationO365Settings o365Settings;
            public String templateName;
        }

        [HttpPost]
        [Route("VerifySharePointOnlineSiteAvailability")]
        public Boolean VerifySharePointOnlineSiteAvailability([FromBody] OrganizationO365Settings o365Settings)
        {
            // The Boolean result is written as a bare JSON true or false.
            return _service.VerifySharePointOnlineSiteAvailability(o365Settings);
        }

        [HttpPost]
        [Route("GetAllSharePointOnlineSiteCollections")]
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections([FromBody] GetAllSharePointOnlineSiteCollectionsArgs body)
        {
            // withDetails binds as false when omitted.
            return _service.GetAllSharePointOnlineSiteCollections(body.o365Settings, body.withDetails);
        }

        public class GetAllSharePointOnlineSiteCollectionsArgs {
            public OrganizationO365Settings o365Settings;
            public Boolean withDetails;
        }

        [Route("GetSharePointOnlineSupportedLanguages")]
        [HttpPost]
        public Int32[] GetSharePointOnlineSupportedLanguages([FromBody] OrganizationO365Settings o365Settings)
        {
            // The Int32 array is serialized as a JSON array of numbers.
            return _service.GetSharePointOnlineSupportedLanguages(o365Settings);
        }

        [HttpPost]
        [Route("CreateSharePointOnlineSiteCollection")]
        public void CreateSharePointOnlineSiteCollection([FromBody] CreateSharePointOnlineSiteCollectionArgs body)
        {
            // The argument order is reversed here: siteProps comes first and settings second. The
            // settings field is named settings, not o365Settings, so the JSON property must be
            // named settings.
            _service.CreateSharePointOnlineSiteCollection(body.siteProps, body.settings);
        }

        public class CreateSharePointOnlineSiteCollectionArgs {
            public SharePointOnlineSiteCollection siteProps;
            public OrganizationO365Settings settings;
        }

        [HttpPost]
        [Route("DeleteSharePointOnlineSiteCollection")]
        public void DeleteSharePointOnlineSiteCollection([FromBody] DeleteSharePointOnlineSiteCollectionArgs body)
        {
            // Same body shape as create, so a client can send the same site object to both routes.
            _service.DeleteSharePointOnlineSiteCollection(body.siteProps, body.settings);
        }

        public class DeleteSharePointOnlineSiteCollectionArgs {
            public SharePointOnlineSiteCollection siteProps;
            public OrganizationO365Settings settings;
        }

        [HttpPost]
        [Route("UpdateSharePointOnlineStorageQuotas")]
        public void UpdateSharePointOnlineStorageQuotas([FromBody] UpdateSharePointOnlineStorageQuotasArgs body)
        {
            // Same siteProps-plus-settings shape as create and delete. Which
            // SharePointOnlineSiteCollection members matter is decided by the service, not here.
            _service.UpdateSharePointOnlineStorageQuotas(body.siteProps, body.settings);
        }

        public class UpdateSharePointOnlineStorageQuotasArgs {
            public SharePointOnlineSiteCollection siteProps;
            public OrganizationO365Settings settings;
        }

        [Route("GetSharePointOnlineSitesDiskSpaces")]
        [HttpPost]
        public SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpaces([FromBody] OrganizationO365Settings settings)
        {
            // This action and the three below it take the settings object as the bare body.
            return _service.GetSharePointOnlineSitesDiskSpaces(settings);
        }

        [HttpPost]
        [Route("GetSiteCollecion")]
        public SharePointOnlineSiteCollection GetSiteCollecion([FromBody] GetSiteCollecionArgs body)
        {
            // siteId is an Int32, so an omitted siteId binds as 0 and that 0 is forwarded.
            return _service.GetSiteCollecion(body.siteId, body.settings);
        }

        public class GetSiteCollecionArgs {
            public Int32 siteId;
            public OrganizationO365Settings settings;
        }

        [Route("GetAvailableUsage")]
        [HttpPost]
        public Double GetAvailableUsage([FromBody] OrganizationO365Settings settings)
        {
            // The Double result is written as a bare JSON number.
            return _service.GetAvailableUsage(settings);
        }

        [HttpPost]
        [Route("GetTenantStorageQuota")]
        public Double GetTenantStorageQuota([FromBody] OrganizationO365Settings settings)
        {
            return _service.GetTenantStorageQuota(settings);
        }

        [HttpPost]
        [Route("GetCompanyAdministrators")]
        public SpoUser[] GetCompanyAdministrators([FromBody] OrganizationO365Settings settings)
        {
            // Returns the SpoUser array from the service unchanged.
            return _service.GetCompanyAdministrators(settings);
        }

        /// <summary>
        /// GET with customerId taken from the URL segment; there is no body.
        /// </summary>
        [Route("CheckCustomerAgreementsExistanse/{customerId}")]
        [HttpGet]
        public Boolean CheckCustomerAgreementsExistanse(String customerId)
        {
            return _service.CheckCustomerAgreementsExistanse(customerId);
        }

        [HttpPost]
        [Route("CreateCustomerAgreement")]
        public void CreateCustomerAgreement([FromBody] CreateCustomerAgreementArgs body)
        {
            // Seven fields are forwarded in the order the Args class declares them.
            _service.CreateCustomerAgreement(body.customerId, body.firstName, body.lastName, body.email, body.phoneNumber, body.dateAgreedUtc, body.attestationId);
        }

        public class CreateCustomerAgreementArgs {
            public String customerId;
            public String firstName;
            public String lastName;
            public String email;
            public String phoneNumber;
            /// <summary>
            /// DateTime field: if omitted it binds to DateTime.MinValue, and the Utc in its name is
            /// not enforced here.
            /// </summary>
            public DateTime dateAgreedUtc;
            /// <summary>
            /// Nullable, so an omitted attestationId binds as null rather than as a Guid value.
            /// </summary>
            public Guid? attestationId;
        }

        [HttpGet]
        [Route("GetCustomerAgreements/{customerId}")]
        public MSCloudAgreement[] GetCustomerAgreements(String customerId)
        {
            // Returns the MSCloudAgreement array for the customer id in the URL.
            return _service.GetCustomerAgreements(customerId);
        }

        /// <summary>
        /// tenantId is a string here, while CustomerExist and most later tenant routes bind a Guid
        /// from the same kind of segment.
        /// </summary>
        [Route("GetAllTenantUsers/{tenantId}")]
        [HttpGet]
        public List<String> GetAllTenantUsers(String tenantId)
        {
            // The List<String> is serialized as a JSON array of strings.
            return _service.GetAllTenantUsers(tenantId);
        }

        [Route("FileExists")]
        [HttpPost]
        public Boolean FileExists([FromBody] FileNameContainer filePath)
        {
            // The whole FileNameContainer body is passed to _service as an object, not unpacked.
            return _service.FileExists(filePath);
        }

        [Route("FilesExists")]
        [HttpPost]
        public Boolean FilesExists([FromBody] FilesExistsArgs body)
        {
            // Takes a folder and a pattern; GetFiles takes the same pair through its own identical
            // Args class.
            return _service.FilesExists(body.folderName, body.pattern);
        }

        public class FilesExistsArgs {
            public String folderName;
            public String pattern;
        }

        [Route("FileCreate")]
        [HttpPost]
        public void FileCreate([FromBody] FileNameContainer filePath)
        {
            // A void action, like FileDelete below: success gives an empty 204 response.
            _service.FileCreate(filePath);
        }

        [Route("FileDelete")]
        [HttpPost]
        public void FileDelete([FromBody] FileNameContainer filePath)
        {
            _service.FileDelete(filePath);
        }

        [HttpPost]
        [Route("GetFiles")]
        public String[] GetFiles([FromBody] GetFilesArgs body)
        {
            // Returns the string array produced by the service, serialized as JSON.
            return _service.GetFiles(body.folderName, body.pattern);
        }

        public class GetFilesArgs {
            public String folderName;
            public String pattern;
        }

        [Route("CustomerExist/{tenantId}")]
        [HttpGet]
        public BoolResult CustomerExist(Guid tenantId)
        {
            // Returns a BoolResult object, not a bare Boolean as FileExists does, so the response
            // body is a JSON object.
            return _service.CustomerExist(tenantId);
        }

        [Route("IsAllowedDelegateAccessForCustomer/{tenantId}")]
        [HttpGet]
        public BoolResult IsAllowedDelegateAccessForCustomer(Guid tenantId)
        {
            // The tenant Guid comes from the URL; the action forwards it without any lookup of its
            // own.
            return _service.IsAllowedDelegateAccessForCustomer(tenantId);
        }

        [HttpGet]
        [Route("GetProfileByTenantId/{tenantId}")]
        public O365Profile GetProfileByTenantId(Guid tenantId)
        {
            return _service.GetProfileByTenantId(tenantId);
        }

        /// <summary>
        /// PATCH with both values in the URL and no body; budget is converted from the last path
        /// segment to a Decimal, so SetCustomerBudget/{tenant}/250 forwards 250.
        /// </summary>
        [HttpPatch]
        [Route("SetCustomerBudget/{tenantId}/{budget}")]
        public void SetCustomerBudget(Guid tenantId, Decimal budget)
        {
            _service.SetCustomerBudget(tenantId, budget);
        }

        [Route("GetCustomerBudget/{tenantId}")]
        [HttpGet]
        public Decimal GetCustomerBudget(Guid tenantId)
        {
            // The Decimal result is written as a JSON number.
            return _service.GetCustomerBudget(tenantId);
        }

        [Route("CheckProductUpgradeEligibility/{tenantId}")]
        [HttpGet]
        public AzureProductUpgradesEligibility CheckProductUpgradeEligibility(String tenantId)
        {
            // tenantId is a string in the upgrade routes, not a Guid.
            return _service.CheckProductUpgradeEligibility(tenantId);
        }

        [Route("CreateProductUpgradeRequest/{tenantId}")]
        [HttpPost]
        public String CreateProductUpgradeRequest(String tenantId)
        {
            // POST with no body. The returned string is serialized as a quoted JSON string.
            return _service.CreateProductUpgradeRequest(tenantId);
        }

        [HttpGet]
        [Route("CheckStatusProductUpgradeRequest/{tenantId}/{upgradeId}")]
        public Boolean CheckStatusProductUpgradeRequest(String tenantId, String upgradeId)
        {
            // Both values come from URL segments and are forwarded as strings.
            return _service.CheckStatusProductUpgradeRequest(tenantId, upgradeId);
        }

        [Route("GetAzurePlanCatalogItemId")]
        [HttpGet]
        public String GetAzurePlanCatalogItemId()
        {
            // Takes no input at all and returns the service's string.
            return _service.GetAzurePlanCatalogItemId();
        }

        [HttpPost]
        [Route("UpdateProfile")]
        public ResultObject UpdateProfile([FromBody] UpdateProfileArgs body)
        {
            // tenantId and profile travel together in one body because only one parameter can bind
            // from it.
            return _service.UpdateProfile(body.tenantId, body.profile);
        }

        public class UpdateProfileArgs {
            public Guid tenantId;
            public O365Profile profile;
        }

        [Route("CreateCustomer")]
        [HttpPost]
        public O365CustomerCreateResult CreateCustomer([FromBody] O365CreateCustomer customer)
        {
            // The whole body binds to O365CreateCustomer, and the service's result object is
            // returned.
            return _service.CreateCustomer(customer);
        }

        [HttpDelete]
        [Route("DeleteCustomer/{tenantId}")]
        public void DeleteCustomer(Guid tenantId)
        {
            // DELETE with the tenant Guid in the URL; success gives an empty 204 response.
            _service.DeleteCustomer(tenantId);
        }

        [HttpDelete]
        [Route("DeletePartnerCustomerRelationship/{tenantId}")]
        public void DeletePartnerCustomerRelationship(Guid tenantId)
        {
            // Same shape as DeleteCustomer, but forwarded to a different service method.
            _service.DeletePartnerCustomerRelationship(tenantId);
        }

        [HttpPost]
        [Route("AddO365Domain")]
        public O365DomainInfoResult AddO365Domain([FromBody] AddO365DomainArgs body)
        {
            // The domain actions use a field named orgSettings, not the o365Settings used by the
            // Azure actions, so clients must name it that way.
            return _service.AddO365Domain(body.orgSettings, body.domainName);
        }

        [Route("ChangeO365DomainType")]
        [HttpPost]
        public ResultObject ChangeO365DomainType([FromBody] ChangeO365DomainTypeArgs body)
        {
            // The domain type is forwarded as received, together with the domain name.
            return _service.ChangeO365DomainType(body.orgSettings, body.domainName, body.type);
        }

        [HttpPost]
        [Route("GetO365Domain")]
        public O365DomainInfo GetO365Domain([FromBody] GetO365DomainArgs body)
        {
            // Same two inputs as AddO365Domain; only the service call and the return type differ.
            return _service.GetO365Domain(body.orgSettings, body.domainName);
        }

        [HttpPost]
        [Route("GetO365DomainVerificationDns")]
        public O365DomainVerificationDns GetO365DomainVerificationDns([FromBody] GetO365DomainVerificationDnsArgs body)
        {
            // Returns the service's verification DNS object for the named domain.
            return _service.GetO365DomainVerificationDns(body.orgSettings, body.domainName);
        }

        [Route("VerifyO365Domain")]
        [HttpPost]
        public ResultObject VerifyO365Domain([FromBody] VerifyO365DomainArgs body)
        {
            // Returns a ResultObject rather than a bare value, so outcome details come back in a
            // JSON object.
            return _service.VerifyO365Domain(body.orgSettings, body.domainName);
        }

        [Route("CreateO365User")]
        [HttpPost]
        public CreateO365UserResult CreateO365User([FromBody] CreateO365UserArgs body)
        {
            // Forwards eight values positionally, with the manager identified by both principal
            // name and object id.
            return _service.CreateO365User(body.orgSettings, body.userPrincipalName, body.azureObjectId, body.orgDistinguishedName, body.managerPrincipalName, body.managerAzureObjectId, body.passwordNeverExpired, body.organizationUser);
        }

        [Route("CreateUserInAAD")]
        [HttpPost]
        public CreateUserInAADResult CreateUserInAAD([FromBody] CreateUserInAADArgs body)
        {
            // A shorter user-creation path that sends only settings, principal name, country and
            // the password flag.
            return _service.CreateUserInAAD(body.orgSettings, body.userPrincipalName, body.country, body.passwordNeverExpired);
        }

        [HttpPost]
        [Route("GetAADUsers")]
        public UsersResponse GetAADUsers([FromBody] GetAADUsersArgs body)
        {
            // Takes a tenant id and a deltaUrl instead of a settings object.
            return _service.GetAADUsers(body.tenantId, body.deltaUrl);
        }

        [Route("GetAADUser")]
        [HttpPost]
        public User GetAADUser([FromBody] GetAADUserArgs body)
        {
            // Looks up one user by principal name within the given settings.
            return _service.GetAADUser(body.o365Settings, body.userPrincipalName);
        }

        [Route("SetAADUserDateProperty")]
        [HttpPost]
        public void SetAADUserDateProperty([FromBody] SetAADUserDatePropertyArgs body)
        {
            // The property is chosen by name at run time and forwarded together with its value.
            _service.SetAADUserDateProperty(body.o365Settings, body.userPrincipalName, body.propertyName, body.value);
        }

        [HttpPost]
        [Route("GetAADUsersStrongAuthenticationData")]
        public UserStrongAuthentication[] GetAADUsersStrongAuthenticationData([FromBody] OrganizationO365Settings orgSettings)
        {
            // The settings object is the bare body here, under the parameter name orgSettings.
            return _service.GetAADUsersStrongAuthenticationData(orgSettings);
        }

        [HttpPost]
        [Route("RemoveO365User")]
        public IntResult RemoveO365User([FromBody] RemoveO365UserArgs body)
        {
            // Returns an IntResult; the user is identified by both principal name and object id.
            return _service.RemoveO365User(body.orgSettings, body.userPrincipalName, body.azureObjectId);
        }

        [Route("GetO365ApiClientCredential/{tenantId}")]
        [HttpGet]
        public O365ApiClientCredentialResult GetO365ApiClientCredential(Nullable<Guid> tenantId)
        {
            // The four API client credential routes take a nullable Guid from the URL and pass it
            // through with the nullable type kept.
            return _service.GetO365ApiClientCredential(tenantId);
        }

        [HttpGet]
        [Route("RegenerateO365ApiClientCredential/{tenantId}")]
        public StringResultObject RegenerateO365ApiClientCredential(Nullable<Guid> tenantId)
        {
            // Returns a StringResultObject rather than a bare string.
            return _service.RegenerateO365ApiClientCredential(tenantId);
        }

        [HttpDelete]
        [Route("RemoveO365ApiClientCredential/{tenantId}")]
        public ResultObject RemoveO365ApiClientCredential(Nullable<Guid> tenantId)
        {
            // DELETE route; the ResultObject the service returns is sent back as the body.
            return _service.RemoveO365ApiClientCredential(tenantId);
        }

        [Route("O365RegisterNewApiClient/{tenantId}")]
        [HttpGet]
        public O365RegisterNewApiClientResult O365RegisterNewApiClient(Nullable<Guid> tenantId)
        {
            // GET with only the tenant segment; the registration result object is returned.
            return _service.O365RegisterNewApiClient(tenantId);
        }

        [HttpPost]
        [Route("RemoveO365Domain")]
        public ResultObject RemoveO365Domain([FromBody] RemoveO365DomainArgs body)
        {
            // Same orgSettings-plus-domainName inputs as the other domain routes.
            return _service.RemoveO365Domain(body.orgSettings, body.domainName);
        }

        [Route("SetO365UserPassword")]
        [HttpPost]
        public ResultObject SetO365UserPassword([FromBody] SetO365UserPasswordArgs body)
        {
            // The password travels in the JSON body, and it is forwarded before azureObjectId, an
            // order that differs from RemoveO365User.
            return _service.SetO365UserPassword(body.orgSettings, body.userPrincipalName, body.password, body.azureObjectId);
        }

        [Route("SetO365UserEnabling")]
        [HttpPost]
        public ResultObject SetO365UserEnabling([FromBody] SetO365UserEnablingArgs body)
        {
            // isEnable comes last in the argument list, after both user identifiers.
            return _service.SetO365UserEnabling(body.orgSettings, body.userPrincipalName, body.azureObjectId, body.isEnable);
        }

        [HttpPost]
        [Route("SetO365PasswordPolicy")]
        public ResultObject SetO365PasswordPolicy([FromBody] SetO365PasswordPolicyArgs body)
        {
            // The domain name leads the argument list here, followed by settings and pswSettings.
            return _service.SetO365PasswordPolicy(body.domainName, body.o365Settings, body.pswSettings);
        }

        [Route("SetO365UserPasswordNeverExpire")]
        [HttpPost]
        public ResultObject SetO365UserPasswordNeverExpire([FromBody] SetO365UserPasswordNeverExpireArgs body)
        {
            // The principal name leads here, followed by settings and the value, so this action
            // does not follow the settings-first order used elsewhere.
            return _service.SetO365UserPasswordNeverExpire(body.userPrincipalName, body.o365Settings, body.value);
        }
    }
}
