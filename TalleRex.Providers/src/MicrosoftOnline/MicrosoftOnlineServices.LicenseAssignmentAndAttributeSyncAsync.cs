/*
 * Asynchronous calls for license assignment, subscription ordering and user attribute
 * synchronization in the Microsoft Online provider. Each method follows the same path: it packs
 * its parameters into an object array in declaration order and awaits InvokeTaskAsync with an
 * operation name string. Where a value is returned, it casts the first element of the result array
 * to the declared type. No fields are used here, so each call stands alone. Only
 * GetResellerContractsAsync is public; the rest are explicit IMicrosoftOnlineServicesContract
 * implementations, reachable only through that interface.
 */
#pragma warning disable 1591

namespace TalleRex.Providers.MicrosoftOnline {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Security.Policy;
    using TalleRex.Core.Web;
    using TalleRex.Providers.RemoteProvisioning;
    using TalleRex.Core.Web.JSON;
    using TalleRex.Providers;
    using TalleRex.Providers.Web;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.MicrosoftOnlineServices.SDK;
    
    
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult> GetResellerContractsAsync() {
            // The operation is chosen only by this string, so renaming the C# method does not
            // change which operation is called; with no arguments the array is empty rather than
            // null.
            object[] results = await this.InvokeTaskAsync("GetResellerContracts", new object[0]);
            // Only the first result element is read; a reference-type cast lets null through as
            // null, while an element of another type throws InvalidCastException.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult)(results[0]));
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[]> IMicrosoftOnlineServicesContract.GetMosSubscriptionsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers) {
            // The array carries no names, so changing the order of its elements changes which
            // value lands in which operation parameter.
            object[] results = await this.InvokeTaskAsync("GetMosSubscriptions", new object[] {
                        orgSettings,
                        offer,
                        parentOffers});
            // A null first element passes through as a null array, not an empty one.
            return ((TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[])(results[0]));
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task IMicrosoftOnlineServicesContract.CreatMosOrderAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers) {
            // The operation name keeps the spelling CreatMosOrder; quantity is boxed as an int,
            // and because the method returns a plain Task no result element is read.
            await this.InvokeTaskAsync("CreatMosOrder", new object[] {
                        orgSettings,
                        offer,
                        quantity,
                        parentOffers});
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task<System.Guid> IMicrosoftOnlineServicesContract.AssignLicenseToUserAsync(TalleRex.Providers.HostedSolution.OrganizationUser user, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            // Here the user goes first, before orgSettings, whereas GetMosSubscriptions puts the
            // settings first.
            object[] results = await this.InvokeTaskAsync("AssignLicenseToUser", new object[] {
                        user,
                        orgSettings,
                        offer});
            // Guid is a value type, so this unboxes: a null first element throws
            // NullReferenceException and a boxed value of any other type throws
            // InvalidCastException.
            return ((System.Guid)(results[0]));
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResult> IMicrosoftOnlineServicesContract.AssignLicenseToUsersAsync(TalleRex.Providers.HostedSolution.OrganizationUser[] users, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            // The whole users array goes out in a single call rather than one call per user;
            // settings fills the same position that orgSettings fills in AssignLicenseToUser.
            object[] results = await this.InvokeTaskAsync("AssignLicenseToUsers", new object[] {
                        users,
                        settings,
                        offer});
            return ((TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResult)(results[0]));
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.OrganizationUser[]> IMicrosoftOnlineServicesContract.GetADUsersFromAADUsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.OrganizationUser[] users) {
            // Settings lead and the users array follows, the reverse of the order used for bulk
            // assignment.
            object[] results = await this.InvokeTaskAsync("GetADUsersFromAADUsers", new object[] {
                        o365Settings,
                        users});
            return ((TalleRex.Providers.HostedSolution.OrganizationUser[])(results[0]));
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task IMicrosoftOnlineServicesContract.SyncUserAttributesAsync(string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId) {
            // All six values, including the manager identifiers and the syncImmutableId flag, are
            // forwarded unchanged; nothing here checks for null or empty strings.
            await this.InvokeTaskAsync("SyncUserAttributes", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        managerPrincipalName,
                        managerAzureObjectId,
                        o365Settings,
                        syncImmutableId});
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task IMicrosoftOnlineServicesContract.SyncUserAttributesFromOrgUserAsync(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId) {
            // Same argument order as SyncUserAttributes, with orgUser prepended at index 0.
            await this.InvokeTaskAsync("SyncUserAttributesFromOrgUser", new object[] {
                        orgUser,
                        userPrincipalName,
                        azureObjectId,
                        managerPrincipalName,
                        managerAzureObjectId,
                        o365Settings,
                        syncImmutableId});
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task IMicrosoftOnlineServicesContract.SyncUserEmptyAttributesFromOrgUserAsync(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            // This variant sends only four values: no manager fields and no syncImmutableId flag.
            await this.InvokeTaskAsync("SyncUserEmptyAttributesFromOrgUser", new object[] {
                        orgUser,
                        userPrincipalName,
                        azureObjectId,
                        o365Settings});
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task IMicrosoftOnlineServicesContract.SyncUserMobilePhoneAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string azureObjectId, string mobilePhone) {
            // Unlike the attribute sync calls above, o365Settings comes first here and the
            // identifiers follow; mobilePhone is sent as given.
            await this.InvokeTaskAsync("SyncUserMobilePhone", new object[] {
                        o365Settings,
                        userPrincipalName,
                        azureObjectId,
                        mobilePhone});
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task IMicrosoftOnlineServicesContract.SyncUserOfficeAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string azureObjectId, string office) {
            // Mirrors SyncUserMobilePhone with office in the last slot, so the two differ only in
            // operation name and final value.
            await this.InvokeTaskAsync("SyncUserOffice", new object[] {
                        o365Settings,
                        userPrincipalName,
                        azureObjectId,
                        office});
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task<string> IMicrosoftOnlineServicesContract.SyncUserAttributesRemoteEmptyOnlyAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool checkOnly) {
            // checkOnly is passed through as the last element and is not read locally.
            object[] results = await this.InvokeTaskAsync("SyncUserAttributesRemoteEmptyOnly", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        o365Settings,
                        checkOnly});
            // A string cast accepts null, so a null first element reaches the caller as null.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        async System.Threading.Tasks.Task<string> IMicrosoftOnlineServicesContract.SyncUserAttributesRemoteEmptyOnlyEnhancedAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            // Same identifiers and settings as SyncUserAttributesRemoteEmptyOnly, in the same
            // order, but without the checkOnly flag.
            object[] results = await this.InvokeTaskAsync("SyncUserAttributesRemoteEmptyOnlyEnhanced", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        o365Settings});
            return ((string)(results[0]));
        }
    }
}

#pragma warning restore 1591
