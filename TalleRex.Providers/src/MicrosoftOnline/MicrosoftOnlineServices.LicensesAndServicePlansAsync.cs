/*
 * Asynchronous calls for licenses, service plans, entitlements, domain DNS records, subscription
 * quantities and offer details, each forwarded to a remote operation through the inherited
 * InvokeTaskAsync. Every method puts its parameters into an object array in declaration order and
 * passes it with the operation name. It then awaits the returned task, cast to Task<object[]>. It
 * either unboxes the first result element to its return type or discards the results. No fields
 * appear in this part of the class, so the methods share no state here.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System.Web.Services;
    using TalleRex.Core.Web;
    using System;
    using TalleRex.Providers.HostedSolution;
    using System.Threading.Tasks;
    using System.CodeDom.Compiler;
    
    
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {

        public async System.Threading.Tasks.Task<string> SetAadUserLocationAttributesAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            // The array carries the arguments only by position, so its order follows the parameter
            // list. The operation name is a plain string, so a mismatch with the remote side is
            // not caught at compile time.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("SetAadUserLocationAttributes", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        o365Settings}));
            // Only the first element of the results array is read. A null element yields a null
            // string, while an empty array throws IndexOutOfRangeException.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Both offers go out in one request, so the offer to add and the offer to remove travel
        /// together rather than as two separate calls.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Guid> ChangeUserLicenseAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToAdd, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToRemove) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("ChangeUserLicense", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        settings,
                        offerToAdd,
                        offerToRemove}));
            // Unboxing to the non-nullable Guid means a null first result throws
            // NullReferenceException instead of returning Guid.Empty.
            return ((System.Guid)(results[0]));
        }

        public async System.Threading.Tasks.Task RemoveLicenseFromUserAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            // The awaited results are discarded. The task completes when the remote call does, and
            // nothing is returned.
            await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("RemoveLicenseFromUser", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        orgSettings,
                        offer}));
        }

        /// <summary>
        /// The first result is cast straight to the array type, so a null element reaches the
        /// caller as null rather than an empty array.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[]> GetUserO365LicensesAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("GetUserO365Licenses", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        orgSettings}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }

        /// <summary>
        /// The whole users array is sent in one call, in place of one GetUserO365LicensesAsync
        /// request per user.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[]> GetUsersO365LicensesAsync(TalleRex.Providers.HostedSolution.OrganizationUser[] users, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("GetUsersO365Licenses", new object[] {
                        users,
                        orgSettings}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }

        /// <summary>
        /// Only the organization settings are sent; no user identifier is involved.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Entitlement[]> GetO365EntitlementsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("GetO365Entitlements", new object[] {
                        settings}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Entitlement[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.DNS.DnsRecord[]> GetO365DomainDnsRecordsAsync(string domain, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("GetO365DomainDnsRecords", new object[] {
                        domain,
                        settings}));
            // Casting the first result to DnsRecord[] throws InvalidCastException if the element
            // is some other non-null type.
            return ((TalleRex.Providers.DNS.DnsRecord[])(results[0]));
        }

        /// <summary>
        /// skuId is a value type, so the argument array always holds a Guid in that slot, never
        /// null.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365LicenseServicePlan[]> GetUserO365ServicePlansAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, System.Guid skuId) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("GetUserO365ServicePlans", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        orgSettings,
                        skuId}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365LicenseServicePlan[])(results[0]));
        }

        /// <summary>
        /// Takes O365UserLicense[], the same type GetUserO365LicensesAsync returns, and sends it
        /// whole. The results are discarded.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateUserLicensesServicePlansAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses) {
            await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("UpdateUserLicensesServicePlans", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        orgSettings,
                        licenses}));
        }

        /// <summary>
        /// quantity is sent as given, with no range check here, and subscriptionAction travels
        /// alongside it unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Nullable<System.Guid>> UpdateOfferLicenseQuantityAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity, TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("UpdateOfferLicenseQuantity", new object[] {
                        orgSettings,
                        offer,
                        quantity,
                        subscriptionAction}));
            // Casting to Nullable<Guid> turns a null first result into a null return.
            // ChangeUserLicenseAsync, by contrast, throws on null.
            return ((System.Nullable<System.Guid>)(results[0]));
        }

        /// <summary>
        /// The payload has the same shape as UpdateOfferLicenseQuantityAsync, but it is keyed by a
        /// subscription id string instead of an offer, and nothing is returned.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateSubscriptionQuantityAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string subscriptionId, int quantity, TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction) {
            await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("UpdateSubscriptionQuantity", new object[] {
                        orgSettings,
                        subscriptionId,
                        quantity,
                        subscriptionAction}));
        }

        /// <summary>
        /// Only the offer id is sent; no organization settings accompany this lookup.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferDetailAsync(string offerId) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)base.InvokeTaskAsync("GetO365OfferDetail", new object[] {
                        offerId}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer)(results[0]));
        }
    }
}
