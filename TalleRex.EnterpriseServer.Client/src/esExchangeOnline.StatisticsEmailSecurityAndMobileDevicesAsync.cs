/*
 * Provides asynchronous client calls for Exchange Online outbound connectors, journaling rules,
 * mailbox statistics and storage usage, email security, daily journal email, mailbox rules, mobile
 * devices and organization disk space. Each method forwards its arguments by operation name
 * through the inherited InvokeTaskAsync of ServiceProxy. The methods come in three shapes. Calls
 * with no result return the untyped task directly. Some typed calls use InvokeTaskAsync<T>. The
 * rest await the untyped task cast to Task<object[]> and take its first element. The shown methods
 * set no fields and do not depend on one another being called first.
 */
namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System;
    using System.Web.Services;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.Journaling;
    using TalleRex.Providers.EmailSecurity;
    using TalleRex.Core.Web;
    
    
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        
        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these thin wrappers, so a breakpoint
        /// has to go in the caller or in InvokeTaskAsync. The string literal is the only link to
        /// the remote operation, so renaming a C# method leaves the called operation unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetOutboundConnectorAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector connector) {
            // The task is returned without being awaited, so any failure shows up when the caller
            // awaits it, not inside this method.
            return this.InvokeTaskAsync("SetOutboundConnector", itemId, connector);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateJournalingRuleAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule) {
            // Arguments are passed positionally, so the order itemId, identity, rule must match
            // what the operation expects. Swapping two string parameters here would still compile.
            return this.InvokeTaskAsync("UpdateJournalingRule", itemId, identity, rule);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task RemoveJournalingRuleAsync(int itemId, string identity) {
            return this.InvokeTaskAsync("RemoveJournalingRule", itemId, identity);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics> GetMailboxStatisticsAsync(int itemId, string identity) {
            // The generic overload produces the typed result itself, unlike the methods below that
            // unpack an object array by hand.
            return this.InvokeTaskAsync<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics>("GetMailboxStatistics", itemId, identity);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed> GetMailboxStorageUsageDetailedAsync(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled) {
            // The cast succeeds only if the task returned at run time really is a Task<object[]>.
            // Because this method is async, an InvalidCastException is not thrown to the caller
            // directly. It is stored in the returned task and surfaces when that task is awaited.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetMailboxStorageUsageDetailed", itemId, identity, archiveDatabase, litigationHoldEnabled)));
            // Only the first element is read. An empty array throws IndexOutOfRangeException, and
            // a null element becomes a null result.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailedExtended[]> GetExchangeMailboxesStatisticsAsync(int itemId) {
            // Same unpacking as above. Here results[0] must be the array itself, not an array of
            // arrays.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetExchangeMailboxesStatistics", itemId)));
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailedExtended[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetMailboxSignatureAsync(int accountId, int emailSignatureId, int itemId) {
            return this.InvokeTaskAsync("SetMailboxSignature", accountId, emailSignatureId, itemId);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> SetEmailSecurityAsync(int itemId, string identity, bool security, bool restoreDailyJournalEmailState) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("SetEmailSecurity", itemId, identity, security, restoreDailyJournalEmailState)));
            // Unboxing requires a boxed int exactly. If results[0] held a boxed long 3, this line
            // would throw InvalidCastException, and a null element would throw
            // NullReferenceException.
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> IsEmailSecurityEnabledAsync(int itemId, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("IsEmailSecurityEnabled", itemId, identity)));
            // Same unboxing rule as for int: only a boxed bool succeeds.
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> EnableDailyJournalEmailAsync(int itemId, string identity, TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("EnableDailyJournalEmail", itemId, identity, frequency)));
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> DisableDailyJournalEmailAsync(int itemId, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("DisableDailyJournalEmail", itemId, identity)));
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> IsDailyJournalEmailEnabledAsync(int itemId, string identity, bool dbCheckOnly) {
            // dbCheckOnly is passed through unchanged; this layer does not act on it.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("IsDailyJournalEmailEnabled", itemId, identity, dbCheckOnly)));
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReport> GetRecipientProtectionReportAsync(int itemId, string identity) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetRecipientProtectionReport", itemId, identity)));
            return ((TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReport)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule[]> GetExchangeOnlineMailboxRulesAsync(Nullable<int> itemId) {
            // Boxing a Nullable<int> with no value yields null, so the argument array carries
            // null. With a value of 5 it carries a boxed int 5, not a Nullable.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetExchangeOnlineMailboxRules", itemId)));
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[]> GetMobileDevicesAsync(int itemId, string accountName) {
            // The second argument is an account name, whereas the single-device calls below take a
            // device id.
            return this.InvokeTaskAsync<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[]>("GetMobileDevices", itemId, accountName);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice> GetMobileDeviceAsync(int itemId, string deviceId) {
            return this.InvokeTaskAsync<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice>("GetMobileDevice", itemId, deviceId);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task WipeDataFromDeviceAsync(int itemId, string deviceId) {
            // The request is sent as soon as this method runs, with no confirmation or validation
            // in this layer. Callers must decide beforehand that the device should be wiped.
            return this.InvokeTaskAsync("WipeDataFromDevice", itemId, deviceId);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task CancelRemoteWipeRequestAsync(int itemId, string deviceId) {
            // Takes the same itemId and deviceId pair as WipeDataFromDeviceAsync and, like it,
            // returns the untyped task without awaiting it.
            return this.InvokeTaskAsync("CancelRemoteWipeRequest", itemId, deviceId);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task RemoveDeviceAsync(int itemId, string deviceId) {
            // Like the other no-result calls, completion of the task is the only signal returned;
            // there is no status value to check.
            return this.InvokeTaskAsync("RemoveDevice", itemId, deviceId);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<int> CalculateExchangeOnlineOrganizationDiskspaceAsync(int itemId) {
            // Awaiting this task yields the int directly, because the generic overload does the
            // conversion instead of an index-and-unbox step here.
            return this.InvokeTaskAsync<int>("CalculateExchangeOnlineOrganizationDiskspace", itemId);
        }
    }
}
