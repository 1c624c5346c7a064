/*
 * Asynchronous client calls for a set of Exchange Online operations, added to a partial proxy
 * class. Each method packs its parameters into an object array in declaration order. It then
 * awaits the inherited InvokeTaskAsync with the operation name as a string and casts the first
 * element of the returned array to its own result type. The methods keep no state of their own and
 * do not depend on one another.
 */
namespace TalleRex.EnterpriseServer {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy , IesExchangeOnlineContract {
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupDelegationAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group) {
            // The request is made of the operation name and the array's positions, itemId first
            // and group second, so swapping the elements would send each value in the other's
            // place.
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupDelegation", new object[] {
                        itemId,
                        group});
            // Unboxing results[0] to bool throws NullReferenceException when the element is null
            // and InvalidCastException when it holds another type, so a bad result surfaces as an
            // exception rather than as false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval> GetDynamicDistributionGroupMessageApprovalAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("GetDynamicDistributionGroupMessageApproval", new object[] {
                        itemId,
                        identity});
            // A cast to a reference type lets a null element through, so callers can get null here
            // instead of an exception.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupMessageApprovalAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval group) {
            // This follows the same pattern as the delegation update; only the operation string
            // and the type of group differ.
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupMessageApproval", new object[] {
                        itemId,
                        group});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions> GetDynamicDistributionGroupEmailOptionsAsync(int itemId, string identity) {
            // identity is sent unchanged as the second element, with no check on the client for
            // null or empty text.
            object[] results = await this.InvokeTaskAsync("GetDynamicDistributionGroupEmailOptions", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> UpdateDynamicDistributionGroupEmailOptionsAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions group) {
            object[] results = await this.InvokeTaskAsync("UpdateDynamicDistributionGroupEmailOptions", new object[] {
                        itemId,
                        group});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[]> GetRMSTemplateAsync(int itemId) {
            // Only itemId is sent, so the array has one element; a null result element yields a
            // null array here, not an empty one.
            object[] results = await this.InvokeTaskAsync("GetRMSTemplate", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[]> GetOMEConfigurationAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetOMEConfiguration", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[]> GetDataClassificationAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetDataClassification", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.ExchangeAccount[]> GetExchangeOnlineAccountsAsync(int itemId, string accountTypes) {
            // accountTypes goes out as one unchanged string; this method does no parsing or
            // validation of its content.
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineAccounts", new object[] {
                        itemId,
                        accountTypes});
            return ((TalleRex.Providers.HostedSolution.ExchangeAccount[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.ExchangeAccount> GetAccountByIdAsync(int itemId, int accountId) {
            // Both identifiers are ints and keep signature order: itemId in slot 0, accountId in
            // slot 1.
            object[] results = await this.InvokeTaskAsync("GetAccountById", new object[] {
                        itemId,
                        accountId});
            return ((TalleRex.Providers.HostedSolution.ExchangeAccount)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxesPaged> GetExchangeOnlineMailboxesAsync(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog, bool populateEmailSecurity, bool simpleVariant) {
            // Ten arguments go out in signature order: itemId, accountTypes, the filter and sort
            // strings, startRow and maximumRows, then the three flags. Changing the parameter
            // order without reordering this array would shift later values into the wrong slots.
            // For example, removing sortColumn would put startRow in slot 4.
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineMailboxes", new object[] {
                        itemId,
                        accountTypes,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        writeErrorToLog,
                        populateEmailSecurity,
                        simpleVariant});
            // The paged object is returned as received; no paging or filtering is done on the
            // client side.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxesPaged)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFoldersPaged> GetExchangeOnlinePublicFoldersAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // These are the same filter, sort and paging arguments as the mailbox query, minus
            // accountTypes and the three flags, so the array has six elements.
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlinePublicFolders", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFoldersPaged)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral> GetMailboxGeneralAsync(int itemId, string mailboxName) {
            // mailboxName travels as the second element without validation, so null or empty
            // values are passed on exactly as given.
            object[] results = await this.InvokeTaskAsync("GetMailboxGeneral", new object[] {
                        itemId,
                        mailboxName});
            // Casting a null element yields null rather than throwing, so callers should check the
            // result before using it.
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral)(results[0]));
        }
    }
}
