/*
 * Sends Office 365 group, domain, offer, resource-group, health, license, OneDrive and partner
 * requests, plus Azure subscription and alert-template requests, through the inherited
 * InvokeTaskAsync call, one async method per operation. Each method puts its arguments into an
 * object array in parameter order, awaits InvokeTaskAsync with a fixed operation name, and casts
 * element zero of the returned array to its own return type. The methods keep no state of their
 * own and call no other method here, so any of them can be called in any order.
 */
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer
{
    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract {

        /// <summary>
        /// The debugger steps over this attribute's methods rather than into them, so break inside
        /// InvokeTaskAsync when tracing a call.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UnSyncGroupWithO365Async(int itemId, int accountId) {

            // The operation name and the array are the only inputs passed on, and the array
            // positions follow the parameter list, so reordering the initializer changes which
            // value lands in each slot.
            object[] results = await this.InvokeTaskAsync("UnSyncGroupWithO365", new object[] {
                        itemId,
                        accountId});

            // A null element yields a null ResultObject. An element of another type throws
            // InvalidCastException, and an empty results array throws IndexOutOfRangeException.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SyncDomainsWithAADAsync(int itemId, string[] domainsForImportOrNull)
        {
            // domainsForImportOrNull goes into the array unchanged, null included. No check or
            // copy is made here.
            object[] results = await this.InvokeTaskAsync("SyncDomainsWithAAD", new object[] {
                        itemId,
                        domainsForImportOrNull});

            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.Office365OfferReference[]> GetOfferReferencesAsync(string offerId) {

            // A single string argument still travels inside a one-element array.
            object[] results = await this.InvokeTaskAsync("GetOfferReferences", new object[] {
                        offerId});

            // The cast applies to the array object as a whole, so the returned value must already
            // be an Office365OfferReference array. No element-by-element conversion happens.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.Office365OfferReference[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> AddOfferReferencesAsync(string offerId, string[] references) {

            // Both arguments keep their positions: offerId is first and the references array is
            // second.
            object[] results = await this.InvokeTaskAsync("AddOfferReferences", new object[] {
                        offerId,
                        references});

            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UnsetFullQuotaSubscriptionsAsync(int itemId) {

            // No result is read, so callers only observe completion or an exception raised by
            // InvokeTaskAsync.
            await this.InvokeTaskAsync("UnsetFullQuotaSubscriptions", new object[] {
                        itemId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetFullQuotaSubscriptionsAsync(int itemId) {

            // This differs from UnsetFullQuotaSubscriptionsAsync only in the operation name
            // string, so a typo here silently targets the wrong operation name.
            await this.InvokeTaskAsync("SetFullQuotaSubscriptions", new object[] {
                        itemId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[]> GetAllO365ResourceGroupsAsync() {

            // An empty array, not null, is passed when the operation takes no arguments.
            object[] results = await this.InvokeTaskAsync("GetAllO365ResourceGroups", new object[0]);

            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[]> GetO365OfferResourceGroupsAsync(string offerId) {

            // Same shape as the call above, but filtered by offerId.
            object[] results = await this.InvokeTaskAsync("GetO365OfferResourceGroups", new object[] {
                        offerId});

            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SaveO365ResourceGroupsAsync(string offerId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ResourceGroup[] groups) {

            // The array holds the same groups reference the caller passed, not a copy made by this
            // method.
            await this.InvokeTaskAsync("SaveO365ResourceGroups", new object[] {
                        offerId,
                        groups});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> CheckMosOfferResourceGroupAsync(string resourceGroup, string[] offerIds) {

            // resourceGroup goes first and the offerIds array goes second.
            object[] results = await this.InvokeTaskAsync("CheckMosOfferResourceGroup", new object[] {
                        resourceGroup,
                        offerIds});

            // Unboxing to bool throws NullReferenceException if element zero is null, and
            // InvalidCastException if it holds any other boxed type.
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<O365Health> GetHealthAsync(int itemId) {

            // O365Health is written unqualified and resolves through this namespace or the using
            // directive.
            object[] results = await this.InvokeTaskAsync("GetHealth", new object[] {
                        itemId});

            return ((O365Health)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident> GetIncidentMessagesAsync(int itemId, string incidentId) {

            // Both itemId and incidentId are needed to select one incident.
            object[] results = await this.InvokeTaskAsync("GetIncidentMessages", new object[] {
                        itemId,
                        incidentId});

            // The result is cast to the Incident type from the Microsoft.Exchange.ServiceStatus
            // namespace, not to a TalleRex type.
            return ((Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<O365LicenseStatistics> GetO365LicenseStatisticsAsync(int itemId) {

            // Only the item id is sent. Whatever statistics come back are cast without inspection.
            object[] results = await this.InvokeTaskAsync("GetO365LicenseStatistics", new object[] {
                        itemId});

            return ((O365LicenseStatistics)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[]> GetO365OneDrivesInfoAsync(int itemId, string[] usersPrincipalNames) {

            // usersPrincipalNames is passed as one array element, so the whole list travels in a
            // single call.
            object[] results = await this.InvokeTaskAsync("GetO365OneDrivesInfo", new object[] {
                        itemId,
                        usersPrincipalNames});

            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.o365.OneDriveInfo> GetOneDriveInfoAsync(int organizationItemId, string userPrincipalName) {

            // The first argument is named organizationItemId here, where the neighbouring methods
            // use itemId, but it fills the same first slot.
            object[] results = await this.InvokeTaskAsync("GetOneDriveInfo", new object[] {
                        organizationItemId,
                        userPrincipalName});

            return ((TalleRex.EnterpriseServer.Base.o365.OneDriveInfo)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo> GetPartnerPasswordExpiryInfoAsync(int serviceId)
        {
            // This method is keyed by serviceId rather than by an item id.
            object[] results = await this.InvokeTaskAsync("GetPartnerPasswordExpiryInfo", new object[] {
                        serviceId});

            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> VerifyRefreshTokenAsync() {

            // Takes no arguments and returns a bool cast, so a null result throws as described for
            // the bool method above.
            object[] results = await this.InvokeTaskAsync("VerifyRefreshToken", new object[0]);

            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile> GetPartnerBillingProfileAsync(int packageId) {

            // packageId is the only key sent.
            object[] results = await this.InvokeTaskAsync("GetPartnerBillingProfile", new object[] {
                        packageId});

            return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> O365UserHasMailboxAsync(int itemId, string userPrincipalName) {

            // The result is another bool unbox, with the same null and type rules.
            object[] results = await this.InvokeTaskAsync("O365UserHasMailbox", new object[] {
                        itemId,
                        userPrincipalName});

            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[]> GetExistingAzureSubscriptionsAsync(int itemId) {

            // The whole MosSubscription array is returned as one cast.
            object[] results = await this.InvokeTaskAsync("GetExistingAzureSubscriptions", new object[] {
                        itemId});

            return ((TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> AddOrAttachAzureSubscriptionAsync(int itemId, string azureOfferId, int userId, string subscriptionId) {

            // Four arguments are sent in this exact order. The two ints and the two strings must
            // not swap, because the array is untyped and the compiler cannot catch a misplacement.
            object[] results = await this.InvokeTaskAsync("AddOrAttachAzureSubscription", new object[] {
                        itemId,
                        azureOfferId,
                        userId,
                        subscriptionId});

            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SuspendAzureSubscriptionAsync(int itemId) {

            // Only itemId is sent. The outcome comes back in the ResultObject rather than as an
            // exception raised by this method.
            object[] results = await this.InvokeTaskAsync("SuspendAzureSubscription", new object[] {
                        itemId});

            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.PublishingResult> CheckPublishingOfAzureAlertTemplateAsync(int userId, int itemId, int templateId, bool onlyActiveUsers) {

            // onlyActiveUsers is boxed into the array like the ints. All four values keep
            // parameter order.
            object[] results = await this.InvokeTaskAsync("CheckPublishingOfAzureAlertTemplate", new object[] {
                        userId,
                        itemId,
                        templateId,
                        onlyActiveUsers});

            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.PublishingResult)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string[]> GetAllAzureResourcesTypesOfTenantsAsync(int userId, int itemId) {
            // Both ids are sent, userId first. The result must be a string array or the cast
            // throws.
            object[] results = await this.InvokeTaskAsync("GetAllAzureResourcesTypesOfTenants", new object[] {
                        userId,
                        itemId});

            return ((string[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string[]> GetAzureTenantsAsync(int userId) {
            // Same string-array cast as the call above, with userId as the only argument.
            object[] results = await this.InvokeTaskAsync("GetAzureTenants", new object[] {
                        userId});

            return ((string[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> AddOrUpdateAzureActivityLogAlertTemplateAsync(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string category, string operationName, string eventLevel, string status, string caller) {
            // The thirteen values are boxed into the array in the declared parameter order. Adding
            // or reordering a parameter means editing this initializer at the matching position,
            // because the untyped array lets misplaced strings compile. For example, swapping name
            // and description would send each in the other's slot with no compile error.
            object[] results = await this.InvokeTaskAsync("AddOrUpdateAzureActivityLogAlertTemplate", new object[] {
                        userId,
                        templateId,
                        enable,
                        disablingAlertOnCustomerLevel,
                        resourceType,
                        name,
                        description,
                        emailAddresses,
                        category,
                        operationName,
                        eventLevel,
                        status,
                        caller});

            // The returned template is cast directly from element zero, and a null element gives a
            // null AlertTemplate.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate)(results[0]));
        }
    }
}
