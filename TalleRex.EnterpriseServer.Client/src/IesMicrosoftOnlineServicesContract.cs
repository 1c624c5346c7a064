using System;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Providers;
using TalleRex.Providers.OS;
using TalleRex.Providers.FTP;
using TalleRex.Providers.Utils;
using TalleRex.Providers.Mail;
using TalleRex.Providers.Exchange;
using TalleRex.Providers.SharePoint;
using TalleRex.Providers.StorageSpaces;
using TalleRex.Providers.VirtualizationForPanel;
using TalleRex.Providers.HyperV;
using TalleRex.Providers.VPS;
using TalleRex.Providers.Servers;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Virtualization;
using TalleRex.Providers.VPSForPanel;
using TalleRex.Providers.VPS2;
using TalleRex.Providers.ORGsEntNET;
using TalleRex.Providers.Lync;
using TalleRex.Providers.EnterpriseStorage;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.MSOnlineServices;
using TalleRex.Providers.DNS;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.MICROSOFTONLINESERVICESLib;
using Microsoft.Exchange.ServiceStatus.TenantCommunications.Data;
using Microsoft.Exchange.ServiceStatus.TenantCommunications;

namespace TalleRex.EnterpriseServer
{
	#region WCF Service Contracts

	[System.ServiceModel.ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver/", Name="esMicrosoftOnlineServices")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public interface IesMicrosoftOnlineServicesContract
    {
		#region AddOrUpdateAzureActivityLogAlertTemplate
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers);
		
		[System.ServiceModel.OperationContract]
		string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId);
		
		[System.ServiceModel.OperationContract]
		string[] GetAzureTenants(int userId);
		#endregion

		#region AddOrUpdateAzureActivityLogAlertTemplate

		[System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, 
int templateId, bool enable, bool disablingAlertOnCustomerLevel,
string resourceType, string name, string description, string emailAddresses, string category, string operationName, string eventLevel, string status, 
string caller);

		#endregion

		#region AddOrUpdateAzureMetricAlertTemplate
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureMetricAlertTemplate(
			int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel,
			string resourceType, string name, string description, string emailAddresses, int severity, string evaluationFrequency, string windowSize
, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaEntity[] metricCriterias);

		[System.ServiceModel.OperationContract]
		void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, string locationForNewResourceGroup, int alertTemplateId);

		#endregion

		#region GetAzureActivityLogOperations
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType);

		#endregion

        #region GetAzureMetricDefinitions
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType
);

		#endregion

		#region AddOrUpdateAzureLogAlertActionTemplate
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.SavedSearch[] GetAzureSavedSearches(int userId);

		[System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel,
string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, int thresholdValue, string 
customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan);
		#endregion

		#region Microsoft cloud agreement

		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId);
		
		[System.ServiceModel.OperationContract]
		byte[] AcceptCloudAgreement(TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance acceptance);
		
		[System.ServiceModel.OperationContract]
		void ResetCloudAgreementAcceptance(int itemId);
		
		[System.ServiceModel.OperationContract]
		bool CheckCustomerAgreementsExistanse(int itemId);
		
		[System.ServiceModel.OperationContract]
		void SendMSCloudAgreementMessages(int itemId, string webPortalUrl, string email);

		#endregion

		#region Guest User
		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged GetGuestUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		
		[System.ServiceModel.OperationContract]
		void RemoveGuestUser(int itemId, string userPrincipalName, string objectId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser GetGuestUser(int itemId, string objectId);
		
		[System.ServiceModel.OperationContract]
		void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl);
		
		[System.ServiceModel.OperationContract]
		void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays);
		#endregion

		#region Azure subscription

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription GetCustomerAzureSubscription(int itemId);

		[System.ServiceModel.OperationContract]
		void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource GetAzureADDomainService(int itemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureDomainServiceLocations(int itemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, 
string resourceTypeName);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[] GetAzureResourceGroups(int itemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName);

		[System.ServiceModel.OperationContract]
		int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain, string resourceGroupName,
			string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, 
			string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);

		[System.ServiceModel.OperationContract]
		int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup);

		[System.ServiceModel.OperationContract]
		void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy GetSecurityPolicy(
			int itemId, string subscriptionId, string tenantId);

		[System.ServiceModel.OperationContract]
		void UpdateSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, string[] securityEmails, string tenantId);

    [System.ServiceModel.OperationContract]
    bool IsAssignApiAppWithRoleToSubscription(int itemId, string role);

		[System.ServiceModel.OperationContract]
		void SetO365UserEnabling(int itemId, int accountId, bool enabled);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue, 
