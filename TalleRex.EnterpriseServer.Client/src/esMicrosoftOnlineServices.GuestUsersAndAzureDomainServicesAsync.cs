/*
 * Async client methods for guest users, a customer Azure subscription and Azure AD domain service
 * resources. Each one makes a single call to the inherited InvokeTaskAsync, passing an operation
 * name and a positional object array of its arguments. Methods that return data cast the first
 * element of the awaited result array to the declared type. The others await the call and ignore
 * any results. None of these methods reads or writes fields, so they can be called in any order;
 * the only common input is the itemId each sends first.
 */
namespace TalleRex.EnterpriseServer {
public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged> GetGuestUsersPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
        // The array is positional, so the order of its entries is what pairs each value with a
        // parameter of the operation; reordering them would silently swap same-typed arguments
        // such as filterColumn and filterValue.
        object[] results = await this.InvokeTaskAsync("GetGuestUsersPaged", new object[] {
                    itemId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows});
        // Only results[0] is read: an empty array throws IndexOutOfRangeException, a null element
        // yields null, and an element of another type throws InvalidCastException.
        return ((TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task RemoveGuestUserAsync(int itemId, string userPrincipalName, string objectId) {
        // No result is read, so the returned task only signals completion or carries any exception
        // thrown by InvokeTaskAsync.
        await this.InvokeTaskAsync("RemoveGuestUser", new object[] {
                    itemId,
                    userPrincipalName,
                    objectId});
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser> GetGuestUserAsync(int itemId, string objectId) {
        // Only objectId identifies the guest here, while RemoveGuestUserAsync sends
        // userPrincipalName as well.
        object[] results = await this.InvokeTaskAsync("GetGuestUser", new object[] {
                    itemId,
                    objectId});
        return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task InviteGuestUserAsync(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl) {
        // expirationTimeInDays is boxed as an int and sent as given, with no range check in this
        // method, so zero or negative values pass through unchanged.
        await this.InvokeTaskAsync("InviteGuestUser", new object[] {
                    itemId,
                    emailAddress,
                    inviteMessage,
                    expirationTimeInDays,
                    redirectUrl});
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task UpdateGuestUserExpirationTimeAsync(int itemId, string objectId, int expirationTimeInDays) {
        // The days value is sent as-is, just as in InviteGuestUserAsync.
        await this.InvokeTaskAsync("UpdateGuestUserExpirationTime", new object[] {
                    itemId,
                    objectId,
                    expirationTimeInDays});
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription> GetCustomerAzureSubscriptionAsync(int itemId) {
        // The subscription is requested by itemId alone.
        object[] results = await this.InvokeTaskAsync("GetCustomerAzureSubscription", new object[] {
                    itemId});
        return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task UpdateAzureSubscriptionFriendlyNameAsync(int itemId, string newFriendlyName) {
        // newFriendlyName is not checked for null or empty here before being sent.
        await this.InvokeTaskAsync("UpdateAzureSubscriptionFriendlyName", new object[] {
                    itemId,
                    newFriendlyName});
    }

    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource> GetAzureADDomainServiceAsync(int itemId) {
        object[] results = await this.InvokeTaskAsync("GetAzureADDomainService", new object[] {
                    itemId});
        return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> RemoveAzureADDomainServiceAsync(int itemId, bool removeVirtualNetwotkAndResourceGroup) {
        // The bool is boxed into the array. The ResultObject comes back unexamined, so checking
        // its outcome is left to the caller.
        object[] results = await this.InvokeTaskAsync("RemoveAzureADDomainService", new object[] {
                    itemId,
                    removeVirtualNetwotkAndResourceGroup});
        return ((TalleRex.Providers.Common.ResultObject)(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]> GetAzureDomainServiceLocationsAsync(int itemId) {
        object[] results = await this.InvokeTaskAsync("GetAzureDomainServiceLocations", new object[] {
                    itemId});
        // The element must be an AzureLocation[], or an array of a derived type through array
        // covariance, for the cast to succeed; a null element yields null, not an empty array.
        return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[])(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]> GetAzureLocationsAsync(int itemId, string providerNameSpace, string resourceTypeName) {
        // Unlike GetAzureDomainServiceLocationsAsync, which sends only itemId, this method also
        // sends providerNameSpace and resourceTypeName, both passed as given.
        object[] results = await this.InvokeTaskAsync("GetAzureLocations", new object[] {
                    itemId,
                    providerNameSpace,
                    resourceTypeName});
        return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[])(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[]> GetAzureResourceGroupsAsync(int itemId) {
        object[] results = await this.InvokeTaskAsync("GetAzureResourceGroups", new object[] {
                    itemId});
        // This cast follows the same rules as the location arrays above: a null element yields
        // null.
        return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[])(results[0]));
    }
    
    /// <remarks/>
    public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[]> GetAzureVirtualNetworksAsync(int itemId, string resourceGroupName) {
        // resourceGroupName is sent as given; a null value is stored as a null entry in the array.
        object[] results = await this.InvokeTaskAsync("GetAzureVirtualNetworks", new object[] {
                    itemId,
                    resourceGroupName});
        return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[])(results[0]));
    }
}
}
