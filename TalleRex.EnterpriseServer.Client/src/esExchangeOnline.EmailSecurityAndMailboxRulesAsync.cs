/*
 * Declares part of the esExchangeOnline client proxy, whose methods each forward one remote
 * enterprise-server operation: device wipes and removal, organization disk space and mailbox
 * storage, email security and daily journal emails, mailbox rules and their per-account instances,
 * message classifications, and transport rules. Every method builds an object array from its
 * parameters in declaration order and hands it, with the operation name, to Invoke or InvokeAsync
 * from the ServiceProxy base. Methods with a result cast the first element of the returned array
 * to their declared type, and the others drop the array. No method here keeps state of its own or
 * calls another, so this code imposes no call order.
 */
namespace TalleRex.EnterpriseServer
{
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using TalleRex.Core.Web;
    using System.ServiceModel;
    using System.Xml.Serialization;
    
    
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        
        /// <summary>
        /// The attribute fixes the SOAP action, the request and response namespaces, literal
        /// encoding and wrapped parameters; the action's last segment equals the
        /// "WipeDataFromDevice" name passed to Invoke, so a rename has to change both strings
        /// together.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/WipeDataFromDevice", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void WipeDataFromDevice(int itemId, string deviceId) {
            // This is a blocking call, and whatever array Invoke returns is discarded, so the
            // caller learns nothing from a return value.
            this.Invoke("WipeDataFromDevice", new object[] {
                        itemId,
                        deviceId});
        }
        
        /// <summary>
        /// Same attribute layout as WipeDataFromDevice; only the final action segment changes, and
        /// it matches the name given to Invoke below.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CancelRemoteWipeRequest", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CancelRemoteWipeRequest(int itemId, string deviceId) {
            // Sends the same itemId and deviceId pair, in the same order, as the wipe request it
            // relates to by name.
            this.Invoke("CancelRemoteWipeRequest", new object[] {
                        itemId,
                        deviceId});
        }
        
        /// <summary>
        /// The action segment "RemoveDevice" again matches the operation name used in the Invoke
        /// call below.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/RemoveDevice", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveDevice(int itemId, string deviceId) {
            // Like the two calls above, this returns nothing to the caller.
            this.Invoke("RemoveDevice", new object[] {
                        itemId,
                        deviceId});
        }
        
        /// <summary>
        /// The action literal is split across two lines and joined with an empty string, so the URI
        /// still ends in the full CalculateExchangeOnlineOrganizationDiskspace name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CalculateExchangeOnlineOrganizationDiskspace" +
            "", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CalculateExchangeOnlineOrganizationDiskspace(int itemId) {
            object[] results = this.Invoke("CalculateExchangeOnlineOrganizationDiskspace", new object[] {
                        itemId});
            // Unboxing to int throws NullReferenceException if results[0] is null and
            // InvalidCastException if it holds a boxed value of another type.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// From here on the methods are awaited and carry no SOAP attribute of their own; each
        /// passes the operation name without the Async suffix.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed> GetMailboxStorageUsageDetailedAsync(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled) {
            // The array is positional and mirrors the parameter list, so adding or reordering a
            // parameter means changing this array the same way.
            object[] results = await this.InvokeAsync("GetMailboxStorageUsageDetailed", new object[] {
                        itemId,
                        identity,
                        archiveDatabase,
                        litigationHoldEnabled});
            // Casting to a reference type lets a null results[0] through as null instead of
            // throwing, so callers have to check for it.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailedExtended[]> GetExchangeMailboxesStatisticsAsync(int itemId) {
            object[] results = await this.InvokeAsync("GetExchangeMailboxesStatistics", new object[] {
                        itemId});
            // A null array result also passes through this cast as null.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailedExtended[])(results[0]));
        }
        
        /// <summary>
        /// The default for restoreDailyJournalEmailState is compiled into each call site, and the
        /// value is always sent in the array, so changing the default only affects callers once
        /// they are rebuilt.
        /// </summary>
        public async System.Threading.Tasks.Task<int> SetEmailSecurityAsync(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false) {
            object[] results = await this.InvokeAsync("SetEmailSecurity", new object[] {
                        itemId,
                        identity,
                        security,
                        restoreDailyJournalEmailState});
            // The int comes straight from the service; this method neither checks nor interprets
            // it.
            return ((int)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> IsEmailSecurityEnabledAsync(int itemId, string identity) {
            object[] results = await this.InvokeAsync("IsEmailSecurityEnabled", new object[] {
                        itemId,
                        identity});
            // Unboxing to bool throws if the service returns null in the first slot.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The frequency enum value goes into the array unconverted and is serialized with the rest
        /// of the arguments.
        /// </summary>
        public async System.Threading.Tasks.Task<int> EnableDailyJournalEmailAsync(int itemId, string identity, TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency) {
            object[] results = await this.InvokeAsync("EnableDailyJournalEmail", new object[] {
                        itemId,
                        identity,
                        frequency});
            return ((int)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<int> DisableDailyJournalEmailAsync(int itemId, string identity) {
            object[] results = await this.InvokeAsync("DisableDailyJournalEmail", new object[] {
                        itemId,
                        identity});
            // Takes no frequency argument, unlike EnableDailyJournalEmailAsync.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// dbCheckOnly defaults to false and is sent explicitly on every call, whether the caller
        /// supplies it or not.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsDailyJournalEmailEnabledAsync(int itemId, string identity, bool dbCheckOnly = false) {
            object[] results = await this.InvokeAsync("IsDailyJournalEmailEnabled", new object[] {
                        itemId,
                        identity,
                        dbCheckOnly});
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReport> GetRecipientProtectionReportAsync(int itemId, string identity) {
            object[] results = await this.InvokeAsync("GetRecipientProtectionReport", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReport)(results[0]));
        }
        
        /// <summary>
        /// IsNullable=true on the nullable itemId marks it as nillable in XML serialization, so a
        /// null value can be represented as a nil element instead of being left out.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule[]> GetExchangeOnlineMailboxRulesAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> itemId) {
            object[] results = await this.InvokeAsync("GetExchangeOnlineMailboxRules", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule[])(results[0]));
        }
        
        /// <summary>
        /// itemId is nullable here as well but carries no XmlElement attribute;
        /// includeExchangeGlobalRules defaults to false.
        /// </summary>
        public async System.Threading.Tasks.Task<int> GetExchangeOnlineMailboxOrgRulesCountAsync(System.Nullable<int> itemId, bool includeExchangeGlobalRules = false) {
            object[] results = await this.InvokeAsync("GetExchangeOnlineMailboxOrgRulesCount", new object[] {
                        itemId,
                        includeExchangeGlobalRules});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Keyed by accountId rather than itemId, like the associate and dissociate calls that
        /// follow.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[]> GetExchangeOnlineMailboxAssociatedRulesAsync(int accountId) {
            object[] results = await this.InvokeAsync("GetExchangeOnlineMailboxAssociatedRules", new object[] {
                        accountId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[])(results[0]));
        }
        
        /// <summary>
        /// The whole rules array is a single element of the argument array, not spread into
        /// separate arguments.
        /// </summary>
        public async System.Threading.Tasks.Task<int> AssociateExchangeOnlineMailboxRulesAsync(int accountId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel[] rules) {
            object[] results = await this.InvokeAsync("AssociateExchangeOnlineMailboxRules", new object[] {
                        accountId,
                        rules});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Mirrors AssociateExchangeOnlineMailboxRulesAsync but takes the dissociate model type for
        /// its rules.
        /// </summary>
        public async System.Threading.Tasks.Task<int> DissociateExchangeOnlineMailboxRulesAsync(int accountId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDissociateMailboxRuleModel[] rules) {
            object[] results = await this.InvokeAsync("DissociateExchangeOnlineMailboxRules", new object[] {
                        accountId,
                        rules});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Both the id and the isGlobalRule flag are sent, so the same id can be requested with
        /// either flag value.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRuleAsync(int mailboxRuleId, bool isGlobalRule) {
            object[] results = await this.InvokeAsync("GetExchangeOnlineMailboxRule", new object[] {
                        mailboxRuleId,
                        isGlobalRule});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule)(results[0]));
        }
        
        /// <summary>
        /// The rule object is the only argument; no account or item id goes with it.
        /// </summary>
        public async System.Threading.Tasks.Task<int> AddExchangeOnlineMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule) {
            object[] results = await this.InvokeAsync("AddExchangeOnlineMailboxRule", new object[] {
                        mailboxRule});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Takes the same single rule argument as AddExchangeOnlineMailboxRuleAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<int> UpdateExchangeOnlineMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule) {
            object[] results = await this.InvokeAsync("UpdateExchangeOnlineMailboxRule", new object[] {
                        mailboxRule});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Unlike AddExchangeOnlineMailboxRuleAsync, this also sends an accountId after the rule.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CreateExchangeOnlineMailboxRuleInstanceAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, int accountId) {
            object[] results = await this.InvokeAsync("CreateExchangeOnlineMailboxRuleInstance", new object[] {
                        mailboxRule,
                        accountId});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Argument order is rule, accountId, then identity; the array below keeps that order.
        /// </summary>
        public async System.Threading.Tasks.Task<int> UpdateExchangeOnlineMailboxRuleInstanceAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity) {
            object[] results = await this.InvokeAsync("UpdateExchangeOnlineMailboxRuleInstance", new object[] {
                        mailboxRule,
                        accountId,
                        identity});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Looks up by the same accountId and identity pair used by
        /// UpdateExchangeOnlineMailboxRuleInstanceAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRuleInstanceAsync(int accountId, string identity) {
            object[] results = await this.InvokeAsync("GetExchangeOnlineMailboxRuleInstance", new object[] {
                        accountId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<int> DeleteExchangeOnlineMailboxRuleAsync(int mailboxRuleId) {
            object[] results = await this.InvokeAsync("DeleteExchangeOnlineMailboxRule", new object[] {
                        mailboxRuleId});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The direction is carried only by the moveUp flag; identity and accountId are the same
        /// kind of key used by the instance methods above.
        /// </summary>
        public async System.Threading.Tasks.Task<int> MoveExchangeOnlineMailboxRuleAsync(int accountId, string identity, bool moveUp) {
            object[] results = await this.InvokeAsync("MoveExchangeOnlineMailboxRule", new object[] {
                        accountId,
                        identity,
                        moveUp});
            return ((int)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]> GetExchangeOnlineMessageClassificationAsync(int itemId) {
            object[] results = await this.InvokeAsync("GetExchangeOnlineMessageClassification", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[])(results[0]));
        }
        
        /// <summary>
        /// Unboxes results[0] to bool, so a null reply throws here.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> GetIsExchangeOnlineMailboxRuleAutomaticAsync(int itemId, int mailboxRuleId) {
            object[] results = await this.InvokeAsync("GetIsExchangeOnlineMailboxRuleAutomatic", new object[] {
                        itemId,
                        mailboxRuleId});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// No result is kept; because the task is awaited, a faulted task rethrows its exception in
        /// this method.
        /// </summary>
        public async System.Threading.Tasks.Task SetIsExchangeOnlineMailboxRuleAutomaticAsync(int itemId, int mailboxRuleId, bool value) {
            await this.InvokeAsync("SetIsExchangeOnlineMailboxRuleAutomatic", new object[] {
                        itemId,
                        mailboxRuleId,
                        value});
        }
        
        /// <summary>
        /// ruleId comes first here, ahead of the nullable itemId, and IsNullable=true again covers
        /// a null itemId.
        /// </summary>
        public async System.Threading.Tasks.Task ExchangeOnlineMailboxRuleApplyToAllAsync(int ruleId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> itemId, bool isExchangeGlobalRule) {
            await this.InvokeAsync("ExchangeOnlineMailboxRuleApplyToAll", new object[] {
                        ruleId,
                        itemId,
                        isExchangeGlobalRule});
        }
        
        /// <summary>
        /// Same argument shape and nullable handling as ExchangeOnlineMailboxRuleApplyToAllAsync.
        /// </summary>
        public async System.Threading.Tasks.Task ExchangeOnlineMailboxRuleRemoveFromAllAsync(int ruleId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> itemId, bool isExchangeGlobalRule) {
            await this.InvokeAsync("ExchangeOnlineMailboxRuleRemoveFromAll", new object[] {
                        ruleId,
                        itemId,
                        isExchangeGlobalRule});
        }
        
        /// <summary>
        /// The bool reply is unboxed, so a null first element throws.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> EnableMailboxRuleAsync(int accountId, string identity) {
            object[] results = await this.InvokeAsync("EnableMailboxRule", new object[] {
                        accountId,
                        identity});
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> DisableMailboxRuleAsync(int accountId, string identity) {
            object[] results = await this.InvokeAsync("DisableMailboxRule", new object[] {
                        accountId,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// getOnlyBasicInfo defaults to true for the list call, while GetTransportRuleAsync
        /// defaults it to false, so the two calls differ unless a caller passes the flag.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[]> GetTransportRulesAsync(int itemId, bool getOnlyBasicInfo = true) {
            object[] results = await this.InvokeAsync("GetTransportRules", new object[] {
                        itemId,
                        getOnlyBasicInfo});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule> GetTransportRuleAsync(int itemId, string identity, bool getOnlyBasicInfo = false) {
            object[] results = await this.InvokeAsync("GetTransportRule", new object[] {
                        itemId,
                        identity,
                        getOnlyBasicInfo});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule)(results[0]));
        }
        
        /// <summary>
        /// The created rule's reply is cast to string; a null first element comes back as null
        /// rather than throwing.
        /// </summary>
        public async System.Threading.Tasks.Task<string> CreateTransportRuleAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule) {
            object[] results = await this.InvokeAsync("CreateTransportRule", new object[] {
                        itemId,
                        rule});
            return ((string)(results[0]));
        }
    }
}