string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate[] GetAzureRateCardMeteRates(long meterId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard[] GetAzureRateCards();

		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.Azure.BurnRateData GetAzureBurnRateData(int organizationItemId, int billingYear, int billingMonth, 
int currentDay, bool isSystemLevelMode, string[] resourceGroups);
		
		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, 
int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups);

		[System.ServiceModel.OperationContract]
		void SetMinAzureBillingDate(int packageId, System.DateTime minAzureBillingDate);

		[System.ServiceModel.OperationContract]
		void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, 
bool isAdminFormat);
		
		[System.ServiceModel.OperationContract]
		byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat);

		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.Azure.PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay);
		
		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.Azure.PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, 
int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups);
		
		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.Azure.ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SyncAzureCustomerBudget(int itemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId);

		[System.ServiceModel.OperationContract]
		int RunAzureTransitionToAzurePlanTask(int itemId);

		[System.ServiceModel.OperationContract]
		System.Nullable<System.DateTime> GetAzureUtilizationRecordsLastTime(int itemId);
		
		[System.ServiceModel.OperationContract]
		bool SubscriptionIsAzurePlan(int itemId, string subscriptionId);
		
		[System.ServiceModel.OperationContract]
		string GetAzurePlanSubscription(int itemId);

		[System.ServiceModel.OperationContract]
		byte[] GetDemoPdfDocument();
		#endregion

		#region MO365

		[System.ServiceModel.OperationContract]
		bool CheckAdminCredentials(int itemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject CleanUpO365LocalOnly(int itemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ChangeO365LicenseResultObject[] ChangeO365UsersLicenses(string[] actionsData, 
TalleRex.EnterpriseServer.UserInfo selectedUser);
		
		[System.ServiceModel.OperationContract]
		int RunChangeO365LicensesTask(int itemId, string[] actionsData, TalleRex.EnterpriseServer.UserInfo selectedUser);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ChangeO365LicenseResultObject[] ChangeO365UsersServicePlans(string[] actionsData);

		[System.ServiceModel.OperationContract]
		bool IsExistsMsolServicesProperties();

		[System.ServiceModel.OperationContract]
		bool IsExistsMsolServiceProperties(int serviceId);

		[System.ServiceModel.OperationContract]
		void DeleteMsolServicesProperties();

		[System.ServiceModel.OperationContract]
		ServiceInfo[] GetAllMsolServices(int userId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.BoolResult SetSkypeOnlineUserPlan(int itemId, 
			int? planItemId, int accountId, int planId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.BoolResult SetSkypeOnlineUserGeneralSettings(int itemId, int accountId, SkypeOnlineUserPlan plan); 
		
		[System.ServiceModel.OperationContract]
		SkypeOnlineUserPlan GetSkypeOnlineUserPlan(int itemID, int planId);
		
		[System.ServiceModel.OperationContract]
		int AddSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan);
		
		[System.ServiceModel.OperationContract]
		int UpdateSkypeOnlineUserPlan(int itemID, SkypeOnlineUserPlan plan);
		
		[System.ServiceModel.OperationContract]
		int DeleteSkypeOnlineUserPlan(int itemID, int planId);
		
		[System.ServiceModel.OperationContract]
		SkypeOnlineUsersPagedResult GetSkypeOnlineUsers(int itemId);
		
		[System.ServiceModel.OperationContract]
        SkypeOnlineUsersPagedResult GetSkypeOnlineUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int count);

		[System.ServiceModel.OperationContract]
		SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(int itemId, int accountId); 
		
		[System.ServiceModel.OperationContract]
		SkypeOnlineUserPlan[] GetSkypeOnlineUserPlans(int itemId);
		
		[System.ServiceModel.OperationContract]
		SkypeOnlineUserPlan GetSkypeOnlineUserPlanByAccountId(int accountId);

		[System.ServiceModel.OperationContract]
		string[] GetSkypeOnlinePolicyList(int itemId, LyncPolicyType type, string name);

		[System.ServiceModel.OperationContract]
		int SetOrganizationDefaultSkypeOnlineUserPlan(int itemId, int planId);

		[System.ServiceModel.OperationContract]
        SkypeOnlineUser[] GetSkypeOnlineUsersByPlanId(int itemId, int planId);

		[System.ServiceModel.OperationContract]
		bool AssignSkypeOnlineUserPlanIfNeed(string offerId, int itemId, int accountId, TalleRex.EnterpriseServer.UserInfo selectedUser);

		#endregion

		#region Skype4BOnline.TenantFederationSettings

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings GetFederationSettings(int itemId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings SetFederationSettings(int itemId, 
TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings federationSettings);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] SetFederationExternalAccessType(int itemId, 
TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationExternalAccessType accessType);
		
		[System.ServiceModel.OperationContract]
		void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] GetSkypeOnlineFederationDomains(int itemId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] AddSkypeOnlineFederationDomain(int itemId, string domainName);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] RemoveSkypeOnlineFederationDomain(int itemId, 
TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain domain);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] ChangeFederationDomain(
			int itemId, string domainOld, string domainNew, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.DomainStatus status);

		#endregion

		#region DNS

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.DNS.DnsRecord GetOffice365DomainDnsRecord(string domain, TalleRex.Providers.DNS.DnsRecordType dnsRecordType);

		#endregion
		
		#region AzureRM

		[System.ServiceModel.OperationContract]
		void AssignRequiredRolesIfNotExists(int itemId);
		[System.ServiceModel.OperationContract]
		void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName);
		
		[System.ServiceModel.OperationContract]
		void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId);
        
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId);
        
        
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName, 
string azureLocation, int retentionInDays, string[] windowsEventLogNames, TalleRex.Providers.MicrosoftOnlineServices.AzureRM.SkuNameEnum sku);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace GetAzureOMSWorkspace(int itemId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[] GetAzureAlertTemplates(int userId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate GetAzureAlertTemplate(int id);

		[System.ServiceModel.OperationContract]
		void DeleteAzureAlertTemplate(int userId, int id);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate GetAzureAlertTemplateByName(int userId, string name);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate GetAzureMetricAlertTemplate(int id);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id);

		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.Azure.AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, 
string filterValue, string sortColumn, int startRow, int maximumRows);

		#endregion

		#region O365

		[System.ServiceModel.OperationContract]
		TalleRex.EnterpriseServer.Base.Azure.CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.BoolResult O365CustomerExist(int itemId, System.Guid tenantId);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult O365CreateCustomer(
			int itemId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer profile);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject O365UpdateProfile(int itemId, System.Guid tenantId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile profile);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.ProfileResult O365GetProfileByTenantId(int itemId, System.Guid tenantId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult AddO365Domain(int itemId, int domainId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject ChangeO365DomainType(int itemId, int domainId, TalleRex.Providers.MicrosoftOnlineServices.MosDomainTypes type);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo GetO365Domain(int itemId, int domainId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.DNS.DnsRecord[] GetO365DomainDnsRecords(int itemId, int domainId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject VerifyO365Domain(int itemId, int domainId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.ResultObjects.IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.ResultObjects.IntResult RecreateO365Account(int itemId, int accountId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject RegenerateO365ApiClientCredential(int itemId);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject RemoveO365Domain(int itemId, int domainId);
	
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SetO365UserPassword(int itemId, int accountId, string password);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.ResultObjects.IntResult VerifyServiceSettings(int serviceId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SyncOrgDomainsWithO365Domains(int itemId);
		
		[System.ServiceModel.OperationContract]
		int IsO365Domain(int itemId, int domainId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SetO365CustomerPassword(int itemId, string upn, string password, bool isNewCustomer);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject ChangeTenantAzureAdmin(int itemId, string upn, string password);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject AutoVerifyO365Domain(int itemId, int domainId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult GetResellerFreeContracts(int itemId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.AzureOffer[] GetAzureOffers();

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.AzureOffer GetAzureOfferById(string offerId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.Common.ResultObject UpdateAzureOffer(TalleRex.Providers.MicrosoftOnlineServices.Office365.AzureOffer offer, string offerIdBefore);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject ImportO365Offers(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] offers);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] GetO365Offers();

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] GetO365OfferAddons(string offerId);

        [System.ServiceModel.OperationContract]
        string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferById(string offerId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferWithPrerequisiteOffers(string offerId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.Common.ResultObject AddO365Offer(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.Common.ResultObject UpdateO365Offer(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.Common.ResultObject DeleteO365Offer(string offerId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.Common.ResultObject AddOrUpdateFullQuotaSubscriptionForAddon(int itemId, string offerIdChain, int quantity);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject AddO365LicenseToUser(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, bool isUserNew);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResultItem[] AddO365LicenseToUsers(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license,
			int[] accountIds, TalleRex.EnterpriseServer.UserInfo selectedUser);
		[System.ServiceModel.OperationContract]
		int RunAssignO365LicenseTask(int itemId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, int[] accountIds, TalleRex.EnterpriseServer.UserInfo selectedUser);

		[System.ServiceModel.OperationContract]
		int RunChangeO365ServicePlansTask(int itemId, string[] actionsData);
		
		[System.ServiceModel.OperationContract]
		int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetUserO365Licenses(int itemId, int accountId, bool useExtraData, bool withFullOfferPath);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject DeleteUserO365License(int itemId, int licenseId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone); 
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject ChangeUserO365License(
			TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense licenseToAdd,
			int licenseToRemoveId);

		[System.ServiceModel.OperationContract]
		void StartSetFullQuotaTask(int packageId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject UpdateUserO365Licenses(int itemId, int accountId, 
			TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SyncUserO365Licenses(int itemId, int accountId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId);
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetRemoteO365UserLicensesByUpn(int itemId, string userPrincipalName);

		[System.ServiceModel.OperationContract]
		void SetUserO365Roles(int itemId, int accountId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles roles);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles GetUserO365Roles(int itemId, int accountId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRolesResult SyncUserO365Roles(int itemId, int accountId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.HostedSolution.ExchangeAccount[] GetO365UsersForImport(int itemId);

		[System.ServiceModel.OperationContract]
		string[] GetO365Users(int itemId, string tenantId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[] GetO365GroupsForImport(int itemId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.ResultObjects.IntResult ImportO365Users(int itemId, 
			TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts, int locationId, int serviceLevelId, TalleRex.EnterpriseServer.UserInfo selectedUser);

		[System.ServiceModel.OperationContract]
		int RunImportAADUsersTask(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts, int locationId, int serviceLevelId,
			TalleRex.EnterpriseServer.UserInfo selectedUser);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.ResultObjects.IntResult ImportO365Groups(int itemId, 
			TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts, int locationId);
			
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SyncGroupWithO365(int itemId, int accountId, 
			TalleRex.Providers.HostedSolution.ExchangeAccount[] usersToDelete);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject UnSyncGroupWithO365(int itemId, int accountId);
		
		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.Office365OfferReference[] GetOfferReferences(string offerId);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.Common.ResultObject AddOfferReferences(string offerId, string[] references);

        [System.ServiceModel.OperationContract]
        void UnsetFullQuotaSubscriptions(int itemId);

        [System.ServiceModel.OperationContract]
        void SetFullQuotaSubscriptions(int itemId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] GetAllO365ResourceGroups();

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] GetO365OfferResourceGroups(string offerId);

        [System.ServiceModel.OperationContract]
        void SaveO365ResourceGroups(string offerId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] groups);

        [System.ServiceModel.OperationContract]
        bool CheckMosOfferResourceGroup(string resourceGroup, string[] offerIds);

        [System.ServiceModel.OperationContract]
        O365Health GetHealth(int itemId);

        [System.ServiceModel.OperationContract]
        Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident GetIncidentMessages(int itemId, string incidentId);

        [System.ServiceModel.OperationContract]
        O365LicenseStatistics GetO365LicenseStatistics(int itemId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[] GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames);

        [System.ServiceModel.OperationContract]
        TalleRex.EnterpriseServer.Base.o365.OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName);

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo(int serviceId);

		[System.ServiceModel.OperationContract]
		bool VerifyRefreshToken();

		[System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile GetPartnerBillingProfile(int packageId);

		[System.ServiceModel.OperationContract]
		bool O365UserHasMailbox(int itemId, string userPrincipalName);

        [System.ServiceModel.OperationContract]
		TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[] GetExistingAzureSubscriptions(int itemId); 
		
        [System.ServiceModel.OperationContract]
        TalleRex.Providers.Common.ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId);

        [System.ServiceModel.OperationContract]
        TalleRex.Providers.Common.ResultObject SuspendAzureSubscription(int itemId);
		#endregion
    }
	#endregion
}
