/*
 * Exposes remote operations as awaitable methods on the proxy: consumption reports, Azure billing
 * and plan checks, Office 365 license and service-plan changes, service-property checks and Skype
 * Online user plans. Every method takes the same path. It packs its parameters into an object
 * array in declaration order, then calls the inherited Invoke with a fixed operation name and that
 * array on a thread-pool thread through Task.Run. If the operation returns a value, the method
 * casts element 0 of the returned array to its declared type. No fields are read or written here,
 * and no method depends on another having been called first.
 */
namespace TalleRex.EnterpriseServer {
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        public async System.Threading.Tasks.Task GenerateConsumptionReportFileAsync(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat) {
            // Task.Run moves the blocking Invoke off the caller's thread, and any exception it
            // throws comes back to the caller at the await. The returned array is never read, so
            // the Task only signals completion or failure. The array is positional: entry order,
            // not parameter names, decides which value fills which operation parameter, so the
            // seven entries must stay in this order.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GenerateConsumptionReportFile", new object[] {
                        itemId,
                        packageId,
                        directory,
                        file,
                        billingYear,
                        billingMonth,
                        isAdminFormat}));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> GenerateConsumptionReportDataAsync(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat) {
            // The call sends the same billing period and format flag as the file variant but no
            // directory or file name. The report comes back in the result array instead of being
            // written out.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GenerateConsumptionReportData", new object[] {
                        itemId,
                        packageId,
                        billingYear,
                        billingMonth,
                        isAdminFormat}));
            // The return value is marked as base64Binary for XML serialization, so the bytes
            // travel as base64 text. A reference cast like this passes a null element 0 through as
            // null instead of throwing. An empty results array would throw
            // IndexOutOfRangeException here.
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData> GetAzurePerDayPerOrganizationDataAsync(int billingYear, int billingMonth, int currentDay) {
            // Only the billing period and day are sent. Unlike the per-resource overload below,
            // there is no organization item id.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetAzurePerDayPerOrganizationData", new object[] {
                        billingYear,
                        billingMonth,
                        currentDay}));
            // The cast fails with InvalidCastException if element 0 is any type other than
            // PerDayStackData. A null element yields a null result.
            return ((TalleRex.EnterpriseServer.Base.Azure.PerDayStackData)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData> GetAzurePerDayPerResourceDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups) {
            // The resourceGroups array goes in as a single entry of the outer object array; its
            // strings are not spread into separate parameters. A null array is sent as a null
            // entry.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetAzurePerDayPerResourceData", new object[] {
                        organizationItemId,
                        billingYear,
                        billingMonth,
                        currentDay,
                        isAdminReport,
                        resourceGroups}));
            return ((TalleRex.EnterpriseServer.Base.Azure.PerDayStackData)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.ConsumedReport> GetAzureConsumedReportAsync(int billingYear, int billingMonth, int organizationItemId) {
            // The argument order is year, month, then organization id. This differs from the
            // per-resource call, where the organization id comes first, so any change must follow
            // each operation's own order.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetAzureConsumedReport", new object[] {
                        billingYear,
                        billingMonth,
                        organizationItemId}));
            return ((TalleRex.EnterpriseServer.Base.Azure.ConsumedReport)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SyncAzureCustomerBudgetAsync(int itemId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("SyncAzureCustomerBudget", new object[] {
                        itemId}));
            // The ResultObject comes straight from the server. Nothing here inspects it, so
            // callers must check it themselves.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SynchronizeAadUsersAdditionalAttributesAsync(int itemId, int accountId) {
            // Two ids are sent, in this order: the item id first, then the account id.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("SynchronizeAadUsersAdditionalAttributes", new object[] {
                        itemId,
                        accountId}));
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility> CheckAzureProductUpgradeEligibilityAsync(int itemId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("CheckAzureProductUpgradeEligibility", new object[] {
                        itemId}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> RunAzureTransitionToAzurePlanTaskAsync(int itemId) {
            // The returned int comes straight from element 0, and this method gives it no meaning.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("RunAzureTransitionToAzurePlanTask", new object[] {
                        itemId}));
            // Unboxing needs the exact boxed type. A boxed int such as 5 returns 5, but a boxed
            // long 5 throws InvalidCastException, and a null element throws
            // NullReferenceException.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<System.Nullable<System.DateTime>> GetAzureUtilizationRecordsLastTimeAsync(int itemId) {
            // The return attribute allows a nil element. Casting a null element 0 to DateTime?
            // yields a value with no HasValue instead of throwing, so callers must handle "no time
            // recorded".
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetAzureUtilizationRecordsLastTime", new object[] {
                        itemId}));
            return ((System.Nullable<System.DateTime>)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> SubscriptionIsAzurePlanAsync(int itemId, string subscriptionId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("SubscriptionIsAzurePlan", new object[] {
                        itemId,
                        subscriptionId}));
            // Unboxing to bool throws NullReferenceException if element 0 is null. This differs
            // from the nullable DateTime call above, which tolerates null.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<string> GetAzurePlanSubscriptionAsync(int itemId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetAzurePlanSubscription", new object[] {
                        itemId}));
            // A string cast passes null through unchanged, so callers may get null as well as a
            // subscription identifier.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> GetDemoPdfDocumentAsync() {
            // The operation takes no parameters, so an empty array is sent instead of null.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetDemoPdfDocument", new object[0]));
            // Like the other byte-array calls, the result is marked base64Binary. A null element 0
            // yields null, not an empty array.
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> CheckAdminCredentialsAsync(int itemId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("CheckAdminCredentials", new object[] {
                        itemId}));
            // The unboxing cast to bool throws NullReferenceException if element 0 is null.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CleanUpO365LocalOnlyAsync(int itemId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("CleanUpO365LocalOnly", new object[] {
                        itemId}));
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ChangeO365LicenseResultObject[]> ChangeO365UsersLicensesAsync(string[] actionsData, UserInfo selectedUser) {
            // The array and the UserInfo are the only two entries, in this order. The strings in
            // actionsData are not expanded into separate operation parameters.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("ChangeO365UsersLicenses", new object[] {
                        actionsData,
                        selectedUser}));
            // The result is one ChangeO365LicenseResultObject per returned entry. Nothing here
            // checks its length against actionsData.
            return ((TalleRex.Providers.Common.ChangeO365LicenseResultObject[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> RunChangeO365LicensesTaskAsync(int itemId, string[] actionsData, UserInfo selectedUser) {
            // This is the same payload as ChangeO365UsersLicenses with an item id in front. The
            // int returned from element 0 is passed through without interpretation.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("RunChangeO365LicensesTask", new object[] {
                        itemId,
                        actionsData,
                        selectedUser}));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ChangeO365LicenseResultObject[]> ChangeO365UsersServicePlansAsync(string[] actionsData) {
            // Only the action strings are sent. There is no item id and no selected user, unlike
            // the license-change calls above.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("ChangeO365UsersServicePlans", new object[] {
                        actionsData}));
            return ((TalleRex.Providers.Common.ChangeO365LicenseResultObject[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> IsExistsMsolServicesPropertiesAsync() {
            // The two existence checks differ in their arguments: this one sends an empty array,
            // and the next sends a single service id.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("IsExistsMsolServicesProperties", new object[0]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> IsExistsMsolServicePropertiesAsync(int serviceId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("IsExistsMsolServiceProperties", new object[] {
                        serviceId}));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task DeleteMsolServicesPropertiesAsync() {
            // The result array is discarded. Completion of the Task is the only signal, and errors
            // surface at the await.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("DeleteMsolServicesProperties", new object[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ServiceInfo[]> GetAllMsolServicesAsync(int userId) {
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetAllMsolServices", new object[] {
                        userId}));
            // An array cast passes a null element through as null. A non-null element of another
            // array type throws InvalidCastException.
            return ((ServiceInfo[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.BoolResult> SetSkypeOnlineUserPlanAsync(int itemId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> planItemId, int accountId, int planId) {
            // Boxing a DateTime-free Nullable<int> with no value puts a null reference into the
            // array. The parameter's IsNullable attribute marks that null for XML serialization
            // instead of treating it as absent. The order is item id, plan item id, account id,
            // plan id.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("SetSkypeOnlineUserPlan", new object[] {
                        itemId,
                        planItemId,
                        accountId,
                        planId}));
            // The BoolResult is returned as received, with no check on its contents.
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.BoolResult> SetSkypeOnlineUserGeneralSettingsAsync(int itemId, int accountId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan) {
            // The whole SkypeOnlineUserPlan object is sent as one entry after the item and account
            // ids.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("SetSkypeOnlineUserGeneralSettings", new object[] {
                        itemId,
                        accountId,
                        plan}));
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan> GetSkypeOnlineUserPlanAsync(int itemID, int planId) {
            // The plan is looked up by both the item id and the plan id. The lookup by account id
            // further down sends the account id alone.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetSkypeOnlineUserPlan", new object[] {
                        itemID,
                        planId}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> AddSkypeOnlineUserPlanAsync(int itemID, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan) {
            // The server's int result is handed back unchanged.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("AddSkypeOnlineUserPlan", new object[] {
                        itemID,
                        plan}));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> UpdateSkypeOnlineUserPlanAsync(int itemID, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan) {
            // The call takes the same two-entry shape as the add call. Only the operation name
            // differs, so the name string decides whether the plan is added or updated.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("UpdateSkypeOnlineUserPlan", new object[] {
                        itemID,
                        plan}));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> DeleteSkypeOnlineUserPlanAsync(int itemID, int planId) {
            // The call sends ids only, not a plan object. The int from element 0 is returned
            // without interpretation.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("DeleteSkypeOnlineUserPlan", new object[] {
                        itemID,
                        planId}));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult> GetSkypeOnlineUsersAsync(int itemId) {
            // The unpaged call sends only the item id, yet returns the same paged result type as
            // the paged overload.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetSkypeOnlineUsers", new object[] {
                        itemId}));
            return ((TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult)(results[0]));
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult> GetSkypeOnlineUsersPagedAsync(int itemId, string sortColumn, string sortDirection, int startRow, int count) {
            // The sort column, sort direction, start row and count are forwarded as given, with no
            // range or null checks here. Whatever ordering and row window the result has comes
            // from the operation itself.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetSkypeOnlineUsersPaged", new object[] {
                        itemId,
                        sortColumn,
                        sortDirection,
                        startRow,
                        count}));
            return ((TalleRex.Providers.ResultObjects.SkypeOnlineUsersPagedResult)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser> GetSkypeOnlineUserGeneralSettingsAsync(int itemId, int accountId) {
            // Sends the item id, then the account id, and casts element 0 to a single
            // SkypeOnlineUser.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetSkypeOnlineUserGeneralSettings", new object[] {
                        itemId,
                        accountId}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser)(results[0]));
        }
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan[]> GetSkypeOnlineUserPlansAsync(int itemId) {
            // A null element 0 comes back as a null array, which callers should not treat as an
            // empty list.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetSkypeOnlineUserPlans", new object[] {
                        itemId}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan> GetSkypeOnlineUserPlanByAccountIdAsync(int accountId) {
            // Only the account id is sent. A null element 0 yields a null plan.
            object[] results = await System.Threading.Tasks.Task.Run(() => this.Invoke("GetSkypeOnlineUserPlanByAccountId", new object[] {
                        accountId}));
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan)(results[0]));
        }
    }
}
