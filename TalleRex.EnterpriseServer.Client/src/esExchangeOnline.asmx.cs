/*
 * Exposes Exchange Online operations (out-of-office settings, mail flow, contacts, retention tags
 * and policies, journaling, transport config, mailboxes and outbound connectors) as async methods
 * on a class that derives from ServiceProxy and implements IesExchangeOnlineContract. Every method
 * follows the same path: it copies its parameters, in signature order, into a new object array and
 * awaits the inherited InvokeAsync with a string equal to the method's own name minus the Async
 * suffix. Methods with a result use the generic InvokeAsync and return its value. Methods without
 * one await the non-generic overload. No state is kept between calls, and no call depends on
 * another having run first.
 */
namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Providers;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.Users;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.Contacts;
    using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
    using TalleRex.Providers.ExchangeOnlineServices.Journaling;
    using TalleRex.Providers.ExchangeOnlineServices.Retentions;
    using TalleRex.Providers.ExchangeOnlineServices.SharedMailboxes;
    using TalleRex.Core.Web;
    
    
    public partial class esExchangeOnline : ServiceProxy, IesExchangeOnlineContract {
        
        /// <summary>
        /// DebuggerStepThroughAttribute makes the debugger step over this wrapper instead of into
        /// it, so stepping lands in InvokeAsync or beyond; every method here carries the same
        /// attribute.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<ExchangeOnlineOutOfOffice> GetMailboxOofSettingsAsync(int itemId, string identity) {
            // itemId goes first and identity second; the array is positional, so its element order
            // must match the signature order and the string must stay equal to the method name
            // without Async.
            return await this.InvokeAsync<ExchangeOnlineOutOfOffice>("GetMailboxOofSettings", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Same itemId and identity pair as the getter, with the settings object as a third
        /// element, so an object read by GetMailboxOofSettingsAsync can be edited and passed back
        /// here.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetMailboxOofSettingsAsync(int itemId, string identity, ExchangeOnlineOutOfOffice settings) {
            // No value is returned, so the caller only learns of completion or of an exception
            // raised by InvokeAsync.
            await this.InvokeAsync("SetMailboxOofSettings", new object[] {
                        itemId,
                        identity,
                        settings});
        }
        
        /// <summary>
        /// Reads mail flow for a distribution group; the fully qualified result type is the same
        /// one that SetDistributionGroupMailFlowAsync takes through its using directive.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow> GetDistributionGroupMailFlowAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow>("GetDistributionGroupMailFlow", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Writes back a mail flow object of the type GetDistributionGroupMailFlowAsync returns,
        /// sent as the third array element after itemId and identity.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetDistributionGroupMailFlowAsync(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow) {
            await this.InvokeAsync("SetDistributionGroupMailFlow", new object[] {
                        itemId,
                        identity,
                        mailFlow});
        }
        
        /// <summary>
        /// The generic argument is int, so the result is whatever integer InvokeAsync returns for
        /// this operation name, passed through unchanged.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> GetAccountIdByEoIdentityAsync(int itemId, string identity) {
            return await this.InvokeAsync<int>("GetAccountIdByEoIdentity", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Same two-argument shape as the other identity lookups; the returned
        /// ExchangeOnlineAccount is the type that SetAlternateJournalingAddressAsync later accepts.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount> GetAccountAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount>("GetAccount", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// The five paging and filtering values are not checked here, so null strings or negative
        /// row numbers reach InvokeAsync as given.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged> GetMailContactsPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // For example, a call with (5, "Name", "a", "Name", 0, 20) builds the array {5,
            // "Name", "a", "Name", 0, 20}, keeping the filter, sort and row window in that exact
            // order.
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged>("GetMailContactsPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
        }
        
        /// <summary>
        /// Sends only itemId and identity; completion of the awaited task is the only result.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RemoveContactAsync(int itemId, string identity) {
            await this.InvokeAsync("RemoveContact", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Unlike the other contact calls, this takes no identity; the whole
        /// ExchangeOnlineCreateContact object is the second array element.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateContactAsync(int itemId, ExchangeOnlineCreateContact newContact) {
            await this.InvokeAsync("CreateContact", new object[] {
                        itemId,
                        newContact});
        }
        
        /// <summary>
        /// Returns an ExchangeOnlineContact, the same type SetContactAsync takes as its third
        /// argument.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact> GetContactAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact>("GetContact", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// The identity and the contact object are sent as separate elements, in that order, after
        /// itemId.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetContactAsync(int itemId, string identity, ExchangeOnlineContact contact) {
            await this.InvokeAsync("SetContact", new object[] {
                        itemId,
                        identity,
                        contact});
        }
        
        /// <summary>
        /// Reads a contact's mail flow as ExchangeOnlineContactMailFlow, the type that
        /// SetContactMailFlowAsync writes back.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow> GetContactMailFlowAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow>("GetContactMailFlow", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Three-element array of itemId, identity and flow, in signature order.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetContactMailFlowAsync(int itemId, string identity, ExchangeOnlineContactMailFlow flow) {
            await this.InvokeAsync("SetContactMailFlow", new object[] {
                        itemId,
                        identity,
                        flow});
        }
        
        /// <summary>
        /// Uses the same filter, sort, startRow and maximumRows shape as the other paged lookups,
        /// returning ExchangeOnlineRetentionPolicyTagsPaged.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged> GetRetentionPolicyTagsAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged>("GetRetentionPolicyTags", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
        }
        
        /// <summary>
        /// Fetches one tag by identity; the result type is the one passed to the create and update
        /// calls below.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTagAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag>("GetRetentionPolicyTag", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Unlike CreateRetentionPolicyAsync, this returns a ResultObject, so the caller gets a
        /// value back from InvokeAsync rather than only completion.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CreateRetentionPolicyTagAsync(int itemId, ExchangeOnlineRetentionPolicyTag tag) {
            return await this.InvokeAsync<TalleRex.Providers.Common.ResultObject>("CreateRetentionPolicyTag", new object[] {
                        itemId,
                        tag});
        }
        
        /// <summary>
        /// Shares its two-element shape and ResultObject result with CreateRetentionPolicyTagAsync;
        /// only the operation name string differs.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UpdateRetentionPolicyTagAsync(int itemId, ExchangeOnlineRetentionPolicyTag tag) {
            return await this.InvokeAsync<TalleRex.Providers.Common.ResultObject>("UpdateRetentionPolicyTag", new object[] {
                        itemId,
                        tag});
        }
        
        /// <summary>
        /// Removal is by identity string, not by tag object.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RemoveRetentionPolicyTagAsync(int itemId, string identity) {
            await this.InvokeAsync("RemoveRetentionPolicyTag", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Paged counterpart for policies, with the same six positional arguments as
        /// GetRetentionPolicyTagsAsync.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged> GetRetentionPoliciesAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged>("GetRetentionPolicies", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
        }
        
        /// <summary>
        /// Returns one ExchangeOnlineRetentionPolicy, the type that the create and update calls
        /// take.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy> GetRetentionPolicyAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy>("GetRetentionPolicy", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Awaits the non-generic InvokeAsync, so nothing is returned even though the matching tag
        /// call returns a ResultObject.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateRetentionPolicyAsync(int itemId, ExchangeOnlineRetentionPolicy policy) {
            await this.InvokeAsync("CreateRetentionPolicy", new object[] {
                        itemId,
                        policy});
        }
        
        /// <summary>
        /// Identical array to CreateRetentionPolicyAsync; only the operation name string tells the
        /// two apart.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateRetentionPolicyAsync(int itemId, ExchangeOnlineRetentionPolicy policy) {
            await this.InvokeAsync("UpdateRetentionPolicy", new object[] {
                        itemId,
                        policy});
        }
        
        /// <summary>
        /// Removal again takes itemId and identity only.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RemoveRetentionPolicyAsync(int itemId, string identity) {
            await this.InvokeAsync("RemoveRetentionPolicy", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// The array holds itemId alone, since transport config is read with no identity.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig> GetTransportConfigAsync(int itemId) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig>("GetTransportConfig", new object[] {
                        itemId});
        }
        
        /// <summary>
        /// An ExchangeOnlineAccount, as returned by GetAccountAsync, is sent whole as the second
        /// element.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetAlternateJournalingAddressAsync(int itemId, ExchangeOnlineAccount account) {
            await this.InvokeAsync("SetAlternateJournalingAddress", new object[] {
                        itemId,
                        account});
        }
        
        /// <summary>
        /// Paged journaling rule lookup with the same six positional arguments as the other paged
        /// calls.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged> GetJournalingRulesPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged>("GetJournalingRulesPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
        }
        
        /// <summary>
        /// Unpaged variant returning an array of rules; it takes only itemId.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[]> GetJournalingRulesAsync(int itemId) {
            // The short type name here resolves through the Journaling using directive to the same
            // type as the fully qualified return type.
            return await this.InvokeAsync<ExchangeOnlineJournalingRule[]>("GetJournalingRules", new object[] {
                        itemId});
        }
        
        /// <summary>
        /// Single-rule lookup by identity, alongside the paged and full-list forms above.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule> GetJournalingRuleAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule>("GetJournalingRule", new object[] {
                        itemId,
                        identity});
        }
        
        /// <summary>
        /// Sends four elements in order: itemId, mailboxName, password and generalInfo, and returns
        /// the ResultObject from InvokeAsync.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CreateExchangeOnlineMailboxAsync(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo) {
            return await this.InvokeAsync<TalleRex.Providers.Common.ResultObject>("CreateExchangeOnlineMailbox", new object[] {
                        itemId,
                        mailboxName,
                        password,
                        generalInfo});
        }
        
        /// <summary>
        /// The whole rule object is sent with itemId; no result is returned.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateJournalingRuleAsync(int itemId, ExchangeOnlineJournalingRule rule) {
            await this.InvokeAsync("CreateJournalingRule", new object[] {
                        itemId,
                        rule});
        }
        
        /// <summary>
        /// Same two-element shape as CreateJournalingRuleAsync but with an
        /// ExchangeOnlineJournalingRuleContact object.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateJournalingRuleContactAsync(int itemId, ExchangeOnlineJournalingRuleContact contact) {
            await this.InvokeAsync("CreateJournalingRuleContact", new object[] {
                        itemId,
                        contact});
        }
        
        /// <summary>
        /// List form for outbound connectors, taking only itemId; the generic argument uses the
        /// short type name from the Journaling using directive.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[]> GetOutboundConnectorListAsync(int itemId) {
            return await this.InvokeAsync<ExchangeOnlineOutboundConnector[]>("GetOutboundConnectorList", new object[] {
                        itemId});
        }
        
        /// <summary>
        /// Single-connector lookup by identity, pairing with the list call above in the same itemId
        /// and identity order used throughout.
        /// </summary>
        [DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector> GetOutboundConnectorAsync(int itemId, string identity) {
            return await this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector>("GetOutboundConnector", new object[] {
                        itemId,
                        identity});
        }
    }
}
