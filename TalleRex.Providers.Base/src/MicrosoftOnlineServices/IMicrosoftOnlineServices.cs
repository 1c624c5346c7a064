/*
 * Declares the provider contract for Microsoft cloud work: partner customers and tenants, domains,
 * users, licenses and roles, groups, service health, OneDrive, Azure billing, resource management
 * and monitoring, customer agreements, PST export, guest users and devices. It holds no state of
 * its own. Many tenant-scoped calls take an OrganizationO365Settings as their context, while the
 * customer, billing and upgrade calls take a tenant or customer id instead. User-level calls often
 * take both a principal name and an Azure object id for the same user, and callers must keep each
 * pair consistent.
 */
using System;
using System.Collections.Generic;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.ResultObjects;
using AlertCategory = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertCategory;
using AlertEventLevel = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertEventLevel;
using AlertStatus = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertStatus;
using AzurePlanInvoicePeriod = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling.AzurePlanInvoicePeriod;
using BulkAssignResult = TalleRex.Providers.Base.MicrosoftOnlineServices.BulkAssignResult;
using CreateUserInAADResult = TalleRex.Providers.Base.HostedSolution.CreateUserInAADResult;
using DnsRecord = TalleRex.Providers.DNS.DnsRecord;
using EwsFolder = TalleRex.Providers.Base.MicrosoftOnlineServices.EwsFolder;
using EwsFolderChange = TalleRex.Providers.Base.MicrosoftOnlineServices.EwsFolderChange;
using ISharePointOnlineService = TalleRex.Providers.Base.SharePointOnlineServices.ISharePointOnlineService;
using MSCloudAgreement = TalleRex.Providers.Base.MicrosoftOnlineServices.MSCloudAgreement;
using MessageForSavingToPst = TalleRex.Providers.Base.MicrosoftOnlineServices.MessageForSavingToPst;
using MsolAccountLicense = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense;
using O365UserRoles = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserRoles;
using OrganizationPasswordSettings = TalleRex.Providers.Base.HostedSolution.OrganizationPasswordSettings;
using SkuNameEnum = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.SkuNameEnum;
using SubscriptionStateAction = TalleRex.Providers.Base.MicrosoftOnlineServices.SubscriptionStateAction;
using SyncGroupWithO365Result = TalleRex.Providers.Base.MicrosoftOnlineServices.SyncGroupWithO365Result;
using SynchronizeO365UsersResult = TalleRex.Providers.Base.MicrosoftOnlineServices.SynchronizeO365UsersResult;
using User = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User;

namespace TalleRex.Providers.MicrosoftOnlineServices
{
    /// <summary>
    /// Extends five service interfaces, so a class implementing this must also implement all of
    /// their members. A reference of this type can be passed wherever any of those five is
    /// expected.
    /// </summary>
    public interface IMicrosoftOnlineServices : ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {

