/*
 * Asynchronous client calls for mailbox rule operations: counting, listing, associating and
 * dissociating rules, reading, adding, updating and deleting them, managing per-account rule
 * instances and their order, and fetching message classifications. Each method passes an operation
 * name string and its arguments, in declaration order, to the inherited InvokeTaskAsync. It awaits
 * the result as Task<object[]> and casts the first element to the method's return type. No method
 * keeps state between calls, so no call order is required.
 */
using System;
using System.Web;
using System.Web.Services;
using TalleRex.EnterpriseServer;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using TalleRex.Core.Web;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ExchangeOnline;
using System.ServiceModel;
using TalleRex.ServiceClient;
using TalleRex.Providers.ExchangeOnlineServices;


namespace TalleRex.EnterpriseServer
{
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {

        /// <remarks/>
        public async Task<int> GetExchangeOnlineMailboxOrgRulesCountAsync(System.Nullable<int> itemId, bool includeExchangeGlobalRules) {
            // The returned object must really be a Task<object[]>, or the cast throws
            // InvalidCastException before anything is awaited. A null itemId is passed on as null
            // rather than turned into a number.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetExchangeOnlineMailboxOrgRulesCount", itemId, includeExchangeGlobalRules));
            // Unboxing to int throws if results[0] is null or holds anything but an int. An empty
            // results array throws IndexOutOfRangeException.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[]> GetExchangeOnlineMailboxAssociatedRulesAsync(int accountId) {
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetExchangeOnlineMailboxAssociatedRules", accountId));
            // An array cast is a reference cast, so a null slot comes back as a null array rather
            // than an exception; callers should check for null.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[])(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> AssociateExchangeOnlineMailboxRulesAsync(int accountId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel[] rules) {
            // The whole rules array goes out as one argument after accountId, so a null or empty
            // array is sent unchanged.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("AssociateExchangeOnlineMailboxRules", accountId, rules));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> DissociateExchangeOnlineMailboxRulesAsync(int accountId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDissociateMailboxRuleModel[] rules) {
            // Mirrors the associate call but uses the dissociate model type and operation name.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("DissociateExchangeOnlineMailboxRules", accountId, rules));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRuleAsync(int mailboxRuleId, bool isGlobalRule) {
            // The isGlobalRule flag goes out with the id, so the same id with a different flag is
            // a different request.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetExchangeOnlineMailboxRule", mailboxRuleId, isGlobalRule));
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> AddExchangeOnlineMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule) {
            // The rule object goes out as the only argument, and the int in results[0] is returned
            // without any check.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("AddExchangeOnlineMailboxRule", mailboxRule));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> UpdateExchangeOnlineMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule) {
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("UpdateExchangeOnlineMailboxRule", mailboxRule));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> CreateExchangeOnlineMailboxRuleInstanceAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, int accountId) {
            // Argument order matters: the rule comes first and accountId second, matching the
            // order of the method's own parameters.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("CreateExchangeOnlineMailboxRuleInstance", mailboxRule, accountId));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> UpdateExchangeOnlineMailboxRuleInstanceAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity) {
            // The identity string is passed as given, together with accountId, so an empty or null
            // identity is not caught here.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("UpdateExchangeOnlineMailboxRuleInstance", mailboxRule, accountId, identity));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRuleInstanceAsync(int accountId, string identity) {
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetExchangeOnlineMailboxRuleInstance", accountId, identity));
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> DeleteExchangeOnlineMailboxRuleAsync(int mailboxRuleId) {
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("DeleteExchangeOnlineMailboxRule", mailboxRuleId));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> MoveExchangeOnlineMailboxRuleAsync(int accountId, string identity, bool moveUp) {
            // moveUp picks the direction as a boolean; for example, false is sent for a move down.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("MoveExchangeOnlineMailboxRule", accountId, identity, moveUp));
            return ((int)(results[0]));
        }

        /// <remarks/>
        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]> GetExchangeOnlineMailboxMessageClassificationsAsync(int itemId) {
            // Unlike the count call above, itemId here is a plain int, so a value must always be
            // supplied.
            object[] results = await ((Task<object[]>)this.InvokeTaskAsync("GetExchangeOnlineMailboxMessageClassifications", itemId));
            // A null result from the service yields a null array, as with the other
            // array-returning calls.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[])(results[0]));
        }
    }
}
