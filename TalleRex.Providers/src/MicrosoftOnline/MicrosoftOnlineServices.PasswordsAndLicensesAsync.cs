using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.Threading.Tasks;

namespace TalleRex.Providers.MicrosoftOnline {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name = "MicrosoftOnlineServicesSoap", Namespace = "http://smbsaas/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> RemoveO365ApiClientCredentialAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] System.Nullable<System.Guid> tenantId) {
            return await Task.Run(() => this.RemoveO365ApiClientCredential(tenantId));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult> O365RegisterNewApiClientAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] System.Nullable<System.Guid> tenantId) {
            return await Task.Run(() => this.O365RegisterNewApiClient(tenantId));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> RemoveO365DomainAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName) {
            return await Task.Run(() => this.RemoveO365Domain(orgSettings, domainName));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> SetO365UserPasswordAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string password, string azureObjectId) {
            return await Task.Run(() => this.SetO365UserPassword(orgSettings, userPrincipalName, password, azureObjectId));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> SetO365UserEnablingAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, bool isEnable) {
            return await Task.Run(() => this.SetO365UserEnabling(orgSettings, userPrincipalName, azureObjectId, isEnable));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> SetO365PasswordPolicyAsync(string domainName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.OrganizationPasswordSettings pswSettings) {
            return await Task.Run(() => this.SetO365PasswordPolicy(domainName, o365Settings, pswSettings));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> SetO365UserPasswordNeverExpireAsync(string userPrincipalName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value) {
            return await Task.Run(() => this.SetO365UserPasswordNeverExpire(userPrincipalName, o365Settings, value));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> SetO365UserPasswordNeverExpireUsingObjectIdAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value) {
            return await Task.Run(() => this.SetO365UserPasswordNeverExpireUsingObjectId(userPrincipalName, azureObjectId, o365Settings, value));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.Common.ResultObject> SetO365UserPrincipalNameAsync(TalleRex.Providers.HostedSolution.OrganizationUser user, string newUserPrincipalName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return await Task.Run(() => this.SetO365UserPrincipalName(user, newUserPrincipalName, o365Settings));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.HostedSolution.SynchronizeO365UsersResult> SynchronizeO365UsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers) {
            return await Task.Run(() => this.SynchronizeO365Users(orgSettings, o365DbUsers, deleteUnmatchedUsers));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.ResultObjects.IntResult> VerifyServiceSettingsAsync() {
            return await Task.Run(() => this.VerifyServiceSettings());
        }

        /// <remarks/>
        public async Task<bool> VerifyRefreshTokenAsync() {
            return await Task.Run(() => this.VerifyRefreshToken());
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo[]> GetO365AllTenantDomainsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            return await Task.Run(() => this.GetO365AllTenantDomains(orgSettings));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult> GetResellerContractsAsync() {
            return await Task.Run(() => this.GetResellerContracts());
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[]> GetMosSubscriptionsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers) {
            return await Task.Run(() => this.GetMosSubscriptions(orgSettings, offer, parentOffers));
        }

        /// <remarks/>
        public async Task CreatMosOrderAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers) {
            await Task.Run(() => this.CreatMosOrder(orgSettings, offer, quantity, parentOffers));
        }

        /// <remarks/>
        public async Task<System.Guid> AssignLicenseToUserAsync(TalleRex.Providers.HostedSolution.OrganizationUser user, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            return await Task.Run(() => this.AssignLicenseToUser(user, orgSettings, offer));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResult> AssignLicenseToUsersAsync(TalleRex.Providers.HostedSolution.OrganizationUser[] users, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            return await Task.Run(() => this.AssignLicenseToUsers(users, settings, offer));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.HostedSolution.OrganizationUser[]> GetADUsersFromAADUsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.OrganizationUser[] users) {
            return await Task.Run(() => this.GetADUsersFromAADUsers(o365Settings, users));
        }

        /// <remarks/>
        public async Task SyncUserAttributesAsync(string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId) {
            await Task.Run(() => this.SyncUserAttributes(userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId, o365Settings, syncImmutableId));
        }

        /// <remarks/>
        public async Task SyncUserAttributesFromOrgUserAsync(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId) {
            await Task.Run(() => this.SyncUserAttributesFromOrgUser(orgUser, userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId, o365Settings, syncImmutableId));
        }

        /// <remarks/>
        public async Task SyncUserEmptyAttributesFromOrgUserAsync(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            await Task.Run(() => this.SyncUserEmptyAttributesFromOrgUser(orgUser, userPrincipalName, azureObjectId, o365Settings));
        }

        /// <remarks/>
        public async Task SyncUserMobilePhoneAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string azureObjectId, string mobilePhone) {
            await Task.Run(() => this.SyncUserMobilePhone(o365Settings, userPrincipalName, azureObjectId, mobilePhone));
        }

        /// <remarks/>
        public async Task SyncUserOfficeAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string azureObjectId, string office) {
            await Task.Run(() => this.SyncUserOffice(o365Settings, userPrincipalName, azureObjectId, office));
        }

        /// <remarks/>
        public async Task<string> SyncUserAttributesRemoteEmptyOnlyAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool checkOnly) {
            return await Task.Run(() => this.SyncUserAttributesRemoteEmptyOnly(userPrincipalName, azureObjectId, o365Settings, checkOnly));
        }

        /// <remarks/>
        public async Task<string> SetAadUserLocationAttributesAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return await Task.Run(() => this.SetAadUserLocationAttributes(userPrincipalName, azureObjectId, o365Settings));
        }

        /// <remarks/>
        public async Task<System.Guid> ChangeUserLicenseAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToAdd, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToRemove) {
            return await Task.Run(() => this.ChangeUserLicense(userPrincipalName, azureObjectId, settings, offerToAdd, offerToRemove));
        }

        /// <remarks/>
        public async Task RemoveLicenseFromUserAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            await Task.Run(() => this.RemoveLicenseFromUser(userPrincipalName, azureObjectId, orgSettings, offer));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[]> GetUserO365LicensesAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            return await Task.Run(() => this.GetUserO365Licenses(userPrincipalName, azureObjectId, orgSettings));
        }
    }
}
