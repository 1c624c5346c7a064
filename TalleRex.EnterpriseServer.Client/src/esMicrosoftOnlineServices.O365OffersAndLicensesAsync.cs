/*
 * Async client calls for Office 365 offer, license, subscription and user operations. Each method
 * packs its parameters into an object array in the order they are declared and passes it to the
 * inherited InvokeTaskAsync, together with an operation name string. It then awaits the returned
 * object array and casts its first element to the method's return type. The methods share no state
 * beyond the proxy base class and can be called in any order. The operation name and the argument
 * order are the only link to the remote side, so both must match it exactly.
 */
#pragma warning disable 1591

namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.Providers;
    using TalleRex.Providers.Catalog;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.OS;
    using TalleRex.Providers.SharepointServer;
    using TalleRex.Providers.SharePoint;
    using TalleRex.Providers.Virtualization;
    using System.ServiceModel;
    
public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract {
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferWithPrerequisiteOffersAsync(string offerId) {
        // The string names the remote operation and the array carries its arguments by position,
        // so renaming the method here does not change which operation is invoked.
        object[] results = await this.InvokeTaskAsync("GetO365OfferWithPrerequisiteOffers", new object[] {
                    offerId});
        // Only the first element of the result array is read. A null there becomes a null offer,
        // and an object of any other type throws InvalidCastException.
        return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<ResultObject> AddO365OfferAsync(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
        object[] results = await this.InvokeTaskAsync("AddO365Offer", new object[] {
                    offer});
        return ((ResultObject)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<ResultObject> UpdateO365OfferAsync(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
        object[] results = await this.InvokeTaskAsync("UpdateO365Offer", new object[] {
                    offer});
        return ((ResultObject)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<ResultObject> DeleteO365OfferAsync(string offerId) {
        object[] results = await this.InvokeTaskAsync("DeleteO365Offer", new object[] {
                    offerId});
        return ((ResultObject)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<ResultObject> AddOrUpdateFullQuotaSubscriptionForAddonAsync(int itemId, string offerIdChain, int quantity) {
        // The two ints are boxed into the array beside the string. Swapping itemId and quantity
        // would still compile but would send the values in the wrong positions.
        object[] results = await this.InvokeTaskAsync("AddOrUpdateFullQuotaSubscriptionForAddon", new object[] {
                    itemId,
                    offerIdChain,
                    quantity});
        // As in the other ResultObject methods, the reply is cast rather than checked, so success
        // or failure has to be read from the returned object by the caller.
        return ((ResultObject)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<ResultObject> AddO365LicenseToUserAsync(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, bool isUserNew) {
        object[] results = await this.InvokeTaskAsync("AddO365LicenseToUser", new object[] {
                    license,
                    isUserNew});
        return ((ResultObject)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResultItem[]> AddO365LicenseToUsersAsync(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, int[] accountIds, UserInfo selectedUser) {
        object[] results = await this.InvokeTaskAsync("AddO365LicenseToUsers", new object[] {
                    license,
                    accountIds,
                    selectedUser});
        // The whole array is cast in one step, so an empty reply array comes back as a zero-length
        // array rather than null.
        return ((TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResultItem[])(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<int> RunAssignO365LicenseTaskAsync(int itemId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, int[] accountIds, UserInfo selectedUser) {
        // itemId comes first here, whereas the single-call AddO365LicenseToUsers sends the license
        // first. Each array follows its own method signature, not a shared pattern.
        object[] results = await this.InvokeTaskAsync("RunAssignO365LicenseTask", new object[] {
                    itemId,
                    license,
                    accountIds,
                    selectedUser});
        // The result is unboxed to int, so a null first element throws NullReferenceException
        // instead of yielding zero. A boxed value of another numeric type, such as long, throws
        // InvalidCastException.
        return ((int)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<int> RunChangeO365ServicePlansTaskAsync(int itemId, string[] actionsData) {
        object[] results = await this.InvokeTaskAsync("RunChangeO365ServicePlansTask", new object[] {
                    itemId,
                    actionsData});
        // The same unboxing rules as RunAssignO365LicenseTask apply to this int result.
        return ((int)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<int> RunSyncUsersWithO365TaskAsync(int itemId, int[] accountIds, bool syncStatus) {
        object[] results = await this.InvokeTaskAsync("RunSyncUsersWithO365Task", new object[] {
                    itemId,
                    accountIds,
                    syncStatus});
        return ((int)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[]> GetUserO365LicensesAsync(int itemId, int accountId, bool useExtraData, bool withFullOfferPath) {
        // The two bool flags travel as boxed values in positions three and four, so their order
        // must match the remote operation's parameters.
        object[] results = await this.InvokeTaskAsync("GetUserO365Licenses", new object[] {
                    itemId,
                    accountId,
                    useExtraData,
                    withFullOfferPath});
        return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<ResultObject> DeleteUserO365LicenseAsync(int itemId, int licenseId) {
        object[] results = await this.InvokeTaskAsync("DeleteUserO365License", new object[] {
                    itemId,
                    licenseId});
        return ((ResultObject)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<ResultObject> CreateO365UserAsync(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, int itemId, int accountId, string managerAccountName) {
        // orgUser leads the array ahead of itemId and accountId because the argument order mirrors
        // this method's own parameter list.
        object[] results = await this.InvokeTaskAsync("CreateO365User", new object[] {
                    orgUser,
                    itemId,
                    accountId,
                    managerAccountName});
        return ((ResultObject)(results[0]));
    }
}
}

#pragma warning restore 1591
