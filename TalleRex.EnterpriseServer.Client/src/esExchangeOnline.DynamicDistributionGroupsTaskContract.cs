/*
 * Exposes a task-based client for dynamic distribution group and transport rule operations,
 * declared once as an interface and implemented by a partial proxy class. Each method packs its
 * parameters into an object array in parameter order and hands that array, with a fixed operation
 * name, to the inherited InvokeTaskAsync. It then awaits the call and casts the first element of
 * the returned array to the declared result type. No fields are kept in this part of the class, so
 * the calls share no state and need no particular order.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using TalleRex.Core.Web;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Declares the thirteen awaitable calls the proxy offers. Code that holds this interface
    /// instead of esExchangeOnline can be given any other implementation with the same members.
    /// </summary>
    public interface IesExchangeOnlineContract {
        System.Threading.Tasks.Task<bool> DisableTransportRuleAsync(int itemId, string identity);
        /// <summary>
        /// moveDown is forwarded unchanged as the third array element; nothing on this side
        /// interprets it.
        /// </summary>
        System.Threading.Tasks.Task<bool> MoveTransportRuleAsync(int itemId, string identity, bool moveDown);
        System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[]> GetExchangeOnlineDynamicDistributionGroupsAsync(int itemId);
        System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity);
        System.Threading.Tasks.Task<string> CreateExchangeOnlineDynamicDistributionGroupAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group);
        System.Threading.Tasks.Task<bool> UpdateExchangeOnlineDynamicDistributionGroupAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group);
        System.Threading.Tasks.Task<bool> RemoveExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity);
        System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip> GetDynamicDistributionGroupMailTipAsync(int itemId, string identity);
        System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupMailTipAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip group);
        System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement> GetDynamicDistributionGroupDeliveryManagementAsync(int itemId, string identity);
        System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDeliveryManagementAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement group);
        System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation> GetDynamicDistributionGroupDelegationAsync(int itemId, string identity);
        System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDelegationAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group);
    }

    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        
        /// <summary>
        /// The attribute makes the debugger step over this method rather than into it. The same
        /// attribute is on every method below, so stepping into any of these calls does not stop
        /// inside the proxy.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> DisableTransportRuleAsync(int itemId, string identity) {
            // The operation name and the array order go together: itemId is element 0 and identity
            // is element 1. Only results[0] is read afterwards, and any further elements are
            // ignored.
            object[] results = (await this.InvokeTaskAsync("DisableTransportRule", new object[] { itemId, identity }));
                        // This is an unboxing cast. If results[0] is null it throws
                        // NullReferenceException, and if it holds something other than a bool,
                        // such as an int 1, it throws InvalidCastException rather than converting.
                        return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> MoveTransportRuleAsync(int itemId, string identity, bool moveDown) {
            // Three elements are sent here: itemId, identity and moveDown, in that order.
            object[] results = (await this.InvokeTaskAsync("MoveTransportRule", new object[] { itemId, identity, moveDown }));
                        return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[]> GetExchangeOnlineDynamicDistributionGroupsAsync(int itemId) {
            // Only itemId is sent, so the array has a single element.
            object[] results = (await this.InvokeTaskAsync("GetExchangeOnlineDynamicDistributionGroups", new object[] { itemId }));
                        // This is a reference-type cast, so a null first element reaches the
                        // caller as a null array and an empty array reaches it as empty. Callers
                        // that iterate the result need to handle both.
                        return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity) {
            // identity is sent as given, with no null or empty check on this side.
            object[] results = (await this.InvokeTaskAsync("GetExchangeOnlineDynamicDistributionGroup", new object[] { itemId, identity }));
                        return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string> CreateExchangeOnlineDynamicDistributionGroupAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group) {
            object[] results = (await this.InvokeTaskAsync("CreateExchangeOnlineDynamicDistributionGroup", new object[] { itemId, group }));
                        // The string cast passes null through unchanged, so a null return is
                        // possible and is not turned into an error here.
                        return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> UpdateExchangeOnlineDynamicDistributionGroupAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group) {
            // The group object goes into the array as is, and no fields are checked on this side.
            object[] results = (await this.InvokeTaskAsync("UpdateExchangeOnlineDynamicDistributionGroup", new object[] { itemId, group }));
                        return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> RemoveExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity) {
            // A false in results[0] is returned as false, not raised as an exception. Only a null
            // or non-bool value throws.
            object[] results = (await this.InvokeTaskAsync("RemoveExchangeOnlineDynamicDistributionGroup", new object[] { itemId, identity }));
                        return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip> GetDynamicDistributionGroupMailTipAsync(int itemId, string identity) {
            // This uses the same two-element request shape as the other single-item reads: itemId,
            // then identity.
            object[] results = (await this.InvokeTaskAsync("GetDynamicDistributionGroupMailTip", new object[] { itemId, identity }));
                        // Null reaches the caller as null, while a non-null object of another type
                        // throws InvalidCastException.
                        return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupMailTipAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip group) {
            // The request shape is the same as the other update calls: itemId, then the settings
            // object as element 1.
            object[] results = (await this.InvokeTaskAsync("UpdateDynamicDistributionGroupMailTip", new object[] { itemId, group }));
                        return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement> GetDynamicDistributionGroupDeliveryManagementAsync(int itemId, string identity) {
            // Only the operation name and result type differ from the mail-tip read above.
            object[] results = (await this.InvokeTaskAsync("GetDynamicDistributionGroupDeliveryManagement", new object[] { itemId, identity }));
                        // A null result is returned as null. A result of the wrong runtime type
                        // fails here at the cast, not later in the caller.
                        return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDeliveryManagementAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement group) {
            // The bool result is unboxed the same way as in the other updates, so a missing value
            // throws rather than reading as false.
            object[] results = (await this.InvokeTaskAsync("UpdateDynamicDistributionGroupDeliveryManagement", new object[] { itemId, group }));
                        return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation> GetDynamicDistributionGroupDelegationAsync(int itemId, string identity) {
            // itemId and identity are sent in the same order as every other read in this class.
            object[] results = (await this.InvokeTaskAsync("GetDynamicDistributionGroupDelegation", new object[] { itemId, identity }));
                        return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDelegationAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group) {
            // The delegation object is passed as element 1 without being inspected.
            object[] results = (await this.InvokeTaskAsync("UpdateDynamicDistributionGroupDelegation", new object[] { itemId, group }));
                        // The last bool cast follows the same rule: a null or non-bool results[0]
                        // throws, and anything else is returned directly.
                        return ((bool)(results[0]));
        }
    }
}
