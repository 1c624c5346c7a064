/*
 * Wraps a set of remote operations in virtual, Task-returning methods: customer budget, product
 * upgrades, the Azure plan catalog item, profile updates, customer creation and deletion, and
 * domain handling. Each method packs its parameters into an object array in declaration order. It
 * then awaits the inherited InvokeTaskAsync with the operation's name as a string and casts the
 * first element of the returned array to its declared result type. The two delete methods await
 * the call and discard the array. None of these methods keeps state of its own, and any of them
 * can be overridden in a subclass.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System.Web.Services;
    using System;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <summary>
        /// Async invocation of GetCustomerBudget
        /// </summary>
        public virtual async System.Threading.Tasks.Task<decimal> GetCustomerBudgetTaskAsync(System.Guid tenantId) {
            // Only the string literal selects the remote operation; renaming this C# method leaves
            // the call unchanged. The Guid is boxed as the single argument.
            var results = await this.InvokeTaskAsync("GetCustomerBudget", new object[] { tenantId});
            // Unboxing requires results[0] to hold exactly a boxed decimal. A null element throws
            // NullReferenceException, and a boxed double or int throws InvalidCastException rather
            // than being converted.
            return ((decimal)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of CheckProductUpgradeEligibility
        /// </summary>
        public virtual async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility> CheckProductUpgradeEligibilityTaskAsync(string tenantId) {
            // Here the tenant id is a string, unlike the Guid used by GetCustomerBudget and
            // UpdateProfile, so it is placed in the array unchanged.
            var results = await this.InvokeTaskAsync("CheckProductUpgradeEligibility", new object[] { tenantId});
            // A reference-type cast: a null first element is returned as null instead of throwing,
            // so callers must handle a null eligibility object.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of CreateProductUpgradeRequest
        /// </summary>
        public virtual async System.Threading.Tasks.Task<string> CreateProductUpgradeRequestTaskAsync(string tenantId) {
            var results = await this.InvokeTaskAsync("CreateProductUpgradeRequest", new object[] { tenantId});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of CheckStatusProductUpgradeRequest
        /// </summary>
        public virtual async System.Threading.Tasks.Task<bool> CheckStatusProductUpgradeRequestTaskAsync(string tenantId, string upgradeId) {
            // Argument order is positional: tenantId goes at index 0 and upgradeId at index 1.
            // Swapping them in the array would send each value in the other's slot.
            var results = await this.InvokeTaskAsync("CheckStatusProductUpgradeRequest", new object[] { tenantId, upgradeId});
            // Like the decimal case, unboxing to bool throws if results[0] is null or any type
            // other than a boxed bool.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of GetAzurePlanCatalogItemId
        /// </summary>
        public virtual async System.Threading.Tasks.Task<string> GetAzurePlanCatalogItemIdTaskAsync() {
            // An empty array, not null, passes zero arguments.
            var results = await this.InvokeTaskAsync("GetAzurePlanCatalogItemId", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of UpdateProfile
        /// </summary>
        public virtual async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UpdateProfileTaskAsync(System.Guid tenantId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile profile) {
            // A null profile is not rejected here; it travels as a null element at index 1.
            var results = await this.InvokeTaskAsync("UpdateProfile", new object[] { tenantId, profile});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of CreateCustomer
        /// </summary>
        public virtual async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult> CreateCustomerTaskAsync(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer customer) {
            var results = await this.InvokeTaskAsync("CreateCustomer", new object[] { customer});
            // Returns null if the first result element is null.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of DeleteCustomer
        /// </summary>
        public virtual async System.Threading.Tasks.Task DeleteCustomerTaskAsync(System.Guid tenantId) {
            // The result array is awaited but ignored. An exception from InvokeTaskAsync still
            // propagates out of this await, so completion means the invocation returned normally.
            await this.InvokeTaskAsync("DeleteCustomer", new object[] { tenantId});
        }
        
        /// <summary>
        /// Async invocation of DeletePartnerCustomerRelationship
        /// </summary>
        public virtual async System.Threading.Tasks.Task DeletePartnerCustomerRelationshipTaskAsync(System.Guid tenantId) {
            // Same pattern as DeleteCustomerTaskAsync: no return value, and any failure surfaces
            // only as an exception.
            await this.InvokeTaskAsync("DeletePartnerCustomerRelationship", new object[] { tenantId});
        }
        
        /// <summary>
        /// Async invocation of AddO365Domain
        /// </summary>
        public virtual async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult> AddO365DomainTaskAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
            // orgSettings is sent at index 0 and domainName at index 1; the same two-argument
            // layout is repeated by the other domain methods below.
            var results = await this.InvokeTaskAsync("AddO365Domain", new object[] { orgSettings, domainName});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of ChangeO365DomainType
        /// </summary>
        public virtual async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> ChangeO365DomainTypeTaskAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName, TalleRex.Providers.MicrosoftOnlineServices.MosDomainTypes type) {
            // The MosDomainTypes enum value is boxed as the third element, after orgSettings and
            // domainName.
            var results = await this.InvokeTaskAsync("ChangeO365DomainType", new object[] { orgSettings, domainName, type});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of GetO365Domain
        /// </summary>
        public virtual async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo> GetO365DomainTaskAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
            var results = await this.InvokeTaskAsync("GetO365Domain", new object[] { orgSettings, domainName});
            // A null first element yields a null O365DomainInfo rather than an exception.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo)(results[0]));
        }
        
        /// <summary>
        /// Async invocation of GetO365DomainVerificationDns
        /// </summary>
        public virtual async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns> GetO365DomainVerificationDnsTaskAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
            var results = await this.InvokeTaskAsync("GetO365DomainVerificationDns", new object[] { orgSettings, domainName});
            // Returns the verification DNS object as received, or null if the first element is
            // null.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns)(results[0]));
        }
    }
}