        #region Customers
        /// <summary>
        /// The customer calls are keyed by the tenant Guid alone, with no OrganizationO365Settings,
        /// unlike the domain calls that follow.
        /// </summary>
        BoolResult CustomerExist(Guid tenantId);
        BoolResult IsAllowedDelegateAccessForCustomer(Guid tenantId);
        O365Profile GetProfileByTenantId(Guid tenantId);
        O365CustomerCreateResult CreateCustomer(O365CreateCustomer profile);
        /// <summary>
        /// DeleteCustomer and DeletePartnerCustomerRelationship are separate calls with the same
        /// tenant argument. Both return nothing, so the caller gets no status object back.
        /// </summary>
        void DeleteCustomer(Guid tenantId);
        void DeletePartnerCustomerRelationship(Guid tenantId);
        /// <summary>
        /// The budget is set and read as a decimal per tenant. GetCustomerBudget returns a plain
        /// decimal rather than a result object, so it has no field for reporting an error or a
        /// missing value.
        /// </summary>
        void SetCustomerBudget(Guid tenantId, decimal budget);
        decimal GetCustomerBudget(Guid tenantId);
        ResultObject UpdateProfile(Guid tenantId, O365Profile profile);
        /// <summary>
        /// The domain calls all take the same settings and domain name pair, and this one also
        /// takes the MosDomainTypes value to apply. AddO365Domain returns a result wrapper, while
        /// GetO365Domain returns the bare O365DomainInfo.
        /// </summary>
        ResultObject ChangeO365DomainType(OrganizationO365Settings settings, string domainName, MosDomainTypes type);
        O365DomainInfoResult AddO365Domain(OrganizationO365Settings settings, string domainName);
        ResultObject RemoveO365Domain(OrganizationO365Settings settings, string domainName);
        O365DomainInfo GetO365Domain(OrganizationO365Settings settings, string domainName);
        O365DomainVerificationDns GetO365DomainVerificationDns(OrganizationO365Settings settings, string domainName);
        ResultObject VerifyO365Domain(OrganizationO365Settings settings, string domainName);
        /// <summary>
        /// The user and the manager are each passed twice, as principal name and as Azure object
        /// id, so each pair must name the same account. The password expiry choice is given at
        /// creation, separately from the later SetO365UserPasswordNeverExpire calls.
        /// </summary>
        CreateO365UserResult CreateO365User(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string orgDistinguishedName
            , string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired, OrganizationUser organizationUser);
        /// <summary>
        /// Unlike CreateO365User, this takes only a principal name, a country and the expiry flag,
        /// with no object id, manager or local user record.
        /// </summary>
        CreateUserInAADResult CreateUserInAAD(OrganizationO365Settings settings, string userPrincipalName, string country
            , bool passwordNeverExpired);
        /// <summary>
        /// Takes the tenant as a Guid plus a deltaUrl string, instead of the settings object that
        /// GetAADUser on the next line uses.
        /// </summary>
        UsersResponse GetAADUsers(Guid tenantId, string deltaUrl);
        User GetAADUser(OrganizationO365Settings o365Settings, string userPrincipalName);
        /// <summary>
        /// The property is chosen by its name as a string, so a misspelled or wrong name is not
        /// caught at compile time.
        /// </summary>
        void SetAADUserDateProperty(OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, DateTime value);
        UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(OrganizationO365Settings settings);
        IntResult RemoveO365User(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId);
        /// <summary>
        /// The API client credential calls take a nullable tenant Guid, so null is a legal argument
        /// at the type level. What null selects is left to the implementation.
        /// </summary>
        O365ApiClientCredentialResult GetO365ApiClientCredential(Guid? tenantId);
        StringResultObject RegenerateO365ApiClientCredential(Guid? tenantId);
        ResultObject RemoveO365ApiClientCredential(Guid? tenantId);
        O365RegisterNewApiClientResult O365RegisterNewApiClient(Guid? tenantId);
        ResultObject SetO365UserPassword(OrganizationO365Settings settings, string userPrincipalName, string password, string azureObjectId);
        ResultObject SetO365UserEnabling(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, bool isEnable);
        ResultObject SetO365PasswordPolicy(string domainName, OrganizationO365Settings o365Settings, OrganizationPasswordSettings pswSettings);
        /// <summary>
        /// This form names the user by principal name only. The next form adds the Azure object id,
        /// matching the principal name and object id pairs used elsewhere.
        /// </summary>
        ResultObject SetO365UserPasswordNeverExpire(string userPrincipalName, OrganizationO365Settings o365Settings, bool value);
        ResultObject SetO365UserPasswordNeverExpireUsingObjectId(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings, bool value);
        /// <summary>
        /// Takes the whole OrganizationUser for the current identity, the new principal name
        /// separately, and the settings last. This argument order differs from the calls around it.
        /// </summary>
        ResultObject SetO365UserPrincipalName(OrganizationUser user, string newUserPrincipalName, OrganizationO365Settings o365Settings);
        /// <summary>
        /// Takes the whole local user array in one call along with a deleteUnmatchedUsers flag, and
        /// returns a single SynchronizeO365UsersResult for the batch.
        /// </summary>
        SynchronizeO365UsersResult SynchronizeO365Users(OrganizationO365Settings settings, OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers);
        /// <summary>
        /// Takes no arguments, so whatever it checks comes from settings the implementation already
        /// holds. VerifyRefreshToken below also takes none, and it returns a plain bool rather than
        /// a result object.
        /// </summary>
        IntResult VerifyServiceSettings();
        bool VerifyRefreshToken();
        List<O365DomainInfo> GetO365AllTenantDomains(OrganizationO365Settings settings);

