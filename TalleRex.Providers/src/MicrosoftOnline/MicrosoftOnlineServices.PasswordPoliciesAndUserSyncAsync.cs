/*
 * Asynchronous client calls for hosted Microsoft Online operations: tenant API client
 * registration, domain removal and listing, user passwords, enabling, principal names, password
 * policies, user synchronization, settings and token checks, and contracts. Every method follows
 * the same path: it packs its parameters into an object array in declaration order, awaits the
 * inherited InvokeTaskAsync with a fixed operation name, and casts the first element of the
 * returned array to its result type. The methods share no state of their own, so they can be
 * called in any order.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using TalleRex.Core.Web;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// The nullable Guid is boxed into the argument array, so a tenantId without a value
        /// travels as a null reference rather than as an empty Guid.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult> O365RegisterNewApiClientAsync(System.Nullable<System.Guid> tenantId) {
// The operation name string and the argument positions together identify the call, so renaming the
// C# method alone changes nothing that is sent.
object[] results = await this.InvokeTaskAsync("O365RegisterNewApiClient", new object[] {
                        tenantId});
// Only the first element of the results array is read; an empty array throws
// IndexOutOfRangeException, and an element of another type throws InvalidCastException, while null
// simply comes back as a null result.
return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> RemoveO365DomainAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
object[] results = await this.InvokeTaskAsync("RemoveO365Domain", new object[] {
                        orgSettings,
                        domainName});
return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetO365UserPasswordAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string password, string azureObjectId) {
object[] results = await this.InvokeTaskAsync("SetO365UserPassword", new object[] {
                        orgSettings,
                        userPrincipalName,
                        password,
                        azureObjectId});
return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetO365UserEnablingAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, bool isEnable) {
object[] results = await this.InvokeTaskAsync("SetO365UserEnabling", new object[] {
                        orgSettings,
                        userPrincipalName,
                        azureObjectId,
                        isEnable});
return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetO365PasswordPolicyAsync(string domainName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.OrganizationPasswordSettings pswSettings) {
// Unlike most methods here, the domain name comes before the settings objects; the array mirrors
// this parameter order, so reordering it to match the other methods would change what each
// position carries.
object[] results = await this.InvokeTaskAsync("SetO365PasswordPolicy", new object[] {
                        domainName,
                        o365Settings,
                        pswSettings});
return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetO365UserPasswordNeverExpireAsync(string userPrincipalName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value) {
// The user principal name is first and the settings second, the reverse of
// SetO365UserPasswordAsync, and the array keeps that order.
object[] results = await this.InvokeTaskAsync("SetO365UserPasswordNeverExpire", new object[] {
                        userPrincipalName,
                        o365Settings,
                        value});
return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetO365UserPasswordNeverExpireUsingObjectIdAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value) {
// Same call as SetO365UserPasswordNeverExpireAsync with the object id added as the second value,
// under its own operation name.
object[] results = await this.InvokeTaskAsync("SetO365UserPasswordNeverExpireUsingObjectId", new object[] {
                        userPrincipalName,
                        azureObjectId,
                        o365Settings,
                        value});
return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetO365UserPrincipalNameAsync(TalleRex.Providers.HostedSolution.OrganizationUser user, string newUserPrincipalName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
object[] results = await this.InvokeTaskAsync("SetO365UserPrincipalName", new object[] {
                        user,
                        newUserPrincipalName,
                        o365Settings});
return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.SynchronizeO365UsersResult> SynchronizeO365UsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers) {
// The whole user array is sent as a single argument element rather than spread into the array, so
// the operation receives three values whatever the number of users.
object[] results = await this.InvokeTaskAsync("SynchronizeO365Users", new object[] {
                        orgSettings,
                        o365DbUsers,
                        deleteUnmatchedUsers});
return ((TalleRex.Providers.HostedSolution.SynchronizeO365UsersResult)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> VerifyServiceSettingsAsync() {
// An empty argument array is passed for operations that take no parameters.
object[] results = await this.InvokeTaskAsync("VerifyServiceSettings", new object[0]);
return ((TalleRex.Providers.ResultObjects.IntResult)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> VerifyRefreshTokenAsync() {
object[] results = await this.InvokeTaskAsync("VerifyRefreshToken", new object[0]);
// Unboxing to bool means a null first result throws NullReferenceException instead of yielding
// false.
return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo[]> GetO365AllTenantDomainsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
object[] results = await this.InvokeTaskAsync("GetO365AllTenantDomains", new object[] {
                        orgSettings});
// The domain list comes back as one array element that is cast to an O365DomainInfo array; a null
// element yields a null array, not an empty one.
return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult> GetO365ContractsAsync() {
// Like the other parameterless calls, it depends only on the proxy's own configuration and not on
// any organization settings object.
object[] results = await this.InvokeTaskAsync("GetO365Contracts", new object[0]);
return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult)(results[0]));
        }
    }
}
