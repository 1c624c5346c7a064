/*
 * Calls remote operations on mailbox rules, message classifications and transport rules without
 * blocking the caller. Each method passes an operation name and an ordered argument array to the
 * inherited InvokeTaskAsync and awaits it. Those that return a value cast the first element of the
 * result array to their declared type. The methods keep no state of their own and do not call one
 * another, so in this code no call order is required between them.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    using System.Net.Security;
    using System.Threading.Tasks;
    
    
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("GetExchangeOnlineMessageClassificationResult")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]> GetExchangeOnlineMessageClassificationAsync(int itemId) {
            // The operation name is sent as a string literal, so it must match the remote
            // operation exactly. The SOAP attribute above names the element the returned
            // classifications are read from.
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineMessageClassification", new object[] {
                        itemId});
            // Casting a null element to an array type yields null rather than throwing, so callers
            // should handle a null classification list as well as an empty one.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[])(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("GetIsExchangeOnlineMailboxRuleAutomaticResult")]
        public async System.Threading.Tasks.Task<bool> GetIsExchangeOnlineMailboxRuleAutomaticAsync(int itemId, int mailboxRuleId) {
            // Arguments are positional: the array carries no parameter names, so itemId must stay
            // first and mailboxRuleId second.
            object[] results = await this.InvokeTaskAsync("GetIsExchangeOnlineMailboxRuleAutomatic", new object[] {
                        itemId,
                        mailboxRuleId});
            // Unboxing to bool throws InvalidCastException if the element holds another type. If
            // the element is null, the cast throws NullReferenceException instead of returning
            // false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetIsExchangeOnlineMailboxRuleAutomaticAsync(int itemId, int mailboxRuleId, bool value) {
            // No result array is read. Awaiting still matters, because it makes the caller wait
            // for the call to finish and lets any exception from the invocation reach the caller.
            await this.InvokeTaskAsync("SetIsExchangeOnlineMailboxRuleAutomatic", new object[] {
                        itemId,
                        mailboxRuleId,
                        value});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task ExchangeOnlineMailboxRuleApplyToAllAsync(int ruleId, System.Nullable<int> itemId, bool isExchangeGlobalRule) {
            // A null itemId is placed in the array as a null reference, not as zero. The remote
            // side therefore receives no value for it, which differs from passing 0.
            await this.InvokeTaskAsync("ExchangeOnlineMailboxRuleApplyToAll", new object[] {
                        ruleId,
                        itemId,
                        isExchangeGlobalRule});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task ExchangeOnlineMailboxRuleRemoveFromAllAsync(int ruleId, System.Nullable<int> itemId, bool isExchangeGlobalRule) {
            // Takes the same three arguments in the same order as the apply-to-all call. Swapping
            // ruleId and itemId would not fail to compile, because the array is object-typed.
            await this.InvokeTaskAsync("ExchangeOnlineMailboxRuleRemoveFromAll", new object[] {
                        ruleId,
                        itemId,
                        isExchangeGlobalRule});
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("EnableMailboxRuleResult")]
        public async System.Threading.Tasks.Task<bool> EnableMailboxRuleAsync(int accountId, string identity) {
            // Here the first argument is an account id, not the item id used by most other calls,
            // and identity is sent as given, even if it is null.
            object[] results = await this.InvokeTaskAsync("EnableMailboxRule", new object[] {
                        accountId,
                        identity});
            // The bool result comes back boxed, so this cast unboxes it. The same null and
            // wrong-type cases as in the automatic-rule getter apply.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("DisableMailboxRuleResult")]
        public async System.Threading.Tasks.Task<bool> DisableMailboxRuleAsync(int accountId, string identity) {
            object[] results = await this.InvokeTaskAsync("DisableMailboxRule", new object[] {
                        accountId,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("GetTransportRulesResult")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[]> GetTransportRulesAsync(int itemId, bool getOnlyBasicInfo) {
            // getOnlyBasicInfo is passed through unchanged. This method does nothing to fill in
            // the fields it leaves out.
            object[] results = await this.InvokeTaskAsync("GetTransportRules", new object[] {
                        itemId,
                        getOnlyBasicInfo});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[])(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("GetTransportRuleResult")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule> GetTransportRuleAsync(int itemId, string identity, bool getOnlyBasicInfo) {
            // Looks up a single rule by its string identity within the item. Argument order is
            // itemId, identity, getOnlyBasicInfo.
            object[] results = await this.InvokeTaskAsync("GetTransportRule", new object[] {
                        itemId,
                        identity,
                        getOnlyBasicInfo});
            // If the result element is null, the method returns null rather than throwing, which a
            // caller may need to check for.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("CreateTransportRuleResult")]
        public async System.Threading.Tasks.Task<string> CreateTransportRuleAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule) {
            // The rule object is placed in the array as-is and serialized by the invocation.
            object[] results = await this.InvokeTaskAsync("CreateTransportRule", new object[] {
                        itemId,
                        rule});
            // The returned string is whatever the remote operation reports for the new rule. It
            // can also be null.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("UpdateTransportRuleResult")]
        public async System.Threading.Tasks.Task<bool> UpdateTransportRuleAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule) {
            object[] results = await this.InvokeTaskAsync("UpdateTransportRule", new object[] {
                        itemId,
                        rule});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("RemoveTransportRuleResult")]
        public async System.Threading.Tasks.Task<bool> RemoveTransportRuleAsync(int itemId, string identity) {
            // Removal addresses the rule by identity only, so no rule object is needed.
            object[] results = await this.InvokeTaskAsync("RemoveTransportRule", new object[] {
                        itemId,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("EnableTransportRuleResult")]
        public async System.Threading.Tasks.Task<bool> EnableTransportRuleAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("EnableTransportRule", new object[] {
                        itemId,
                        identity});
            // A false result is returned to the caller, not raised as an exception.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [return: System.Xml.Serialization.SoapElementAttribute("DisableTransportRuleResult")]
        public async System.Threading.Tasks.Task<bool> DisableTransportRuleAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("DisableTransportRule", new object[] {
                        itemId,
                        identity});
            // Follows the same unboxing rules as the enable call, so a null or non-bool result
            // throws instead of reading as false.
            return ((bool)(results[0]));
        }
    }
}