        O365ContractsResult GetResellerContracts();
        /// <summary>
        /// parentOffers is an array here but a List in CreatMosOrder, so a caller passing the same
        /// parents to both must convert between the two types.
        /// </summary>
        List<MosSubscription> GetMosSubscriptions(OrganizationO365Settings settings, O365Offer offer, O365Offer[] parentOffers);
        /// <summary>
        /// parentOffers is optional and defaults to null. C# compiles that default into each call
        /// site, so changing it here does not reach existing callers until they are rebuilt.
        /// </summary>
        void CreatMosOrder(OrganizationO365Settings settings, O365Offer offer, int quantity, List<O365Offer> parentOffers = null);
        /// <summary>
        /// Single-user assignment returns a Guid, while the bulk form on the next line returns one
        /// BulkAssignResult for the whole list.
        /// </summary>
        Guid AssignLicenseToUser(OrganizationUser user, OrganizationO365Settings settings, O365Offer offer);
        BulkAssignResult AssignLicenseToUsers(List<OrganizationUser> users, OrganizationO365Settings settings, O365Offer offer);
        OrganizationUser[] GetADUsersFromAADUsers(OrganizationO365Settings settings, OrganizationUser[] users);
        /// <summary>
        /// There are three forms of attribute sync. This one names the user and manager by
        /// principal name and object id. The next also takes the local OrganizationUser and a
        /// separate adUser. SyncUserEmptyAttributesFromOrgUser takes only the local user, with no
        /// manager or syncImmutableId flag.
        /// </summary>
        void SyncUserAttributes(string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, OrganizationO365Settings settings,
            bool syncImmutableId);
        void SyncUserAttributesFromOrgUser(OrganizationUser orgUser, OrganizationUser adUser, string userPrincipalName, string azureObjectId, string managerPrincipalName,
            string managerAzureObjectId, OrganizationO365Settings settings, bool syncImmutableId);
        void SyncUserEmptyAttributesFromOrgUser(OrganizationUser orgUser, string userPrincipalName, string azureObjectId, OrganizationO365Settings settings);
        /// <summary>
        /// Mobile phone and office are synced one value at a time, each passed as a plain string
        /// alongside the user's principal name and object id.
        /// </summary>
        void SyncUserMobilePhone(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string mobilePhone);
        void SyncUserOffice(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string office);
        /// <summary>
        /// Returns a string and passes the checkOnly flag through to the implementation.
        /// SetAadUserLocationAttributes on the next line also returns a string and takes the adUser
        /// record.
        /// </summary>
        string SyncUserAttributesRemoteEmptyOnly(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, bool checkOnly);
        string SetAadUserLocationAttributes(string userPrincipalName,string azureObjectId, OrganizationO365Settings settings, OrganizationUser adUser);
        /// <summary>
        /// Adds one offer and removes another in a single call and returns one Guid, unlike
        /// RemoveLicenseFromUser, which returns nothing.
        /// </summary>
        Guid ChangeUserLicense(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, O365Offer offerToAdd, O365Offer offerToRemove);
        void RemoveLicenseFromUser(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, O365Offer offer);
        /// <summary>
        /// The singular form looks up one user by principal name and object id.
        /// GetUsersO365Licenses takes an array of users and returns one flat list for all of them.
        /// </summary>
        List<O365UserLicense> GetUserO365Licenses(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings);
        List<O365UserLicense> GetUsersO365Licenses(OrganizationUser[] users, OrganizationO365Settings settings);
        List<O365Entitlement> GetO365Entitlements(OrganizationO365Settings settings);
        List<DnsRecord> GetO365DomainDnsRecords(string domain, OrganizationO365Settings settings);
        /// <summary>
        /// Service plans are read for one license, picked by skuId. UpdateUserLicensesServicePlans
        /// writes back a whole list of O365UserLicense, the same type that GetUserO365Licenses
        /// returns.
        /// </summary>
        List<O365LicenseServicePlan> GetUserO365ServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuId);
        void UpdateUserLicensesServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, List<O365UserLicense> licenses);
        /// <summary>
        /// The return type is Guid?, so callers must handle a null result. A
        /// SubscriptionStateAction is passed alongside the new quantity.
        /// </summary>
        Guid? UpdateOfferLicenseQuantity(OrganizationO365Settings settings, O365Offer offer, int quantity, SubscriptionStateAction subscriptionAction);
        /// <summary>
        /// Works on a subscription id string rather than an offer, takes maxAllowedValue as an int
        /// alongside the requested quantity, and returns nothing.
        /// </summary>
        void UpdateSubscriptionQuantity(OrganizationO365Settings settings, string subscriptionId, int quantity, SubscriptionStateAction subscriptionAction, int maxAllowedValue);
        O365Offer GetO365OfferDetail(string offerId);
        O365Offer[] GetO365OffersDetail();
        /// <summary>
        /// GetO365UserRoles returns the same O365UserRoles type that SetO365UserRoles takes as
        /// newRoles, so roles can be read, changed and written back. GetO365UsersRoles handles many
        /// accounts at once and returns OrganizationUser records.
        /// </summary>
        O365UserRoles GetO365UserRoles(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId);
        OrganizationUser[] GetO365UsersRoles(OrganizationO365Settings settings, ExchangeAccount[] accounts);
        void SetO365UserRoles(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, O365UserRoles newRoles);
        /// <summary>
        /// The three user listings have different shapes. The first returns ExchangeAccount records
        /// from settings. The second returns plain strings from a tenant id passed as a string
        /// rather than a Guid. The third returns OrganizationUser records from settings.
        /// </summary>
        List<ExchangeAccount> GetAllO365Users(OrganizationO365Settings settings);
        List<string> GetAllTenantUsers(string tenantId);
        List<OrganizationUser> GetAllO365OrgUsers(OrganizationO365Settings settings);

        #endregion

        #region Security Groups
        // --- Synchronization of security groups ---
        SyncGroupWithO365Result SyncGroupWithO365(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync, List<ExchangeAccount> members, List<ExchangeAccount> oldMembers, bool deleteUnmatchedUsers, bool onlyChecking);
        /// <summary>
        /// Takes only the settings and the group, with no member lists or flags, unlike the sync
        /// call above it.
        /// </summary>
        void UnSyncGroupWithO365(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync);
        /// <summary>
        /// This listing returns a List, while the security and distribution list calls below return
        /// arrays, so callers cannot use one collection type across them.
        /// </summary>
        List<OrganizationSecurityGroup> GetAllO365Groups(OrganizationO365Settings settings);       
        //distributionList gouped
        OrganizationSecurityGroup[] GetO365SecurityGroups(OrganizationO365Settings settings);      
        OrganizationSecurityGroup[] GetO365DistributionListGroups(OrganizationO365Settings settings);       
        /// <summary>
        /// Members are looked up by group display name as a string. The add and remove calls below
        /// take the OrganizationSecurityGroup object and one ExchangeAccount each.
        /// </summary>
        ExchangeAccount[] GetO365GroupMembers(OrganizationO365Settings settings, string groupDisplayName); 
        void RemoveUserFromO365Group(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync, ExchangeAccount account);
        void AddUserToO365Group(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync, ExchangeAccount user);

        List<MsolAccountLicense> GetAllAssignedLicenses(OrganizationO365Settings settings);
        #endregion


         #region ServiceStatus
        /// <summary>
        /// Both status calls take a locale string. The events call also filters by an EventType
        /// array and an int count of past days.
        /// </summary>
        ServiceInformationList GetServiceInformationForTenant(OrganizationO365Settings settings, string locale);
        TenantDomainEventList GetEventsForTenant(OrganizationO365Settings settings, EventType[] eventTypes, int pastDays, string locale);
        #endregion

        #region OnDrive
        /// <summary>
        /// Both OneDrive queries take the same settings and principal name array and return a List
        /// of O365OneDriveInfo, so a caller can switch between them without changing its types.
        /// </summary>
        List<O365OneDriveInfo> GetO365OneDrivesInfo(OrganizationO365Settings o365Settings, string[] usersPrincipalNames);
        List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(OrganizationO365Settings o365Settings, string[] usersPrincipalNames);
        #endregion
        #region Password policy

        /// <summary>
        /// The partner form takes no arguments, while the user form needs the tenant settings and a
        /// principal name. Both return MsolUserPasswordExpiryInfo.
        /// </summary>
        MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo();
        MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo(OrganizationO365Settings o365Settings, string userPrincipalName);

        #endregion

        #region Check availability of Org admin impersonation
        bool OrgAdminImpersonationAssignmentIfNotYet(OrganizationO365Settings o365Settings);
        bool O365UserHasMailbox(OrganizationO365Settings o365Settings, string userPrincipalName);
        #endregion

        #region Azure Billing
        /// <summary>
        /// The rate card is chosen by currency and region strings alone, with no customer or
        /// settings.
        /// </summary>
        RateCard GetAzureRateCard(string currency, string region);
        /// <summary>
        /// granularity defaults to UtilizationGranularity.Daily. As with any C# optional parameter,
        /// that default is fixed into each call site at compile time.
        /// </summary>
        UtilizationRecord[] GetAzureUtilizationRecords(string customerId, string subscriptionId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity granularity = UtilizationGranularity.Daily);
        /// <summary>
        /// Records are chosen by customer id, currency and an AzurePlanInvoicePeriod, rather than
        /// by the start and end times used in the call above.
        /// </summary>
        UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecords(string customerId, string currency, AzurePlanInvoicePeriod period);
        /// <summary>
        /// The billing calls use customer and subscription ids as strings, not the Guid tenant ids
        /// of the customer section.
        /// </summary>
        string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId);
        Subscription GetCustomerSubscription(string customerId, string subscriptionId);
        void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName);
        PartnerBillingProfile GetPartnerBillingProfile();
        /// <summary>
        /// Both calls take tenant settings. The availability check returns a plain bool, while the
        /// admin credential check returns a BoolResult.
        /// </summary>
        bool CheckO365UserAvailability(OrganizationO365Settings o365Settings, string userPrincipalName);
        BoolResult CheckAdminCredentials(OrganizationO365Settings o365Settings);
        #endregion

        #region Security and Compliance
        /// <summary>
        /// The policy is read per subscription id, but the update takes only the settings and the
        /// SecurityPolicy, with no separate subscription id.
        /// </summary>
        SecurityPolicy GetSecurityPolicy(OrganizationO365Settings orgSettings, string subscriptionId);
        void UpdateSubscriptionSecurityPolicy(OrganizationO365Settings orgSettings, SecurityPolicy securityPolicy);
        /// <summary>
        /// Takes the role as a string, so a wrong role name is not caught at compile time. The
        /// answer comes back as a plain bool.
        /// </summary>
        bool IsAssignApiAppWithRoleToSubscription(OrganizationO365Settings orgSettings, string role);
        #endregion

        #region Product upgrade
        /// <summary>
        /// The upgrade calls take the tenant id as a string. CreateProductUpgradeRequest returns a
        /// string, and CheckStatusProductUpgradeRequest takes a string upgradeId together with the
        /// same tenant id.
        /// </summary>
        AzureProductUpgradesEligibility CheckProductUpgradeEligibility(string tenantId);
        string CreateProductUpgradeRequest(string tenantId);
        bool CheckStatusProductUpgradeRequest(string tenantId, string upgradeId);
        string GetAzurePlanCatalogItemId();

        #endregion

        #region Azure Resource Manager

        AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);
        void SetupAzureOmsWorkspaceEventLog(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string eventLog, bool on);
        /// <summary>
        /// All ten location, name and address arguments are strings, so swapping two of them, such
        /// as a subnet name and its address range, still compiles. Check the argument order against
        /// this signature when calling.
        /// </summary>
        void CreateAzureADDomainService(OrganizationO365Settings o365Settings, string azureLocation, string managedDomain,
                                        string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace,
                                        string domainServiceSubnetName, string workloadSubnetName,
                                        string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);
        /// <summary>
        /// retentionInDays is an int and the Windows event logs come as a string array. The result
        /// is an AzureOMSWorkspace, the same type GetAzureOMSWorkspaces returns as an array.
        /// </summary>
        AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace(OrganizationO365Settings o365Settings,
            string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays,
            string[] windowsEventLogNames, SkuNameEnum skuName);
        void RemoveAzureOMSWorkspace(OrganizationO365Settings o365Settings,
            string resourceGroupName, string workspaceName);
        AzureOMSWorkspace[] GetAzureOMSWorkspaces(OrganizationO365Settings o365Settings);
        AzureActivityItem[] QueryAzureActivityAlerts(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);

        AzureResource GetAzureADDomainService(OrganizationO365Settings o365Settings);
        /// <summary>
        /// removeVirtualNetworkAndResourceGroup is passed straight to the implementation.
        /// GetAzureADDomainService above returns the service as a generic AzureResource.
        /// </summary>
        void RemoveAzureADDomainService(OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup);

        AzureLocation[] GetAzureDomainServiceLocations(OrganizationO365Settings o365Settings);

        AzureLocation[] GetAzureLocationsForResourceType(OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName);
        AzureResourceGroup[] GetAzureResourceGroups(OrganizationO365Settings o365Settings);
        AzureVirtualNetwork[] GetAzureVirtualNetworks(OrganizationO365Settings o365Settings, string resourceGroupName);

        void AssignRequiredRolesIfNotExists(OrganizationO365Settings o365Settings);
        /// <summary>
        /// Assign and delete share one signature: the user by principal name and object id, then
        /// the role name and the subscription id, all as strings.
        /// </summary>
        void AssignAzureRoleToUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId);
        void DeleteAzureRoleFromUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId);

        AzureRoleDefinition[] GetAzureRoleDefinitions(OrganizationO365Settings o365Settings, string subscriptionId);

        AzureUserRoleAssignment[] GetAzureUserRoleAssignments(OrganizationO365Settings o365Settings, string subscriptionId);

        AzureResource[] GetAzureResources(OrganizationO365Settings o365Settings);

        #endregion

        #region Azure Monitor
        /// <summary>
        /// The action group call and the alert calls each take a resource group name plus a
        /// separate locationForNewResourceGroup string.
        /// </summary>
        ActionGroupEntity CreateOrUpdateAzureEmailActionGroup(OrganizationO365Settings o365Settings,
            string resourceGroup, string locationForNewResourceGroup, ActionGroupEntity actionGroupEntity);
        /// <summary>
        /// Takes the action group as an actionGroupId string, as the metric and log alert calls
        /// also do, along with enum values for category, event level and status.
        /// </summary>
        ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert(OrganizationO365Settings o365Settings,
            string resourceGroup, string locationForNewResourceGroup, string name, string description,
            string resourceId, AlertCategory category, string operationName, AlertEventLevel eventLevel, AlertStatus status, string caller,
            string actionGroupId, bool enabled);
        void DeleteAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType);
        /// <summary>
        /// severity is an int here but a string in CreateOrUpdateAzureLogAlertAction.
        /// evaluationFrequency and windowSize are strings, so their format is not checked by the
        /// compiler.
        /// </summary>
        MetricAlertTemplate CreateOrUpdateAzureMetricAlert(OrganizationO365Settings o365Settings,
            string resourceGroup, string locationForNewResourceGroup, string name, string description,
            string resourceId,
            string actionGroupId,
            bool enabled, int severity,
            string evaluationFrequency, string windowSize,
            MetricCriteria[] metricCriterias);
        /// <summary>
        /// Deletion here takes a template name and a resource type, like
        /// DeleteAzureActivityLogAlert, while DeleteAzureAzureLogAlertAction takes only a template
        /// name.
        /// </summary>
        void DeleteAzureMetrisAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType);
        ActivityLogAlertTemplate GetAzureActivityLogAlert(OrganizationO365Settings o365Settings,
            string resourceGroup, string name);
        AlertTemplate[] GetAzureAlertRules(OrganizationO365Settings o365Settings);
        AzureAlertRuleDetails[] GetAzureAlertRulesWithDetails(OrganizationO365Settings o365Settings);
        ActivityLogOperation[] GetAzureActivityLogOperations(OrganizationO365Settings o365Settings, string resourceType);
        MetricDefinition[] GetAzureMetricDefinitions(OrganizationO365Settings o365Settings, string resourceType);
        /// <summary>
        /// Saved searches are read by workspace resource id, the same string parameter that
        /// CreateOrUpdateAzureLogAlertAction takes.
        /// </summary>
        SavedSearch[] GetAzureSavedSearches(OrganizationO365Settings o365Settings, string workspaceResourceId);
        /// <summary>
        /// thresholdValue, scheduleInterval and scheduleQueryTimeSpan are ints, and the threshold
        /// operator and severity are strings. Only each value's type is checked at compile time,
        /// not its range or spelling.
        /// </summary>
        LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(OrganizationO365Settings o365Settings,
                                                       string workspaceResourceId,
                                                       string name, string description,
                                                       string thresholdOperator, int thresholdValue,
                                                       string actionGroupId,
                                                       string customEmailSubject,
                                                       string severity,
                                                       string savedSearchName,
                                                       string savedSearchQuery,
                                                       int scheduleInterval,
                                                       int scheduleQueryTimeSpan,
                                                       bool enabled);
        void DeleteAzureAzureLogAlertAction(OrganizationO365Settings o365Settings, string templateName);
        #endregion

        #region Customer agreements
        bool CheckCustomerAgreementsExistanse(string customerId);
        /// <summary>
        /// attestationId is a nullable Guid, so null is a legal value. The agreement date is a
        /// DateTime whose kind the signature does not fix.
        /// </summary>
        void CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc, Guid? attestationId);
        MSCloudAgreement[] GetCustomerAgreements(string customerId);
        #endregion

        #region PST Export service
        /// <summary>
        /// The file calls take a FileNameContainer for a single file and a folder name with a
        /// search pattern for groups of files. FilesExists and GetFiles share that folder and
        /// pattern pair.
        /// </summary>
        bool FileExists(FileNameContainer filePath);
        bool FilesExists(string folderName, string pattern);
        void FileCreate(FileNameContainer filePath);
        void FileDelete(FileNameContainer filePath);
        string[] GetFiles(string folderName, string pattern);
        void PersonalStorageTryOpen(FileNameContainer pstFile);
        /// <summary>
        /// Returns a HashSet of strings, so duplicate entries collapse and no order is promised.
        /// The process state is passed as a plain int.
        /// </summary>
        HashSet<string> GetExportMailboxProcessStateHash(string processInfoFileName, int processState);
        void PersonalStorageCreate(FileNameContainer pstFile);
        void PersonalStorageRootFolderAddSubFolder(string pstFileName, string folderName);

        /// <summary>
        /// Folder creation and lookup both take the EwsFolder changes and the primary mailbox
        /// folder name. GetFolderIdFromPst returns a string, the same type the add calls below take
        /// as folderIdFromPst.
        /// </summary>
        void CreateFoldersInPst(string pstFileName, EwsFolder[] folders, EwsFolderChange[] foldersChanges, string primaryPstMailboxFolder);

        string GetFolderIdFromPst(string pstFileName, string primaryPstMailboxFolder, EwsFolderChange[] foldersChanges, EwsFolder fcFolder);

        /// <summary>
        /// The message, calendar, contact and task calls share one shape: PST file name, folder id,
        /// folder class and the item as raw bytes. The byte format is not checked by the type
        /// system.
        /// </summary>
        void AddMessageToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] mapiMessage);
        void AddCalendarToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] calendar);
        void AddContactToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact);
        void AddTaskToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] task);

        /// <summary>
        /// Adds many items in one call from MessageForSavingToPst entries, instead of one byte
        /// array per call as above.
        /// </summary>
        void AddItemsToPst(string pstFileName, MessageForSavingToPst[] mapiMessages);
        /// <summary>
        /// Names the process info file with a FileNameContainer, while
        /// GetExportMailboxProcessStateHash takes a process info file name as a plain string.
        /// </summary>
        void WriteExportMailboxProcessItem(FileNameContainer processInfoFile, string itemId);
        void ChangePstFolderClass(string pstFileName, string folderIdFromPst, string folderClass);
        #endregion

        #region Guest users
        /// <summary>
        /// Guest users are looked up and removed by an object id string, and InviteGuestUser
        /// returns a string.
        /// </summary>
        GuestUser[] GetGuestUsers(OrganizationO365Settings settings);
        GuestUser GetGuestUser(OrganizationO365Settings settings, string objectId);
        void RemoveGuestUser(OrganizationO365Settings settings, string objectId);
        string InviteGuestUser(OrganizationO365Settings settings, string email, string inviteMessage, string redirectUrl, string displayName);
        #endregion

        #region Check MFA on user level
        /// <summary>
        /// Takes only a principal name, with no OrganizationO365Settings, so the caller passes no
        /// tenant context.
        /// </summary>
        bool IsMfaEnabled(string userPrincipalName);
        #endregion

        #region Azure AD Devices
        /// <summary>
        /// Returns the devices as an AadDevice array, using the settings alone.
        /// </summary>
        AadDevice[] GetAllDevices(OrganizationO365Settings settings);
        #endregion


    }
}
