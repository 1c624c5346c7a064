namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Core.Web;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esExchangeOnlineSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetMailboxDelegation", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetMailboxDelegation", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetExchangeOnlineDistributionGroups", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetExchangeOnlineDistributionGroups", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetMailboxMemberOf", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetMailboxMemberOf", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveExchangeOnlineMailboxGeneralData", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo) {
            this.Invoke("SaveExchangeOnlineMailboxGeneralData", new object[] {
                        itemId,
                        mailboxName,
                        generalInfo});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveExchangeOnlineMailboxCustomAttributes", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailBoxCustomAttributes attributes) {
            this.Invoke("SaveExchangeOnlineMailboxCustomAttributes", new object[] {
                        itemId,
                        mailboxName,
                        attributes});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveExchangeOnlineMailboxContactInformation", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation contact) {
            this.Invoke("SaveExchangeOnlineMailboxContactInformation", new object[] {
                        itemId,
                        mailboxName,
                        contact});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveExchangeOnlineMailboxTip", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips tip) {
            this.Invoke("SaveExchangeOnlineMailboxTip", new object[] {
                        itemId,
                        mailboxName,
                        tip});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveMailBoxAddresses", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveMailBoxAddresses(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses, int accountId) {
            this.Invoke("SaveMailBoxAddresses", new object[] {
                        itemId,
                        mailboxName,
                        addresses,
                        accountId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveMailboxOrganization", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveMailboxOrganization(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganizationUpdate organization) {
            this.Invoke("SaveMailboxOrganization", new object[] {
                        itemId,
                        mailboxName,
                        organization});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveMailboxDelegation", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveMailboxDelegation(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegationUpdate delegation) {
            this.Invoke("SaveMailboxDelegation", new object[] {
                        itemId,
                        mailboxName,
                        delegation});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetForwardingAddress", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth) {
            this.Invoke("SetForwardingAddress", new object[] {
                        itemId,
                        accountName,
                        enableForwarding,
                        forwardingAccountName,
                        forwardToBoth});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveMailboxMemberOf", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveMailboxMemberOf(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOfUpdate memberOfList) {
            this.Invoke("SaveMailboxMemberOf", new object[] {
                        itemId,
                        mailboxName,
                        memberOfList});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetMailboxFeatures", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName) {
            object[] results = this.Invoke("GetMailboxFeatures", new object[] {
                        itemId,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SaveMailboxFeatures", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveMailboxFeatures(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures features) {
            this.Invoke("SaveMailboxFeatures", new object[] {
                        itemId,
                        mailboxName,
                        features});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CheckIfDomainIsAccepted", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckIfDomainIsAccepted(int itemId, string domain) {
            object[] results = this.Invoke("CheckIfDomainIsAccepted", new object[] {
                        itemId,
                        domain});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CreateDistributionGroup", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateDistributionGroup(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup) {
            this.Invoke("CreateDistributionGroup", new object[] {
                        itemId,
                        newGroup});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ImportDistributionGroupsFromExchange", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ImportDistributionGroupsFromExchange(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] groupsForImport) {
            this.Invoke("ImportDistributionGroupsFromExchange", new object[] {
                        itemId,
                        groupsForImport});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteDistributionGroup", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteDistributionGroup(int itemId, string identifier) {
            this.Invoke("DeleteDistributionGroup", new object[] {
                        itemId,
                        identifier});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetDistributionGroupGeneralSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupGeneralSettings", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetDistributionGroupGeneralSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupGeneralSettings(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings) {
            this.Invoke("SetDistributionGroupGeneralSettings", new object[] {
                        itemId,
                        newSettings});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddDistributionGroupMember", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress) {
            this.Invoke("AddDistributionGroupMember", new object[] {
                        itemId,
                        groupName,
                        mailboxPrimaryEmailAddress});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetExchangeOnlineMailbox", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity) {
            object[] results = this.Invoke("GetExchangeOnlineMailbox", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetDistributionGroupEmailAdresses", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetDistributionGroupEmailAdresses(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupEmailAdresses", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetDistributionGroupEmailAdresses", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupEmailAdresses(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses) {
            this.Invoke("SetDistributionGroupEmailAdresses", new object[] {
                        itemId,
                        identity,
                        addresses});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CheckEmailAdressesAvailability", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckEmailAdressesAvailability(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress address) {
            object[] results = this.Invoke("CheckEmailAdressesAvailability", new object[] {
                        itemId,
                        address});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetDistributionGroup", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup GetDistributionGroup(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroup", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetDistributionGroupMemberOf", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[] GetDistributionGroupMemberOf(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupMemberOf", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetDistributionGroupMemberOf", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupMemberOf(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate update) {
            this.Invoke("SetDistributionGroupMemberOf", new object[] {
                        itemId,
                        identity,
                        update});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetDistributionGroupPermissions", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupPermissions", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetDistributionGroupPermissions", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupPermissions(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions) {
            this.Invoke("SetDistributionGroupPermissions", new object[] {
                        itemId,
                        identity,
                        permissions});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetMailboxOofSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity) {
            object[] results = this.Invoke("GetMailboxOofSettings", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetMailboxOofSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailboxOofSettings(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice settings) {
            this.Invoke("SetMailboxOofSettings", new object[] {
                        itemId,
                        identity,
                        settings});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetDistributionGroupMailFlow", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity) {
            object[] results = this.Invoke("GetDistributionGroupMailFlow", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetDistributionGroupMailFlow", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDistributionGroupMailFlow(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow) {
            this.Invoke("SetDistributionGroupMailFlow", new object[] {
                        itemId,
                        identity,
                        mailFlow});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAccountIdByEoIdentity", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetAccountIdByEoIdentity(int itemId, string identity) {
            object[] results = this.Invoke("GetAccountIdByEoIdentity", new object[] {
                        itemId,
                        identity});
            return ((int)(results[0]));
        }
    }
}
