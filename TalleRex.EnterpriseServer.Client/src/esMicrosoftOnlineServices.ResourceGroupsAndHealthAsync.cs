/*
 * Async client proxy methods for a remote Microsoft Online Services endpoint, covering quota
 * subscriptions, resource groups, service health, license statistics, OneDrive details and partner
 * account data. Each method puts its parameters into an object array in declaration order and
 * passes it, with an operation name, to the inherited InvokeTaskAsync. It then awaits the call and
 * casts the first element of the returned array to its result type. These methods keep no state
 * between calls and impose no call order of their own.
 */
namespace TalleRex.EnterpriseServer
{
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
        public async System.Threading.Tasks.Task SetFullQuotaSubscriptionsAsync(int itemId) {
            // The results array is awaited but never read, so the task completes when the remote
            // call does and any returned value is dropped.
            object[] results = await this.InvokeTaskAsync("SetFullQuotaSubscriptions", new object[] {
                    itemId});
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[]> GetAllO365ResourceGroupsAsync() {
            // An empty argument array is still passed because this operation takes no parameters.
            object[] results = await this.InvokeTaskAsync("GetAllO365ResourceGroups", new object[] {});
            // A null first result casts to a null array, and a value of any other type throws
            // InvalidCastException here.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[]> GetO365OfferResourceGroupsAsync(string offerId) {
            object[] results = await this.InvokeTaskAsync("GetO365OfferResourceGroups", new object[] {
                    offerId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[])(results[0]));
        }

        public async System.Threading.Tasks.Task SaveO365ResourceGroupsAsync(string offerId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] groups) {
            // The array holds only values, not names, so offerId must stay ahead of groups.
            // Swapping them would send the groups where the offer id is expected.
            object[] results = await this.InvokeTaskAsync("SaveO365ResourceGroups", new object[] {
                    offerId,
                    groups});
        }

        public async System.Threading.Tasks.Task<bool> CheckMosOfferResourceGroupAsync(string resourceGroup, string[] offerIds) {
            object[] results = await this.InvokeTaskAsync("CheckMosOfferResourceGroup", new object[] {
                    resourceGroup,
                    offerIds});
            // Unboxing to bool throws NullReferenceException when the first result is null, so a
            // missing result surfaces as an exception rather than as false.
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<O365Health> GetHealthAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetHealth", new object[] {
                    itemId});
            return ((O365Health)(results[0]));
        }

        public async System.Threading.Tasks.Task<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident> GetIncidentMessagesAsync(int itemId, string incidentId) {
            // itemId goes in ahead of incidentId, following the method's own parameter order.
            object[] results = await this.InvokeTaskAsync("GetIncidentMessages", new object[] {
                    itemId,
                    incidentId});
            return ((Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident)(results[0]));
        }

        public async System.Threading.Tasks.Task<O365LicenseStatistics> GetO365LicenseStatisticsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetO365LicenseStatistics", new object[] {
                    itemId});
            return ((O365LicenseStatistics)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[]> GetO365OneDrivesInfoAsync(int itemId, string[] usersPrincipalNames) {
            // The whole usersPrincipalNames array becomes one element, so the call always sends
            // two arguments however many names it holds.
            object[] results = await this.InvokeTaskAsync("GetO365OneDrivesInfo", new object[] {
                    itemId,
                    usersPrincipalNames});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.o365.OneDriveInfo> GetOneDriveInfoAsync(int organizationItemId, string userPrincipalName) {
            // Only the value of organizationItemId reaches the call; its name differs from the
            // itemId used by the other methods but is never sent.
            object[] results = await this.InvokeTaskAsync("GetOneDriveInfo", new object[] {
                    organizationItemId,
                    userPrincipalName});
            return ((TalleRex.EnterpriseServer.Base.o365.OneDriveInfo)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo> GetPartnerPasswordExpiryInfoAsync(int serviceId) {
            object[] results = await this.InvokeTaskAsync("GetPartnerPasswordExpiryInfo", new object[] {
                    serviceId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile> GetPartnerBillingProfileAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetPartnerBillingProfile", new object[] {
                    packageId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile)(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> VerifyRefreshTokenAsync() {
            // The same unboxing rule applies here: a null result throws instead of returning
            // false.
            object[] results = await this.InvokeTaskAsync("VerifyRefreshToken", new object[] {});
            return ((bool)(results[0]));
        }
    }
}
