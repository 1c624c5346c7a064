using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using System.Web.Services;

using TalleRex.Providers;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Common;
using TalleRex.Providers.DNS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;

using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.MsSql;
using TalleRex.EnterpriseServer.Base.ResourcesChart;

using System.Web.Http;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Microsoft Online Web Service.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("")]
	[System.ComponentModel.ToolboxItem(false)]
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("esMicrosoftOnlineServices")]
	public class esMicrosoftOnlineServicesController : ApiController
	{
		private esMicrosoftOnlineServices _service = new esMicrosoftOnlineServices();

		[Route("CheckPublishingOfAzureAlertTemplate")]
		[HttpPost]
		public PublishingResult CheckPublishingOfAzureAlertTemplate([FromBody]CheckPublishingOfAzureAlertTemplateArgs body)
		{
			return _service.CheckPublishingOfAzureAlertTemplate(body.userId, body.itemId, body.templateId, body.onlyActiveUsers);
		}

		[HttpGet]
		[Route("GetAllAzureResourcesTypesOfTenants/{userId}/{itemId}")]
		public string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId)
		{
			return _service.GetAllAzureResourcesTypesOfTenants(userId, itemId);
		}

		[Route("GetAzureTenants/{userId}")]
		[HttpGet]
		public string[] GetAzureTenants(int userId)
		{
			return _service.GetAzureTenants(userId);
		}

		[Route("AddOrUpdateAzureActivityLogAlertTemplate")]
		[HttpPost]
		public AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate([FromBody]AddOrUpdateAzureActivityLogAlertTemplateArgs body)
		{
			return _service.AddOrUpdateAzureActivityLogAlertTemplate(body.userId, body.templateId, body.enable, body.disablingAlertOnCustomerLevel, body.resourceType, body.name, body.description, body.emailAddresses, body.category, body.operationName, body.eventLevel, body.status, body.caller);
		}

		[Route("AddOrUpdateAzureMetricAlertTemplate")]
		[HttpPost]
		public AlertTemplate AddOrUpdateAzureMetricAlertTemplate([FromBody]AddOrUpdateAzureMetricAlertTemplateArgs body)
		{
			return _service.AddOrUpdateAzureMetricAlertTemplate(body.userId, body.templateId, body.enable, body.disablingAlertOnCustomerLevel, body.resourceType, body.name, body.description, body.emailAddresses, body.severity, body.evaluationFrequency, body.windowSize, body.metricCriterias);
		}

		[HttpPost]
		[Route("CreateOrUpdateAzureAlertRules")]
		public void CreateOrUpdateAzureAlertRules([FromBody]CreateOrUpdateAzureAlertRulesArgs body)
		{
			_service.CreateOrUpdateAzureAlertRules(body.itemId, body.resourceGroup, body.locationForNewResourceGroup, body.alertTemplateId);
		}

		[HttpPost]
		[Route("GetAzureActivityLogOperations/{userId}")]
		public ActivityLogOperation[] GetAzureActivityLogOperations(int userId, [FromBody]string resourceType)
		{
			return _service.GetAzureActivityLogOperations(userId, resourceType);
		}

		[HttpPost]
		[Route("GetAzureMetricDefinitions/{userId}/{itemId}")]
		public MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, [FromBody]string resourceType)
		{
			return _service.GetAzureMetricDefinitions(userId, itemId, resourceType);
		}

		[HttpGet]
		[Route("GetAzureSavedSearches/{userId}")]
		public SavedSearch[] GetAzureSavedSearches(int userId)
		{
			return _service.GetAzureSavedSearches(userId);
		}

		[Route("AddOrUpdateAzureLogAlertActionTemplate")]
		[HttpPost]
		public AlertTemplate AddOrUpdateAzureLogAlertActionTemplate([FromBody]AddOrUpdateAzureLogAlertActionTemplateArgs body)
		{
			return _service.AddOrUpdateAzureLogAlertActionTemplate(body.userId, body.templateId, body.enable, body.disablingAlertOnCustomerLevel, body.name, body.description, body.emailAddresses, body.savedSearchQuery, body.savedSearchId, body.thresholdOperator, body.thresholdValue, body.customEmailSubject, body.severity, body.scheduleInterval, body.scheduleQueryTimeSpan);
		}

		#region Azure Agreement

		[Route("GetCloudAgreementAcceptanceForOrganization/{itemId}")]
		[HttpGet]
		public CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId)
		{
			return _service.GetCloudAgreementAcceptanceForOrganization(itemId);
		}

		[Route("AcceptCloudAgreement")]
		[HttpPost]
		public byte[] AcceptCloudAgreement([FromBody]CloudAgreementAcceptance acceptance)
		{
			return _service.AcceptCloudAgreement(acceptance);
		}

		[Route("ResetCloudAgreementAcceptance/{itemId}")]
		[HttpGet]
		public void ResetCloudAgreementAcceptance(int itemId)
		{
			_service.ResetCloudAgreementAcceptance(itemId);
		}

		[Route("CheckCustomerAgreementsExistanse/{itemId}")]
		[HttpGet]
		public bool CheckCustomerAgreementsExistanse(int itemId)
		{
			return _service.CheckCustomerAgreementsExistanse(itemId);
		}

		[Route("SendMSCloudAgreementMessages")]
		[HttpPost]
		public void SendMSCloudAgreementMessages([FromBody]SendMSCloudAgreementMessagesArgs body)
		{
			_service.SendMSCloudAgreementMessages(body.itemId, body.webPortalUrl, body.email);
		}

		#endregion

		#region Guest-users

		[HttpPost]
		[Route("GetGuestUsersPaged")]
		public GuestUsersPaged GetGuestUsersPaged([FromBody]GetGuestUsersPagedArgs body)
		{
			return _service.GetGuestUsersPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("RemoveGuestUser/{itemId}/{userPrincipalName}/{objectId}")]
		[HttpDelete]
		public void RemoveGuestUser(int itemId, string userPrincipalName, string objectId)
		{
			_service.RemoveGuestUser(itemId, userPrincipalName, objectId);
		}

		[HttpGet]
		[Route("GetGuestUser/{itemId}/{objectId}")]
		public GuestUser GetGuestUser(int itemId, string objectId)
		{
			return _service.GetGuestUser(itemId, objectId);
		}

		[HttpPost]
		[Route("InviteGuestUser")]
		public void InviteGuestUser([FromBody]InviteGuestUserArgs body)
		{
			_service.InviteGuestUser(body.itemId, body.emailAddress, body.inviteMessage, body.expirationTimeInDays, body.redirectUrl);
		}

		[Route("UpdateGuestUserExpirationTime/{itemId}/{objectId}/{expirationTimeInDays}")]
		[HttpPatch]
		public void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays)
		{
			_service.UpdateGuestUserExpirationTime(itemId, objectId, expirationTimeInDays);
		}

		#endregion

		#region Azure Domain Service

		[Route("GetCustomerAzureSubscription/{itemId}")]
		[HttpGet]
		public Subscription GetCustomerAzureSubscription(int itemId)
		{
			return _service.GetCustomerAzureSubscription(itemId);
		}

		[HttpPatch]
		[Route("UpdateAzureSubscriptionFriendlyName/{itemId}/{newFriendlyName}")]
		public void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName)
		{
			_service.UpdateAzureSubscriptionFriendlyName(itemId, newFriendlyName);
		}	

		[HttpGet]
		[Route("GetAzureADDomainService/{itemId}")]
		public AzureResource GetAzureADDomainService(int itemId)
		{
			return _service.GetAzureADDomainService(itemId);
		}

		[Route("RemoveAzureADDomainService/{itemId}/{removeVirtualNetwotkAndResourceGroup}")]
		[HttpDelete]
		public ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup)
		{
			return _service.RemoveAzureADDomainService(itemId, removeVirtualNetwotkAndResourceGroup);
		}

		[Route("GetAzureDomainServiceLocations/{itemId}")]
		[HttpGet]
		public AzureLocation[] GetAzureDomainServiceLocations(int itemId)
		{
			return _service.GetAzureDomainServiceLocations(itemId);
		}

		[HttpGet]
		[Route("GetAzureLocations/{itemId}/{providerNameSpace}/{resourceTypeName}")]
		public AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName)
		{
			return _service.GetAzureLocations(itemId, providerNameSpace, resourceTypeName);
		}

		[HttpGet]
		[Route("GetAzureResourceGroups/{itemId}")]
		public AzureResourceGroup[] GetAzureResourceGroups(int itemId)
		{
			return _service.GetAzureResourceGroups(itemId);
		}

		[Route("GetAzureVirtualNetworks/{itemId}/{resourceGroupName}")]
		[HttpGet]
		public AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName)
		{
			return _service.GetAzureVirtualNetworks(itemId, resourceGroupName);
		}

		[Route("RunAzureADDomainServiceCreateTask")]
		[HttpPost]
		public int RunAzureADDomainServiceCreateTask([FromBody]RunAzureADDomainServiceCreateTaskArgs body)
		{
			return _service.RunAzureADDomainServiceCreateTask(body.itemId, body.azureLocation, body.managedDomain, body.resourceGroupName, body.virtualNetworkName, body.virtualNetworkAddressSpace, body.domainServiceSubnetName, body.domainServiceSubnetAddressRange, body.workloadSubnetAddressRange);
		}

		[Route("RunAzureADDomainServiceRemoveTask/{itemId}/{removeVirtualNetwotkAndResourceGroup}")]
		[HttpPost]
		public int RunAzureADDomainServiceRemoveTask(int itemId, [FromBody]string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
		{
			return _service.RunAzureADDomainServiceRemoveTask(itemId, managedDomain, removeVirtualNetwotkAndResourceGroup);
		}

		#endregion

		#region Microsoft Online Services

		[HttpPatch]
		[Route("UpdateExchangeAccountAzureObjectId/{accountId}/{azureObjectId}")]
		public void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
		{
			_service.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
		}

		#region Security Center

		[HttpGet]
		[Route("GetSecurityPolicy/{itemId}/{subscriptionId}/{tenantId}")]
		public SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId)
		{
			return _service.GetSecurityPolicy(itemId, subscriptionId, tenantId);
		}

		[HttpPost]
		[Route("UpdateSecurityPolicySecurityContactEmails")]
		public void UpdateSecurityPolicySecurityContactEmails([FromBody]UpdateSecurityPolicySecurityContactEmailsArgs body)
		{
			_service.UpdateSecurityPolicySecurityContactEmails(body.itemId, body.subscriptionId, body.securityEmails, body.tenantId);
		}

		[HttpPost]
		[Route("IsAssignApiAppWithRoleToSubscription/{itemId}")]
		public bool IsAssignApiAppWithRoleToSubscription(int itemId, [FromBody]string role)
		{
			return _service.IsAssignApiAppWithRoleToSubscription(itemId, role);
		}

		#endregion

		#region SetO365UserEnabling

		[HttpPatch]
		[Route("SetO365UserEnabling/{itemId}/{accountId}/{enabled}")]
		public void SetO365UserEnabling(int itemId, int accountId, bool enabled)
		{
			_service.SetO365UserEnabling(itemId, accountId, enabled);
		}

		#endregion

		#region Azure

		[HttpPost]
		[Route("GetAzureRateCadrMetersPaged")]
		public MetersPaged GetAzureRateCadrMetersPaged([FromBody]GetAzureRateCadrMetersPagedArgs body)
		{
			return _service.GetAzureRateCadrMetersPaged(body.filterColumn, body.filterValue, body.filterAdditionalExpression, body.maximumRows, body.startRowIndex, body.sortColumn);
		}

		[Route("GetAzureRateCardMeteRates/{meterId}")]
		[HttpGet]
		public Rate[] GetAzureRateCardMeteRates(long meterId)
		{
			return _service.GetAzureRateCardMeteRates(meterId);
		}

		[HttpGet]
		[Route("GetAzureRateCards")]
		public RateCard[] GetAzureRateCards()
		{
			return _service.GetAzureRateCards();
		}

		[HttpPost]
		[Route("GetAzureBurnRateData")]
		public BurnRateData GetAzureBurnRateData([FromBody]GetAzureBurnRateDataArgs body)
		{
			return _service.GetAzureBurnRateData(body.organizationItemId, body.billingYear, body.billingMonth, body.currentDay, body.isSystemLevelMode, body.resourceGroups);
		}

		[HttpPost]
		[Route("GetAzureCostByResourcesData")]
		public AzureResourcesDataChart GetAzureCostByResourcesData([FromBody]GetAzureCostByResourcesDataArgs body)
		{
			return _service.GetAzureCostByResourcesData(body.organizationItemId, body.billingYear, body.billingMonth, body.currentDay, body.resourceCategory, body.resourceGroup, body.isSystemLevelMode, body.resourceGroups);
		}

		[Route("SetMinAzureBillingDate/{packageId}/{minAzureBillingDate}")]
		[HttpPatch]
		public void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate)
		{
			_service.SetMinAzureBillingDate(packageId, minAzureBillingDate);
		}


		[HttpPost]
		[Route("GenerateConsumptionReportFile")]
		public void GenerateConsumptionReportFile([FromBody]GenerateConsumptionReportFileArgs body)
		{
			_service.GenerateConsumptionReportFile(body.itemId, body.packageId, body.directory, body.@file, body.billingYear, body.billingMonth, body.isAdminFormat);
		}

		[HttpPost]
		[Route("GenerateConsumptionReportData")]
		public byte[] GenerateConsumptionReportData([FromBody]GenerateConsumptionReportDataArgs body)
		{
			return _service.GenerateConsumptionReportData(body.itemId, body.packageId, body.billingYear, body.billingMonth, body.isAdminFormat);
		}

		[Route("GetAzurePerDayPerOrganizationData/{billingYear}/{billingMonth}/{currentDay}")]
		[HttpGet]
		public PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay)
		{
			return _service.GetAzurePerDayPerOrganizationData(billingYear, billingMonth, currentDay);
		}

		[Route("GetAzurePerDayPerResourceData")]
		[HttpPost]
		public PerDayStackData GetAzurePerDayPerResourceData([FromBody]GetAzurePerDayPerResourceDataArgs body)
		{
			return _service.GetAzurePerDayPerResourceData(body.organizationItemId, body.billingYear, body.billingMonth, body.currentDay, body.isAdminReport, body.resourceGroups);
		}

		[Route("GetAzureConsumedReport/{billingYear}/{billingMonth}/{organizationItemId}")]
		[HttpGet]
		public ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId)
		{
			return _service.GetAzureConsumedReport(billingYear, billingMonth, organizationItemId);
		}

		[Route("SyncAzureCustomerBudget/{itemId}")]
		[HttpGet]
		public ResultObject SyncAzureCustomerBudget(int itemId)
		{
			return _service.SyncAzureCustomerBudget(itemId);
		}

		[Route("SynchronizeAadUsersAdditionalAttributes/{itemId}/{accountId}")]
		[HttpGet]
		public ResultObject SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId)
		{
			return _service.SynchronizeAadUsersAdditionalAttributes(itemId, accountId);
		}
		
		#endregion

		[HttpGet]
		[Route("CheckAzureProductUpgradeEligibility/{itemId}")]
		public AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId)
		{
			return _service.CheckAzureProductUpgradeEligibility(itemId);
		}

		[HttpGet]
		[Route("RunAzureTransitionToAzurePlanTask/{itemId}")]
		public int RunAzureTransitionToAzurePlanTask(int itemId)
		{
			return _service.RunAzureTransitionToAzurePlanTask(itemId);
		}

		[Route("GetAzureUtilizationRecordsLastTime/{itemId}")]
		[HttpGet]
		public DateTime? GetAzureUtilizationRecordsLastTime(int itemId)
		{
			return _service.GetAzureUtilizationRecordsLastTime(itemId);
		}

		#region Azure Plan
		[Route("SubscriptionIsAzurePlan/{itemId}/{subscriptionId}")]
		[HttpGet]
		public bool SubscriptionIsAzurePlan(int itemId, string subscriptionId)
		{
			return _service.SubscriptionIsAzurePlan(itemId, subscriptionId);
		}

		[Route("GetAzurePlanSubscription/{itemId}")]
		[HttpGet]
		public string GetAzurePlanSubscription(int itemId)
		{
			return _service.GetAzurePlanSubscription(itemId);
		}

		#endregion

		#endregion

		[HttpGet]
		[Route("GetDemoPdfDocument")]
		public byte[] GetDemoPdfDocument()
		{
			return _service.GetDemoPdfDocument();
		}


		#region Office 365
		[HttpGet]
		[Route("CheckAdminCredentials/{itemId}")]
		public bool CheckAdminCredentials(int itemId)
		{
			return _service.CheckAdminCredentials(itemId);
		}

		[Route("CleanUpO365LocalOnly/{itemId}")]
		[HttpGet]
		public ResultObject CleanUpO365LocalOnly(int itemId)
		{
			return _service.CleanUpO365LocalOnly(itemId);
		}

		[HttpPost]
		[Route("ChangeO365UsersLicenses")]
		public ChangeO365LicenseResultObject[] ChangeO365UsersLicenses([FromBody]ChangeO365UsersLicensesArgs body)
		{
			return _service.ChangeO365UsersLicenses(body.actionsData, body.selectedUser);
		}

		[HttpPost]
		[Route("RunChangeO365LicensesTask")]
		public int RunChangeO365LicensesTask([FromBody]RunChangeO365LicensesTaskArgs body)
		{
			return _service.RunChangeO365LicensesTask(body.itemId, body.actionsData, body.selectedUser);
		}

		[Route("ChangeO365UsersServicePlans")]
		[HttpPatch]
		public ChangeO365LicenseResultObject[] ChangeO365UsersServicePlans([FromBody]string[] actionsData)
		{
			return _service.ChangeO365UsersServicePlans(actionsData);
		}

        [HttpGet]
        [Route("IsExistsMsolServicesProperties")]
	    public bool IsExistsMsolServicesProperties()
	    {
	        return _service.IsExistsMsolServicesProperties();
	    }

	    [Route("IsExistsMsolServiceProperties/{serviceId}")]
		[HttpGet]
		public bool IsExistsMsolServiceProperties(int serviceId)
		{
			return _service.IsExistsMsolServiceProperties(serviceId);
		}

		[Route("DeleteMsolServicesProperties")]
		[HttpDelete]
		public void DeleteMsolServicesProperties()
		{
			_service.DeleteMsolServicesProperties();
		}

		[HttpGet]
		[Route("GetAllMsolServices/{userId}")]
		public ServiceInfo[] GetAllMsolServices(int userId)
		{
			return _service.GetAllMsolServices(userId);
		}

		[Route("SetSkypeOnlineUserPlan")]
		[HttpPost]
		public BoolResult SetSkypeOnlineUserPlan([FromBody]SetSkypeOnlineUserPlanArgs body)
		{
			return _service.SetSkypeOnlineUserPlan(body.itemId, body.planItemId, body.accountId, body.planId);
		}

		[Route("SetSkypeOnlineUserGeneralSettings/{itemId}/{accountId}")]
		[HttpPatch]
		public BoolResult SetSkypeOnlineUserGeneralSettings(int itemId, int accountId, [FromBody]SkypeOnlineUserPlan plan)
		{
			return _service.SetSkypeOnlineUserGeneralSettings(itemId, accountId, plan);
		}

		[Route("GetSkypeOnlineUserPlan/{itemID}/{planId}")]
		[HttpGet]
		public SkypeOnlineUserPlan GetSkypeOnlineUserPlan(int itemID, int planId)
		{
			return _service.GetSkypeOnlineUserPlan(itemID, planId);
		}

		[Route("AddSkypeOnlineUserPlan/{itemID}")]
		[HttpPost]
		public int AddSkypeOnlineUserPlan(int itemID, [FromBody]SkypeOnlineUserPlan plan)
		{
			return _service.AddSkypeOnlineUserPlan(itemID, plan);
		}

		[Route("UpdateSkypeOnlineUserPlan/{itemID}")]
		[HttpPatch]
		public int UpdateSkypeOnlineUserPlan(int itemID, [FromBody]SkypeOnlineUserPlan plan)
		{
			return _service.UpdateSkypeOnlineUserPlan(itemID, plan);
		}

		[Route("DeleteSkypeOnlineUserPlan/{itemID}/{planId}")]
		[HttpDelete]
		public int DeleteSkypeOnlineUserPlan(int itemID, int planId)
		{
			return _service.DeleteSkypeOnlineUserPlan(itemID, planId);
		}

		[Route("GetSkypeOnlineUsers/{itemId}")]
		[HttpGet]
		public SkypeOnlineUsersPagedResult GetSkypeOnlineUsers(int itemId)
		{
			return _service.GetSkypeOnlineUsers(itemId);
		}

		[Route("GetSkypeOnlineUsersPaged")]
		[HttpPost]
		public SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged([FromBody]GetSkypeOnlineUsersPagedArgs body)
		{
			return _service.GetSkypeOnlineUsersPaged(body.itemId, body.sortColumn, body.sortDirection, body.startRow, body.count);
		}

		[Route("GetSkypeOnlineUserGeneralSettings/{itemId}/{accountId}")]
		[HttpGet]
		public SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(int itemId, int accountId)
		{
			return _service.GetSkypeOnlineUserGeneralSettings(itemId, accountId);
		}

		[Route("GetSkypeOnlineUserPlans/{itemId}")]
		[HttpGet]
		public List<SkypeOnlineUserPlan> GetSkypeOnlineUserPlans(int itemId)
		{
			return _service.GetSkypeOnlineUserPlans(itemId);
		}

		[Route("GetSkypeOnlineUserPlanByAccountId/{accountId}")]
		[HttpGet]
		public SkypeOnlineUserPlan GetSkypeOnlineUserPlanByAccountId(int accountId)
		{
			return _service.GetSkypeOnlineUserPlanByAccountId(accountId);
		}

		[Route("GetSkypeOnlinePolicyList/{itemId}/{type}/{name}")]
		[HttpGet]
		public string[] GetSkypeOnlinePolicyList(int itemId, LyncPolicyType type, string name)
		{
			return _service.GetSkypeOnlinePolicyList(itemId, type, name);
		}

		[Route("SetOrganizationDefaultSkypeOnlineUserPlan/{itemId}/{planId}")]
		[HttpPatch]
		public int SetOrganizationDefaultSkypeOnlineUserPlan(int itemId, int planId)
		{
			return _service.SetOrganizationDefaultSkypeOnlineUserPlan(itemId, planId);
		}

		[Route("GetSkypeOnlineUsersByPlanId/{itemId}/{planId}")]
		[HttpGet]
		public List<SkypeOnlineUser> GetSkypeOnlineUsersByPlanId(int itemId, int planId)
		{
			return _service.GetSkypeOnlineUsersByPlanId(itemId, planId);
		}

		[Route("AssignSkypeOnlineUserPlanIfNeed")]
		[HttpPost]
		public bool AssignSkypeOnlineUserPlanIfNeed([FromBody]AssignSkypeOnlineUserPlanIfNeedArgs body)
		{
			return _service.AssignSkypeOnlineUserPlanIfNeed(body.offerId, body.itemId, body.accountId, body.selectedUser);
		}

		#region SkypeOnlineFederationController
		[HttpGet]
		[Route("GetFederationSettings/{itemId}")]
		public TenantFederationSettings GetFederationSettings(int itemId)
		{
			return _service.GetFederationSettings(itemId);
		}

		[Route("SetFederationSettings/{itemId}")]
		[HttpPatch]
		public TenantFederationSettings SetFederationSettings(int itemId, [FromBody]TenantFederationSettings federationSettings)
		{
			return _service.SetFederationSettings(itemId, federationSettings);
		}

		[Route("SetFederationExternalAccessType/{itemId}/{accessType}")]
		[HttpPatch]
		public FederationDomain[] SetFederationExternalAccessType(int itemId, FederationExternalAccessType accessType)
		{
			return _service.SetFederationExternalAccessType(itemId, accessType);
		}

		[HttpPatch]
		[Route("SetFederationAllowPublicUsers/{itemId}/{allowPublicUsers}")]
		public void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers)
		{
			_service.SetFederationAllowPublicUsers(itemId, allowPublicUsers);
		}

		[Route("GetSkypeOnlineFederationDomains/{itemId}")]
		[HttpGet]
		public FederationDomain[] GetSkypeOnlineFederationDomains(int itemId)
		{
			return _service.GetSkypeOnlineFederationDomains(itemId);
		}

		[Route("AddSkypeOnlineFederationDomain/{itemId}/{domainName}")]
		[HttpPost]
		public FederationDomain[] AddSkypeOnlineFederationDomain(int itemId, string domainName)
		{
			return _service.AddSkypeOnlineFederationDomain(itemId, domainName);
		}

		[HttpDelete]
		[Route("RemoveSkypeOnlineFederationDomain/{itemId}")]
		public FederationDomain[] RemoveSkypeOnlineFederationDomain(int itemId, [FromBody]FederationDomain domain)
		{
			return _service.RemoveSkypeOnlineFederationDomain(itemId, domain);
		}

		[Route("ChangeFederationDomain")]
		[HttpPost]
		public FederationDomain[] ChangeFederationDomain([FromBody]ChangeFederationDomainArgs body)
		{
			return _service.ChangeFederationDomain(body.itemId, body.domainOld, body.domainNew, body.status);
		}
		#endregion

		[Route("GetOffice365DomainDnsRecord/{dnsRecordType}")]
		[HttpPost]
		public DnsRecord GetOffice365DomainDnsRecord([FromBody]string domain, DnsRecordType dnsRecordType)
		{
			return _service.GetOffice365DomainDnsRecord(domain, dnsRecordType);
		}
		#endregion

		#region Additional roles
		[Route("AssignRequiredRolesIfNotExists/{itemId}")]
		[HttpGet]
		public void AssignRequiredRolesIfNotExists(int itemId)
		{
			_service.AssignRequiredRolesIfNotExists(itemId);
		}

		[Route("AssignAzureRoleToUser")]
		[HttpPost]
		public void AssignAzureRoleToUser([FromBody]AssignAzureRoleToUserArgs body)
		{
			_service.AssignAzureRoleToUser(body.itemId, body.userPrincipalName, body.objectId, body.roleName);
		}

		[Route("DeleteAzureRoleFromUser")]
		[HttpPost]
		public void DeleteAzureRoleFromUser([FromBody]DeleteAzureRoleFromUserArgs body)
		{
			_service.DeleteAzureRoleFromUser(body.itemId, body.userPrincipalName, body.objectId, body.roleName);
		}

		[Route("GetAzureRoleDefinitions/{itemId}")]
		[HttpGet]
		public AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId)
		{
			return _service.GetAzureRoleDefinitions(itemId);
		}

		[Route("GetAzureUserRoleAssignments/{itemId}")]
		[HttpGet]
		public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId)
		{
			return _service.GetAzureUserRoleAssignments(itemId);
		}
		#endregion

		#region Azure OMS Workspace

		[Route("CreateOrUpdateAzureOMSWorkspace")]
		[HttpPost]
		public ResultObject CreateOrUpdateAzureOMSWorkspace([FromBody]CreateOrUpdateAzureOMSWorkspaceArgs body)
		{
			return _service.CreateOrUpdateAzureOMSWorkspace(body.itemId, body.resourceGroupName, body.workspaceName, body.azureLocation, body.retentionInDays, body.windowsEventLogNames, body.sku);
		}

		[Route("RemoveAzureOMSWorkspace/{itemId}/{resourceGroupName}/{workspaceName}")]
		[HttpDelete]
		public ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName)
		{
			return _service.RemoveAzureOMSWorkspace(itemId, resourceGroupName, workspaceName);
		}

		[Route("GetAzureOMSWorkspace/{itemId}")]
		[HttpGet]
		public AzureOMSWorkspace GetAzureOMSWorkspace(int itemId)
		{
			return _service.GetAzureOMSWorkspace(itemId);
		}

		[HttpGet]
		[Route("GetAzureOMSWorkspaces/{itemId}")]
		public AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId)
		{
			return _service.GetAzureOMSWorkspaces(itemId);
		}

		[Route("QueryAzureActivityAlerts/{itemId}/{resourceGroupName}/{workspaceName}")]
		[HttpGet]
		public AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName)
		{
			return _service.QueryAzureActivityAlerts(itemId, resourceGroupName, workspaceName);
		}

        #endregion

        #region Azure monitor

        [Route("GetAzureAlertTemplates/{userId}")]
        [HttpGet]
        public List<AlertTemplate> GetAzureAlertTemplates(int userId)
        {
            return _service.GetAzureAlertTemplates(userId);
        }

		[Route("GetAzureAlertTemplate/{id}")]
		[HttpGet]
		public AlertTemplate GetAzureAlertTemplate(int id)
		{
			return _service.GetAzureAlertTemplate(id);
		}

		[Route("DeleteAzureAlertTemplate/{userId}/{id}")]
		[HttpDelete]
		public void DeleteAzureAlertTemplate(int userId, int id)
		{
			_service.DeleteAzureAlertTemplate(userId, id);
		}

		[Route("GetAzureAlertTemplateByName/{userId}/{name}")]
		[HttpGet]
		public AlertTemplate GetAzureAlertTemplateByName(int userId, string name)
		{
			return _service.GetAzureAlertTemplateByName(userId, name);
		}
		[Route("GetAzureActivityLogAlertTemplate/{id}")]
		[HttpGet]
		public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id)
		{
			return _service.GetAzureActivityLogAlertTemplate(id);
		}

		[HttpGet]
		[Route("GetAzureMetricAlertTemplate/{id}")]
		public MetricAlertTemplate GetAzureMetricAlertTemplate(int id)
		{
			return _service.GetAzureMetricAlertTemplate(id);
		}

		[HttpGet]
		[Route("GetAzureLogAlertActionTemplate/{id}")]
		public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id)
		{
			return _service.GetAzureLogAlertActionTemplate(id);
		}

		[HttpPost]
		[Route("GetAzureAlertTemplatesPaged")]
		public AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged([FromBody]GetAzureAlertTemplatesPagedArgs body)
		{
			return _service.GetAzureAlertTemplatesPaged(body.userId, body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}


		#endregion

		[Route("GetCloudSolutionPartnerType/{userId}")]
		[HttpGet]
		public CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId)
		{
			return _service.GetCloudSolutionPartnerType(userId);
		}

		#region Partner Center Billing Profile

		[HttpGet]
		[Route("GetPartnerBillingProfile/{packageId}")]
		public PartnerBillingProfile GetPartnerBillingProfile(int packageId)
		{
			return _service.GetPartnerBillingProfile(packageId);
		}
		#endregion

		#region Office 365 users
		[Route("O365UserHasMailbox/{itemId}/{userPrincipalName}")]
		[HttpGet]
		public bool O365UserHasMailbox(int itemId, string userPrincipalName)
		{
			return _service.O365UserHasMailbox(itemId, userPrincipalName);
		}

		[Route("GetExistingAzureSubscriptions/{itemId}")]
		[HttpGet]
		public MosSubscription[] GetExistingAzureSubscriptions(int itemId)
		{
			return _service.GetExistingAzureSubscriptions(itemId);
		}

		[Route("AddOrAttachAzureSubscription")]
		[HttpPost]
		public ResultObject AddOrAttachAzureSubscription([FromBody]AddOrAttachAzureSubscriptionArgs body)
		{
			return _service.AddOrAttachAzureSubscription(body.itemId, body.azureOfferId, body.userId, body.subscriptionId);
		}

		[Route("SuspendAzureSubscription/{itemId}")]
		[HttpGet]
		public ResultObject SuspendAzureSubscription(int itemId)
		{
			return _service.SuspendAzureSubscription(itemId);
		}
		#endregion

		#region O365 Health
		[HttpGet]
		[Route("GetHealth/{itemId}")]
		public O365Health GetHealth(int itemId)
		{
			return _service.GetHealth(itemId);
		}

		[HttpGet]
		[Route("GetIncidentMessages/{itemId}/{incidentId}")]
		public Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident GetIncidentMessages(int itemId, string incidentId)
		{
			return _service.GetIncidentMessages(itemId, incidentId);
		}
		#endregion

		#region Office 365 licenses statistics
		[HttpGet]
		[Route("GetO365LicenseStatistics/{itemId}")]
		public O365LicenseStatistics GetO365LicenseStatistics(int itemId)
		{
			return _service.GetO365LicenseStatistics(itemId);
		}
		#endregion

		#region Office 365 OneDrive
		[Route("GetO365OneDrivesInfo/{itemId}")]
		[HttpPost]
		public List<O365OneDriveInfo> GetO365OneDrivesInfo(int itemId, [FromBody] string[] usersPrincipalNames)
		{
			return _service.GetO365OneDrivesInfo(itemId, usersPrincipalNames);
		}

		[HttpGet]
		[Route("GetOneDriveInfo/{organizationItemId}/{userPrincipalName}")]
		public OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName)
		{
			return _service.GetOneDriveInfo(organizationItemId, userPrincipalName);
		}

		#endregion

		#region Partner API

		[HttpGet]
		[Route("GetPartnerPasswordExpiryInfo/{serviceId}")]
		public MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo(int serviceId)
		{
			return _service.GetPartnerPasswordExpiryInfo(serviceId);
		}

		[HttpGet]
		[Route("VerifyRefreshToken")]
		public bool VerifyRefreshToken()
		{
			return _service.VerifyRefreshToken();
		}

		#endregion

		#region Office 365 customer
		[Route("O365CustomerExist/{itemId}/{tenantId}")]
		[HttpGet]
		public BoolResult O365CustomerExist(int itemId, Guid tenantId)
		{
			return _service.O365CustomerExist(itemId, tenantId);
		}

		[Route("O365CreateCustomer/{itemId}")]
		[HttpPost]
		public O365CustomerCreateResult O365CreateCustomer(int itemId, [FromBody]O365CreateCustomer profile)
		{
			return _service.O365CreateCustomer(itemId, profile);
		}

		[Route("O365UpdateProfile/{itemId}/{tenantId}")]
		[MethodAccess("SpaceExchangeServer", "organization_settings_o365_settings", RoleAccessType.Write)]
		[HttpPost]
		public ResultObject O365UpdateProfile(int itemId, Guid tenantId, [FromBody]O365Profile profile)
		{
			return _service.O365UpdateProfile(itemId, tenantId, profile);
		}

		[Route("O365GetProfileByTenantId/{itemId}/{tenantId}")]
		[HttpGet]
		public ProfileResult O365GetProfileByTenantId(int itemId, Guid tenantId)
		{
			return _service.O365GetProfileByTenantId(itemId, tenantId);
		}
		#endregion

		#region Office 365 domains
		[HttpPost]
		[Route("AddO365Domain/{itemId}/{domainId}")]
		public O365DomainInfoResult AddO365Domain(int itemId, int domainId)
		{
			return _service.AddO365Domain(itemId, domainId);
		}

		[Route("ChangeO365DomainType/{itemId}/{domainId}/{type}")]
		[HttpPatch]
		public ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type)
		{
			return _service.ChangeO365DomainType(itemId, domainId, type);
		}

		[Route("GetO365Domain/{itemId}/{domainId}")]
		[HttpGet]
		public O365DomainInfo GetO365Domain(int itemId, int domainId)
		{
			return _service.GetO365Domain(itemId, domainId);
		}

		[Route("GetO365DomainDnsRecords/{itemId}/{domainId}")]
		[HttpGet]
		public List<DnsRecord> GetO365DomainDnsRecords(int itemId, int domainId)
		{
			return _service.GetO365DomainDnsRecords(itemId, domainId);
		}

		[Route("GetO365DomainVerificationDns/{itemId}/{domainId}")]
		[HttpGet]
		public O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId)
		{
			return _service.GetO365DomainVerificationDns(itemId, domainId);
		}

		[Route("VerifyO365Domain/{itemId}/{domainId}")]
		[HttpGet]
		public ResultObject VerifyO365Domain(int itemId, int domainId)
		{
			return _service.VerifyO365Domain(itemId, domainId);
		}
		#endregion

		[Route("SetUserSynchronizationWithO365/{itemId}/{accountId}/{syncStatus}")]
		[HttpPatch]
		public IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus)
		{
			return _service.SetUserSynchronizationWithO365(itemId, accountId, syncStatus);
		}

		[Route("RecreateO365Account/{itemId}/{accountId}")]
		[HttpGet]
		public IntResult RecreateO365Account(int itemId, int accountId)
		{
			return _service.RecreateO365Account(itemId, accountId);
		}

		[Route("RegenerateO365ApiClientCredential/{itemId}")]
		[HttpGet]
		public ResultObject RegenerateO365ApiClientCredential(int itemId)
		{
			return _service.RegenerateO365ApiClientCredential(itemId);
		}

		[Route("O365RegisterNewApiClient/{itemId}")]
		[HttpGet]
		public O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId)
		{
			return _service.O365RegisterNewApiClient(itemId);
		}

		[Route("RemoveO365Domain/{itemId}/{domainId}")]
		[HttpDelete]
		public ResultObject RemoveO365Domain(int itemId, int domainId)
		{
			return _service.RemoveO365Domain(itemId, domainId);
		}

		[Route("SetO365UserPassword/{itemId}/{accountId}")]
		[HttpPatch]
		public ResultObject SetO365UserPassword(int itemId, int accountId, [FromBody]string password)
		{
			return _service.SetO365UserPassword(itemId, accountId, password);
		}

		[Route("VerifyServiceSettings/{serviceId}")]
		[HttpGet]
		public IntResult VerifyServiceSettings(int serviceId)
		{
			return _service.VerifyServiceSettings(serviceId);
		}

		[Route("SyncOrgDomainsWithO365Domains/{itemId}")]
		[HttpGet]
		public ResultObject SyncOrgDomainsWithO365Domains(int itemId)
		{
			return _service.SyncOrgDomainsWithO365Domains(itemId);
		}

		[Route("IsO365Domain/{itemId}/{domainId}")]
		[HttpGet]
		public int IsO365Domain(int itemId, int domainId)
		{
			return _service.IsO365Domain(itemId, domainId);
		}

		[Route("SetO365CustomerPassword")]
		[HttpPost]
		public ResultObject SetO365CustomerPassword([FromBody]SetO365CustomerPasswordArgs body)
		{
			return _service.SetO365CustomerPassword(body.itemId, body.upn, body.password, body.isNewCustomer);
		}

		[Route("ChangeTenantAzureAdmin")]
		[HttpPost]
		public ResultObject ChangeTenantAzureAdmin([FromBody]ChangeTenantAzureAdminArgs body)
		{
			return _service.ChangeTenantAzureAdmin(body.itemId, body.upn, body.password);
		}


		[Route("AutoVerifyO365Domain/{itemId}/{domainId}")]
		[HttpGet]
		public ResultObject AutoVerifyO365Domain(int itemId, int domainId)
		{
			return _service.AutoVerifyO365Domain(itemId, domainId);
		}

		[Route("GetResellerFreeContracts/{itemId}")]
		[HttpGet]
		public O365ContractsResult GetResellerFreeContracts(int itemId)
		{
			return _service.GetResellerFreeContracts(itemId);
		}

		#region Offer
		[HttpGet]
		[Route("GetAzureOffers")]
		public AzureOffer[] GetAzureOffers()
		{
			return _service.GetAzureOffers();
		}

		[HttpGet]
		[Route("GetAzureOfferById/{offerId}")]
		public AzureOffer GetAzureOfferById(string offerId)
		{
			return _service.GetAzureOfferById(offerId);
		}

		[HttpPost]
		[Route("UpdateAzureOffer")]
		public ResultObject UpdateAzureOffer([FromBody]UpdateAzureOfferArgs body)
		{
			return _service.UpdateAzureOffer(body.offer, body.offerIdBefore);
		}

		[Route("ImportO365Offers")]
		[HttpPost]
		public ResultObject ImportO365Offers([FromBody] O365Offer[] offers)
		{
			return _service.ImportO365Offers(offers);
		}

		[Route("GetO365Offers")]
		[HttpGet]
		public O365Offer[] GetO365Offers()
		{
			return _service.GetO365Offers();
		}

		[Route("GetO365OfferAddons/{offerId}")]
		[HttpGet]
		public O365Offer[] GetO365OfferAddons(string offerId)
		{
			return _service.GetO365OfferAddons(offerId);
		}

		[Route("ExcludeOfferAddonsAndNotAvailableIds")]
		[HttpPost]
		public string[] ExcludeOfferAddonsAndNotAvailableIds([FromBody]string[] offersIds)
		{
			return _service.ExcludeOfferAddonsAndNotAvailableIds(offersIds);
		}

		[Route("GetO365OfferById/{offerId}")]
		[HttpGet]
		public O365Offer GetO365OfferById(string offerId)
		{
			return _service.GetO365OfferById(offerId);
		}

		[Route("GetO365OfferWithPrerequisiteOffers/{offerId}")]
		[HttpGet]
		public O365Offer GetO365OfferWithPrerequisiteOffers(string offerId)
		{
			return _service.GetO365OfferWithPrerequisiteOffers(offerId);
		}

		[Route("AddO365Offer")]
		[HttpPost]
		public ResultObject AddO365Offer([FromBody] O365Offer offer)
		{
			return _service.AddO365Offer(offer);
		}

		[Route("UpdateO365Offer")]
		[HttpPatch]
		public ResultObject UpdateO365Offer([FromBody] O365Offer offer)
		{
			return _service.UpdateO365Offer(offer);
		}

		[Route("DeleteO365Offer/{offerId}")]
		[HttpDelete]
		public ResultObject DeleteO365Offer(string offerId)
		{
			return _service.DeleteO365Offer(offerId);
		}

		[Route("AddOrUpdateFullQuotaSubscriptionForAddon/{itemId}/{quantity}")]
		[HttpPost]
		public ResultObject AddOrUpdateFullQuotaSubscriptionForAddon(int itemId, [FromBody] string offerIdChain, int quantity)
		{
			return _service.AddOrUpdateFullQuotaSubscriptionForAddon(itemId, offerIdChain, quantity);
		}

		#endregion

		#region Organization license
		[Route("AddO365LicenseToUser/{isUserNew}")]
		[HttpPost]
		public ResultObject AddO365LicenseToUser([FromBody]O365UserLicense license, bool isUserNew)
		{
			return _service.AddO365LicenseToUser(license, isUserNew);
		}

		[HttpPost]
		[Route("AddO365LicenseToUsers")]
		public List<BulkAssignResultItem> AddO365LicenseToUsers([FromBody]AddO365LicenseToUsersArgs body)
		{
			return _service.AddO365LicenseToUsers(body.license, body.accountIds, body.selectedUser);
		}

		[Route("RunAssignO365LicenseTask")]
		[HttpPost]
		public int RunAssignO365LicenseTask([FromBody]RunAssignO365LicenseTaskArgs body)
		{
			return _service.RunAssignO365LicenseTask(body.itemId, body.license, body.accountIds, body.selectedUser);
		}

		[Route("RunChangeO365ServicePlansTask/{itemId}")]
		[HttpPost]
		public int RunChangeO365ServicePlansTask(int itemId, [FromBody]string[] actionsData)
		{
			return _service.RunChangeO365ServicePlansTask(itemId, actionsData);
		}

		[Route("RunSyncUsersWithO365Task/{itemId}/{syncStatus}")]
		[HttpPost]
		public int RunSyncUsersWithO365Task(int itemId, [FromBody]int[] accountIds, bool syncStatus)
		{
			return _service.RunSyncUsersWithO365Task(itemId, accountIds, syncStatus);
		}

		[Route("GetUserO365Licenses")]
		[HttpPost]
		public List<O365UserLicense> GetUserO365Licenses([FromBody]GetUserO365LicensesArgs body)
		{
			return _service.GetUserO365Licenses(body.itemId, body.accountId, body.useExtraData, body.withFullOfferPath);
		}

		[Route("DeleteUserO365License/{itemId}/{licenseId}")]
		[HttpDelete]
		public ResultObject DeleteUserO365License(int itemId, int licenseId)
		{
			return _service.DeleteUserO365License(itemId, licenseId);
		}

		[Route("UpdateO365UserAttributes")]
		[HttpPost]
		public ResultObject UpdateO365UserAttributes([FromBody]UpdateO365UserAttributesArgs body)
		{
			return _service.UpdateO365UserAttributes(body.orgUser, body.itemId, body.accountId, body.managerAccountName);
		}

		[Route("UpdateAzureADUserMobilePhone/{itemId}/{accountId}")]
		[HttpPatch]
		public ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, [FromBody] string mobilePhone)
		{
			return _service.UpdateAzureADUserMobilePhone(itemId, accountId, mobilePhone);
		}

		[Route("ChangeUserO365License/{licenseToRemoveId}")]
		[HttpPatch]
		public ResultObject ChangeUserO365License([FromBody]O365UserLicense licenseToAdd, int licenseToRemoveId)
		{
			return _service.ChangeUserO365License(licenseToAdd, licenseToRemoveId);
		}

		[Route("StartSetFullQuotaTask/{packageId}")]
		[HttpGet]
		public void StartSetFullQuotaTask(int packageId)
		{
			_service.StartSetFullQuotaTask(packageId);
		}

		[Route("UpdateUserO365Licenses/{itemId}/{accountId}")]
		[HttpPatch]
		public ResultObject UpdateUserO365Licenses(int itemId, int accountId, [FromBody] List<O365UserLicense> licenses)
		{
			return _service.UpdateUserO365Licenses(itemId, accountId, licenses);
		}

		[HttpGet]
		[Route("SyncUserO365Licenses/{itemId}/{accountId}")]
		public ResultObject SyncUserO365Licenses(int itemId, int accountId)
		{
			return _service.SyncUserO365Licenses(itemId, accountId);
		}

		[Route("GetLocalO365UserLicenses/{itemId}/{accountId}")]
		[HttpGet]
		public O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId)
		{
			return _service.GetLocalO365UserLicenses(itemId, accountId);
		}

		[Route("GetRemoteO365UserLicenses/{itemId}/{accountId}")]
		[HttpGet]
		public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId)
		{
			return _service.GetRemoteO365UserLicenses(itemId, accountId);
		}

		[Route("GetRemoteO365UserLicensesByUpn/{itemId}/{userPrincipalName}")]
		[HttpGet]
		public O365UserLicense[] GetRemoteO365UserLicensesByUpn(int itemId, string userPrincipalName)
		{
			return _service.GetRemoteO365UserLicensesByUpn(itemId, userPrincipalName);
		}

		[Route("SetUserO365Roles/{itemId}/{accountId}/{roles}")]
		[HttpPatch]
		public void SetUserO365Roles(int itemId, int accountId, O365UserRoles roles)
		{
			_service.SetUserO365Roles(itemId, accountId, roles);
		}

		[Route("GetUserO365Roles/{itemId}/{accountId}")]
		[HttpGet]
		public O365UserRoles GetUserO365Roles(int itemId, int accountId)
		{
			return _service.GetUserO365Roles(itemId, accountId);
		}

		[Route("SyncUserO365Roles/{itemId}/{accountId}")]
		[HttpGet]
		public O365UserRolesResult SyncUserO365Roles(int itemId, int accountId)
		{
			return _service.SyncUserO365Roles(itemId, accountId);
		}

		[HttpGet]
		[Route("GetO365UsersForImport/{itemId}")]
		public List<ExchangeAccount> GetO365UsersForImport(int itemId)
		{
			return _service.GetO365UsersForImport(itemId);
		}

		[HttpGet]
		[Route("GetO365Users/{itemId}/{tenantId}")]
		public List<string> GetO365Users(int itemId, string tenantId)
		{
			return _service.GetO365Users(itemId, tenantId);
		}

		[HttpGet]
		[Route("GetO365GroupsForImport/{itemId}")]
		public List<OrganizationSecurityGroup> GetO365GroupsForImport(int itemId)
		{
			return _service.GetO365GroupsForImport(itemId);
		}

		[HttpPost]
		[Route("ImportO365Users")]
		public IntResult ImportO365Users([FromBody]ImportO365UsersArgs body)
		{
			return _service.ImportO365Users(body.itemId, body.accounts, body.locationId, body.serviceLevelId, body.selectedUser);
		}

		[Route("RunImportAADUsersTask")]
		[HttpPost]
		public int RunImportAADUsersTask([FromBody]RunImportAADUsersTaskArgs body)
		{
			return _service.RunImportAADUsersTask(body.itemId, body.accounts, body.locationId, body.serviceLevelId, body.selectedUser);
		}


		[Route("ImportO365Groups/{itemId}/{locationId}")]
		[HttpPost]
		public IntResult ImportO365Groups(int itemId, [FromBody] List<ExchangeAccount> accounts, int locationId)
		{
			return _service.ImportO365Groups(itemId, accounts, locationId);
		}

		[Route("SyncGroupWithO365/{itemId}/{accountId}")]
		[HttpPost]
		public ResultObject SyncGroupWithO365(int itemId, int accountId, [FromBody] List<ExchangeAccount> usersToDelete)
		{
			return _service.SyncGroupWithO365(itemId, accountId, usersToDelete);
		}

		[Route("UnSyncGroupWithO365/{itemId}/{accountId}")]
		[HttpGet]
		public ResultObject UnSyncGroupWithO365(int itemId, int accountId)
		{
			return _service.UnSyncGroupWithO365(itemId, accountId);
		}

		[Route("SyncDomainsWithAAD/{itemId}")]
		[HttpPost]
		public ResultObject SyncDomainsWithAAD(int itemId, [FromBody] string[] domainsForImportOrNull)
		{
			return _service.SyncDomainsWithAAD(itemId, domainsForImportOrNull);
		}

		[Route("GetOfferReferences/{offerId}")]
		[HttpGet]
		public List<Office365OfferReference> GetOfferReferences(string offerId)
		{
			return _service.GetOfferReferences(offerId);
		}

		[Route("AddOfferReferences/{offerId}")]
		[HttpPost]
		public ResultObject AddOfferReferences(string offerId, [FromBody] List<string> references)
		{
			return _service.AddOfferReferences(offerId, references);
		}

		[Route("UnsetFullQuotaSubscriptions/{itemId}")]
		[HttpGet]
		public void UnsetFullQuotaSubscriptions(int itemId)
		{
			_service.UnsetFullQuotaSubscriptions(itemId);
		}

		[Route("SetFullQuotaSubscriptions/{itemId}")]
		[HttpPatch]
		public void SetFullQuotaSubscriptions(int itemId)
		{
			_service.SetFullQuotaSubscriptions(itemId);
		}
		#endregion

		#region O365 resource groups
		[Route("GetAllO365ResourceGroups")]
		[HttpGet]
		public List<O365ResourceGroup> GetAllO365ResourceGroups()
		{
			return _service.GetAllO365ResourceGroups();
		}

		[Route("GetO365OfferResourceGroups/{offerId}")]
		[HttpGet]
		public List<O365ResourceGroup> GetO365OfferResourceGroups(string offerId)
		{
			return _service.GetO365OfferResourceGroups(offerId);
		}

		[Route("SaveO365ResourceGroups/{offerId}")]
		[HttpPost]
		public void SaveO365ResourceGroups(string offerId, [FromBody]List<O365ResourceGroup> groups)
		{
			_service.SaveO365ResourceGroups(offerId, groups);
		}

		[HttpPost]
		[Route("CheckMosOfferResourceGroup")]
		public bool CheckMosOfferResourceGroup([FromBody]CheckMosOfferResourceGroupArgs body)
		{
			return _service.CheckMosOfferResourceGroup(body.resourceGroup, body.offerIds);
		}
		#endregion

		#region Request models
		[FromBodyAttribute]public class CheckPublishingOfAzureAlertTemplateArgs
		{
			public int userId;
			public int itemId;
			public int templateId;
			public bool onlyActiveUsers;
		}

		[FromBodyAttribute]public class AddOrUpdateAzureActivityLogAlertTemplateArgs
		{
			public int userId;
			public int templateId;
			public bool enable;
			public bool disablingAlertOnCustomerLevel;
			public string resourceType { get; set; }
			public string name { get; set; }
			public string description { get; set; }
			public string emailAddresses { get; set; }
			public string category { get; set; }
			public string operationName { get; set; }
			public string eventLevel { get; set; }
			public string status { get; set; }
			public string caller { get; set; }
		}

		[FromBodyAttribute]public class AddOrUpdateAzureMetricAlertTemplateArgs
		{
			public int userId;
			public int templateId;
			public bool enable;
			public bool disablingAlertOnCustomerLevel;
			public string resourceType { get; set; }
			public string name { get; set; }
			public string description { get; set; }
			public string emailAddresses { get; set; }
			public int severity;
			public string evaluationFrequency { get; set; }
			public string windowSize { get; set; }
			public MetricCriteriaEntity[] metricCriterias { get; set; }
		}

		[FromBodyAttribute]public class CreateOrUpdateAzureAlertRulesArgs
		{
			public int itemId;
			public string resourceGroup { get; set; }
			public string locationForNewResourceGroup { get; set; }
			public int alertTemplateId;
		}

		[FromBodyAttribute]public class AddOrUpdateAzureLogAlertActionTemplateArgs
		{
			public int userId;
			public int templateId;
			public bool enable;
			public bool disablingAlertOnCustomerLevel;
			public int thresholdValue;
			public int scheduleInterval;
			public int scheduleQueryTimeSpan;
			public string name { get; set; }
			public string description { get; set; }
			public string emailAddresses { get; set; }
			public string savedSearchQuery { get; set; }
			public string savedSearchId { get; set; }
			public string thresholdOperator { get; set; }
			public string customEmailSubject { get; set; }
			public string severity { get; set; }
		}

		[FromBodyAttribute]public class SendMSCloudAgreementMessagesArgs
		{
			public int itemId;
			public string webPortalUrl { get; set; }
			public string email { get; set; }
		}

		[FromBodyAttribute]public class GetGuestUsersPagedArgs
		{
			public int itemId;
			public int startRow;
			public int maximumRows;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}

		[FromBodyAttribute]public class InviteGuestUserArgs
		{
			public int itemId;
			public int expirationTimeInDays;
			public string emailAddress { get; set; }
			public string inviteMessage { get; set; }
			public string redirectUrl { get; set; }
		}

		[FromBodyAttribute]public class RunAzureADDomainServiceCreateTaskArgs
		{
			public int itemId;
			public string azureLocation { get; set; }
			public string managedDomain { get; set; }
			public string resourceGroupName { get; set; }
			public string virtualNetworkName { get; set; }
			public string virtualNetworkAddressSpace { get; set; }
			public string domainServiceSubnetName { get; set; }
			public string domainServiceSubnetAddressRange { get; set; }
			public string workloadSubnetAddressRange { get; set; }
		}

		[FromBodyAttribute]public class UpdateSecurityPolicySecurityContactEmailsArgs
		{
			public int itemId;
			public string subscriptionId { get; set; }
			public List<string> securityEmails { get; set; }
			public string tenantId { get; set; }
		}

		[FromBodyAttribute]public class GetAzureRateCadrMetersPagedArgs
		{
			public int maximumRows;
			public int startRowIndex;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string filterAdditionalExpression { get; set; }
			public string sortColumn { get; set; }
		}

		[FromBodyAttribute]public class GetAzureBurnRateDataArgs
		{
			public int organizationItemId;
			public int billingYear;
			public int billingMonth;
			public int currentDay;
			public bool isSystemLevelMode;
			public string[] resourceGroups { get; set; }
		}

		[FromBodyAttribute]public class GetAzureCostByResourcesDataArgs
		{
			public int organizationItemId;
			public int billingYear;
			public int billingMonth;
			public int currentDay;
			public bool isSystemLevelMode;
			public string resourceCategory { get; set; }
			public string resourceGroup { get; set; }
			public string[] resourceGroups { get; set; }
		}

		[FromBodyAttribute]public class GenerateConsumptionReportFileArgs
		{
			public int itemId;
			public int packageId;
			public string directory { get; set; }
			public string file { get; set; }
			public int billingYear;
			public int billingMonth;
			public bool isAdminFormat;
		}

		[FromBodyAttribute]public class GenerateConsumptionReportDataArgs
		{
			public int itemId;
			public int packageId;
			public int billingYear;
			public int billingMonth;
			public bool isAdminFormat;
		}

		[FromBodyAttribute]public class GetAzurePerDayPerResourceDataArgs
		{
			public int organizationItemId;
			public int billingYear;
			public int billingMonth;
			public int currentDay;
			public bool isAdminReport;

			public string[] resourceGroups { get; set; }
		}

		[FromBodyAttribute]public class ChangeO365UsersLicensesArgs
		{
			public UserInfo selectedUser;
			public string[] actionsData { get; set; }
		}

		[FromBodyAttribute]public class RunChangeO365LicensesTaskArgs
		{
			public int itemId;
			public UserInfo selectedUser;
			public string[] actionsData { get; set; }
		}

		[FromBodyAttribute]public class SetSkypeOnlineUserPlanArgs
		{
			public int itemId;
			public int? planItemId;
			public int accountId;
			public int planId;
		}

		[FromBodyAttribute]public class GetSkypeOnlineUsersPagedArgs
		{
			public int itemId;
			public string sortColumn { get; set; }
			public string sortDirection { get; set; }
			public int startRow;
			public int count;
		}

		[FromBodyAttribute]public class AssignSkypeOnlineUserPlanIfNeedArgs
		{
			public int itemId;
			public int accountId;
			public UserInfo selectedUser;
			public string offerId { get; set; }
		}

		[FromBodyAttribute]public class ChangeFederationDomainArgs
		{
			public int itemId;
			public string domainOld { get; set; }
			public string domainNew { get; set; }
			public DomainStatus status { get; set; }
		}

		[FromBodyAttribute]public class AssignAzureRoleToUserArgs
		{
			public int itemId;
			public string userPrincipalName { get; set; }
			public string objectId { get; set; }
			public string roleName { get; set; }
		}

		[FromBodyAttribute]public class DeleteAzureRoleFromUserArgs
		{
			public int itemId;
			public string userPrincipalName { get; set; }
			public string objectId { get; set; }
			public string roleName { get; set; }
		}

		[FromBodyAttribute]public class CreateOrUpdateAzureOMSWorkspaceArgs
		{
			public int itemId;
			public string resourceGroupName { get; set; }
			public string workspaceName { get; set; }
			public string azureLocation { get; set; }
			public int retentionInDays;
			public string[] windowsEventLogNames { get; set; }
			public SkuNameEnum sku { get; set; }
		}

		[FromBodyAttribute]public class GetAzureAlertTemplatesPagedArgs
		{
			public int userId;
			public int itemId;
			public int startRow;
			public int maximumRows;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}

		[FromBodyAttribute]public class SetO365CustomerPasswordArgs
		{
			public int itemId;
			public bool isNewCustomer;
			public string upn { get; set; }
			public string password { get; set; }
		}

		[FromBodyAttribute]public class ChangeTenantAzureAdminArgs
		{
			public int itemId;
			public string upn { get; set; }
			public string password { get; set; }
		}

		[FromBodyAttribute]public class UpdateAzureOfferArgs
		{
			public AzureOffer  offer;
			public string offerIdBefore { get; set; }
		}

		[FromBodyAttribute]public class AddO365LicenseToUsersArgs
		{
			public O365UserLicense license;
			public List<int> accountIds { get; set; }
			public UserInfo  selectedUser;
		}

		[FromBodyAttribute]public class RunAssignO365LicenseTaskArgs
		{
			public int itemId;
			public O365UserLicense license;
			public int[] accountIds { get; set; }
			public UserInfo selectedUser;
		}

		[FromBodyAttribute]public class GetUserO365LicensesArgs
		{
			public int itemId;
			public int accountId;
			public bool useExtraData;
			public bool withFullOfferPath;
		}

		[FromBodyAttribute]public class UpdateO365UserAttributesArgs
		{
			public OrganizationUser orgUser;
			public int itemId;
			public int accountId;
			public string managerAccountName { get; set; }
		}

		[FromBodyAttribute]public class ImportO365UsersArgs
		{
			public List<ExchangeAccount> accounts { get; set; }
			public int itemId;
			public int locationId;
			public int serviceLevelId;
			public UserInfo selectedUser;
		}

		[FromBodyAttribute]public class RunImportAADUsersTaskArgs
		{
			public int itemId;
			public int locationId;
			public int serviceLevelId;
			public UserInfo selectedUser;
			public List<ExchangeAccount> accounts { get; set; }
		}

		[FromBodyAttribute]public class CheckMosOfferResourceGroupArgs
		{
			public string resourceGroup { get; set; }
			public List<string> offerIds { get; set; }
		}

		[FromBodyAttribute]public class AddOrAttachAzureSubscriptionArgs
		{
			public int itemId;
			public int userId;
			public string azureOfferId { get; set; }
			public string subscriptionId { get; set; }
		}
		#endregion
	}
}
