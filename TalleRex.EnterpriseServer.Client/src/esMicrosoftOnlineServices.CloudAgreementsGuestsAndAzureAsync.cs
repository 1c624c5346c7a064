/*
 * Async client wrappers for remote operations on cloud agreements, guest users, Azure domain
 * services, Azure resources, security policies and Azure billing data. Every method follows one
 * pattern. It puts its parameters, in declaration order, into an object array and awaits the
 * inherited InvokeAsync with an operation-name string. It then either ignores the returned array
 * or casts its first element to the declared result type. The methods keep no state of their own
 * and need no call order; the partial class derives from ServiceProxy and implements
 * IesMicrosoftOnlineServicesContract.
 */
namespace TalleRex.EnterpriseServer {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
    using TalleRex.EnterpriseServer.Base.Azure;
    using TalleRex.EnterpriseServer.Base.ResourcesChart;
    using TalleRex.Core.Web;
    using System.Threading.Tasks;
    
    
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
        /// <summary>
        /// Reads the agreement acceptance for the item. A null first result element casts to null
        /// here, because a reference-type cast of null does not throw.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance> GetCloudAgreementAcceptanceForOrganizationAsync(int itemId) {
            // The string is passed to InvokeAsync exactly as written, so renaming the C# method
            // leaves the remote operation name unchanged. The two must be edited together.
            object[] results = await this.InvokeAsync("GetCloudAgreementAcceptanceForOrganization", new object[] {
                        itemId});
            return ((TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance)(results[0]));
        }
        
        /// <summary>
        /// Declares the schema type of the returned XML element as base64Binary, matching the byte
        /// array result.
        /// </summary>
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> AcceptCloudAgreementAsync(TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance acceptance) {
            // The whole acceptance object goes in as the single argument, so any field the caller
            // leaves unset is passed unset.
            object[] results = await this.InvokeAsync("AcceptCloudAgreement", new object[] {
                        acceptance});
            // A first element that is not a byte array throws InvalidCastException here rather
            // than returning null.
            return ((byte[])(results[0]));
        }

        /// <summary>
        /// No result is read. Any exception from InvokeAsync still reaches the caller, because
        /// await rethrows it.
        /// </summary>
        public async System.Threading.Tasks.Task ResetCloudAgreementAcceptanceAsync(int itemId) {
            object[] results = await this.InvokeAsync("ResetCloudAgreementAcceptance", new object[] {
                        itemId});
        }
        
        /// <summary>
        /// The operation name is spelled as it stands and must keep that spelling to match.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> CheckCustomerAgreementsExistanseAsync(int itemId) {
            object[] results = await this.InvokeAsync("CheckCustomerAgreementsExistanse", new object[] {
                        itemId});
            // Unboxing to bool throws NullReferenceException if the first element is null, and
            // InvalidCastException if it holds another boxed type.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The arguments are positional: itemId, webPortalUrl, email. Swapping the two strings
        /// compiles but sends each value in the other's slot.
        /// </summary>
        public async System.Threading.Tasks.Task SendMSCloudAgreementMessagesAsync(int itemId, string webPortalUrl, string email) {
            object[] results = await this.InvokeAsync("SendMSCloudAgreementMessages", new object[] {
                        itemId,
                        webPortalUrl,
                        email});
        }

        /// <summary>
        /// startRow comes before maximumRows here, while GetAzureRateCadrMetersPagedAsync takes
        /// them the other way round. Callers must follow each signature separately.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged> GetGuestUsersPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // For startRow 20 and maximumRows 10, the array holds 20 at index 4 and 10 at index 5,
            // after itemId and the three filter and sort strings.
            object[] results = await this.InvokeAsync("GetGuestUsersPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            // The paged wrapper type comes back as one object rather than a bare array.
            return ((TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged)(results[0]));
        }
        
        /// <summary>
        /// Both userPrincipalName and objectId are forwarded. Neither is checked here for null or
        /// empty.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveGuestUserAsync(int itemId, string userPrincipalName, string objectId) {
            object[] results = await this.InvokeAsync("RemoveGuestUser", new object[] {
                        itemId,
                        userPrincipalName,
                        objectId});
        }
        
        /// <summary>
        /// The guest is looked up by objectId within the item.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser> GetGuestUserAsync(int itemId, string objectId) {
            object[] results = await this.InvokeAsync("GetGuestUser", new object[] {
                        itemId,
                        objectId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser)(results[0]));
        }

        /// <summary>
        /// expirationTimeInDays is forwarded unchanged, so zero or negative values are not rejected
        /// at this layer.
        /// </summary>
        public async System.Threading.Tasks.Task InviteGuestUserAsync(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl) {
            object[] results = await this.InvokeAsync("InviteGuestUser", new object[] {
                        itemId,
                        emailAddress,
                        inviteMessage,
                        expirationTimeInDays,
                        redirectUrl});
        }
        
        /// <summary>
        /// Only the expiration is sent, keyed by itemId and objectId.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateGuestUserExpirationTimeAsync(int itemId, string objectId, int expirationTimeInDays) {
            object[] results = await this.InvokeAsync("UpdateGuestUserExpirationTime", new object[] {
                        itemId,
                        objectId,
                        expirationTimeInDays});
        }
        
        /// <summary>
        /// The result type comes from the provider's PartnerCenter namespace, not from the Base
        /// namespaces imported above.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription> GetCustomerAzureSubscriptionAsync(int itemId) {
            object[] results = await this.InvokeAsync("GetCustomerAzureSubscription", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription)(results[0]));
        }

        /// <summary>
        /// newFriendlyName is passed as is, with no trimming or length check.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateAzureSubscriptionFriendlyNameAsync(int itemId, string newFriendlyName) {
            object[] results = await this.InvokeAsync("UpdateAzureSubscriptionFriendlyName", new object[] {
                        itemId,
                        newFriendlyName});
        }
        
        /// <summary>
        /// Returns a single resource object for the item's domain service.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource> GetAzureADDomainServiceAsync(int itemId) {
            object[] results = await this.InvokeAsync("GetAzureADDomainService", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource)(results[0]));
        }

        /// <summary>
        /// The flag name is kept exactly as spelled. Unlike RunAzureADDomainServiceRemoveTaskAsync,
        /// this call takes no managedDomain and returns a ResultObject instead of an int.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> RemoveAzureADDomainServiceAsync(int itemId, bool removeVirtualNetwotkAndResourceGroup) {
            object[] results = await this.InvokeAsync("RemoveAzureADDomainService", new object[] {
                        itemId,
                        removeVirtualNetwotkAndResourceGroup});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Takes only the item, while GetAzureLocationsAsync also takes a provider namespace and a
        /// resource type name to choose which locations to list.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]> GetAzureDomainServiceLocationsAsync(int itemId) {
            object[] results = await this.InvokeAsync("GetAzureDomainServiceLocations", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[])(results[0]));
        }

        /// <summary>
        /// Argument order: itemId, providerNameSpace, resourceTypeName.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]> GetAzureLocationsAsync(int itemId, string providerNameSpace, string resourceTypeName) {
            object[] results = await this.InvokeAsync("GetAzureLocations", new object[] {
                        itemId,
                        providerNameSpace,
                        resourceTypeName});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[])(results[0]));
        }

        /// <summary>
        /// The array result is cast straight from the first element with no copy.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[]> GetAzureResourceGroupsAsync(int itemId) {
            object[] results = await this.InvokeAsync("GetAzureResourceGroups", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[])(results[0]));
        }
        
        /// <summary>
        /// resourceGroupName narrows the networks listed for the item.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[]> GetAzureVirtualNetworksAsync(int itemId, string resourceGroupName) {
            object[] results = await this.InvokeAsync("GetAzureVirtualNetworks", new object[] {
                        itemId,
                        resourceGroupName});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[])(results[0]));
        }

        /// <summary>
        /// The nine arguments are all positional and mostly strings, so the compiler will not catch
        /// two swapped address ranges or names. Keep this order in step with the remote operation's
        /// parameter list.
        /// </summary>
        public async System.Threading.Tasks.Task<int> RunAzureADDomainServiceCreateTaskAsync(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange) {
            object[] results = await this.InvokeAsync("RunAzureADDomainServiceCreateTask", new object[] {
                        itemId,
                        azureLocation,
                        managedDomain,
                        resourceGroupName,
                        virtualNetworkName,
                        virtualNetworkAddressSpace,
                        domainServiceSubnetName,
                        domainServiceSubnetAddressRange,
                        workloadSubnetAddressRange});
            // The int result is unboxed, so a null or non-int first element throws instead of
            // yielding zero.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Returns an int like the create task, unboxed the same way.
        /// </summary>
        public async System.Threading.Tasks.Task<int> RunAzureADDomainServiceRemoveTaskAsync(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup) {
            // managedDomain sits between itemId and the flag; the order must match the remote
            // side.
            object[] results = await this.InvokeAsync("RunAzureADDomainServiceRemoveTask", new object[] {
                        itemId,
                        managedDomain,
                        removeVirtualNetwotkAndResourceGroup});
            return ((int)(results[0]));
        }

        /// <summary>
        /// Keyed by accountId instead of itemId, unlike most calls in this class.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateExchangeAccountAzureObjectIdAsync(int accountId, string azureObjectId) {
            object[] results = await this.InvokeAsync("UpdateExchangeAccountAzureObjectId", new object[] {
                        accountId,
                        azureObjectId});
        }
        
        /// <summary>
        /// subscriptionId and tenantId follow itemId in that order.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy> GetSecurityPolicyAsync(int itemId, string subscriptionId, string tenantId) {
            object[] results = await this.InvokeAsync("GetSecurityPolicy", new object[] {
                        itemId,
                        subscriptionId,
                        tenantId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy)(results[0]));
        }
        
        /// <summary>
        /// securityEmails becomes one element of the argument array rather than being spread into
        /// several, so the remote side receives the whole string array at index 2.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateSecurityPolicySecurityContactEmailsAsync(int itemId, string subscriptionId, string[] securityEmails, string tenantId) {
            object[] results = await this.InvokeAsync("UpdateSecurityPolicySecurityContactEmails", new object[] {
                        itemId,
                        subscriptionId,
                        securityEmails,
                        tenantId});
        }

        /// <summary>
        /// role is passed through as a string, and the bool result is unboxed as in
        /// CheckCustomerAgreementsExistanseAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsAssignApiAppWithRoleToSubscriptionAsync(int itemId, string role) {
            object[] results = await this.InvokeAsync("IsAssignApiAppWithRoleToSubscription", new object[] {
                        itemId,
                        role});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Both the item and the account id are needed. enabled selects the state to set.
        /// </summary>
        public async System.Threading.Tasks.Task SetO365UserEnablingAsync(int itemId, int accountId, bool enabled) {
            object[] results = await this.InvokeAsync("SetO365UserEnabling", new object[] {
                        itemId,
                        accountId,
                        enabled});
        }

        /// <summary>
        /// Takes no itemId. Here maximumRows comes before startRowIndex, so for ten rows from row
        /// 30 the array holds 10 at index 3 and 30 at index 4.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.MetersPaged> GetAzureRateCadrMetersPagedAsync(string filterColumn, string filterValue, string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn) {
            object[] results = await this.InvokeAsync("GetAzureRateCadrMetersPaged", new object[] {
                        filterColumn,
                        filterValue,
                        filterAdditionalExpression,
                        maximumRows,
                        startRowIndex,
                        sortColumn});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.MetersPaged)(results[0]));
        }
        
        /// <summary>
        /// meterId is a long, so it is boxed as a long in the argument array.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate[]> GetAzureRateCardMeteRatesAsync(long meterId) {
            object[] results = await this.InvokeAsync("GetAzureRateCardMeteRates", new object[] {
                        meterId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard[]> GetAzureRateCardsAsync() {
            // An operation with no parameters is still called with an empty array, not null.
            object[] results = await this.InvokeAsync("GetAzureRateCards", new object[] {});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard[])(results[0]));
        }

        /// <summary>
        /// Year, month and day go as three separate ints with no date validation here.
        /// resourceGroups is passed whole as the last element.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.BurnRateData> GetAzureBurnRateDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isSystemLevelMode, string[] resourceGroups) {
            object[] results = await this.InvokeAsync("GetAzureBurnRateData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        isSystemLevelMode,
                        resourceGroups});
            return ((TalleRex.EnterpriseServer.Base.Azure.BurnRateData)(results[0]));
        }

        /// <summary>
        /// Both a single resourceGroup string and a resourceGroups array are sent, at indexes 5 and
        /// 7, with the mode flag between them.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart> GetAzureCostByResourcesDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups) {
            object[] results = await this.InvokeAsync("GetAzureCostByResourcesData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        resourceCategory,
                        resourceGroup,
                        isSystemLevelMode,
                        resourceGroups});
            return ((TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart)(results[0]));
        }

        /// <summary>
        /// The DateTime is forwarded as given; its Kind is not converted here.
        /// </summary>
        public async System.Threading.Tasks.Task SetMinAzureBillingDateAsync(int packageId, System.DateTime minAzureBillingDate) {
            object[] results = await this.InvokeAsync("SetMinAzureBillingDate", new object[] {
                        packageId,
                        minAzureBillingDate});
        }
    }
}
