namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esExchangeOnlineSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SearchExchangeOnlineMailboxes", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineSearchResult SearchExchangeOnlineMailboxes(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("SearchExchangeOnlineMailboxes", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineSearchResult)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineSearchResult> SearchExchangeOnlineMailboxesAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = await this.InvokeTaskAsync("SearchExchangeOnlineMailboxes", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineSearchResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDistributionGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup GetDistributionGroup(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroup", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup> GetDistributionGroupAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroup", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDistributionGroupEmailAdresses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetDistributionGroupEmailAdresses(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupEmailAdresses", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[]> GetDistributionGroupEmailAdressesAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupEmailAdresses", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetDistributionGroupEmailAdresses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupEmailAdresses(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses) {
            this.Invoke("SetDistributionGroupEmailAdresses", new object[] {
                        itemId,
                        identity,
                        addresses});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetDistributionGroupEmailAdressesAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses) {
            await this.InvokeTaskAsync("SetDistributionGroupEmailAdresses", new object[] {
                        itemId,
                        identity,
                        addresses});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckEmailAdressesAvailability", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckEmailAdressesAvailability(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress address) {
            object[] results = this.Invoke("CheckEmailAdressesAvailability", new object[] {
                        itemId,
                        address});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> CheckEmailAdressesAvailabilityAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress address) {
            object[] results = await this.InvokeTaskAsync("CheckEmailAdressesAvailability", new object[] {
                        itemId,
                        address});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteDistributionGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteDistributionGroup(int itemId, string identifier) {
            this.Invoke("DeleteDistributionGroup", new object[] {
                        itemId,
                        identifier});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task DeleteDistributionGroupAsync(int itemId, string identifier) {
            await this.InvokeTaskAsync("DeleteDistributionGroup", new object[] {
                        itemId,
                        identifier});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDistributionGroupMemberOf", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[] GetDistributionGroupMemberOf(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupMemberOf", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[]> GetDistributionGroupMemberOfAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupMemberOf", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetDistributionGroupMemberOf", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupMemberOf(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate update) {
            this.Invoke("SetDistributionGroupMemberOf", new object[] {
                        itemId,
                        identity,
                        update});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetDistributionGroupMemberOfAsync(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate update) {
            await this.InvokeTaskAsync("SetDistributionGroupMemberOf", new object[] {
                        itemId,
                        identity,
                        update});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDistributionGroupGeneralSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupGeneralSettings", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings> GetDistributionGroupGeneralSettingsAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupGeneralSettings", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetDistributionGroupGeneralSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupGeneralSettings(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings) {
            this.Invoke("SetDistributionGroupGeneralSettings", new object[] {
                        itemId,
                        newSettings});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetDistributionGroupGeneralSettingsAsync(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings) {
            await this.InvokeTaskAsync("SetDistributionGroupGeneralSettings", new object[] {
                        itemId,
                        newSettings});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddDistributionGroupMember", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress) {
            this.Invoke("AddDistributionGroupMember", new object[] {
                        itemId,
                        groupName,
                        mailboxPrimaryEmailAddress});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task AddDistributionGroupMemberAsync(int itemId, string groupName, string mailboxPrimaryEmailAddress) {
            await this.InvokeTaskAsync("AddDistributionGroupMember", new object[] {
                        itemId,
                        groupName,
                        mailboxPrimaryEmailAddress});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDistributionGroupPermissions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupPermissions", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions> GetDistributionGroupPermissionsAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("GetDistributionGroupPermissions", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExchangeOnlineMailbox", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity) {
            object[] results = this.Invoke("GetExchangeOnlineMailbox", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox> GetExchangeOnlineMailboxAsync(int itemId, string identity) {
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineMailbox", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ImportDistributionGroupsFromExchange", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ImportDistributionGroupsFromExchange(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] groupsForImport) {
            this.Invoke("ImportDistributionGroupsFromExchange", new object[] {
                        itemId,
                        groupsForImport});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task ImportDistributionGroupsFromExchangeAsync(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] groupsForImport) {
            await this.InvokeTaskAsync("ImportDistributionGroupsFromExchange", new object[] {
                        itemId,
                        groupsForImport});
        }
    }
}
