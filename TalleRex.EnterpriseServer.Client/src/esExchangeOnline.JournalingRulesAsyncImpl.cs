/*
 * Client-side async implementations of remote calls for Exchange Online journaling rules,
 * journaling contacts, outbound connectors, transport configuration and mailbox creation. Each
 * private method builds an object array of its arguments, passes it with an operation name to
 * InvokeTaskAsync, and awaits the result. Methods that return a value cast the first element of
 * the returned array to the expected type, while the others discard the results. The methods keep
 * no state of their own beyond the proxy instance and impose no order of calls on each other.
 */
namespace TalleRex.EnterpriseServer {
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, TalleRex.EnterpriseServer.IesExchangeOnlineContract {
        
        /// <summary>
        /// The attributes make the debugger step over this method and hide it from most editor
        /// completion lists, so callers are expected to go through the public wrappers that reach
        /// these Impl methods.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig> GetTransportConfigAsyncImpl(int itemId) {
            // The operation name string must match the remote method name exactly, because a
            // renamed C# method would still send the old string.
            object[] results = await this.InvokeTaskAsync("GetTransportConfig", new object[] {
                        itemId});
            // The cast on results[0] returns null if the first element is null, throws
            // InvalidCastException if it has another type, and throws IndexOutOfRangeException if
            // the array is empty.
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task SetAlternateJournalingAddressAsyncImpl(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount account) {
            // Arguments are positional, so itemId must stay before account. Swapping them would
            // send each value to the wrong remote parameter.
            await this.InvokeTaskAsync("SetAlternateJournalingAddress", new object[] {
                        itemId,
                        account});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged> GetJournalingRulesPagedAsyncImpl(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // The filter, sort and paging values are forwarded unchanged, and nothing here checks
            // them. For example, startRow 20 with maximumRows 10 is sent exactly as 20 and 10, and
            // a negative or zero maximumRows is passed on just the same.
            object[] results = await this.InvokeTaskAsync("GetJournalingRulesPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            // Only the first element of the results is read, so the paged wrapper type must carry
            // both the rows and any count information the caller needs.
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[]> GetJournalingRulesAsyncImpl(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetJournalingRules", new object[] {
                        itemId});
            // The cast to an array does not substitute an empty array, so a null first result
            // reaches the caller as null and must be checked before it is enumerated.
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule> GetJournalingRuleAsyncImpl(int itemId, string identity) {
            // The identity string is sent as given, with no trimming or null check, so a null
            // identity is placed in the argument array as null.
            object[] results = await this.InvokeTaskAsync("GetJournalingRule", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CreateExchangeOnlineMailboxAsyncImpl(int itemId, string mailboxName, string password, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo) {
            // The password travels in the same argument array as the other values. Unlike the
            // journaling setters in this file, this operation returns its outcome as a
            // ResultObject cast from the first result.
            object[] results = await this.InvokeTaskAsync("CreateExchangeOnlineMailbox", new object[] {
                        itemId,
                        mailboxName,
                        password,
                        generalInfo});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task CreateJournalingRuleAsyncImpl(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule) {
            // The rule object is sent whole. Any fields the caller leaves unset are passed in
            // whatever default state the object holds.
            await this.InvokeTaskAsync("CreateJournalingRule", new object[] {
                        itemId,
                        rule});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task CreateJournalingRuleContactAsyncImpl(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRuleContact contact) {
            // The contact is created through its own operation, separate from
            // CreateJournalingRule, so a caller that needs both must issue two awaited calls.
            await this.InvokeTaskAsync("CreateJournalingRuleContact", new object[] {
                        itemId,
                        contact});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[]> GetOutboundConnectorListAsyncImpl(int itemId) {
            // The array cast here returns null rather than an empty array when the first result is
            // null, just as it does for the journaling rules list.
            object[] results = await this.InvokeTaskAsync("GetOutboundConnectorList", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector> GetOutboundConnectorAsyncImpl(int itemId, string identity) {
            // The connector is looked up by the identity string together with itemId. The cast
            // throws if the first result has a different type.
            object[] results = await this.InvokeTaskAsync("GetOutboundConnector", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task SetOutboundConnectorAsyncImpl(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector connector) {
            // The whole connector object is sent, with no identity argument, so the remote side
            // has only the object itself to identify the connector.
            await this.InvokeTaskAsync("SetOutboundConnector", new object[] {
                        itemId,
                        connector});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task UpdateJournalingRuleAsyncImpl(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule) {
            // The identity and the rule are sent as separate positional arguments, so the identity
            // in the array need not equal any identity held inside the rule object.
            await this.InvokeTaskAsync("UpdateJournalingRule", new object[] {
                        itemId,
                        identity,
                        rule});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        private async System.Threading.Tasks.Task RemoveJournalingRuleAsyncImpl(int itemId, string identity) {
            // The task completes once the remote call returns, and no results are read. Whether
            // the rule existed is not reported through this method.
            await this.InvokeTaskAsync("RemoveJournalingRule", new object[] {
                        itemId,
                        identity});
        }
    }
}
