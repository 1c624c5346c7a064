/*
 * Exposes asynchronous wrappers for Azure billing, subscription and security-policy operations on
 * the Microsoft Online services proxy. Each method packs its parameters in declaration order into
 * an object array and awaits InvokeTaskAsync with a fixed operation name. Where a value comes
 * back, the method casts the first element of the returned array to its declared type. The class
 * is partial, so these members sit beside other parts that share the same base proxy and contract
 * interface.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.Providers.MicrosoftOnline {
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        public async Task<UtilizationRecord[]> GetAzureUtilizationRecordsAsync(string customerId, string subscriptionId, System.DateTime startTimeUtc, System.DateTime endTimeUtc, UtilizationGranularity granularity) {
            // The array order must match the parameter order. Swapping startTimeUtc and endTimeUtc
            // here would send the wrong range without any compile-time error, because both are
            // DateTime values in an object array.
            object[] results = await this.InvokeTaskAsync("GetAzureUtilizationRecords", new object[] {
                        customerId,
                        subscriptionId,
                        startTimeUtc,
                        endTimeUtc,
                        granularity});
            // The first element of the result array is cast directly. A value of another type
            // throws InvalidCastException here rather than returning null.
            return ((UtilizationRecord[])(results[0]));
        }

        /// <summary>
        /// Sends a customer id and a subscription id, and reads back the string array in the first
        /// result slot.
        /// </summary>
        public async Task<string[]> GetAzurePlanSubscriptionsAsync(string customerId, string subscriptionId) {
            object[] results = await this.InvokeTaskAsync("GetAzurePlanSubscriptions", new object[] {
                        customerId,
                        subscriptionId});
            return ((string[])(results[0]));
        }

        /// <summary>
        /// The invoice period is passed as its enum value alongside the currency string. Only these
        /// three values go into the call.
        /// </summary>
        public async Task<UtilizationRecordAzurePlan[]> GetAzurePlanUtilizationRecordsAsync(string customerId, string currency, AzurePlanInvoicePeriod period) {
            object[] results = await this.InvokeTaskAsync("GetAzurePlanUtilizationRecords", new object[] {
                        customerId,
                        currency,
                        period});
            return ((UtilizationRecordAzurePlan[])(results[0]));
        }

        public async Task<Subscription> GetCustomerSubscriptionAsync(string customerId, string subscriptionId) {
            object[] results = await this.InvokeTaskAsync("GetCustomerSubscription", new object[] {
                        customerId,
                        subscriptionId});
            return ((Subscription)(results[0]));
        }

        /// <summary>
        /// The task is awaited but its result array is ignored, so the caller only learns whether
        /// the call finished or threw.
        /// </summary>
        public async Task UpdateSubscriptionFriendlyNameAsync(string customerId, string subscriptionId, string newFriendlyName) {
            await this.InvokeTaskAsync("UpdateSubscriptionFriendlyName", new object[] {
                        customerId,
                        subscriptionId,
                        newFriendlyName});
        }

        public async Task<PartnerBillingProfile> GetPartnerBillingProfileAsync() {
            // An empty array is passed because the operation takes no arguments. It is still a
            // non-null array.
            object[] results = await this.InvokeTaskAsync("GetPartnerBillingProfile", new object[0]);
            return ((PartnerBillingProfile)(results[0]));
        }

        public async Task UpdateSubscriptionSecurityPolicyAsync(OrganizationO365Settings orgSettings, SecurityPolicy securityPolicy) {
            await this.InvokeTaskAsync("UpdateSubscriptionSecurityPolicy", new object[] {
                        orgSettings,
                        securityPolicy});
        }

        public async Task<bool> IsAssignApiAppWithRoleToSubscriptionAsync(OrganizationO365Settings orgSettings, string role) {
            object[] results = await this.InvokeTaskAsync("IsAssignApiAppWithRoleToSubscription", new object[] {
                        orgSettings,
                        role});
            // Unboxing to the non-nullable bool means a null first result throws
            // NullReferenceException instead of yielding false.
            return ((bool)(results[0]));
        }

        public async Task<BoolResult> CheckAdminCredentialsAsync(OrganizationO365Settings o365Settings) {
            object[] results = await this.InvokeTaskAsync("CheckAdminCredentials", new object[] {
                        o365Settings});
            return ((BoolResult)(results[0]));
        }

        public async Task<SecurityPolicy> GetSecurityPolicyAsync(OrganizationO365Settings orgSettings, string subscriptionId) {
            object[] results = await this.InvokeTaskAsync("GetSecurityPolicy", new object[] {
                        orgSettings,
                        subscriptionId});
            return ((SecurityPolicy)(results[0]));
        }

        public async Task<System.Nullable<System.Guid>> CreateCSPBillingUsageApplicationForTenantAsync(OrganizationO365Settings o365Settings) {
            object[] results = await this.InvokeTaskAsync("CreateCSPBillingUsageApplicationForTenant", new object[] {
                        o365Settings});
            // Casting to Nullable<Guid> lets a null first result come back as a null Guid instead
            // of throwing.
            return ((System.Nullable<System.Guid>)(results[0]));
        }

        /// <summary>
        /// Like CheckAdminCredentialsAsync, this returns the BoolResult object as received, and any
        /// outcome details stay inside it.
        /// </summary>
        public async Task<BoolResult> AssignSubscriptionsContributorRoleToTenantAdminAsync(OrganizationO365Settings o365Settings) {
            object[] results = await this.InvokeTaskAsync("AssignSubscriptionsContributorRoleToTenantAdmin", new object[] {
                        o365Settings});
            return ((BoolResult)(results[0]));
        }

        /// <summary>
        /// Passes only the tenant settings. The result is cast to BoolResult the same way as the
        /// other settings-based calls.
        /// </summary>
        public async Task<BoolResult> AssignReaderRoleToBillingAppForAllSubscriptionsAsync(OrganizationO365Settings o365Settings) {
            object[] results = await this.InvokeTaskAsync("AssignReaderRoleToBillingAppForAllSubscriptions", new object[] {
                        o365Settings});
            return ((BoolResult)(results[0]));
        }
    }
}
